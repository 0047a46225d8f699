// Stand-in for BestHTTP's HTTPRequest: a real HTTP call through HttpClient, answered on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// BestHTTP's HTTPMethods also has Head, Put, Delete and other verbs; this stub has only Get
    /// and Post, and Send issues anything but Post as a GET.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient();

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            method = methodType;
            this.callback = callback;
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        // The callback gets the response, or null when the server could not be reached.
        public HTTPRequest Send()
        {
            Engine.BeginWork();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
                    if (method == HTTPMethods.Post)
                        message.Content = new FormUrlEncodedContent(fields);
                    using (var answer = await client.SendAsync(message))
                        response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsStringAsync());
                }
                catch (Exception)
                {
                    response = null;
                }
                Engine.EndWork(() => callback?.Invoke(this, response));
            });
            return this;
        }
    }
}
