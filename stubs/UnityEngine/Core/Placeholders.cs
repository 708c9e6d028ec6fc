// Part of the engine stand-in: what an authored scene or prefab would have held. When the stand-in builds a component for a
// scene or a prefab, each of its serialized fields (public or [SerializeField]) of a UnityEngine.Object type that is still null
// gets a placeholder object of the field's type; arrays get one element. Serialized strings, lists and [Serializable] classes
// that are null are made empty, as Unity's deserialization does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Placeholders
    {
        const int MaxDepth = 3;
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly HashSet<Object> s_Filled = new HashSet<Object>();
        /// <summary>Called when Resources.Load makes a blank asset (the asset and the shipped file, or null).</summary>
        public static Action<Object, string> OnBlankAsset;
        public static Action<GameObject, PrimitiveType> OnPrimitive;
        /// <summary>Builders that a test or the player registers for a prefab path, run after its root component is added.</summary>
        public static readonly Dictionary<string, Action<GameObject>> PrefabBuilders = new Dictionary<string, Action<GameObject>>();

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized &&
            (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static int DepthOf(Object o) => o is Component c && c.gameObject != null ? c.gameObject.m_PlaceholderDepth : 0;

        /// <summary>Fills the null references of a component built for a scene or a prefab.</summary>
        internal static void EnsureFilled(Object target)
        {
            if (!(target is Component c) || c.gameObject == null || !s_Authored.Contains(c.gameObject)) return;
            if (!s_Filled.Add(target)) return;
            int depth = DepthOf(target);
            foreach (var f in SerializedFields(target.GetType()))
            {
                try { FillField(target, f, depth, c.gameObject); }
                catch (Exception ex) { Debug.LogWarning($"placeholder for {target.GetType().Name}.{f.Name}: {ex.Message}"); }
            }
        }

        static readonly HashSet<GameObject> s_Authored = new HashSet<GameObject>();
        /// <summary>Marks a GameObject as authored (built for a scene or a prefab): its components' references are filled.</summary>
        public static void MarkAuthored(GameObject go) { foreach (var g in World.SelfAndDescendants(go)) s_Authored.Add(g); }

        static void FillField(object target, FieldInfo f, int depth, GameObject owner)
        {
            var ft = f.FieldType;
            var value = f.GetValue(target);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (!ReferenceEquals(value, null) || depth >= MaxDepth) return;
                var p = Make(ft, f.Name, depth, owner);
                if (p != null) f.SetValue(target, p);
            }
            else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
            {
                if (value != null && ((Array)value).Length > 0 || depth >= MaxDepth) { if (value == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); return; }
                var arr = Array.CreateInstance(ft.GetElementType(), 1);
                arr.SetValue(Make(ft.GetElementType(), f.Name + "[0]", depth, owner), 0);
                f.SetValue(target, arr);
            }
            else InitDataField(target, f, value, depth);
        }

        /// <summary>Unity's serializer leaves no serialized data field null: strings are empty, arrays and lists empty,
        /// [Serializable] classes made. It does so for every script object it creates, authored or added at run time.</summary>
        internal static void InitData(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) InitDataField(target, f, f.GetValue(target), depth);
        }

        static void InitDataField(object target, FieldInfo f, object value, int depth)
        {
            var ft = f.FieldType;
            if (ft.IsValueType)
            {
                // A [Serializable] struct's own fields get the same defaults (the struct is copied in and out).
                if (value != null && !ft.IsPrimitive && !ft.IsEnum && ft.IsSerializable && ft.Namespace != "UnityEngine" && depth < MaxDepth)
                {
                    InitData(value, depth + 1);
                    f.SetValue(target, value);
                }
                return;
            }
            if (value != null || typeof(Object).IsAssignableFrom(ft)) return;
            if (ft == typeof(string)) f.SetValue(target, "");
            else if (ft.IsArray) { if (ElementSerialized(ft.GetElementType())) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (ElementSerialized(ft.GetGenericArguments()[0])) f.SetValue(target, Activator.CreateInstance(ft)); }
            else if (ft.IsClass && !ft.IsAbstract && (ft.IsSerializable || IsUnityEvent(ft)) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
            {
                var made = Activator.CreateInstance(ft);
                if (!IsUnityEvent(ft)) InitData(made, depth + 1);
                f.SetValue(target, made);
            }
        }

        // Unity serializes an array or list only when its element type is serializable (a [Serializable] struct or class,
        // a primitive, string, enum, an engine type); otherwise the field keeps its null.
        static bool ElementSerialized(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsSerializable || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine";

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Events.UnityEventBase") return true;
            return false;
        }

        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            string[] preferred = { "TextMeshProUGUI", "Image", "MeshRenderer", "BoxCollider", "Text" };
            var subs = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface && !x.IsGenericTypeDefinition).ToList();
            return subs.FirstOrDefault(x => preferred.Contains(x.Name)) ?? subs.OrderBy(x => x.Name).FirstOrDefault();
        }

        static Object Make(Type type, string name, int depth, GameObject owner)
        {
            if (type == typeof(GameObject)) return Child(owner, name, depth + 1);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var ct = Concrete(type);
                if (ct == null) return null;
                var go = Child(owner, name, depth + 1);
                return go.GetComponent(ct) ?? go.AddComponent(ct);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var st = Concrete(type);
                return st == null ? null : ScriptableObject.CreateInstance(st);
            }
            var at = type == typeof(Object) ? null : Concrete(type);
            if (at == null) return null;
            var asset = (Object)World.Create(at);
            asset.name = name;
            return asset;
        }

        /// <summary>A placeholder child GameObject of the owner (made as the authored hierarchy would have held it).</summary>
        internal static GameObject Child(GameObject owner, string name) => Child(owner, name, owner.m_PlaceholderDepth + 1);
        static GameObject Child(GameObject owner, string name, int depth)
        {
            bool prefab = World.BuildingPrefab;
            World.BuildingPrefab = owner.m_IsPrefab;
            // Under a UI object the authored child is a UI object too.
            var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.m_IsPlaceholder = true; go.m_PlaceholderDepth = depth;
            World.BuildingPrefab = prefab;
            if (owner.m_IsPrefab) go.m_IsPrefab = true;
            go.layer = owner.layer;
            go.transform.SetParent(owner.transform, false);
            s_Authored.Add(go);
            return go;
        }

        /// <summary>Adds a component to a placeholder GameObject that was asked for it.</summary>
        internal static Component AddFor(GameObject go, Type type)
        {
            var ct = Concrete(type);
            if (ct == null) return null;
            var c = go.AddComponent(ct);
            if (c != null) EnsureFilled(c);
            return c;
        }

        /// <summary>The placeholder prefab for a Resources path: its root carries the component named like the path's last segment.</summary>
        internal static GameObject Prefab(string path)
        {
            if (s_Prefabs.TryGetValue(path, out var p) && p) return p;
            var name = path.Split('/').Last();
            World.BuildingPrefab = true;
            try
            {
                p = new GameObject(name) { m_IsPlaceholder = true };
                s_Authored.Add(p);
                var t = TypeFinder.Find(name);
                if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    var c = p.AddComponent(t);
                    EnsureFilled(c);
                }
                if (PrefabBuilders.TryGetValue(path, out var b)) b(p);
            }
            finally { World.BuildingPrefab = false; }
            s_Prefabs[path] = p;
            return p;
        }

        /// <summary>A prefab (not in the world) with the given components on its root, its references filled like an authored prefab's.</summary>
        public static GameObject MakePrefab(string name, params Type[] components)
        {
            World.BuildingPrefab = true;
            try
            {
                var p = new GameObject(name) { m_IsPlaceholder = true };
                s_Authored.Add(p);
                foreach (var t in components) EnsureFilled(p.AddComponent(t));
                return p;
            }
            finally { World.BuildingPrefab = false; }
        }

        /// <summary>Marks a built object as holding all its components, as authored: asked for another, it answers none
        /// (a check whether a selected control is a setting row, say, must not make it one).</summary>
        public static void Complete(GameObject go) => go.m_IsPlaceholder = false;

        /// <summary>A child of a prefab made by MakePrefab, with the given components.</summary>
        public static GameObject MakePrefabChild(GameObject prefab, string name, params Type[] components)
        {
            var go = Child(prefab, name);
            World.BuildingPrefab = true;
            try { foreach (var t in components) EnsureFilled(go.AddComponent(t)); }
            finally { World.BuildingPrefab = false; }
            return go;
        }

        internal static void Clear() { s_Prefabs.Clear(); s_Filled.Clear(); s_Authored.Clear(); }
    }
}
