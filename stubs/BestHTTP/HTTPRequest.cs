// Replacement for BestHTTP's BestHTTP.HTTPRequest (with HTTPMethods, HTTPRequestStates and the
// delegates), doing the real work over System.Net.Http. Form fields go out on every method: in the
// query string on GET, URL-encoded in the body on POST and PUT. The request goes to the address
// the stand-in host map gives. State changes, progress and the finished callback are delivered on
// the main thread in a following frame (UnityEngine.StandIn.Frames.RunOnMainThread). The request
// can be yielded in a coroutine: it keeps the coroutine waiting while State < Finished.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Forms;
using UnityEngine.StandIn;

namespace BestHTTP
{
    /// <summary>
    /// This stub has only Get, Post and Put. BestHTTP's HTTPMethods also has Head, Delete, Patch
    /// and others.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post,
        Put
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public sealed class HTTPRequest : IEnumerator
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource _abort = new CancellationTokenSource();
        int _sent;
        int _finished;
        volatile HTTPRequestStates _state = HTTPRequestStates.Initial;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, HTTPManager.KeepAliveDefaultValue, false, null) { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, HTTPManager.KeepAliveDefaultValue, false, callback) { }

        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }

        /// <summary>
        /// This constructor is private in the stub, so callers get Get and change MethodType
        /// afterwards. BestHTTP has public constructors that take an HTTPMethods.
        /// </summary>
        HTTPRequest(Uri uri, HTTPMethods method, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            MethodType = method;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
            ConnectTimeout = HTTPManager.ConnectTimeout;
            Timeout = HTTPManager.RequestTimeout;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public HTTPFormUsage FormUsage { get; set; } = HTTPFormUsage.Automatic;
        /// <summary>
        /// IsKeepAlive and DisableCache are private here but public properties in BestHTTP, so they
        /// can only be given through the constructor.
        /// </summary>
        bool IsKeepAlive { get; set; }
        bool DisableCache { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        public TimeSpan Timeout { get; set; }
        /// <summary>
        /// Callback is internal here, where GetAsStringAsync chains onto it. In BestHTTP, Callback
        /// is a public property.
        /// </summary>
        internal OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnDownloadProgress { get; set; }

        public HTTPRequestStates State { get => _state; private set => _state = value; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void SetHeader(string name, string value)
        {
            _headers[name] = value;
        }

        /// <summary>Starts the request on a worker thread and returns it.</summary>
        public HTTPRequest Send()
        {
            if (Interlocked.Exchange(ref _sent, 1) != 0) return this;
            State = HTTPRequestStates.Queued;
            Task.Run(RunAsync);
            return this;
        }

        /// <summary>Cancels the request; the callback then runs once with State Aborted.</summary>
        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            if (_sent == 0)
            {
                // Never sent: finish at once (on the main thread) as BestHTTP does.
                _sent = 1;
                Deliver(HTTPRequestStates.Aborted, null, null);
                return;
            }
            _abort.Cancel();
        }

        async Task RunAsync()
        {
            Frames.RunOnMainThread(() => { if (State == HTTPRequestStates.Queued) State = HTTPRequestStates.Processing; });

            Uri requestUri = Uri;
            HttpContent content = null;
            string encoded = _fields.Count > 0 ? EncodeFields() : null;
            if (encoded != null)
            {
                if (MethodType == HTTPMethods.Get)
                {
                    var b = new UriBuilder(Uri);
                    string q = b.Query.TrimStart('?');
                    b.Query = string.IsNullOrEmpty(q) ? encoded : q + "&" + encoded;
                    requestUri = b.Uri;
                }
            }

            Func<Uri, HttpRequestMessage> build = target =>
            {
                var msg = new HttpRequestMessage(ToHttpMethod(MethodType), target);
                if (encoded != null && msg.Method != HttpMethod.Get)
                {
                    msg.Content = new FormUrlEncodedContent(_fields);
                }
                foreach (var h in _headers)
                {
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (DisableCache && !_headers.ContainsKey("Cache-Control")) msg.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
                if (!IsKeepAlive) msg.Headers.ConnectionClose = true;
                return msg;
            };

            OnDownloadProgressDelegate progress = OnDownloadProgress;
            Action<long, long> onProgress = null;
            if (progress != null)
            {
                onProgress = (done, total) => Frames.RunOnMainThread(() => progress(this, done, total < 0 ? done : total));
            }

            TransportResult r;
            try
            {
                r = await HttpTransport.SendAsync(requestUri, build, ConnectTimeout, Timeout, _abort.Token, onProgress).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                r = new TransportResult { Outcome = TransportOutcome.Error, Error = e };
            }

            switch (r.Outcome)
            {
                case TransportOutcome.Completed:
                    Deliver(HTTPRequestStates.Finished, new HTTPResponse(r.StatusCode, r.ReasonPhrase, r.Body), null);
                    break;
                case TransportOutcome.Aborted:
                    Deliver(HTTPRequestStates.Aborted, null, null);
                    break;
                case TransportOutcome.ConnectionTimedOut:
                    Deliver(HTTPRequestStates.ConnectionTimedOut, null, null);
                    break;
                case TransportOutcome.TimedOut:
                    Deliver(HTTPRequestStates.TimedOut, null, null);
                    break;
                default:
                    Deliver(HTTPRequestStates.Error, null, r.Error);
                    break;
            }
        }

        void Deliver(HTTPRequestStates state, HTTPResponse response, Exception error)
        {
            if (Interlocked.Exchange(ref _finished, 1) != 0) return;
            Frames.RunOnMainThread(() =>
            {
                Response = response;
                Exception = error;
                State = state;
                OnDownloadProgress = null;
                Callback?.Invoke(this, response);
            });
        }

        string EncodeFields()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var f in _fields)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
            }
            return sb.ToString();
        }

        static HttpMethod ToHttpMethod(HTTPMethods m)
        {
            switch (m)
            {
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                default: return HttpMethod.Get;
            }
        }

        // IEnumerator: a coroutine that yields the request waits until it has finished.
        public object Current => null;
        public bool MoveNext() => State < HTTPRequestStates.Finished;
        public void Reset() { }
    }
}
