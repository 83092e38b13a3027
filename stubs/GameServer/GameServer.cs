// Stand-in for the game's server, which is not available here: a small HTTP/1.1 server on 127.0.0.1 that the
// client reaches as its HTTP proxy (requests arrive with absolute URLs). Hosts containing ".api." get the JSON API
// (Api.cs), hosts containing ".asset." the files in data/asset (Assets.cs), the news host its list (Home.cs); any other host gets 404.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    // Thrown by a handler; the reply becomes {"errors":{"message","code"}} (still HTTP 200).
    public class ApiError : Exception
    {
        public int Code { get; }
        public JObject Extra; // more fields of the errors object (e.g. select_id and candidates of 90000)
        public ApiError(int code, string message) : base(message) { Code = code; }
    }

    public class Request
    {
        public GameServer Server;
        public string Method, Host, Path; // Path: unescaped, no leading '/', e.g. "auth/abc"
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Dictionary<string, string> Params = new Dictionary<string, string>(); // {name} segments of the route
        public byte[] Body = new byte[0];

        // The player of the X-Session-Id header; an API error when it is missing or unknown.
        public Player Player
        {
            get
            {
                Headers.TryGetValue("X-Session-Id", out var id);
                if (string.IsNullOrEmpty(id)) throw new ApiError(401, "No session.");
                return Server.Players.Values.FirstOrDefault(p => p.SessionId == id) ?? throw new ApiError(401, "Unknown session.");
            }
        }

        // A form (or query) field parsed as an integer; an API error when it is not one.
        public int Int(string name)
        {
            var s = Form.TryGetValue(name, out var f) ? f : Query.TryGetValue(name, out var q) ? q : null;
            if (!int.TryParse(s, out var v)) throw new ApiError(400, $"Invalid {name}: '{s}'.");
            return v;
        }

        public List<string> Embeds => Query.TryGetValue("embed", out var e) ? e.Split(',').ToList() : new List<string>();

        internal static Dictionary<string, string> ParsePairs(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (var pair in (s ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string Dec(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
                d[Dec(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Dec(pair.Substring(eq + 1));
            }
            return d;
        }
    }

    public sealed partial class GameServer : IDisposable
    {
        public bool Verbose;
        public string DataPath;
        public string Url { get; private set; }
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>(); // by uuid

        readonly List<(string Method, string[] Pattern, Func<Request, JObject> Handler)> routes = new List<(string, string[], Func<Request, JObject>)>();
        readonly object gate = new object();
        readonly HashSet<TcpClient> clients = new HashSet<TcpClient>();
        TcpListener listener;
        CancellationTokenSource stop;

        public GameServer(string dataPath = null)
        {
            DataPath = dataPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "data");
            // Each endpoint group is a method Add…Routes, in its own file of this partial class.
            foreach (var m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
                if (m.Name.StartsWith("Add") && m.Name.EndsWith("Routes")) m.Invoke(this, null);
        }

        // Adds an API endpoint. The pattern is the path relative to the host, segments "{name}" match any one
        // segment (read back from Request.Params); a trailing '/' is significant ("decks/{id}" vs "decks/{id}/").
        public void Route(string method, string pattern, Func<Request, JObject> handler) => routes.Add((method, pattern.Split('/'), handler));

        public void Start()
        {
            LoadMasters();
            stop = new CancellationTokenSource();
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            _ = Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (listener == null) return;
            stop.Cancel();
            listener.Stop();
            lock (clients) { foreach (var c in clients) c.Close(); clients.Clear(); }
            listener = null;
        }

        public void Dispose() => Stop();

        async Task AcceptLoop()
        {
            var token = stop.Token;
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(token); }
                catch (Exception) { return; }
                client.NoDelay = true; // a reply's head and body go out as written, not held back until an ACK
                lock (clients) clients.Add(client);
                _ = Task.Run(() => Serve(client, token));
            }
        }

        // One connection: requests are read one after another (keep-alive) until the client closes it.
        async Task Serve(TcpClient client, CancellationToken token)
        {
            var stream = client.GetStream();
            var buf = new byte[8192];
            int len = 0;
            try
            {
                while (true)
                {
                    int headEnd;
                    while ((headEnd = IndexOf(buf, len, "\r\n\r\n"u8)) < 0)
                    {
                        if (len == buf.Length) Array.Resize(ref buf, buf.Length * 2);
                        int n = await stream.ReadAsync(buf.AsMemory(len), token);
                        if (n == 0) return;
                        len += n;
                    }
                    var lines = Encoding.UTF8.GetString(buf, 0, headEnd).Split("\r\n");
                    var first = lines[0].Split(' ');
                    var req = new Request { Server = this, Method = first[0] };
                    foreach (var line in lines.Skip(1))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    int bodyLen = req.Headers.TryGetValue("Content-Length", out var cl) ? int.Parse(cl) : 0;
                    int total = headEnd + 4 + bodyLen;
                    while (len < total)
                    {
                        if (total > buf.Length) Array.Resize(ref buf, total);
                        int n = await stream.ReadAsync(buf.AsMemory(len), token);
                        if (n == 0) return;
                        len += n;
                    }
                    req.Body = buf.AsSpan(headEnd + 4, bodyLen).ToArray();
                    Buffer.BlockCopy(buf, total, buf, 0, len - total);
                    len -= total;

                    var reply = Handle(req, first.Length > 1 ? first[1] : "/");
                    var head = $"HTTP/1.1 {reply.Status} {(reply.Status == 200 ? "OK" : "Not Found")}\r\nContent-Type: {reply.Type}\r\nContent-Length: {reply.Body.Length}\r\nConnection: keep-alive\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head), token);
                    if (req.Method != "HEAD") await stream.WriteAsync(reply.Body, token);
                }
            }
            catch (Exception) { }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        static int IndexOf(byte[] buf, int len, ReadOnlySpan<byte> what) => buf.AsSpan(0, len).IndexOf(what);

        (int Status, string Type, byte[] Body) Handle(Request req, string target)
        {
            // Proxy form carries the absolute URL; origin form ("/path") takes the host from the Host header.
            if (!Uri.TryCreate(target, UriKind.Absolute, out var uri) || uri.Scheme != "http")
                Uri.TryCreate("http://" + (req.Headers.TryGetValue("Host", out var h) ? h : "localhost") + target, UriKind.Absolute, out uri);
            if (uri == null || req.Method == "CONNECT") return NotFound();
            req.Host = uri.Host;
            req.Path = string.Join("/", uri.AbsolutePath.TrimStart('/').Split('/').Select(Uri.UnescapeDataString));
            req.Query = Request.ParsePairs(uri.Query.TrimStart('?'));
            if (req.Headers.TryGetValue("Content-Type", out var ct) && ct.StartsWith("application/x-www-form-urlencoded"))
                req.Form = Request.ParsePairs(Encoding.UTF8.GetString(req.Body));
            if (Verbose) Console.WriteLine($"[server] {req.Method} {uri}");

            if (req.Host.Contains(".api.")) return (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(Api(req).ToString(Formatting.None)));
            if (req.Host.Contains(".asset.")) return Asset(req.Path);
            if (req.Host == NewsHost) return NewsList(req);
            return NotFound();
        }

        static (int, string, byte[]) NotFound() => (404, "text/plain", Encoding.ASCII.GetBytes("Not Found"));

        JObject Api(Request req)
        {
            var segs = req.Path.Split('/');
            // A literal segment wins over a {name} one ("auth/takeover" before "auth/{uuid}").
            foreach (var (method, pattern, handler) in routes.OrderBy(r => r.Pattern.Count(s => s.StartsWith("{"))))
            {
                if (method != req.Method || pattern.Length != segs.Length) continue;
                var ps = new Dictionary<string, string>();
                bool ok = true;
                for (int i = 0; ok && i < segs.Length; i++)
                {
                    if (pattern[i].StartsWith("{") && pattern[i].EndsWith("}") && segs[i].Length > 0) ps[pattern[i].Trim('{', '}')] = segs[i];
                    else ok = pattern[i] == segs[i];
                }
                if (!ok) continue;
                req.Params = ps;
                try { lock (gate) return handler(req); }
                catch (ApiError e) { var reply = Error(e.Code, e.Message); if (e.Extra != null) ((JObject)reply["errors"]).Merge(e.Extra); return reply; }
                catch (Exception e) { return Error(500, e.GetType().Name + ": " + e.Message); }
            }
            return Error(404, $"No endpoint {req.Method} {req.Path}.");
        }

        static JObject Error(int code, string message) => new JObject { ["errors"] = new JObject { ["message"] = message, ["code"] = code } };
    }
}
