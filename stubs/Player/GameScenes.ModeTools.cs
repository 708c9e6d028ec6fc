// Part of the player stand-in: what the mode tools rely on as the authored project holds them: the loading scene, the one
// "loading error" channel asset that every scene's error publishers and the loading screen reference, the session popup's
// two logos, and what each practice scene holds besides its mode (the menu button, the shot logger, the test-mode panel and
// the in-game sensor icons).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        /// <summary>The loading-error channel asset: one asset, referenced by every scene that raises or shows a loading error.</summary>
        public static IVErrorEventChannelSO LoadingErrorChannel { get; private set; }

        static partial void RegisterModeTools()
        {
            LoadingErrorChannel = ScriptableObject.CreateInstance<IVErrorEventChannelSO>();
            LoadingErrorChannel.name = "LoadingErrorChannel";
            SceneManager.sceneLoaded += (scene, mode) => ShareLoadingErrorChannel(scene);
            // The session popup shows the save logo (0) or the load logo (1).
            Placeholders.PrefabBuilders["Popup2/IVSessionPopup"] = p => Set(p.GetComponent<IVSessionPopup>(), "_logos",
                new[] { "Save", "Load" }.Select(n => { var s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero); s.name = n; return s; }).ToArray());
        }

        /// <summary>What a practice scene holds besides its mode: the menu button that opens the game menu (IVPuttingMainPanel),
        /// the shot logger of the session report, the test-mode panel, and the in-game icons of the sensor's battery and link.</summary>
        static void PracticeTools(GameObject canvas)
        {
            Child(canvas, "MenuButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVPuttingMainPanel));
            Root("ShotLogger", typeof(IVShotLogger));
            TestModePanel(canvas);
            Child(canvas, "BatteryInGame", typeof(RectTransform), typeof(IVBatteryInGameUI));
            Child(canvas, "BluetoothInGame", typeof(RectTransform), typeof(IVBluetoothUIGame));
        }

        static void BuildLoading()
        {
            Ui();
            var loading = Root("LoadingSystem", typeof(IVLoadingSystem)).GetComponent<IVLoadingSystem>();
            Set(loading, "_loadingErrorChennel", LoadingErrorChannel);
        }

        /// <summary>Points each loading-error channel field of a loaded scene's components at the shared asset.</summary>
        static void ShareLoadingErrorChannel(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects())
                foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
                    for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                        foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                            if (f.FieldType == typeof(IVErrorEventChannelSO) && f.Name.StartsWith("_loadingErr")
                                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                                f.SetValue(c, LoadingErrorChannel);
        }

        /// <summary>The test-mode panel ("Test Mode UI") of a practice scene: IVTestMode with its five input fields, hidden.</summary>
        static void TestModePanel(GameObject canvas)
        {
            var panel = Child(canvas, "Test Mode UI", typeof(RectTransform), typeof(CanvasGroup), typeof(IVTestMode));
            panel.GetComponent<CanvasGroup>().alpha = 0;
            var mode = panel.GetComponent<IVTestMode>();
            mode._speedInput = Child(panel, "Speed", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            mode._spinInput = Child(panel, "Spin", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            mode._spinAxisInput = Child(panel, "SpinAxis", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            mode._directionInput = Child(panel, "Direction", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            mode._angleInput = Child(panel, "Angle", typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        }
    }
}
