// Stand-in for BestHTTP's HTTPRequest, which is not available here: requests are sent with .NET's
// HttpClient (which honours the proxy environment variables); the result is published, and the callback
// run, on the main thread by the engine stand-in's frame loop or by a coroutine yielding on the request. A setting,
// PlainHttpHosts, names hosts whose https requests go out as plain http, so that a local HTTP proxy can answer them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        private Texture2D texture;

        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null && Data != null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }
    }

    public class HTTPRequest : IEnumerator, IDisposable
    {
        private static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();
        private static readonly List<HTTPRequest> running = new List<HTTPRequest>();
        private static HTTPUpdater updater;

        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private CancellationTokenSource cancel;
        private Task<HTTPResponse> task;
        private bool timedOut, aborted;

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        // Hosts whose https requests are sent as plain http (e.g. to a local stand-in reached as the HTTP proxy).
        public static readonly HashSet<string> PlainHttpHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        // The proxy is looked up per request from HttpClient.DefaultProxy (http_proxy by default), so later changes apply.
        sealed class DefaultProxy : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void SetHeader(string name, string value) => headers[name] = value;

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial) return this;
            State = HTTPRequestStates.Processing;
            if (!clients.TryGetValue(ConnectTimeout, out var client))
            {
                client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout, Proxy = new DefaultProxy() }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                clients[ConnectTimeout] = client;
            }
            var target = Uri.Scheme == "https" && PlainHttpHosts.Contains(Uri.Host) ? new UriBuilder(Uri) { Scheme = "http", Port = -1 }.Uri : Uri;
            var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, target);
            if (fields.Count > 0 || MethodType == HTTPMethods.Post) message.Content = new FormUrlEncodedContent(fields);
            foreach (var header in headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            cancel = new CancellationTokenSource();
            var timeout = Timeout;
            // The timer starts at Send, so it counts connection time too; BestHTTP's Timeout
            // counts only from an established connection, and ConnectTimeout covers the connection
            // separately.
            var timer = new Timer(_ => { timedOut = true; cancel.Cancel(); }, null, timeout, System.Threading.Timeout.InfiniteTimeSpan);
            task = Run(client, message, cancel.Token, timer);
            EngineHost.TrackTask(task);
            if (updater == null)
            {
                var go = new GameObject("HTTPUpdateDelegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<HTTPUpdater>();
            }
            running.Add(this);
            return this;
        }

        private static async Task<HTTPResponse> Run(HttpClient client, HttpRequestMessage message, CancellationToken token, Timer timer)
        {
            using (timer)
            using (message)
            {
                try
                {
                    using (var reply = await client.SendAsync(message, token).ConfigureAwait(false))
                    {
                        var data = await reply.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        return new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = data };
                    }
                }
                catch (OperationCanceledException e) when (!token.IsCancellationRequested)
                {
                    // HttpClient's own limit is off, so this is the handler's connect timeout.
                    throw new TimeoutException("Connection timed out.", e);
                }
            }
        }

        // Publishes the result once the worker is done; true while the request is still running.
        private bool Poll()
        {
            if (task == null || State != HTTPRequestStates.Processing) return false;
            if (!task.IsCompleted) return true;
            running.Remove(this);
            if (task.Status == TaskStatus.RanToCompletion)
            {
                Response = task.Result;
                State = HTTPRequestStates.Finished;
            }
            else
            {
                var error = task.Exception?.GetBaseException();
                if (aborted) State = HTTPRequestStates.Aborted;
                else if (timedOut) State = HTTPRequestStates.TimedOut;
                else if (error is TimeoutException) State = HTTPRequestStates.ConnectionTimedOut;
                else
                {
                    State = HTTPRequestStates.Error;
                    Exception = error ?? new OperationCanceledException();
                }
            }
            if (callback != null)
            {
                try { callback(this, Response); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return false;
        }

        internal static void UpdateAll()
        {
            foreach (var request in running.ToArray()) request.Poll();
        }

        public object Current => null;
        public bool MoveNext() => Poll() || State == HTTPRequestStates.Initial;
        public void Reset() { }

        public void Dispose()
        {
            if (State != HTTPRequestStates.Processing) return;
            aborted = true;
            cancel.Cancel();
        }
    }

    internal class HTTPUpdater : MonoBehaviour
    {
        void Update() => HTTPRequest.UpdateAll();
    }
}
