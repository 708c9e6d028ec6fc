// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation: the AsyncOperation of
// a sent UnityWebRequest. isDone turns true (from the request's worker thread) once the request's
// result, error and downloaded data are in place; the completed event follows on the main thread.
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        int _done;
        float _progress;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone => Volatile.Read(ref _done) != 0;

        public override float progress => isDone ? 1f : Volatile.Read(ref _progress);

        internal void SetProgress(float p)
        {
            Volatile.Write(ref _progress, p < 0f ? 0f : (p > 0.99f ? 0.99f : p));
        }

        internal void MarkDone()
        {
            Volatile.Write(ref _done, 1);
            UnityEngine.StandIn.Frames.RunOnMainThread(SetDone);
        }
    }
}
