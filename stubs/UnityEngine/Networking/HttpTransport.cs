// Stand-in only (no Unity counterpart): the System.Net.Http transport shared by the stand-ins of
// Unity's UnityWebRequest and BestHTTP's HTTPRequest: host map, connect timeout, whole-request
// timeout, abort, download progress, and local file:// reads.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.StandIn
{
    internal enum TransportOutcome { Completed, Error, ConnectionTimedOut, TimedOut, Aborted }

    internal sealed class TransportResult
    {
        public TransportOutcome Outcome;
        public int StatusCode;
        public string ReasonPhrase = "";
        public byte[] Body;
        public Exception Error;
    }

    internal static class HttpTransport
    {
        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("StandIn.ConnectTimeout");

        sealed class ConnectTimeoutException : IOException
        {
            public ConnectTimeoutException(string host) : base("Connection to " + host + " timed out") { }
        }

        static readonly HttpClient _client = CreateClient();

        static HttpClient CreateClient()
        {
            var handler = new SocketsHttpHandler
            {
                UseCookies = false,
                AllowAutoRedirect = true,
                AutomaticDecompression = DecompressionMethods.All,
                PooledConnectionIdleTimeout = TimeSpan.FromSeconds(20),
                ConnectCallback = ConnectAsync
            };
            return new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
        }

        static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken ct)
        {
            TimeSpan timeout;
            if (!context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out timeout)) timeout = Timeout.InfiniteTimeSpan;
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (timeout > TimeSpan.Zero) cts.CancelAfter(timeout);
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, cts.Token).ConfigureAwait(false);
                    return new NetworkStream(socket, ownsSocket: true);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new ConnectTimeoutException(context.DnsEndPoint.Host);
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends one request. <paramref name="build"/> makes the message for the resolved address.
        /// A connect or whole-request timeout of zero or less means none. Never throws: the outcome
        /// says how it ended. <paramref name="progress"/> (bytes so far, total or -1) runs on the worker thread.
        /// </summary>
        public static async Task<TransportResult> SendAsync(Uri uri, Func<Uri, HttpRequestMessage> build,
            TimeSpan connectTimeout, TimeSpan timeout, CancellationToken abort, Action<long, long> progress)
        {
            var result = new TransportResult();
            Uri target;
            bool mapped = HostMap.TryResolve(uri, out target);
            if (!mapped)
            {
                if (connectTimeout <= TimeSpan.Zero || connectTimeout > HostMap.UnmappedConnectTimeout)
                    connectTimeout = HostMap.UnmappedConnectTimeout;
            }

            using (var timeoutCts = new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(abort, timeoutCts.Token))
            {
                if (timeout > TimeSpan.Zero) timeoutCts.CancelAfter(timeout);
                try
                {
                    if (target.IsFile)
                    {
                        ReadLocalFile(target, result);
                        return result;
                    }

                    using (HttpRequestMessage msg = build(target))
                    {
                        msg.Options.Set(ConnectTimeoutKey, connectTimeout);
                        // Tells the stand-in server which host the game's code asked for.
                        if (mapped) msg.Headers.TryAddWithoutValidation("X-StandIn-Host", uri.Host);
                        using (HttpResponseMessage resp = await _client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, linked.Token).ConfigureAwait(false))
                        {
                            result.StatusCode = (int)resp.StatusCode;
                            result.ReasonPhrase = resp.ReasonPhrase ?? "";
                            long total = resp.Content.Headers.ContentLength ?? -1;
                            using (Stream body = await resp.Content.ReadAsStreamAsync(linked.Token).ConfigureAwait(false))
                            using (var ms = new MemoryStream(total > 0 ? (int)Math.Min(total, int.MaxValue) : 4096))
                            {
                                var buffer = new byte[64 * 1024];
                                int n;
                                while ((n = await body.ReadAsync(buffer, 0, buffer.Length, linked.Token).ConfigureAwait(false)) > 0)
                                {
                                    ms.Write(buffer, 0, n);
                                    progress?.Invoke(ms.Length, total);
                                }
                                result.Body = ms.ToArray();
                            }
                        }
                    }
                    result.Outcome = TransportOutcome.Completed;
                }
                catch (Exception e)
                {
                    result.Error = e;
                    if (abort.IsCancellationRequested) result.Outcome = TransportOutcome.Aborted;
                    else if (IsConnectTimeout(e)) result.Outcome = TransportOutcome.ConnectionTimedOut;
                    else if (timeoutCts.IsCancellationRequested) result.Outcome = TransportOutcome.TimedOut;
                    else result.Outcome = TransportOutcome.Error;
                }
            }
            return result;
        }

        static void ReadLocalFile(Uri target, TransportResult result)
        {
            string path = target.LocalPath;
            if (File.Exists(path))
            {
                result.Body = File.ReadAllBytes(path);
                result.StatusCode = 200;
                result.ReasonPhrase = "OK";
                result.Outcome = TransportOutcome.Completed;
            }
            else
            {
                result.Outcome = TransportOutcome.Error;
                result.Error = new FileNotFoundException("File not found", path);
            }
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
            {
                if (x is ConnectTimeoutException) return true;
            }
            return false;
        }
    }
}
