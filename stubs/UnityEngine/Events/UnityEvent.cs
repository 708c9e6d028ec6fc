// Stand-in for Unity's UnityEngine.Events: the UnityAction delegates and UnityEvent with 0 to 2 arguments.
// Runtime listeners only (no persistent, inspector-set calls): AddListener, RemoveListener, Invoke.
// Invoke calls the listeners registered when it starts, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) m_Listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (call == null) return;
            // Every registration of the same method on the same target goes.
            m_Listeners.RemoveAll(d => d.Method == call.Method && Equals(d.Target, call.Target));
        }

        protected Delegate[] Calls() => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            foreach (var d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
    }
}
