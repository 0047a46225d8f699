// Stand-in for the game's servers (game API, level spec API, screenshot upload): a plain HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public partial class GameServer : IDisposable
    {
        private readonly string streamingAssetsDir;
        private HttpListener listener;
        private readonly List<string> received = new List<string>();
        private readonly Dictionary<string, Func<JObject, JObject>> api;
        private Thread thread;
        private bool stopped;

        // "http://127.0.0.1:PORT", no trailing slash.
        public string BaseUrl { get; private set; }

        // "METHOD path body" per request, oldest first (a copy, safe to read from any thread).
        public List<string> Received
        {
            get { lock (received) return new List<string>(received); }
        }

        private GameServer(string streamingAssetsDir)
        {
            this.streamingAssetsDir = streamingAssetsDir;
            api = new Dictionary<string, Func<JObject, JObject>>
            {
                { "/auth/version", CheckVersion },
                { "/auth/login", Login },
                { "/episode/info", EpisodeInfo },
                { "/episode/save", EpisodeSave },
                { "/episode/move", EpisodeMove },
                { "/episode/startend", EpisodeStartEnd },
                { "/gameplay/end", GamePlayEnd },
            };
        }

        public static GameServer Start(string streamingAssetsDir)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            GameServer server = new GameServer(streamingAssetsDir);
            server.BaseUrl = "http://127.0.0.1:" + port;
            server.Listen();
            return server;
        }

        private void Listen()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        // Closes the port: requests fail as with no network, until Resume.
        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            listener.Close();
            thread.Join();
        }

        // Answers again on the same address after Stop; the users and Received are kept.
        public void Resume()
        {
            if (!stopped) return;
            stopped = false;
            Listen();
        }

        public void Dispose()
        {
            Stop();
        }

        // One request at a time, so the server's state needs no lock.
        private void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            byte[] body = ReadAll(request.InputStream);
            string recorded = Encoding.UTF8.GetString(body);
            int status = 200;
            string answer;
            try
            {
                Dictionary<string, Field> form = ReadForm(request.ContentType, body);
                if (path == "/upload")
                {
                    recorded = DescribeForm(form);
                    answer = "ok";
                }
                else if (path == "/spec")
                {
                    recorded = form["commands"].Text;
                    answer = AnswerSpec(JToken.Parse(recorded)).ToString(Formatting.None);
                }
                else if (api.TryGetValue(path, out Func<JObject, JObject> handler))
                {
                    recorded = form == null ? recorded : form["data"].Text;
                    JObject result = handler(JObject.Parse(recorded));
                    status = result == null ? 401 : 200;
                    answer = result == null ? "unknown account" : result.ToString(Formatting.None);
                }
                else
                {
                    status = 404;
                    answer = "not found: " + path;
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = "error: " + e.Message;
            }
            lock (received) received.Add(request.HttpMethod + " " + path + " " + recorded);

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = answer.StartsWith("[") || answer.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private class Field
        {
            public byte[] Data;
            public string FileName; // set for a file part of a multipart form

            public string Text
            {
                get { return Encoding.UTF8.GetString(Data); }
            }
        }

        // The fields of a url-encoded or multipart form; null for any other body (plain JSON).
        private static Dictionary<string, Field> ReadForm(string contentType, byte[] body)
        {
            contentType = contentType ?? "";
            Dictionary<string, Field> fields = new Dictionary<string, Field>();
            if (contentType.StartsWith("application/x-www-form-urlencoded"))
            {
                foreach (string pair in Encoding.ASCII.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                    fields[name] = new Field { Data = Encoding.UTF8.GetBytes(value) };
                }
                return fields;
            }
            if (contentType.StartsWith("multipart/form-data"))
            {
                // Latin1 maps each byte to one char, so the parts can be cut as text and turned back into bytes.
                string boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
                foreach (string part in Encoding.Latin1.GetString(body).Split("--" + boundary))
                {
                    int headerEnd = part.IndexOf("\r\n\r\n");
                    Match name = Regex.Match(part.Substring(0, Math.Max(headerEnd, 0)), "\\bname=\"?([^\";\r\n]*)");
                    if (headerEnd < 0 || !name.Success) continue;
                    string headers = part.Substring(0, headerEnd);
                    Match fileName = Regex.Match(headers, "\\bfilename=\"?([^\";\r\n]*)");
                    Match type = Regex.Match(headers, "Content-Type:\\s*([^;\r\n]+)", RegexOptions.IgnoreCase);
                    bool isFile = fileName.Success || (type.Success && !type.Groups[1].Value.StartsWith("text/"));
                    string content = part.Substring(headerEnd + 4);
                    if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                    fields[name.Groups[1].Value] = new Field
                    {
                        Data = Encoding.Latin1.GetBytes(content),
                        FileName = isFile ? fileName.Groups[1].Value : null
                    };
                }
                return fields;
            }
            return null;
        }

        // "level=2 version=development screenshot=[file shot.jpg, 1234 bytes]"
        private static string DescribeForm(Dictionary<string, Field> form)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, Field> field in form ?? new Dictionary<string, Field>())
            {
                parts.Add(field.Value.FileName == null
                    ? field.Key + "=" + field.Value.Text
                    : field.Key + "=[file " + field.Value.FileName + ", " + field.Value.Data.Length + " bytes]");
            }
            return string.Join(" ", parts);
        }
    }
}
