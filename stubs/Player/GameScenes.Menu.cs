// Part of the player stand-in: the main menu's pieces as the authored scene "Main" and its setting popups hold them:
// the header tabs (shared by IVMain and IVHome), the home, notice, settings, account and credit containers under the home
// panel, the mode buttons with their highlight animators, the weather panel, the four mode panels (IVMainMenuPanel, each
// with the player setup of GameScenes.Hud.cs that its home button resets), the settings page (IVSettingPanel with its setting rows and the aspect-ratio popup prefab),
// and the setting editor prefab IVSettingPopup_ver2 (option template, emoji grid, club-distance rows in a column). The in-game
// setting popups (IVSettingIn...Popup and the three settings-page popups) carry IVEditSettingPopup, with their rows, back and
// quit buttons; the confirm popup that their quit opens selects its first button.
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using K = IVGameSetting.GameSettingEnum;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        /// <summary>The setting popups and the rows each holds: an in-game popup the settings that its mode's code reads, a
        /// settings sub-page those of its name.</summary>
        static readonly (string popup, K[] keys)[] s_EditSettingPopups =
        {
            ("IVSettingInDrivingRangesPopup", new[] { K.Handed, K.Camera, K.Floor, K.BallType }),
            ("IVSettingInDrivingRangesDataModePopup", new[] { K.Handed, K.Distance_unit, K.Floor }),
            ("IVSettingInPuttingPopup", new[] { K.Distance_Mode__pt, K.Distance_Min__pt, K.Distance_Max__pt, K.Distance_Fixed__pt, K.Camera, K.Handed }),
            ("IVSettingInPuttingDataModePopup", new[] { K.Distance_Mode__pt, K.Distance_Min__pt, K.Distance_Max__pt, K.Distance_Fixed__pt, K.Handed }),
            ("IVSettingInNearpinPopup", new[] { K.Distance_Mode__np, K.Distance_Min__np, K.Distance_Max__np, K.Distance_Fixed__np, K.Concede_Distance__pt, K.Camera, K.Handed }),
            ("IVSettingInNearpinDataModePopup", new[] { K.Distance_Mode__np, K.Distance_Min__np, K.Distance_Max__np, K.Distance_Fixed__np, K.Distance_unit }),
            ("IVSettingInGamePopup", new[] { K.Green_speed, K.Concede_Distance__pt, K.Distance_unit }),
            ("IVSettingInMultiPopup", new[] { K.Green_speed, K.Concede_Distance__pt, K.Distance_unit }),
            ("IVClubDistanceSettingPopup", new[] { K.Distance_by_Club }),
            ("IVEnvironmentSettingPopup", new[] { K.Green_speed, K.Floor }),
            ("IVConfigurationsSettingPopup", new[] { K.Language, K.Distance_unit, K.Speed_unit, K.Handed, K.Camera, K.Graphic_quality, K.Sound_effect, K.Background_sound, K.Swingstick_drir })
        };

        /// <summary>The club-distance rows of the setting editor, in the order of its list.</summary>
        public static readonly IVGameSetting.GameSettingEnum[] ClubRows =
        {
            IVGameSetting.GameSettingEnum.Driver, IVGameSetting.GameSettingEnum.Wood_3, IVGameSetting.GameSettingEnum.wood_4, IVGameSetting.GameSettingEnum.Wood_5,
            IVGameSetting.GameSettingEnum.Iron_4, IVGameSetting.GameSettingEnum.Iron_5, IVGameSetting.GameSettingEnum.Iron_6, IVGameSetting.GameSettingEnum.Iron_7,
            IVGameSetting.GameSettingEnum.Iron_8, IVGameSetting.GameSettingEnum.Iron_9, IVGameSetting.GameSettingEnum.Pw, IVGameSetting.GameSettingEnum.Gw,
            IVGameSetting.GameSettingEnum.Sw
        };

        static partial void RegisterMenu()
        {
            Placeholders.PrefabBuilders["Popup2/IVSettingPopup_ver2"] = SettingPopupPrefab;
            foreach (var (name, keys) in s_EditSettingPopups)
                Placeholders.PrefabBuilders["Popup2/" + name] = p => EditSettingPopupPrefab(p, keys);
            Placeholders.PrefabBuilders["Popup2/IVConfirmPopup"] = ConfirmPopupPrefab;
        }

        /// <summary>Tabs, containers, mode buttons and panels, and the settings page of the main menu.</summary>
        static void MainMenu(IVMain main, IVHome home)
        {
            var panels = main.gameObject;
            var header = Child(panels, "Header", typeof(RectTransform));
            main._header = header;
            main._homeButton = home._homeButton = Tab(header, "HomeButton");
            main._notificationButton = home._notificationButton = Tab(header, "NotificationButton");
            main._settingsButton = home._settingsButton = Tab(header, "SettingsButton");
            main._myAccountButton = home._myAccountButton = Tab(header, "MyAccountButton");
            main._logOutButton = home._logOutButton = Tab(header, "LogOutButton");
            main._ctas = home._ctas = new[] { main._homeButton, main._notificationButton, main._settingsButton, main._myAccountButton, main._logOutButton };
            main._title = Child(header, "Title", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVLocalizedText)).GetComponent<TMP_Text>();

            var homeGo = home.gameObject;
            var homeContainer = Child(homeGo, "Home Container", typeof(RectTransform));
            main._homeContainer = home._homeContainer = homeContainer;
            main._notificationContainer = home._notificationContainer = Child(homeGo, "Notification Container", typeof(RectTransform));
            main._myAccountcontainer = home._myAccountcontainer = Child(homeGo, "MyAccount Container", typeof(RectTransform));
            main._chargeCreditContainer = home._chargecontainer = Child(homeGo, "Charge Container", typeof(RectTransform));

            main._drivingRangesButton = home._drivingRangesButton = Tab(homeContainer, "DrivingRangesButton");
            main._puttingButton = home._puttingPracticeButton = Tab(homeContainer, "PuttingPracticeButton");
            main._nearpinButton = home._nearPinButton = Tab(homeContainer, "NearPinButton");
            main._gameButton = home._gameButton = Tab(homeContainer, "GameButton", typeof(IVFontGlowAnim), typeof(IVCanvasGroupAnim), typeof(IVImageChangeAnim));
            main._multiButton = home._multiButton = Tab(homeContainer, "MultiButton");
            Row(main._ctas);
            Row(main._drivingRangesButton, main._puttingButton, main._nearpinButton);
            // Game and Multi sit under the three practice buttons (their down targets follow the sign-in, IVMain.SetMainmenuButton).
            Row(main._gameButton, main._multiButton);
            Up(main._gameButton, main._drivingRangesButton);
            Up(main._multiButton, main._nearpinButton);
            home._gameButtonProgress = Child(homeContainer, "GameButtonProgress", typeof(RectTransform));
            home._gameButtonProgress.SetActive(false);
            Child(homeContainer, "Weather", typeof(RectTransform), typeof(IVAdditionalSetting));

            main._drivingRangesPanel = ModePanel(homeGo, "DrivingRanges Panel", IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE, IVConfig.LANDINGPAGE.DRIVINGRANGES_DATAMODE_SCENE);
            main._puttingPracticePanel = ModePanel(homeGo, "PuttingPractice Panel", IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE, IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE);
            main._nearPinPanel = ModePanel(homeGo, "NearPin Panel", IVConfig.LANDINGPAGE.NEARPIN_SCENE, IVConfig.LANDINGPAGE.NEARPIN_DATAMODE_SCENE);
            main._gamePanel = ModePanel(homeGo, "Game Panel", IVConfig.LANDINGPAGE.GAME_SCENE, IVConfig.LANDINGPAGE.MULTI_SCENE);
            // The game panel's course container holds the rows of the course halves (front and back nine).
            var courses = main._gamePanel.GetComponent<IVGamePlayerPanel>()._courseContainer;
            Option(courses, IVGameSetting.GameSettingEnum.CourseList1);
            Option(courses, IVGameSetting.GameSettingEnum.CourseList2);
            home._firstSelect_dr = main._drivingRangesPanel.GetComponent<IVMainMenuPanel>()._graphicModeButton;
            home._firstSelect_pt = main._puttingPracticePanel.GetComponent<IVMainMenuPanel>()._graphicModeButton;
            home._firstSelect_np = main._nearPinPanel.GetComponent<IVMainMenuPanel>()._graphicModeButton;
            home._firstSelect_game = main._gamePanel.GetComponent<IVMainMenuPanel>()._graphicModeButton;

            // The settings page: IVSettingPanel sits under the home panel (it reads IVHome from its parent).
            var settings = Child(homeGo, "Settings Container", typeof(RectTransform), typeof(IVSettingPanel));
            main._settingsContainer = home._settingsContainer = settings;
            // Its buttons stand in a column: the three sub-pages, the aspect ratio, the tutorial, then the ball-type row.
            var panel = settings.GetComponent<IVSettingPanel>();
            panel._clubDistanceButton = Tab(settings, "ClubDistanceButton");
            panel._environmentButton = Tab(settings, "EnvironmentButton");
            panel._configurationsButton = Tab(settings, "ConfigurationsButton");
            main._firstSelect_Setting = panel._clubDistanceButton;
            panel._aspecRatioButton = Tab(settings, "AspectRatioButton");
            panel._tutorialButton = Tab(settings, "TutorialButton");
            panel._aspectRatioSettingPopupPrefab = Placeholders.MakePrefab("IVAspectRatioSettingPopup", typeof(IVAspectRatioSettingPopup));
            var ballType = Option(settings, IVGameSetting.GameSettingEnum.BallType).GetComponent<Button>();
            ballType.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            panel._ballTypeSetting = ballType.gameObject;
            Column(panel._clubDistanceButton, panel._environmentButton, panel._configurationsButton, panel._aspecRatioButton, panel._tutorialButton, ballType);
        }

        static void Up(Button button, Button up)
        {
            var nav = button.navigation;
            nav.selectOnUp = up;
            button.navigation = nav;
        }

        /// <summary>Buttons one under another: up and down lead to the neighbours.</summary>
        static void Column(params Button[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                var nav = buttons[i].navigation;
                nav.selectOnUp = i > 0 ? buttons[i - 1] : null;
                nav.selectOnDown = i < buttons.Length - 1 ? buttons[i + 1] : null;
                buttons[i].navigation = nav;
            }
        }

        /// <summary>A setting popup (IVEditSettingPopup) with its rows in the content of its scroll view, one layer per row; the
        /// first row is selected at opening.</summary>
        static void EditSettingPopupPrefab(GameObject prefab, IVGameSetting.GameSettingEnum[] keys)
        {
            var popup = prefab.AddComponent<IVEditSettingPopup>();
            var content = Placeholders.MakePrefabChild(prefab, "Content", typeof(RectTransform));
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 100f * keys.Length);
            popup._itemContainerRect = content.GetComponent<RectTransform>();
            popup._stepCount = 1;
            var rows = new Button[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                rows[i] = Option(content, keys[i], inPrefab: true).GetComponent<Button>();
                Placeholders.Complete(rows[i].gameObject);
                rows[i].navigation = new Navigation { mode = Navigation.Mode.Explicit };
                var rect = rows[i].GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(0f, -100f * i);
                popup._settingOptionsLayers.Add(new IVEditSettingPopup.SettingOptionsLayer
                {
                    parentRect = rect,
                    settingOptionList = new System.Collections.Generic.List<GameObject> { rows[i].gameObject }
                });
            }
            Column(rows);
            popup.m_firstSelectedObject = rows[0].gameObject;
            // Its back and quit buttons are buttons and nothing else (the popup asks the selected object whether it is a row).
            popup._backbutton = PrefabButton(prefab, "BackButton");
            popup._quitbutton = PrefabButton(prefab, "QuitButton");
        }

        /// <summary>A button of a prefab as authored: an image and a button, holding no other component.</summary>
        static Button PrefabButton(GameObject prefab, string name)
        {
            var go = Placeholders.MakePrefabChild(prefab, name, typeof(RectTransform), typeof(Image), typeof(Button));
            Placeholders.Complete(go);
            return go.GetComponent<Button>();
        }

        /// <summary>The confirm popup (the quit question of the setting popups, among others): its buttons are buttons and
        /// nothing else, and its first button (No, or the single OK) is selected at opening.</summary>
        static void ConfirmPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<VELSALIO.IVConfirmPopup>();
            foreach (var button in new[] { popup._leftButton, popup._rightButton, popup._buttonEtc })
                Placeholders.Complete(button.gameObject);
            Object.DestroyImmediate(popup.m_firstSelectedObject);
            popup.m_firstSelectedObject = popup._leftButton.gameObject;
        }

        /// <summary>A header tab or menu button: a button with the canvas group that the menu dims.</summary>
        static Button Tab(GameObject parent, string name, params System.Type[] more)
        {
            var go = Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(CanvasGroup));
            foreach (var t in more) go.AddComponent(t);
            var button = go.GetComponent<Button>();
            button.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            return button;
        }

        /// <summary>A reference the authored prefab leaves empty ("None"): a destroyed object, which Unity's checks take for
        /// null and which is no null reference for the placeholder filler to replace.</summary>
        static GameObject None()
        {
            var none = new GameObject("None");
            Object.DestroyImmediate(none);
            return none;
        }

        /// <summary>Buttons side by side: left and right lead to the neighbours.</summary>
        static void Row(params Button[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                var nav = buttons[i].navigation;
                nav.selectOnLeft = i > 0 ? buttons[i - 1] : null;
                nav.selectOnRight = i < buttons.Length - 1 ? buttons[i + 1] : null;
                buttons[i].navigation = nav;
            }
        }

        /// <summary>A mode panel (hidden until its home button opens it) with its home, graphic-mode and data-mode buttons.</summary>
        static GameObject ModePanel(GameObject parent, string name, IVConfig.LANDINGPAGE page, IVConfig.LANDINGPAGE dataPage)
        {
            var go = Child(parent, name, typeof(RectTransform), typeof(IVMainMenuPanel));
            GamePlayerPanel(go);
            var menu = go.GetComponent<IVMainMenuPanel>();
            menu._landingpage = page;
            menu._datamodepage = dataPage;
            menu._homeButton = Tab(go, "HomeButton");
            menu._graphicModeButton = Tab(go, "GraphicModeButton");
            menu._dataModeButton = Tab(go, "DataModeButton");
            menu._titleText = Child(go, "Title", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVLocalizedText)).GetComponent<TMP_Text>();
            go.SetActive(false);
            return go;
        }

        /// <summary>The setting editor: an option row template (toggle with a localized label), the emoji grid
        /// (button / frame / icon named after its sprite) and one club-distance row per club under a scroll view.</summary>
        static void SettingPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<IVSettingPopup_ver2>();
            // Left empty in the prefab: Set selects the first item of the container that it shows.
            popup.m_firstSelectedObject = None();
            // The selectable controls hold only their own components (the up and down buttons are buttons).
            foreach (var hold in new[] { popup._upButton, popup._downButton })
            {
                hold.gameObject.AddComponent<Button>();
                Placeholders.Complete(hold.gameObject);
            }

            var radio = Placeholders.MakePrefabChild(prefab, "RadioButton", typeof(RectTransform), typeof(Toggle), typeof(IVSelectData));
            var label = Placeholders.MakePrefabChild(radio, "Item Label", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVLocalizedText));
            Placeholders.Complete(radio);
            var select = radio.GetComponent<IVSelectData>();
            select._toggle = radio.GetComponent<Toggle>();
            select._title = label.GetComponent<TMP_Text>();
            radio.SetActive(false);
            popup._radioButton = select;

            var emoji = Placeholders.MakePrefabChild(popup._emojiContainer, "Content", typeof(RectTransform));
            popup._emojiContent = emoji;
            for (int i = 1; i <= 6; i++)
            {
                var button = Placeholders.MakePrefabChild(emoji, "Emoji " + i, typeof(RectTransform), typeof(Image), typeof(Button));
                Placeholders.Complete(button);
                button.GetComponent<Button>().navigation = new Navigation { mode = Navigation.Mode.Explicit };
                var frame = Placeholders.MakePrefabChild(button, "Frame", typeof(RectTransform));
                var icon = Placeholders.MakePrefabChild(frame, "Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                icon.sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
                icon.sprite.name = "Animal" + i;
            }

            var view = Placeholders.MakePrefabChild(popup._dbcContainer, "Scroll View", typeof(RectTransform), typeof(ScrollRect));
            var content = Placeholders.MakePrefabChild(view, "Content", typeof(RectTransform));
            popup._dbcScrollRectObject = content;
            popup._clubItems = new IVClubSettingButtonAnim[ClubRows.Length];
            for (int i = 0; i < ClubRows.Length; i++)
            {
                var row = Placeholders.MakePrefabChild(content, ClubRows[i].ToString(), typeof(RectTransform), typeof(Button), typeof(IVClubSettingButtonAnim));
                Placeholders.Complete(row);
                // One row under another from the top of the list, 100 high as the editor's scroll expects: the remote's Up and
                // Down find the neighbours.
                row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50f - 100f * i);
                var item = row.GetComponent<IVClubSettingButtonAnim>();
                item._club = ClubRows[i];
                item._valueText = Placeholders.MakePrefabChild(row, "Value", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
                popup._clubItems[i] = item;
            }
            popup._dbcfirstSelect = popup._clubItems[0].gameObject;
        }
    }
}
