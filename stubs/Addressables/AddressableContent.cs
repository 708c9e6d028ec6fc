// Stand-in control of the Addressables stand-in for the player and tests: where its assets come from. Text assets
// are read from files under Root (a key names a file, with or without its extension, or a folder whose files are
// all the key's text assets); any other asset comes from the builders registered under a key. Loaded assets are
// kept per key and type and given again to later loads, as Unity gives the same asset while it is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class AddressableContent
    {
        private static readonly object s_Lock = new object();
        private static readonly List<(string key, Type type, Func<UnityEngine.Object> build)> s_Builders =
            new List<(string, Type, Func<UnityEngine.Object>)>();
        private static readonly Dictionary<(string key, Type type, bool single), List<object>> s_Loaded =
            new Dictionary<(string, Type, bool), List<object>>();

        /// <summary>The folder that text assets are read from; null (the default) serves no files.</summary>
        public static string Root { get; set; }

        /// <summary>Adds an asset under a key (a single address or a label: each call adds one more asset). The builder
        /// runs when the key is first loaded; a GameObject it builds is used as a prefab (the game instantiates it).</summary>
        public static void Register<T>(string key, Func<T> build) where T : UnityEngine.Object
        {
            lock (s_Lock)
            {
                s_Builders.Add((key, typeof(T), () => build()));
                s_Loaded.Keys.Where(k => k.key == key).ToList().ForEach(k => s_Loaded.Remove(k));
            }
        }

        /// <summary>Forgets the registered builders, the loaded assets and the loads not yet completed (Root stays).</summary>
        public static void Reset()
        {
            lock (s_Lock)
            {
                s_Builders.Clear();
                s_Loaded.Clear();
            }
            UnityEngine.ResourceManagement.AsyncOperations.NextFrame.Clear();
        }

        internal static List<object> Load(string key, Type type, bool single)
        {
            lock (s_Lock)
            {
                if (s_Loaded.TryGetValue((key, type, single), out var cached)
                    && cached.All(a => !(a is UnityEngine.Object o) || o != null))
                    return cached;

                var assets = new List<object>();
                foreach (var builder in s_Builders.Where(b => b.key == key && type.IsAssignableFrom(b.type)))
                {
                    var asset = builder.build();
                    if (asset != null) assets.Add(asset);
                    if (single && assets.Count > 0) break;
                }
                if (assets.Count == 0 && type.IsAssignableFrom(typeof(TextAsset)))
                    foreach (string file in Files(key, single))
                    {
                        var text = new TextAsset(File.ReadAllBytes(file));
                        text.name = Path.GetFileNameWithoutExtension(file);
                        assets.Add(text);
                    }
                if (assets.Count > 0) s_Loaded[(key, type, single)] = assets;
                return assets;
            }
        }

        private static IEnumerable<string> Files(string key, bool single)
        {
            if (string.IsNullOrEmpty(Root) || string.IsNullOrEmpty(key) || !Directory.Exists(Root)) return Enumerable.Empty<string>();
            string path = Path.Combine(Root, key);
            if (!single && Directory.Exists(path))
                return Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal);
            if (File.Exists(path)) return new[] { path };
            string folder = Path.GetDirectoryName(path);
            if (!Directory.Exists(folder)) return Enumerable.Empty<string>();
            string match = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return match == null ? Enumerable.Empty<string>() : new[] { match };
        }
    }
}
