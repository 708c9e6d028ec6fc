// Replacement for BestHTTP's async extension BestHTTP.HTTPRequestAsyncExtensions.GetAsStringAsync:
// sends the request and completes with the body text when it finishes with a 2xx/304 answer, or
// faults otherwise. The task completes on the main thread, together with the request's callback.
using System;
using System.Threading.Tasks;

namespace BestHTTP
{
    public static class HTTPRequestAsyncExtensions
    {
        public static Task<string> GetAsStringAsync(this HTTPRequest request)
        {
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            OnRequestFinishedDelegate previous = request.Callback;
            request.Callback = (req, resp) =>
            {
                try
                {
                    previous?.Invoke(req, resp);
                }
                finally
                {
                    if (req.State == HTTPRequestStates.Finished && resp != null && resp.IsSuccess)
                        tcs.TrySetResult(resp.DataAsText);
                    else if (req.State == HTTPRequestStates.Aborted)
                        tcs.TrySetCanceled();
                    else
                        tcs.TrySetException(new Exception("Request " + req.Uri + " ended with " + req.State +
                            (resp != null ? " (" + resp.StatusCode + " " + resp.Message + ")" : "") +
                            (req.Exception != null ? ": " + req.Exception.Message : "")));
                }
            };
            request.Send();
            return tcs.Task;
        }
    }
}
