// Part of the player stand-in: scene "Main", the main menu, as the authored scene holds what its code relies on
// (IVMain on "/Canvas/Main Panels", the credit label under the credit button, the weather setting rows of the home panel).
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static void BuildMain()
        {
            // What the intro leaves when the player starts here: the Database, the managers and settings that its Start loads
            // (the Database persists, so none means no intro ran), the persistent scene it adds and the notice manager it makes.
            if (GameObject.FindGameObjectWithTag("Database") == null) { IntroDatabase(); Root("IntroStart", typeof(IntroStart)); }
            BuildSensorConnect();
            if (Object.FindObjectOfType<IVNoticeManager>() == null) Root("IVNoticeManager", typeof(IVNoticeManager));
            var canvas = Ui();
            SensorHeader(canvas);
            var panels = Child(canvas, "Main Panels", typeof(RectTransform));
            var main = panels.AddComponent<IVMain>();
            // Hidden until a user (not a guest) signs in, as the authored scene holds it.
            var credit = Child(panels, "CreditButton", typeof(RectTransform), typeof(Image), typeof(Button));
            credit.SetActive(false);
            var creditText = Child(credit, "CreditText", typeof(RectTransform), typeof(TextMeshProUGUI));
            main._creditButton = credit.GetComponent<Button>();
            main._creditUI = new[] { creditText.GetComponent<TMP_Text>() };

            var home = Child(panels, "Home", typeof(RectTransform), typeof(IVHome)).GetComponent<IVHome>();
            main._homePanel = home.gameObject;
            home._windSpeedOption = Option(home.gameObject, IVGameSetting.GameSettingEnum.Wind_speed);
            home._windDirectionOption = Option(home.gameObject, IVGameSetting.GameSettingEnum.Wind_direction);
            home._airPressureOption = Option(home.gameObject, IVGameSetting.GameSettingEnum.Air_pressure);
            home._humidityOption = Option(home.gameObject, IVGameSetting.GameSettingEnum.Humidity);
            home._temperatureOption = Option(home.gameObject, IVGameSetting.GameSettingEnum.Temperature);
            MainMenu(main, home);
            MainCredits(main);
            BuildAccountPage(panels, main);
        }

        /// <summary>What the intro's Start runs before its gate, once the Database is awake (it wakes first, before the menu).</summary>
        sealed class IntroStart : MonoBehaviour
        {
            void Awake()
            {
                IVManagers.Init();
                IVGameSetting.Init();
            }
        }

        /// <summary>The login popup prefab: its input templates carry the titles that their localization keys are made from.</summary>
        static void LoginPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<VELSALIO.IVLoginPopup>();
            popup._idInputTPL._title.text = "ID";
            popup._pwInputTPL._title.text = "Password";
        }

        /// <summary>A setting row bound to its key, as the authored panel (or, under a prefab, the popup) holds it.</summary>
        static IVSettingOption Option(GameObject parent, IVGameSetting.GameSettingEnum key, bool inPrefab = false)
        {
            var types = new[] { typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVSettingOption) };
            var go = inPrefab ? Placeholders.MakePrefabChild(parent, key + " Option", types) : Child(parent, key + " Option", types);
            var option = go.GetComponent<IVSettingOption>();
            option._settingKey = key;
            return option;
        }
    }
}
