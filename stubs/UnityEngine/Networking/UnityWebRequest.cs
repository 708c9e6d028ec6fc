// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (with UnityWebRequest.Result), doing
// the real work over System.Net.Http through the stand-in host map. timeout is in seconds (0 = none).
// The request runs on a worker thread; its results are in place before the operation's isDone
// turns true, which happens on that thread, so a busy-wait on isDone (as the game's code does)
// ends too.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has a DataProcessingError member, which this stub lacks.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        readonly CancellationTokenSource _abort = new CancellationTokenSource();
        UnityWebRequestAsyncOperation _operation;
        volatile Result _result = Result.InProgress;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        /// <summary>
        /// In Unity, method is a public read-write property; here it is private, so callers cannot
        /// change it and Get always sends GET.
        /// </summary>
        string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result => _result;
        public string error { get; private set; }
        /// <summary>
        /// In Unity, responseCode is public; here only code in the same assembly can read it.
        /// </summary>
        internal long responseCode { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be reused.");
            _operation = new UnityWebRequestAsyncOperation(this);
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                Finish(Result.ConnectionError, "Cannot resolve destination host", 0);
                return _operation;
            }
            Task.Run(() => RunAsync(uri));
            return _operation;
        }

        async Task RunAsync(Uri uri)
        {
            // Unlike Unity, for hosts the host map does not name, HttpTransport limits the connect
            // time to HostMap.UnmappedConnectTimeout, even when timeout is 0.
            TimeSpan t = timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan;
            Func<Uri, HttpRequestMessage> build = target => new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
            TransportResult r;
            try
            {
                r = await HttpTransport.SendAsync(uri, build, t, t, _abort.Token, (done, total) =>
                {
                    if (total > 0) _operation.SetProgress((float)done / total);
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                r = new TransportResult { Outcome = TransportOutcome.Error, Error = e };
            }

            switch (r.Outcome)
            {
                case TransportOutcome.Completed:
                    downloadHandler?.ReceiveData(r.Body ?? new byte[0]);
                    if (r.StatusCode >= 400)
                        Finish(Result.ProtocolError, "HTTP/1.1 " + r.StatusCode + " " + r.ReasonPhrase, r.StatusCode);
                    else
                        Finish(Result.Success, null, r.StatusCode);
                    break;
                case TransportOutcome.Aborted:
                    Finish(Result.ConnectionError, "Request aborted", 0);
                    break;
                case TransportOutcome.ConnectionTimedOut:
                case TransportOutcome.TimedOut:
                    Finish(Result.ConnectionError, "Request timeout", 0);
                    break;
                default:
                    Finish(Result.ConnectionError, r.Error != null ? r.Error.Message : "Cannot connect to destination host", 0);
                    break;
            }
        }

        void Finish(Result res, string err, long code)
        {
            error = err;
            responseCode = code;
            _result = res;
            _operation.MarkDone();
        }

        public void Dispose()
        {
            if (_result == Result.InProgress && _operation != null) _abort.Cancel();
            downloadHandler?.Dispose();
        }
    }
}
