// Part of the player stand-in: a builder for each scene that the game loads by name. Each makes the root objects that
// the game's code finds by name, path and tag ("/Canvas" with "Modal Windows" and "Main Panels", an EventSystem, a main
// camera, the system objects) and the component that runs the scene; every other reference is a placeholder.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        public static readonly string[] Names =
        {
            "Intro", "DRANOFENConnect", "Main", "LoadingScene", "DrivingRange", "DrivingRangeDataMode",
            "Mode_Putting", "PuttingDataMode", "Mode_NearPin", "NearPinDataMode", "Game", "Multi"
        };

        public static void Register()
        {
            Placeholders.PrefabBuilders["Popup2/IVLoginPopup"] = LoginPopupPrefab;
            RegisterAccounts(); RegisterCredits(); RegisterSensor(); RegisterModes(); RegisterModeTools(); RegisterGame(); RegisterMenu(); RegisterHud();
            Scenes.Register("Intro", () =>
            {
                Ui();
                var intro = Root("Intro", typeof(IVIntro));
                Set(intro.GetComponent<IVIntro>(), "Database", DatabasePrefab());
                // The validator and the intro share one error channel asset; the validator's progress text is localized.
                var channel = ScriptableObject.CreateInstance<IVErrorEventChannelSO>();
                var validator = Child(intro, "Validator", typeof(IVAssetDataValidator)).GetComponent<IVAssetDataValidator>();
                Set(validator, "_validatorErrorChannel", channel);
                Set(validator, "_progressMessage", Child(intro, "Progress", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI), typeof(IVLocalizedText)).GetComponent<TMPro.TMP_Text>());
                Set(intro.GetComponent<IVIntro>(), "_validator", validator);
                Set(intro.GetComponent<IVIntro>(), "_validatorErrorChannel", channel);
            });
            Scenes.Register("DRANOFENConnect", BuildSensorConnect);
            Scenes.Register("Main", BuildMain);
            Scenes.Register("LoadingScene", BuildLoading);
            Scenes.Register("DrivingRange", BuildDrivingRange);
            Scenes.Register("DrivingRangeDataMode", () => BuildDataMode("DrivingRangeDataModeSystem", typeof(IVDrivingRangesDataModeSystem)));
            Scenes.Register("Mode_Putting", BuildPutting);
            Scenes.Register("PuttingDataMode", () => BuildDataMode("PuttingDataModeSystem", typeof(IVPuttingDataModeSystem)));
            Scenes.Register("Mode_NearPin", BuildNearPin);
            Scenes.Register("NearPinDataMode", () => BuildDataMode("NearPinDataModeSystem", typeof(IVNearPinDataModeSystem)));
            Scenes.Register("Game", BuildGame);
            Scenes.Register("Multi", BuildGame);
        }

        // Each part of the player registers the prefabs and scene details that its code relies on (GameScenes.<Part>.cs).
        static partial void RegisterAccounts();
        static partial void RegisterCredits();
        static partial void RegisterSensor();
        static partial void RegisterModes();
        static partial void RegisterModeTools();
        static partial void RegisterGame();
        static partial void RegisterMenu();
        static partial void RegisterHud();

        /// <summary>The canvas with its modal-window root, and the EventSystem, as every scene of the game holds them.</summary>
        public static GameObject Ui()
        {
            Camera3D();
            var canvas = Root("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.tag = IVConfig.TAG_CANVAS;
            Child(canvas, "Modal Windows", typeof(RectTransform)).tag = IVConfig.TAG_MODAL_WINDOWS;
            Root("EventSystem", typeof(EventSystem)).tag = "EventSystem";
            return canvas;
        }

        static void Camera3D() => Root("Main Camera", typeof(Camera)).tag = "MainCamera";

        public static GameObject Root(string name, params Type[] components) => new GameObject(name, components);

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Missing art is a blank placeholder: a black JPEG of the given size, made at run time.</summary>
        public static byte[] BlankJpeg(int width, int height)
        {
            using var stream = new System.IO.MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(new byte[width * height * 3], width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 90);
            return stream.ToArray();
        }

        /// <summary>Sets a serialized field, as the authored scene would have held it.</summary>
        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
