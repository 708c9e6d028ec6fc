// Stand-in for the Unity player (the host program): it starts the stand-in web server and the virtual sensor, points the
// game's hosts at this machine, sets the persistent-data folder, registers a builder for each scene that the game loads
// by name and loads the first scene. Scenes are not files here: each builder makes the root objects that the game's code
// finds by name, path and tag, and the component that runs the scene; the rest are placeholders (see the engine stand-in).
using System;
using System.IO;
using StandIn.Sensor;
using StandIn.Server;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace StandIn.Player
{
    public static class Host
    {
        public static WebServer Server { get; private set; }
        /// <summary>The data the player ships for the stand-in server (config, notices, localization, assets, catalogue).</summary>
        public static string DataFolder => Path.Combine(AppContext.BaseDirectory, "PlayerData");

        /// <summary>Starts the server and the sensor, sets the host settings and registers the scenes.</summary>
        public static void Start(string persistentDataPath)
        {
            Frames.PersistentDataPath = persistentDataPath;
            Application.version = "1.1.0"; // the Windows player's version, not older than the server's config names
            if (Server == null)
            {
                Server = new WebServer();
                Server.Start();
                Server.MapHosts();
                LoadData(Server);
            }
            string b = Server.BaseAddress;
            IVConfig.WWW_HOST = b;
            IVConfig.IV_LOCALIZATION_CSV_URL = b + "common/Localization.csv";
            IVConfig.IV_MAP_CDN_ROOT = b + "live/AssetData/maps/games/";
            IVConfig.IV_ASSET_DATA_DOWNLOAD_URL_ROOT = b + "live/";
            IVConfig.IV_MAP_LOCAL_ROOT = b + "Storage/live/AssetData/maps/games/";
            IVConfig.IV_ASSET_DATA_DOWNLOAD_LOCAL_ROOT = b + "Storage/live/";
            AddressableContent.Root = Path.Combine(DataFolder, "Addressables");
            VirtualSensor.Reset();
            VirtualSensor.AddDevice("DRANOFEN_SN0001AB", "00:11:22:33:44:55", -55);
            VirtualSensor.SetSerial("SN0001");
            VirtualSensor.SetFirmware("1.0.0", "1.0.0");
            GameScenes.Register();
        }

        /// <summary>Stops the server; the next start makes a new one as it ships (accounts, wallets and files anew).</summary>
        public static void StopServer()
        {
            Server?.Stop();
            Server = null;
        }

        static void LoadData(WebServer server)
        {
            var csv = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization_lorrovex.csv");
            if (File.Exists(csv)) server.PutFile("/common/Localization.csv", File.ReadAllBytes(csv));
            if (!Directory.Exists(DataFolder)) return;
            var files = Path.Combine(DataFolder, "Server");
            if (Directory.Exists(files)) server.ServeDirectory("/", files);
            var config = Path.Combine(DataFolder, "config.json");
            if (File.Exists(config)) server.SetConfig(File.ReadAllText(config));
            var notices = Path.Combine(DataFolder, "notices.json");
            if (File.Exists(notices)) server.SetNotices(null, File.ReadAllText(notices));
        }
    }

    public static class Program
    {
        static readonly System.Collections.Generic.Dictionary<int, string> s_Seen = new System.Collections.Generic.Dictionary<int, string>();

        /// <summary>Writes each popup that the game opens under its modal-window root, with its texts, to the console.</summary>
        static void LogNewPopups()
        {
            foreach (var root in GameObject.FindGameObjectsWithTag(IVConfig.TAG_MODAL_WINDOWS))
                foreach (Transform popup in root.transform)
                {
                    if (!popup.gameObject.activeInHierarchy) continue;
                    var texts = new System.Collections.Generic.List<string>();
                    foreach (var t in popup.GetComponentsInChildren<TMP_Text>())
                        if (!string.IsNullOrEmpty(t.text)) texts.Add(t.text);
                    string shown = string.Join(" | ", texts);
                    if (s_Seen.TryGetValue(popup.GetInstanceID(), out var before) && before == shown) continue;
                    s_Seen[popup.GetInstanceID()] = shown;
                    Debug.Log($"[Player] popup {popup.name}: {shown}");
                }
        }

        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Intro";
            float seconds = args.Length > 1 && float.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : float.PositiveInfinity;
            bool stop = false;
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop = true; };
            // Where Unity's Linux player keeps it (~/.config/unity3d/<company>/<product>).
            var persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Company", "Program");
            Host.Start(persistent);
            if (!Scenes.Has(scene)) { Console.Error.WriteLine("No scene named " + scene); return 2; }
            Debug.Log($"[Player] server {Host.Server.BaseAddress}, data {persistent}, scene {scene}");
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (sc, mode) => Debug.Log($"[Player] scene {sc.name} loaded ({mode})");
            Frames.FrameEnd += LogNewPopups;
            Scenes.Load(scene);
            float end = Time.time + seconds;
            while (!stop && !Frames.QuitRequested && Time.time < end) Frames.Step();
            if (!Frames.QuitRequested) Application.Quit();
            Host.Server.Stop();
            Debug.Log("[Player] stopped at " + Time.time.ToString("F1") + " s");
            return 0;
        }
    }
}
