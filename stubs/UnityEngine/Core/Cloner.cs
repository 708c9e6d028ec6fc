// Part of the engine stand-in: Instantiate as Unity does it. The hierarchy is copied, serialized fields are copied into new
// instances (references into the copied hierarchy point at the copies), then Awake and OnEnable run for the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Copies an object or hierarchy for Instantiate: CloneTree builds the new objects and a map
    /// from originals to copies while World defers, then CopyFields walks each type's serialized
    /// fields, and CopyValue remaps references found in that map and copies arrays, List&lt;T&gt;
    /// and serializable classes.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)World.Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            World.BeginDefer();
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map, 0);
                    else if (pair.Key is Transform st) { var ct = (Transform)pair.Value; CopyFields(st, ct, map, 0); }
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent != null && worldSpace) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                if (srcGo.m_IsPlaceholder || Authored(srcGo)) Placeholders.MarkAuthored(clone);
            }
            finally { World.EndDefer(); }
            if (original is GameObject) return clone;
            return map.TryGetValue(original, out var comp) ? comp : null;
        }

        static bool Authored(GameObject go) => go.m_IsPrefab;

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { m_IsPlaceholder = src.m_IsPlaceholder, m_PlaceholderDepth = src.m_PlaceholderDepth };
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)World.Create(c.GetType());
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var c in go.m_Components.ToArray()) if (!(c is Transform)) World.OnComponentAdded(c);
            foreach (var ch in src.transform.m_Children.ToArray())
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Placeholders.IsSerialized(f) && !(t.Namespace ?? "").StartsWith("UnityEngine") && !(t.Namespace ?? "").StartsWith("TMPro")) continue;
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral) continue;
                    // UnityEvent and delegate fields keep the new instance's own values, whereas
                    // Unity's Instantiate copies a UnityEvent's persistent listeners.
                    if (Placeholders.IsUnityEvent(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map, depth + 1));
                    return nl;
            }
            var type = v.GetType();
            // Nesting deeper than 6 levels, and dictionaries below, come back as the same shared
            // instance, not a copy.
            if (type.IsValueType || depth > 6) return v;
            if (type.IsSerializable && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !(v is IDictionary))
            {
                var copy = Activator.CreateInstance(type, nonPublic: true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
