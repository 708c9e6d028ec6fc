// Stand-in for Unity's UnityEngine.Material and Shader: every value set on a material or as a shader global is kept
// and read back; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();

        Shader() { }

        /// <summary>
        /// Fixed at 2000 for every shader in this stub; in Unity this value comes from the shader's
        /// Queue tag.
        /// </summary>
        public int renderQueue { get; internal set; } = 2000;

        // Any name finds a shader of that name (no shader files exist to look in).
        static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            lock (s_found)
            {
                if (!s_found.TryGetValue(name ?? "", out Shader s)) { s = new Shader { name = name }; s_found[name ?? ""] = s; }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name ?? "", out int id)) { id = s_ids.Count + 1; s_ids[name ?? ""] = id; }
                return id;
            }
        }

        static void Set(int id, object v) { lock (s_globals) s_globals[id] = v; }

        public static void SetGlobalFloat(string name, float value) => Set(PropertyToID(name), value);
        public static void SetGlobalInteger(string name, int value) => Set(PropertyToID(name), value);
        public static void SetGlobalVector(string name, Vector4 value) => Set(PropertyToID(name), value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => Set(PropertyToID(name), value);
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        int _renderQueue = -1;

        Material() { }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, object> kv in source._values) _values[kv.Key] = kv.Value;
            foreach (string k in source._keywords) _keywords.Add(k);
            _renderQueue = source._renderQueue;
        }

        public Shader shader { get; set; }

        // -1 means "from the shader", as in Unity.
        public int renderQueue
        {
            get => _renderQueue >= 0 ? _renderQueue : shader != null ? shader.renderQueue : 2000;
            set => _renderQueue = value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(int id, T fallback) => _values.TryGetValue(id, out object v) && v is T t ? t : fallback;

        public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);

        public void SetTexture(string name, Texture value) => _values[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);

        /// <summary>
        /// The offset is stored under an id of its own. Unity stores it instead in the zw part of
        /// the texture's _ST vector.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => _values[Shader.PropertyToID(name + "_ST.offset")] = value;
    }
}
