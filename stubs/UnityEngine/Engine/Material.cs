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
        static T Get<T>(int id) { lock (s_globals) return s_globals.TryGetValue(id, out object v) && v is T t ? t : default; }

        public static void SetGlobalFloat(string name, float value) => Set(PropertyToID(name), value);
        public static void SetGlobalFloat(int id, float value) => Set(id, value);
        public static void SetGlobalInt(string name, int value) => Set(PropertyToID(name), (float)value);
        public static void SetGlobalInt(int id, int value) => Set(id, (float)value);
        public static void SetGlobalInteger(string name, int value) => Set(PropertyToID(name), value);
        public static void SetGlobalInteger(int id, int value) => Set(id, value);
        public static void SetGlobalVector(string name, Vector4 value) => Set(PropertyToID(name), value);
        public static void SetGlobalVector(int id, Vector4 value) => Set(id, value);
        public static void SetGlobalColor(string name, Color value) => Set(PropertyToID(name), value);
        public static void SetGlobalColor(int id, Color value) => Set(id, value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => Set(PropertyToID(name), value);
        public static void SetGlobalMatrix(int id, Matrix4x4 value) => Set(id, value);
        public static void SetGlobalTexture(string name, Texture value) => Set(PropertyToID(name), value);
        public static void SetGlobalTexture(int id, Texture value) => Set(id, value);

        public static float GetGlobalFloat(string name) { object v = Get<object>(PropertyToID(name)); return v is int i ? i : v is float f ? f : 0f; }
        public static int GetGlobalInt(string name) => (int)GetGlobalFloat(name);
        public static int GetGlobalInteger(string name) => (int)GetGlobalFloat(name);
        public static Vector4 GetGlobalVector(string name) => Get<Vector4>(PropertyToID(name));
        public static Color GetGlobalColor(string name) => Get<Color>(PropertyToID(name));
        public static Matrix4x4 GetGlobalMatrix(string name) => Get<Matrix4x4>(PropertyToID(name));
        public static Texture GetGlobalTexture(string name) => Get<Texture>(PropertyToID(name));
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

        public void SetFloat(string name, float value) => _values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => _values[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) { _values.TryGetValue(id, out object v); return v is int i ? i : v is float f ? f : 0f; }

        public void SetInt(string name, int value) => _values[Shader.PropertyToID(name)] = (float)value;
        public void SetInt(int id, int value) => _values[id] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);

        public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => _values[id] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);
        public Color GetColor(int id) => Get(id, Color.white);

        public void SetVector(string name, Vector4 value) => _values[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => _values[id] = value;
        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), Vector4.zero);
        public Vector4 GetVector(int id) => Get(id, Vector4.zero);

        public void SetMatrix(string name, Matrix4x4 value) => _values[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int id, Matrix4x4 value) => _values[id] = value;
        public Matrix4x4 GetMatrix(string name) => Get(Shader.PropertyToID(name), Matrix4x4.identity);

        public void SetTexture(string name, Texture value) => _values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => _values[id] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
        public Texture GetTexture(int id) => Get<Texture>(id, null);

        public void SetTextureOffset(string name, Vector2 value) => _values[Shader.PropertyToID(name + "_ST.offset")] = value;
        public Vector2 GetTextureOffset(string name) => Get(Shader.PropertyToID(name + "_ST.offset"), Vector2.zero);

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }
}
