// Part of the player stand-in: the account popups as their authored prefabs hold what the code relies on (the titles of
// the input templates, from which their localization keys are made; one terms button and toggle row per language in the
// sign-up popup; the nickname popup's bad-word list), the account page and greeting of the main menu, and the Database
// object that the intro leaves for the main menu when the player starts there.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VELSALIO;
using VELSALIO.Model;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        /// <summary>The words the nickname popup refuses, one a line (lower case, as the popup compares them).</summary>
        public const string BadWords = "admin\r\nbadword\r\nidiot\r\nstupid";

        static partial void RegisterAccounts()
        {
            Placeholders.PrefabBuilders["Popup2/IVSignupPopup"] = go =>
            {
                var p = go.GetComponent<IVSignupPopup>();
                Titles(p._idInputTPL, "ID", p._pwInputTPL, "Password", p._pwconfirmInputTPL, "PasswordConfirm", p._emailInputTPL, "Email");
                // One terms button pair and toggle row per language, in the order of IVLocalizationManager.Language.
                int n = System.Enum.GetValues(typeof(IVLocalizationManager.Language)).Length;
                p._termsButtons1 = new Button[n];
                p._termsButtons2 = new Button[n];
                p._termsToggleUI = new GameObject[n];
                for (int i = 0; i < n; i++)
                {
                    var row = Placeholders.MakePrefabChild(go, "TermsToggle" + i, typeof(RectTransform));
                    row.SetActive(false);
                    p._termsToggleUI[i] = row;
                    p._termsButtons1[i] = Placeholders.MakePrefabChild(row, "TermsButton", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                    p._termsButtons2[i] = Placeholders.MakePrefabChild(row, "PrivacyButton", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                }
                // The sign-up button stays dimmed until the agreement toggle is on.
                var group = p._signupButton.GetComponent<CanvasGroup>();
                group.interactable = false;
                group.alpha = 0.8f;
                p._toggle1.isOn = false;
                // Its buttons and toggle are those and nothing else (the popup asks the selected object whether it is an input field).
                foreach (var control in new Selectable[] { p._signupButton, p._loginButton, p._backButton, p._toggle1 }.Concat(p._termsButtons1).Concat(p._termsButtons2))
                    Placeholders.Complete(control.gameObject);
            };
            Placeholders.PrefabBuilders["Popup2/IVFindIDPopup"] = go => Titles(go.GetComponent<IVFindIDPopup>()._emailInputTPL, "Email");
            Placeholders.PrefabBuilders["Popup2/IVFindPWPopup"] = go =>
            {
                var p = go.GetComponent<IVFindPWPopup>();
                Titles(p._idInputTPL, "ID", p._emailInputTPL, "Email");
            };
            Placeholders.PrefabBuilders["Popup/IVChangePasswordPopup"] = go =>
            {
                var p = go.GetComponent<IVChangePasswordPopup>();
                Titles(Get(p, "_currentPWInput"), "Password", Get(p, "_newPWInput"), "NewPassword", Get(p, "_newPWInput2"), "PasswordConfirm");
            };
            Placeholders.PrefabBuilders["Popup/IVChangeNicknamePopup"] = go =>
            {
                var p = go.GetComponent<IVChangeNicknamePopup>();
                Titles(Get(p, "_input"), "Nickname");
                Set(p, "_badwords", new TextAsset(BadWords) { name = "badwords" });
            };
            Placeholders.PrefabBuilders["Popup/IVChangeEmailPopup"] = go =>
            {
                var p = go.GetComponent<IVChangeEmailPopup>();
                Titles(Get(p, "_currentPWInput"), "Password", Get(p, "_currentEmailInput"), "CurrentEmail", Get(p, "_newEmailInput"), "NewEmail");
            };
        }

        /// <summary>The account page in the main menu's account container and the greeting in its header (called by BuildMain).</summary>
        static void BuildAccountPage(GameObject panels, IVMain main)
        {
            if (main._myAccountcontainer == null) main._myAccountcontainer = Child(panels, "MyAccount Container", typeof(RectTransform));
            if (main._header == null) main._header = Child(panels, "Header", typeof(RectTransform));
            var page = Child(main._myAccountcontainer, "MyAccount", typeof(RectTransform));
            var settings = page.AddComponent<IVUsersettings>();
            Set(settings, "_ivHome", main._homePanel.GetComponent<IVHome>());
            // The rank, point and play-time rows: one section and its value text each.
            string[] sections = { "_rankText", "_rankYearlyText", "_rankMonthlyText", "_pointText", "_playTimeText" };
            var groups = new CanvasGroup[sections.Length];
            var texts = new TMP_Text[sections.Length];
            for (int i = 0; i < sections.Length; i++)
            {
                var row = Child(page, sections[i].TrimStart('_') + "Section", typeof(RectTransform), typeof(CanvasGroup));
                groups[i] = row.GetComponent<CanvasGroup>();
                texts[i] = Child(row, "Value", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
                Set(settings, sections[i], texts[i]);
            }
            Set(settings, "_sectionButtons", groups);
            Set(settings, "_sectionTexts", texts);

            var hello = Child(main._header, "HelloUser", typeof(RectTransform), typeof(IVHelloUserUI));
            Set(hello.GetComponent<IVHelloUserUI>(), "_rt", hello.GetComponent<RectTransform>());
            Set(hello.GetComponent<IVHelloUserUI>(), "_text", Child(hello, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
        }

        /// <summary>
        /// The Database object that the intro makes and that stays through every later scene; made here as the intro
        /// would have left it when the player starts at the main menu (the sign-in writes the settings into it).
        /// </summary>
        static void IntroDatabase() => Object.Instantiate(DatabasePrefab()).name = "Database";

        /// <summary>The intro's Database prefab: IVDatabase, tagged, with its SimpleSQL manager.</summary>
        static GameObject DatabasePrefab()
        {
            var prefab = Placeholders.MakePrefab("Database", typeof(IVDatabase));
            prefab.tag = "Database";
            Placeholders.MakePrefabChild(prefab, "SimpleSQL", typeof(SimpleSQL.SimpleSQLManager));
            return prefab;
        }

        static IVInputfieldTemplate Get(object popup, string field)
        {
            for (var t = popup.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) return (IVInputfieldTemplate)f.GetValue(popup);
            }
            throw new System.MissingFieldException(popup.GetType().Name, field);
        }

        /// <summary>Sets the title of each input template (pairs of template and title).</summary>
        static void Titles(params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2) ((IVInputfieldTemplate)pairs[i])._title.text = (string)pairs[i + 1];
        }
    }
}
