// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations (Addressables' resource manager): operation
// handles with Status, Result, Completed, IsValid, IsDone, yieldable in a coroutine. Operations
// complete on the main thread at the start of a later frame (NextFrame, over UnityEngine.StandIn.Frames); a Completed
// handler added to a finished operation is also called in a later frame, as the resource manager defers it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>Runs actions at the start of the next frame, and never in the frame's start-up run that is running them:
    /// an action posted by one of these actions (a load retried from its own Completed handler) waits for the frame
    /// after, so each retry costs a frame.</summary>
    internal static class NextFrame
    {
        private static readonly List<Action> s_Pending = new List<Action>();
        private static bool s_Hooked;
        [ThreadStatic] private static bool s_Running;

        internal static void Post(Action action)
        {
            lock (s_Pending)
            {
                if (!s_Hooked)
                {
                    s_Hooked = true;
                    Frames.FrameEnd += Flush;
                }
                if (s_Running)
                {
                    s_Pending.Add(action);
                    return;
                }
            }
            Frames.RunOnMainThread(() => Run(action));
        }

        internal static void Clear()
        {
            lock (s_Pending) s_Pending.Clear();
        }

        private static void Run(Action action)
        {
            s_Running = true;
            action();
        }

        private static void Flush()
        {
            Action[] due;
            s_Running = false;
            lock (s_Pending)
            {
                due = s_Pending.ToArray();
                s_Pending.Clear();
            }
            foreach (var action in due) Frames.RunOnMainThread(() => Run(action));
        }
    }

    internal abstract class AsyncOperationBase
    {
        internal AsyncOperationStatus Status;
        internal bool IsDone;
        internal int References = 1;

        internal bool IsValid => References > 0;
    }

    internal sealed class AsyncOperation<TObject> : AsyncOperationBase
    {
        internal TObject Result;
        private readonly List<Action<AsyncOperationHandle<TObject>>> m_Completed = new List<Action<AsyncOperationHandle<TObject>>>();

        internal void Complete(TObject result, bool succeeded)
        {
            Result = result;
            Status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            IsDone = true;
            var handlers = m_Completed.ToArray();
            m_Completed.Clear();
            foreach (var handler in handlers) Call(handler);
        }

        internal void AddCompleted(Action<AsyncOperationHandle<TObject>> handler)
        {
            if (handler == null) return;
            if (IsDone) NextFrame.Post(() => Call(handler));
            else m_Completed.Add(handler);
        }

        internal void RemoveCompleted(Action<AsyncOperationHandle<TObject>> handler) => m_Completed.Remove(handler);

        private void Call(Action<AsyncOperationHandle<TObject>> handler)
        {
            try
            {
                handler(new AsyncOperationHandle<TObject>(this));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AsyncOperation<TObject> m_Operation;

        internal AsyncOperationHandle(AsyncOperation<TObject> operation)
        {
            m_Operation = operation;
        }

        internal AsyncOperation<TObject> Operation => m_Operation;

        public bool IsValid() => m_Operation != null && m_Operation.IsValid;

        public AsyncOperationStatus Status => Valid().Status;

        public TObject Result => Valid().Result;

        public bool IsDone => !IsValid() || m_Operation.IsDone;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => Valid().AddCompleted(value);
            remove => Valid().RemoveCompleted(value);
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        private AsyncOperation<TObject> Valid()
        {
            if (!IsValid()) throw new Exception("Attempting to use an invalid operation handle");
            return m_Operation;
        }
    }

    /// <summary>A handle without a result type.</summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        private readonly AsyncOperationBase m_Operation;

        internal AsyncOperationHandle(AsyncOperationBase operation)
        {
            m_Operation = operation;
        }

        public bool IsValid() => m_Operation != null && m_Operation.IsValid;

        public bool IsDone => !IsValid() || m_Operation.IsDone;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}
