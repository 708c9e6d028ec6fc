// Part of the engine stand-in: coroutines (every yield the game uses) and Invoke, stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        class Invocation { public MonoBehaviour owner; public string method; public float at; }
        static readonly List<Invocation> s_Invokes = new List<Invocation>();

        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c) { if (c != null && c.m_Owner == owner) Finish(c); }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_Running.ToArray()) if (c.m_Owner == owner && c.m_Routine == routine) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running.ToArray()) if (c.m_Owner == owner) Finish(c);
        }
        static void Finish(Coroutine c) { c.m_Done = true; c.m_Stack.Clear(); s_Running.Remove(c); }

        // Runs the coroutine until it yields something to wait for.
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Messages.Report(ex, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.m_Wait)
            {
                case null: return phase == Phase.Update;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= c.m_WaitUntil;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case Coroutine other: return phase == Phase.Update && other.m_Done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update;
            }
        }

        internal static void Step(Phase phase)
        {
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (!Ready(c, phase)) continue;
                c.m_Wait = null;
                Advance(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + Mathf.Max(0f, time) });
        }
        internal static void CancelInvoke(MonoBehaviour owner) => s_Invokes.RemoveAll(i => i.owner == (object)owner);

        internal static void StepInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.at > Time.time || !s_Invokes.Contains(i)) continue;
                if (i.owner == null) { s_Invokes.Remove(i); continue; }
                s_Invokes.Remove(i);
                if (!i.owner.isActiveAndEnabled && !i.owner.gameObject.activeInHierarchy) continue;
                // If the named method is not found, Messages.Send just returns false, so the call
                // is dropped with no message, while Unity logs an error that the method couldn't
                // be called.
                Messages.Send(i.owner, i.method, null);
            }
        }

        internal static void Clear() { s_Running.Clear(); s_Invokes.Clear(); }
    }
}
