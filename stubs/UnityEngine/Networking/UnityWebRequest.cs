// Stand-in for UnityEngine.Networking's UnityWebRequest: real HTTP through HttpClient, finished on the frame loop.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        WWWForm form;
        bool disposed;

        public string url { get; set; }
        public string method { get; set; }
        // Seconds; 0 waits for ever.
        public int timeout { get; set; }
        /// <summary>
        /// Every request gets a download handler here, the two-argument constructor included; in
        /// Unity that constructor attaches none, so its downloadHandler stays null until one is
        /// set.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public bool isDone { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { form = form };
        public static UnityWebRequest Post(Uri uri, WWWForm form) => Post(uri.AbsoluteUri, form);

        // The call runs off the frame loop; its result is filled in, and the operation marked done,
        // by an action posted to the frame loop.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send of the same request goes through here with nothing to stop it, while
            // Unity refuses it with an InvalidOperationException.
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Engine.BeginWork();
            Task.Run(async () =>
            {
                long code = 0;
                byte[] body = null;
                string failure = null;
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        body = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                        code = 200;
                    }
                    else
                    {
                        var request = new HttpRequestMessage(new HttpMethod(method), uri);
                        if (form != null) request.Content = form.ToContent();
                        using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                        {
                            code = (long)response.StatusCode;
                            body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                            if (code >= 400) failure = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    failure = disposed ? "Request aborted" : "Request timeout";
                }
                catch (Exception e)
                {
                    failure = "Cannot connect to destination host (" + e.Message + ")";
                }
                Engine.EndWork(() =>
                {
                    responseCode = code;
                    isNetworkError = code == 0;
                    error = failure;
                    downloadHandler.data = body ?? new byte[0];
                    isDone = true;
                    op.progress = 1f;
                    op.isDone = true;
                });
            });
            return op;
        }

        // Aborts a call still in flight.
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (!isDone) cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }
}
