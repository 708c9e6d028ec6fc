// Stand-in only: the game's web API and CDN on 127.0.0.1 (System.Net.HttpListener on a free port).
// The game's web API lives under /v1/ (see WebServer.Api.cs); the notice list under /v1/notice;
// /ping answers a region's ping and / the caller's own address (the public-address lookup); every other GET is a file
// from what the player or a test put in (PutFile, ServeDirectory).
// MapHosts() points the stand-in host map at this server for the hosts written in the game's code,
// so their requests arrive here with path and query unchanged.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    public sealed partial class WebServer : IDisposable
    {
        /// <summary>The hosts the game's code names (IVConfig and the managers), mapped by MapHosts().</summary>
        public static readonly string[] GameHosts =
        {
            "api.example", "notice.example", "cdn.example", "config.example", "assets.example",
            "assets.cdn.example", "cdn-assets.example",
            // The server choice pings one host per region; the public-address lookups ask two services.
            "dynamodb.us-west-1.amazonaws.com", "dynamodb.eu-central-1.amazonaws.com", "dynamodb.ap-northeast-2.amazonaws.com",
            "api.ipify.org", "checkip.dyndns.org"
        };

        readonly object _lock = new object();
        HttpListener _listener;
        Task _loop;

        readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        readonly HashSet<string> _removed = new HashSet<string>(StringComparer.Ordinal);
        readonly List<KeyValuePair<string, string>> _directories = new List<KeyValuePair<string, string>>();
        readonly List<ServerRequest> _requests = new List<ServerRequest>();

        public string BaseAddress { get; private set; }

        /// <summary>Starts listening on 127.0.0.1 at a free port and returns the base address ("http://127.0.0.1:PORT/").</summary>
        public string Start()
        {
            if (_listener != null) return BaseAddress;
            for (int attempt = 0; ; attempt++)
            {
                int port = FreePort();
                var listener = new HttpListener();
                string prefix = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(prefix);
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (attempt < 10)
                {
                    listener.Close();
                    continue;
                }
                _listener = listener;
                BaseAddress = prefix;
                break;
            }
            HttpListener l = _listener;
            _loop = Task.Run(() => AcceptLoop(l));
            return BaseAddress;
        }

        public void Stop()
        {
            HttpListener l = _listener;
            _listener = null;
            if (l == null) return;
            try { l.Stop(); } catch (ObjectDisposedException) { }
            l.Close();
            try { _loop?.Wait(2000); } catch (AggregateException) { }
            _loop = null;
        }

        public void Dispose() => Stop();

        /// <summary>Points the stand-in host map at this server for the given hosts, or for GameHosts when none are given.</summary>
        public void MapHosts(params string[] hosts)
        {
            if (BaseAddress == null) throw new InvalidOperationException("Start the server first.");
            if (hosts == null || hosts.Length == 0) hosts = GameHosts;
            foreach (string h in hosts) UnityEngine.StandIn.HostMap.Set(h, BaseAddress);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task AcceptLoop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (!listener.IsListening) return;
                    continue;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        #region files

        /// <summary>Serves <paramref name="data"/> at <paramref name="path"/> (e.g. "/live/AssetData/assets_meta_v1.5.json").</summary>
        public void PutFile(string path, byte[] data)
        {
            lock (_lock)
            {
                _files[NormalizePath(path)] = data ?? new byte[0];
                _removed.Remove(NormalizePath(path));
            }
        }

        public void PutFile(string path, string text) => PutFile(path, Encoding.UTF8.GetBytes(text ?? ""));

        /// <summary>Takes a file off the server, one put in or one of a served directory.</summary>
        public bool RemoveFile(string path)
        {
            lock (_lock) return _files.Remove(NormalizePath(path)) | _removed.Add(NormalizePath(path));
        }

        /// <summary>Serves the files under <paramref name="directory"/> at <paramref name="urlPrefix"/> (e.g. "/live/").</summary>
        public void ServeDirectory(string urlPrefix, string directory)
        {
            string p = NormalizePath(urlPrefix).TrimEnd('/') + "/";
            lock (_lock) _directories.Add(new KeyValuePair<string, string>(p, Path.GetFullPath(directory)));
        }

        static string NormalizePath(string path)
        {
            path = (path ?? "").Replace('\\', '/');
            if (!path.StartsWith("/")) path = "/" + path;
            while (path.Contains("//")) path = path.Replace("//", "/");
            return path;
        }

        bool TryGetFile(string path, out byte[] data)
        {
            lock (_lock)
            {
                if (_files.TryGetValue(path, out data)) return true;
                // The file-share root of the local network (Storage/live/..., where the player points it) holds the CDN's "/live/" tree.
                if (path.StartsWith("/Storage/", StringComparison.Ordinal) && _files.TryGetValue(path.Substring("/Storage".Length), out data)) return true;
                if (_removed.Contains(path)) return false;
                foreach (var d in _directories)
                {
                    if (!path.StartsWith(d.Key, StringComparison.Ordinal)) continue;
                    string full = Path.GetFullPath(Path.Combine(d.Value, path.Substring(d.Key.Length)));
                    if (!full.StartsWith(d.Value, StringComparison.Ordinal)) continue;
                    if (File.Exists(full))
                    {
                        data = File.ReadAllBytes(full);
                        return true;
                    }
                }
            }
            data = null;
            return false;
        }

        #endregion

        /// <summary>Every request answered so far, oldest first.</summary>
        public IReadOnlyList<ServerRequest> GetRequestLog()
        {
            lock (_lock) return _requests.ToArray();
        }

        sealed class Reply
        {
            public int Status = 200;
            public byte[] Body = new byte[0];
            public string ContentType = "application/json; charset=utf-8";

            public static Reply Json(int status, JToken body) =>
                new Reply { Status = status, Body = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None)) };

            public static Reply Error(int status, string code, string message) =>
                Json(status, new JObject { ["code"] = code, ["message"] = message });
            public static Reply Text(int status, string text, string contentType = "text/plain; charset=utf-8") =>
                new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text), ContentType = contentType };
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string method = req.HttpMethod.ToUpperInvariant();
            string path = NormalizePath(Uri.UnescapeDataString(req.Url.AbsolutePath));
            var fields = new Dictionary<string, string>(StringComparer.Ordinal);
            Reply reply;
            try
            {
                AddFields(fields, System.Web.HttpUtility.ParseQueryString(req.Url.Query));
                if (req.HasEntityBody)
                {
                    string body;
                    using (var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8)) body = reader.ReadToEnd();
                    string type = req.ContentType ?? "";
                    if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                        AddFields(fields, System.Web.HttpUtility.ParseQueryString(body));
                }
                reply = Route(method, path, fields, req.RemoteEndPoint.Address.ToString());
            }
            catch (Exception e)
            {
                reply = Reply.Error(500, "500", e.Message);
            }

            lock (_lock)
            {
                _requests.Add(new ServerRequest
                {
                    Path = path,
                    Host = req.Headers["X-StandIn-Host"] ?? req.Url.Host,
                    Fields = fields
                });
            }

            try
            {
                HttpListenerResponse resp = ctx.Response;
                resp.StatusCode = reply.Status;
                resp.ContentType = reply.ContentType;
                resp.ContentLength64 = reply.Body.Length;
                resp.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                resp.Close();
            }
            catch (Exception)
            {
                // The client went away (aborted or timed out).
            }
        }

        static void AddFields(Dictionary<string, string> fields, NameValueCollection values)
        {
            foreach (string key in values.AllKeys)
            {
                if (key == null) continue;
                fields[key] = values[key];
            }
        }

        Reply Route(string method, string path, Dictionary<string, string> f, string caller)
        {
            // A region's ping, and the public-address lookup, which answers the caller's own address.
            if (method == "GET" && path == "/ping") return Reply.Text(200, "healthy");
            if (method == "GET" && path == "/") return Reply.Text(200, caller);

            if (path.StartsWith("/v1/", StringComparison.Ordinal))
            {
                string endpoint = path.Substring(4).TrimEnd('/');
                Reply r = RouteApi(method, endpoint, f);
                if (r != null) return r;
            }

            if (method == "GET")
            {
                byte[] data;
                if (TryGetFile(path, out data))
                    return new Reply { Status = 200, Body = data, ContentType = ContentTypeOf(path) };
            }
            return Reply.Error(404, "404", "Not found: " + method + " " + path);
        }

        static string ContentTypeOf(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            switch (ext)
            {
                case ".json": return "application/json; charset=utf-8";
                case ".csv": return "text/csv; charset=utf-8";
                case ".txt": return "text/plain; charset=utf-8";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }
    }
}
