// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW, which are not available here: real HTTP
// through one shared System.Net.Http.HttpClient (default proxy settings, so http_proxy is honoured); completion is polled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string bundleName;
        AssetBundle bundle;
        /// <summary>
        /// The crc argument is ignored, so the download is never checked against it, unlike Unity,
        /// which verifies the bundle when a non-zero CRC is given.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { bundleName = System.IO.Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url); }
        public AssetBundle assetBundle => isDone && bytes != null ? bundle ??= new AssetBundle(bundleName, bytes) : null;
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// A new Texture2D is decoded on every read of this property, whereas Unity's handler
        /// returns its one downloaded texture.
        /// </summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        // The proxy is looked up per request from HttpClient.DefaultProxy (http_proxy by default), so later changes apply.
        sealed class DefaultProxyForwarder : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new DefaultProxyForwarder(), UseProxy = true }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        Task task;
        CancellationTokenSource cts;
        volatile bool done;
        internal bool sent;
        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        /// <summary>
        /// redirectLimit and chunkedTransfer are stored but never read by Run, so they have no
        /// effect here as they do in Unity.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public int redirectLimit { get; set; } = 32;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        /// <summary>
        /// Progress only jumps from 0 to 1 at completion, unlike Unity, which reports intermediate
        /// values while transferring.
        /// </summary>
        public float downloadProgress => done ? 1f : 0f;
        public float uploadProgress => done ? 1f : 0f;
        public ulong downloadedBytes => (ulong)(downloadHandler?.bytes?.Length ?? 0);

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = string.Join("&", (formFields ?? new Dictionary<string, string>()).Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            return Post(uri, body);
        }
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, System.Text.Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        /// <summary>
        /// The version and hash arguments are ignored, so nothing is cached, unlike Unity, which
        /// uses them for its asset bundle cache.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => GetAssetBundle(uri, crc);
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) => GetAssetBundle(uri, crc);
        /// <summary>
        /// Uri.EscapeDataString encodes a space as %20, while Unity's EscapeURL writes it as a plus
        /// sign.
        /// </summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            // A second call silently returns a fresh operation for the same request, whereas Unity
            // throws when a request is sent twice.
            if (sent) return op;
            sent = true;
            cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            task = Run(cts.Token);
            EngineHost.TrackTask(task);
            return op;
        }

        async Task Run(CancellationToken ct)
        {
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.payload != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.payload);
                    if (uploadHandler.contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in requestHeaders)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        req.Content ??= new ByteArrayContent(new byte[0]);
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await client.SendAsync(req, ct).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
                var headers = new Dictionary<string, string>();
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                responseHeaders = headers;
                responseCode = (long)resp.StatusCode;
                if (downloadHandler != null) downloadHandler.bytes = body;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException) { isNetworkError = true; error = aborted ? "Request aborted" : "Request timeout"; }
            catch (Exception e) { isNetworkError = true; error = (e.InnerException ?? e).Message; }
            finally
            {
                if (downloadHandler != null) downloadHandler.isDone = true;
                done = true;
            }
        }
        bool aborted;
        public void Abort() { aborted = true; cts?.Cancel(); }
        public void Dispose()
        {
            if (!done) cts?.Cancel();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url)
        {
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers = null)
        {
            request = new Networking.UnityWebRequest(url, "POST", new Networking.DownloadHandlerBuffer(), new Networking.UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }
        public string url => request.url;
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public string error => request.isDone ? (string.IsNullOrEmpty(request.error) ? null : request.error.Replace("HTTP/1.1 ", "")) : null;
        public byte[] bytes => request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => request.isDone ? request.downloadHandler.text : "";
        public Dictionary<string, string> responseHeaders => request.GetResponseHeaders() ?? new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle => request.isDone && request.downloadHandler.data != null ? new AssetBundle(System.IO.Path.GetFileName(url), request.downloadHandler.data) : null;
        public override bool keepWaiting => !request.isDone;
        public void Dispose() => request.Dispose();
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? ""))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}
