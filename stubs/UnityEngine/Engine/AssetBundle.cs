// Stand-in for Unity's UnityEngine.AssetBundle: LoadFromFile gives null when the file is absent; a bundle loaded
// from an existing file answers LoadAsset with the same stand-in object Resources.Load gives for that name
// (the bundle's contents are not read), or a blank asset of the asked type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();

        AssetBundle() { }

        public string path { get; private set; }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            lock (s_loaded) return s_loaded.ToArray();
        }

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);

        /// <summary>
        /// crc and offset are ignored, so only the path matters here, whereas Unity checks the
        /// bundle against a nonzero crc and begins reading the file at offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string full = Path.GetFullPath(path);
            lock (s_loaded)
            {
                foreach (AssetBundle b in s_loaded)
                    if (b.path == full)
                    {
                        Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                        return null;
                    }
                AssetBundle bundle = new AssetBundle { path = full, name = Path.GetFileName(path) };
                s_loaded.Add(bundle);
                return bundle;
            }
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.");
            Object asset = Resources.Load(name, type);
            if (asset != null) return asset;
            if (type == typeof(Object) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(name);
            return asset;
        }

        /// <summary>
        /// unloadAllLoadedObjects is ignored and no loaded asset is destroyed, whereas Unity, when
        /// given true, also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (s_loaded) s_loaded.Remove(this);
        }
    }
}
