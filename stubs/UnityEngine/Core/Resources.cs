// Stand-in for Unity's Resources and TextAsset. A prefab path gives a placeholder prefab whose root carries the component
// named like the path's last segment; text and bytes are read from files shipped under src/Resources/ (copied to the output
// folder's Resources/); a missing sprite, texture, audio clip or font is a blank of its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>Stand-in-only: the folder that holds the shipped resource files.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        internal static void ClearCache() => s_Cache.Clear();

        static string FindFile(string path)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            var stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem);
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (s_Cache.TryGetValue((path, type), out var cached) && cached) return cached;
            Object result = null;
            var file = FindFile(path);
            if (type == typeof(GameObject) || type == typeof(Object) && file == null)
                result = StandIn.Placeholders.Prefab(path);
            else if (type == typeof(TextAsset) || type == typeof(Object))
                result = file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (typeof(Component).IsAssignableFrom(type))
                result = (StandIn.Placeholders.Prefab(path)).GetComponent(type);
            else if (!type.IsAbstract)
            {
                result = (Object)StandIn.World.Create(type);
                result.name = Path.GetFileName(path);
                StandIn.Placeholders.OnBlankAsset?.Invoke(result, file);
            }
            if (result != null) s_Cache[(path, type)] = result;
            return result;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var one = Load<T>(path);
            return one == null ? new T[0] : new[] { one };
        }
        public static Object[] LoadAll(string path) => LoadAll<Object>(path);
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.SetDone();
            return r;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.SetDone(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
