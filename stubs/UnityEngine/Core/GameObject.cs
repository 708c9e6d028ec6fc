// Stand-in for Unity's GameObject, Component and Behaviour: the object model (components, active states, tags, layers, lookups
// by name, path and tag). A placeholder GameObject (made by the stand-in for a scene or prefab reference) answers GetComponent<T>
// and Find(name) by adding T or the child, as the authored scene would have held it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps GameObjects and their components in in-memory lists. Construction gives each object a
    /// Transform and registers it with World unless a prefab is being built. AddComponent first
    /// adds any RequireComponent types, and active or enabled changes are handed to World.
    /// </summary>
    public enum PrimitiveType { Plane = 4 }
    public enum Space { World = 0, Self = 1 }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        internal bool m_IsPlaceholder;
        internal int m_PlaceholderDepth;
        internal Scene m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type tt = components?.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            m_Transform = (Transform)World.Create(tt);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_IsPrefab = World.BuildingPrefab;
            m_Scene = World.CreationScene;
            if (!m_IsPrefab) World.Register(this);
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && !m_IsPrefab && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        /// <summary>
        /// Any int is accepted; Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public Scene scene => m_Transform.root.gameObject.m_Scene;

        internal void MoveToScene(Scene s) { m_Scene = s; }

        /// <summary>
        /// A plain string comparison; Unity also reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = World.ActiveStates(this);
            m_ActiveSelf = value;
            World.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return World.SwapTransform(this, type);
            if (type.IsAbstract || type.IsInterface) { Debug.LogError($"Cannot add component of abstract type {type}"); return null; }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponentNoPlaceholder(req) == null) AddComponent(Placeholders.Concrete(req));
            var c = (Component)World.Create(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            World.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            // A placeholder object adds and returns a missing component here, where Unity's
            // GetComponent returns null.
            if (m_IsPlaceholder && typeof(Component).IsAssignableFrom(type)) return Placeholders.AddFor(this, type);
            return null;
        }
        internal Component GetComponentNoPlaceholder(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in World.SelfAndDescendants(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            // As in GetComponent, a placeholder adds the type when nothing in the hierarchy
            // matches.
            if (m_IsPlaceholder && typeof(Component).IsAssignableFrom(type)) return Placeholders.AddFor(this, type);
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (var go in World.SelfAndDescendants(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public static GameObject Find(string name) => World.FindByPath(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => World.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.LiveObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Components whose type this assembly lacks are left out; Unity always adds its mesh
            // filter, renderer and collider.
            foreach (var n in new[] { "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer", "UnityEngine.MeshCollider" })
            {
                var t = typeof(GameObject).Assembly.GetType(n);
                if (t != null) go.AddComponent(t);
            }
            Placeholders.OnPrimitive?.Invoke(go, type);
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string NameGet() => m_GameObject != null ? m_GameObject.name : base.NameGet();
        internal override void NameSet(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.NameSet(value); }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                World.OnEnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && (!(this is MonoBehaviour mb) || mb.m_Awoken);
    }
}
