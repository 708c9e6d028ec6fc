// Stand-in-only entry of the engine stand-in: the frame loop that Unity's player runs. The player stand-in and the tests
// step frames, run until a condition or a time, and reset the world between tests. Time is advanced by the loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Frames
    {
        static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
        static readonly List<string> s_Errors = new List<string>();
        static float s_FixedAccumulator;
        internal static bool InFixedStep;

        /// <summary>Seconds of game time per frame.</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>When true, frames are paced to the wall clock (the player); tests may turn it off to run faster.</summary>
        public static bool Paced = true;
        /// <summary>Unpaced frames still take at least this many milliseconds, so that replies from other threads
        /// (the web server, the sensor) arrive within the game's own timeouts.</summary>
        public static int MinFrameMilliseconds = 1;
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<string> Errors => s_Errors;
        public static event Action<float> PhysicsStep;
        public static event Action FrameEnd;

        public static string PersistentDataPath
        {
            get => Application.s_PersistentDataPath;
            set { Application.s_PersistentDataPath = value; System.IO.Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }

        public static void RunOnMainThread(Action a) { if (a != null) s_MainThread.Enqueue(a); }

        /// <summary>As Unity's player does, an await in the game's code resumes on the main thread, at the start of a frame.</summary>
        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) => RunOnMainThread(() => d(state));
        }
        static readonly MainThreadContext s_Context = new MainThreadContext();

        internal static void OnLog(string message, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) lock (s_Errors) s_Errors.Add(message);
        }

        static IEnumerable<MonoBehaviour> Ordered() =>
            World.Behaviours.ToArray().OrderBy(b => ExecutionOrder(b.GetType()));

        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        static int ExecutionOrder(Type t)
        {
            if (s_Order.TryGetValue(t, out int o)) return o;
            var a = t.GetCustomAttribute<DefaultExecutionOrder>(true);
            return s_Order[t] = a?.order ?? 0;
        }

        static void Send(string message)
        {
            foreach (var b in Ordered())
                if (!b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.m_Started && b.gameObject.activeInHierarchy)
                    Messages.Send(b, message, null);
        }

        static void RunStarts()
        {
            foreach (var b in Ordered())
            {
                if (!b.m_StartQueued || b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                b.m_Started = true; b.m_StartQueued = false;
                Messages.Send(b, "Start", null);
            }
        }

        /// <summary>Runs n frames in Unity's order.</summary>
        public static void Step(int n = 1)
        {
            for (int i = 0; i < n && !QuitRequested; i++) StepOne();
        }

        static void StepOne()
        {
            var caller = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
            try { StepFrame(); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(caller); }
        }

        static void StepFrame()
        {
            var wall = System.Diagnostics.Stopwatch.StartNew();
            for (int n = s_MainThread.Count; n > 0 && s_MainThread.TryDequeue(out var a); n--)
            {
                try { a(); } catch (Exception ex) { Messages.Report(ex, null); }
            }
            Time.Advance(FrameTime);
            RunStarts();
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.AdvanceFixed();
                InFixedStep = true;
                Send("FixedUpdate");
                try { PhysicsStep?.Invoke(Time.fixedDeltaTime); } catch (Exception ex) { Messages.Report(ex, null); }
                Scheduler.Step(Scheduler.Phase.Fixed);
                InFixedStep = false;
            }
            RunStarts();
            Input.BeginFrame();
            Send("Update");
            Scheduler.Step(Scheduler.Phase.Update);
            Scheduler.StepInvokes();
            Send("LateUpdate");
            World.ProcessDestroys(); // as in Unity, objects destroyed in the frame are gone before WaitForEndOfFrame resumes
            Scheduler.Step(Scheduler.Phase.EndOfFrame);
            try { FrameEnd?.Invoke(); } catch (Exception ex) { Messages.Report(ex, null); }
            World.ProcessDestroys();
            SceneManager.ProcessPending();
            World.ProcessDestroys();
            int left = (int)((Paced ? FrameTime * 1000 : MinFrameMilliseconds) - wall.ElapsedMilliseconds);
            if (left > 0) System.Threading.Thread.Sleep(left);
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !QuitRequested) StepOne();
        }

        /// <summary>Runs frames until the condition holds (true) or the game time runs out (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            float end = Time.time + timeoutSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return condition();
                StepOne();
            }
            return true;
        }

        /// <summary>Destroys the world and starts the engine anew (as a restart of the player): scenes, objects, time, input.</summary>
        public static void Reset()
        {
            PlayerPrefs.Save();
            World.Clear();
            Scheduler.Clear();
            SceneManager.ResetAll();
            Resources.ClearCache();
            Placeholders.Clear();
            while (s_MainThread.TryDequeue(out _)) { }
            lock (s_Errors) s_Errors.Clear();
            Time.ResetAll();
            Input.ResetAll();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            PlayerPrefs.Reload();
            // The other stand-ins' process-wide state starts anew too, as at a new start of the player.
            global::StandIn.AddressableContent.Reset();
            global::StandIn.Billing.Reset();
            global::TNet.TNManager.ResetStandIn();
        }

        /// <summary>Presses a key for the next frame (Input.GetKeyDown answers true in it).</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);
    }
}

namespace UnityEngine
{
    public static class Time
    {
        static float s_Time, s_Delta, s_FixedTime, s_Unscaled, s_UnscaledDelta;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time => StandIn.Frames.InFixedStep ? s_FixedTime : s_Time;
        public static float deltaTime => StandIn.Frames.InFixedStep ? fixedDeltaTime : s_Delta;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float realtimeSinceStartup => s_Unscaled;

        internal static void Advance(float dt)
        {
            s_UnscaledDelta = dt; s_Unscaled += dt;
            s_Delta = dt * timeScale; s_Time += s_Delta;
        }
        internal static void AdvanceFixed() { s_FixedTime += fixedDeltaTime; }
        internal static void ResetAll() { s_Time = s_Delta = s_FixedTime = s_Unscaled = s_UnscaledDelta = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }
}
