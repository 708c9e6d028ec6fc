// Part of the player stand-in: the launch sensor's part of the authored scenes and prefabs. Scene "DRANOFENConnect" (loaded
// additively by the intro) holds the sensor link, the shot manager, the remote-input manager, the aiming-stick detector
// (which opens the calibration popup on a stable stick reading) and the game manager (its sleep timer), kept across scene
// loads; the main menu's header holds the Bluetooth button and the battery icon; the sensor list's rows go into a UI
// container in a scroll view; the firmware popup's slider runs 0-100 and its progress bar and done message start hidden.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static partial void RegisterSensor()
        {
            Placeholders.PrefabBuilders["Popup2/IVFirmwarePopup"] = FirmwarePopupPrefab;
            Placeholders.PrefabBuilders["Popup2/IVBluetoothPopup"] = BluetoothPopupPrefab;
        }

        /// <summary>The sensor list: the rows' container is a UI object in a scroll view.</summary>
        static void BluetoothPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<IVBluetoothPopup>();
            var view = Placeholders.MakePrefabChild(prefab, "Scroll View", typeof(RectTransform), typeof(ScrollRect));
            popup._container = popup._container.gameObject.AddComponent<RectTransform>();
            popup._container.SetParent(view.transform, false);
        }

        static void BuildSensorConnect()
        {
            // One of each for the process: a singleton that the game already made (its Instance) is not made twice.
            foreach (var type in new[] { typeof(DRANOFENConnector), typeof(IVShotManager), typeof(IVInputManager), typeof(IVAimStickDetector), typeof(IVGameManager) })
                if (Object.FindObjectOfType(type) == null) Object.DontDestroyOnLoad(Root(type.Name, type));
        }

        /// <summary>The Bluetooth button and the battery icon of the main menu's header.</summary>
        static void SensorHeader(GameObject canvas)
        {
            var header = Child(canvas, "Header", typeof(RectTransform));
            Child(header, "Bluetooth", typeof(RectTransform), typeof(IVBluetoothUI));
            Child(header, "Battery", typeof(RectTransform), typeof(IVBatteryUI));
        }

        static void FirmwarePopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<IVFirmwarePopup>();
            popup._progress.minValue = 0;
            popup._progress.maxValue = 100;
            popup._progress.gameObject.SetActive(false);
            popup._progressUI.SetActive(false);
        }
    }
}
