// Replacement for UnityMainThreadDispatcher (a common open-source script): actions enqueued from any thread are run on
// the main thread by the dispatcher's Update, in order. When no dispatcher exists, Instance() schedules one (a
// DontDestroyOnLoad object made on the main thread at the start of the next frame) and returns a handle meanwhile, so
// that callers on worker threads never create objects.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.StandIn;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static readonly Queue<Action> s_ExecutionQueue = new Queue<Action>();
    static readonly object s_Lock = new object();
    static UnityMainThreadDispatcher s_Instance;
    static UnityMainThreadDispatcher s_Handle;

    public static UnityMainThreadDispatcher Instance()
    {
        lock (s_Lock)
        {
            if (s_Instance != null) return s_Instance;
            // Each call schedules the creation (CreateInstance makes one instance): a once-per-frame limit lost callbacks
            // when a Frames.Reset dropped the one scheduled.
            Frames.RunOnMainThread(CreateInstance);
            // A bare handle (no GameObject, no engine registration): Enqueue only touches the shared queue.
            return s_Handle ??= (UnityMainThreadDispatcher)RuntimeHelpers.GetUninitializedObject(typeof(UnityMainThreadDispatcher));
        }
    }

    static void CreateInstance()
    {
        if (s_Instance != null) return;
        var go = new GameObject("UnityMainThreadDispatcher");
        go.AddComponent<UnityMainThreadDispatcher>();
        DontDestroyOnLoad(go);
    }

    public void Enqueue(Action action)
    {
        if (action == null) return;
        lock (s_Lock) s_ExecutionQueue.Enqueue(action);
    }

    void Awake()
    {
        lock (s_Lock)
        {
            if (s_Instance == null) s_Instance = this;
        }
    }

    void Update()
    {
        if (s_Instance != this) return;
        while (true)
        {
            Action action;
            lock (s_Lock)
            {
                if (s_ExecutionQueue.Count == 0) break;
                action = s_ExecutionQueue.Dequeue();
            }
            action();
        }
    }

    void OnDestroy()
    {
        lock (s_Lock)
        {
            if (s_Instance == this) s_Instance = null;
        }
    }
}
