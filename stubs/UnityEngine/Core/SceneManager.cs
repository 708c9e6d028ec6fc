// Stand-in for Unity's SceneManagement: scenes are not files here. The player stand-in registers a builder per scene name
// (StandIn.Scenes.Register); loading a scene runs its builder, single loads destroy what is not DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(string name) { m_Data = new SceneData { name = name, loaded = true }; }
        internal Scene(SceneData d) { m_Data = d; }
        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public int handle => m_Data?.GetHashCode() ?? 0;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            return World.Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null && g.m_Scene.m_Data == d).ToArray();
        }
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    internal sealed class SceneData { public string name; public bool loaded; }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static SceneData s_Active;
        internal static Scene? s_BuildingScene;
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public bool unload; public int framesLeft; }
        static readonly List<Pending> s_Pending = new List<Pending>();

        /// <summary>
        /// Unity also raises sceneUnloaded and activeSceneChanged; this stub raises only
        /// sceneLoaded.
        /// </summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneData Untitled()
        {
            if (s_Active == null) { s_Active = new SceneData { name = "", loaded = true }; s_Loaded.Add(s_Active); }
            return s_Active;
        }

        public static Scene GetActiveScene() => new Scene(Untitled());
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded) return false;
            s_Active = scene.m_Data;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // A scene counts as in the build settings here when a builder is registered under its
            // name with Scenes.Register.
            if (!Scenes.Has(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings"); return; }
            s_Pending.Add(new Pending { name = sceneName, mode = mode, op = new AsyncOperation(), framesLeft = 0 });
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Scenes.Has(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings"); return null; }
            var op = new AsyncOperation();
            // Unity's async load takes as many frames as the loading needs; this stub always takes
            // three frame ends: progress becomes 0.45, then 0.9, and the third ProcessPending
            // loads the scene, unless allowSceneActivation is false.
            s_Pending.Add(new Pending { name = sceneName, mode = mode, op = op, framesLeft = 2 });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(s_Loaded.FirstOrDefault(s => s.name == sceneName));
        static AsyncOperation Unload(SceneData d)
        {
            if (d == null || s_Loaded.Count <= 1) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { name = d.name, unload = true, op = op });
            return op;
        }

        /// <summary>Called by the frame loop at the end of each frame: applies pending loads and unloads.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.unload)
                {
                    s_Pending.Remove(p);
                    var d = s_Loaded.FirstOrDefault(s => s.name == p.name);
                    if (d != null) UnloadNow(d);
                    p.op.SetDone();
                    continue;
                }
                if (p.framesLeft > 0) { p.framesLeft--; p.op.progress = 0.9f * (2 - p.framesLeft) / 2f; continue; }
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                s_Pending.Remove(p);
                LoadNow(p.name, p.mode);
                p.op.SetDone();
            }
        }

        static void UnloadNow(SceneData d)
        {
            World.DestroyAll(g => g.m_Scene.m_Data == d);
            d.loaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d) s_Active = s_Loaded.FirstOrDefault();
        }

        internal static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var d in s_Loaded.ToArray()) UnloadNow(d);
            var data = new SceneData { name = name, loaded = true };
            s_Loaded.Add(data);
            var scene = new Scene(data);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            var prev = s_BuildingScene;
            s_BuildingScene = scene;
            World.BeginDefer();
            try { Scenes.Build(name); foreach (var r in scene.GetRootGameObjects()) Placeholders.MarkAuthored(r); }
            catch (Exception ex) { Messages.Report(ex, null); }
            finally { s_BuildingScene = prev; }
            World.EndDefer();
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        internal static void ResetAll()
        {
            s_Loaded.Clear(); s_Active = null; s_Pending.Clear(); s_BuildingScene = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Stand-in-only: the table of scene builders (name to the code that makes its root objects and components).</summary>
    public static class Scenes
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static readonly List<string> Names = new List<string>();

        public static void Register(string name, Action builder)
        {
            if (!s_Builders.ContainsKey(name)) Names.Add(name);
            s_Builders[name] = builder;
        }
        public static bool Has(string name) => name != null && s_Builders.ContainsKey(name);
        internal static void Build(string name) => s_Builders[name]();

        /// <summary>Loads a scene now (as the player does for its first scene), running Awake and OnEnable of its objects.</summary>
        public static SceneManagement.Scene Load(string name, SceneManagement.LoadSceneMode mode = SceneManagement.LoadSceneMode.Single) => SceneManagement.SceneManager.LoadNow(name, mode);
    }
}
