// Part of the engine stand-in: the world of live objects and the message dispatch that Unity's native core does
// (Awake/OnEnable/OnDisable/OnDestroy at the right moments, destruction at frame end, active-state changes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(Object obj, float at)> s_DelayedDestroy = new List<(Object, float)>();
        internal static int DeferDepth;
        static readonly List<Component> s_Deferred = new List<Component>();
        internal static bool BuildingPrefab;
        internal static Scene CreationScene => SceneManager.s_BuildingScene ?? SceneManager.GetActiveScene();
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad");

        internal static object Create(Type type)
        {
            return Activator.CreateInstance(type, nonPublic: true);
        }

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects() => Objects.Where(g => !g.m_Destroyed).ToArray();

        internal static IEnumerable<GameObject> SelfAndDescendants(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.m_Children.ToArray())
                foreach (var d in SelfAndDescendants(c.gameObject)) yield return d;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.gameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        // Active-state bookkeeping: the activeInHierarchy of a subtree before a change, then the messages for what changed.
        internal static List<(GameObject go, bool active)> ActiveStates(GameObject go) =>
            SelfAndDescendants(go).Select(g => (g, g.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject go, bool active)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || !(c is MonoBehaviour mb)) continue;
                    if (now) { if (DeferDepth == 0) Activate(mb); }
                    else Deactivate(mb);
                }
                if (!now) foreach (var c in go.m_Components) if (c is MonoBehaviour mb2) Scheduler.StopAll(mb2);
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Placeholders.EnsureFilled(mb);
                Messages.Send(mb, "Awake", null);
                if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Send(mb, "OnEnable", null);
                if (!mb.m_Started) mb.m_StartQueued = true;
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Send(mb, "OnDisable", null);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour) Placeholders.InitData(c, 0);
            if (c.gameObject.m_IsPrefab) return;
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (DeferDepth > 0) { s_Deferred.Add(c); return; }
                Activate(mb);
            }
            else { Messages.Send(c, "Awake", null); if (c is Behaviour) Messages.Send(c, "OnEnable", null); }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy || !mb.m_Awoken) return;
            if (mb.m_Enabled) Activate(mb); else Deactivate(mb);
        }

        internal static Component SwapTransform(GameObject go, Type type)
        {
            var old = go.m_Transform;
            if (old.GetType() == type) return old;
            var t = (Transform)Create(type);
            t.m_GameObject = go;
            t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) { int i = old.m_Parent.m_Children.IndexOf(old); old.m_Parent.m_Children[i] = t; }
            foreach (var ch in old.m_Children) { ch.m_Parent = t; t.m_Children.Add(ch); }
            old.m_Children.Clear();
            int idx = go.m_Components.IndexOf(old);
            go.m_Components[idx] = t;
            go.m_Transform = t;
            old.m_Destroyed = true;
            old.m_SwappedTo = t;
            return t;
        }

        // Deferred awakening for scene builds and instantiation: everything exists and is wired before any Awake runs.
        internal static void BeginDefer() { DeferDepth++; }
        internal static void EndDefer()
        {
            if (--DeferDepth > 0) return;
            while (s_Deferred.Count > 0)
            {
                var list = s_Deferred.ToList();
                s_Deferred.Clear();
                foreach (var c in list) Placeholders.EnsureFilled(c);
                foreach (var c in list) if (c is MonoBehaviour mb) Activate(mb);
            }
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }
        internal static void DestroyLater(Object obj, float t) { s_DelayedDestroy.Add((obj, Time.time + t)); }

        internal static void ProcessDestroys()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
                if (s_DelayedDestroy[i].at <= Time.time) { MarkForDestroy(s_DelayedDestroy[i].obj); s_DelayedDestroy.RemoveAt(i); }
            while (s_PendingDestroy.Count > 0)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list) if (!o.m_Destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                go.transform.m_Destroyed = true;
                go.m_Destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) { DestroyComponent(c); c.gameObject?.m_Components.Remove(c); }
            else
            {
                if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable", null); Messages.Send(obj, "OnDestroy", null); }
                obj.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy", null);
                Scheduler.StopAll(mb);
                Scheduler.CancelInvoke(mb);
                Behaviours.Remove(mb);
            }
            else Messages.Send(c, "OnDestroy", null);
            c.m_Destroyed = true;
        }

        internal static void DestroyAll(Func<GameObject, bool> which)
        {
            foreach (var go in Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && which(go)) DestroyNow(go);
        }

        internal static void Clear()
        {
            // OnDestroy handlers may make new objects (a singleton's Instance read during teardown): destroy those too.
            for (int i = 0; i < 5 && Objects.Any(g => !g.m_Destroyed); i++) DestroyAll(_ => true);
            Objects.Clear(); Behaviours.Clear(); s_PendingDestroy.Clear(); s_DelayedDestroy.Clear(); s_Deferred.Clear();
            DeferDepth = 0; BuildingPrefab = false;
        }
    }

    // Reflection dispatch of Unity's messages.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static Action<Exception> OnException;

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var m)) return m;
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                s_Cache[key] = m;
                return m;
            }
        }

        internal static bool Send(Object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, arg == null ? 0 : 1) ?? (arg != null ? Find(target.GetType(), name, 0) : null);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any sent message whose method returns an IEnumerator is started as a coroutine,
                // Awake and Update included, whereas Unity runs only some messages such as Start
                // as coroutines and reports an error for an Update written as one.
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Scheduler.Start(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex, target); }
            catch (Exception ex) { Report(ex, target); }
            return true;
        }

        internal static void Report(Exception ex, Object context)
        {
            Debug.LogException(ex, context);
            OnException?.Invoke(ex);
        }
    }

    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        internal static Type Find(string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(name, out var t)) return t;
                t = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => x.Name == name || x.FullName == name)
                    .OrderBy(x => x.Assembly == typeof(Object).Assembly ? 1 : 0)
                    .FirstOrDefault();
                s_Cache[name] = t;
                return t;
            }
        }
    }
}
