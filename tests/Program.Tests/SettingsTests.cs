using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using StandIn.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using VELSALIO;
using VELSALIO.Model;
using Xunit;
using Key = IVGameSetting.GameSettingEnum;

namespace Program.Tests
{
    /// <summary>The settings store, the settings page and its editors, and localization, as the main menu opens them.</summary>
    public class SettingsTests : GameTest
    {
        static IVSettingOption Row(Key key) => UnityEngine.Object.FindObjectsOfType<IVSettingOption>().First(o => o._settingKey == key);

        /// <summary>Clicks the settings page's row of the key and answers the editor it opens.</summary>
        static IVSettingPopup_ver2 Edit(IVMain main, Key key)
        {
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            Row(key).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            return UnityEngine.Object.FindObjectsOfType<IVSettingPopup_ver2>().Single();
        }

        static void Remote(IVInputManager.Event key)
        {
            SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(key);
            Frames.RunFor(0.3f); // the input manager pauses 0.2 s after each key but Left and Right
        }

        /// <summary>Waits for an answer of the stand-in server: frames paced to the wall clock, so the game time does not run out first.</summary>
        static void AwaitServer(Func<bool> condition, string what)
        {
            Frames.Paced = true;
            try { RunUntil(condition, 10f, what); }
            finally { Frames.Paced = false; }
        }

        static string SignIn()
        {
            string name = "s" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Host.Server.AddUser(name, "password1", name + "@mail.test");
            var login = Find<IVLoginPopup>();
            foreach (var (field, text) in new[] { (login._idInputTPL, name), (login._pwInputTPL, "password1") })
            {
                field._inputField.text = text;
                field._inputField.onEndEdit.Invoke(text);
            }
            login._loginButton.onClick.Invoke();
            AwaitServer(() => Me.Instance.IsLogin, "the sign-in");
            Frames.Step(5);
            return name;
        }

        [Fact]
        public void SettingsAreRaisedAndReadBackAfterARestart()
        {
            Scenes.Load("Intro");
            Frames.Step(5);
            var raised = new List<Key>();
            IVGameSetting.GameSettingDelegate listen = (key, value) => raised.Add(key);
            IVGameSetting._gameSettingDelegate += listen;
            try
            {
                IVUtil.SetGameSetting(Key.Tee, 2);
                IVUtil.SetGameSetting(Key.Slant, 3);
                IVUtil.SetGameSetting(Key.Club_mode__pt, 1);
                IVUtil.SetGameSetting(Key.Wind_speed, 3f);
                IVUtil.SetGameSetting(Key.Wind_direction, 45.5f);
                IVUtil.SetGameSetting(Key.Emoji__p2, "Animal5");
            }
            finally { IVGameSetting._gameSettingDelegate -= listen; }
            Assert.Equal(new[] { Key.Tee, Key.Slant, Key.Club_mode__pt, Key.Wind_speed, Key.Wind_direction, Key.Emoji__p2 }, raised);

            // A restart: a new world on the same persistent data; the intro's IVGameSetting.Init reads every value back.
            Frames.Reset();
            Frames.Paced = false;
            Host.Start(DataPath);
            Scenes.Load("Intro");
            Frames.Step(5);
            Assert.Equal(2, IVUtil.GetGameSetting(Key.Tee));
            Assert.Equal(3, IVUtil.GetGameSetting(Key.Slant));
            Assert.Equal(1, IVUtil.GetGameSetting(Key.Club_mode__pt));
            Assert.Equal(3f, IVUtil.GetGameSetting(Key.Wind_speed));
            Assert.Equal(45.5f, IVUtil.GetGameSetting(Key.Wind_direction));
            Assert.Equal("Animal5", IVUtil.GetGameSetting(Key.Emoji__p2));
        }

        [Fact]
        public void UpDownEditorStepsWithinItsListAndSavesToProfileAndDatabase()
        {
            var main = OpenMainMenu();
            string name = SignIn();
            IVUtil.SetGameSetting(Key.Distance_unit, 0);
            var popup = Edit(main, Key.Green_speed);
            Assert.True(popup._updownContainer.activeSelf);
            Assert.Equal("2.4", popup._dataValue.text);

            // Held, the up button repeats every 0.25 s; it stops at the list's end.
            ExecuteEvents.Execute(popup._upButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Frames.RunFor(0.6f);
            ExecuteEvents.Execute(popup._upButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Assert.Equal("3.0", popup._dataValue.text);
            for (int i = 0; i < 5; i++) popup._upButton.onClick.Invoke();
            Assert.Equal("3.9", popup._dataValue.text);
            popup._downButton.onClick.Invoke();
            Assert.Equal(0, IVUtil.GetGameSetting(Key.Green_speed));

            popup._updownSaveButton.onClick.Invoke();
            Frames.Step(3);
            Assert.Equal(4, IVUtil.GetGameSetting(Key.Green_speed));
            Assert.Equal(4, Me.Instance.Settings.greenSpeed);
            Assert.Equal("4", SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager.QueryGeneric("SELECT GreenSpeed FROM DorvoRixDB WHERE ID = ?", name).rows[0][0].ToString());
            Assert.Equal("3.6", Row(Key.Green_speed)._valueText.text);
            Assert.Null(Find<IVSettingPopup_ver2>());
        }

        [Fact]
        public void LanguageOptionTranslatesTheMenuSavesAndRefetchesNotices()
        {
            var main = OpenMainMenu();
            var popup = Edit(main, Key.Language);
            Assert.True(popup._selectContainer.activeSelf);
            var options = popup._toggleGroup.GetComponentsInChildren<IVSelectData>();
            Assert.Equal(new[] { "English", "Korean", "Japanese", "Vietnamese" }, options.Select(o => o._title.text));
            Assert.True(options[0]._toggle.isOn);
            Assert.Equal("Settings", main._title.text);
            int before = Host.Server.GetRequestLog().Count;

            options[2]._toggle.isOn = true;
            Frames.Step(3);
            Assert.Equal(2, IVUtil.GetGameSetting(Key.Language));
            Assert.Equal(2, PlayerPrefs.GetInt("Language"));
            Assert.Equal(IVLocalizationManager.Language.japanese, IVLocalizationManager.Instance.CurrentLanguage);
            Assert.Equal("設定", main._title.text);
            AwaitServer(() => Host.Server.GetRequestLog().Skip(before).Any(r => r.Path.Contains("notice") && r.Fields.TryGetValue("lang", out var l) && l == "jp"), "the notices in Japanese");
        }

        [Fact]
        public void ClubDistancesChangeWithTheRemoteWithinTheirRangeAndSaveOnSelect()
        {
            var main = OpenMainMenu();
            var popup = Edit(main, Key.Distance_by_Club);
            Frames.Step(10);
            var driver = popup._clubItems[0];
            Assert.Equal("200", driver._valueText.text);
            Assert.Equal(driver.gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.True(IVMain._remoteflag_DistanceByClub);

            Remote(IVInputManager.Event.Right);
            Assert.Equal("210", driver._valueText.text);
            for (int i = 0; i < 22; i++) Remote(IVInputManager.Event.Left);
            Assert.Equal("10", driver._valueText.text);
            Assert.Equal(200, IVUtil.GetGameSetting(Key.Driver));

            Remote(IVInputManager.Event.Select);
            Assert.False(IVMain._remoteflag_DistanceByClub);
            Assert.Equal(10, IVUtil.GetGameSetting(Key.Driver));
            Assert.StartsWith("10_190_180", (string)IVUtil.GetGameSetting(Key.Distance_by_Club));
        }

        [Fact]
        public void EmojiGridNavigatesInTwoColumnsAndStoresTheChosenIcon()
        {
            var main = OpenMainMenu();
            var popup = Edit(main, Key.Emoji__p1);
            var buttons = popup._emojiContent.GetComponentsInChildren<UnityEngine.UI.Button>();
            Assert.Equal(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
            Remote(IVInputManager.Event.Down);
            Assert.Equal(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
            Remote(IVInputManager.Event.Up);
            Assert.Equal(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
            Remote(IVInputManager.Event.Right);
            Remote(IVInputManager.Event.Select);
            Assert.Equal("Animal2", IVUtil.GetGameSetting(Key.Emoji__p1));
            Assert.Equal("Animal2", Row(Key.Emoji__p1)._valueText.text);
            Assert.Null(Find<IVSettingPopup_ver2>());
        }

        [Fact]
        public void CourseListEditorOffersTheCourseListsAndSwapsTheTwoChoices()
        {
            // The test's own catalogue (the player's data is not shipped with the tests).
            AddressableContent.Reset();
            AddressableContent.Register("GolfCourseThumbnailAtlas", () => (UnityEngine.U2D.SpriteAtlas)Activator.CreateInstance(typeof(UnityEngine.U2D.SpriteAtlas), true));
            AddressableContent.Register("golf_course", () => new TextAsset(
                "cnum,anum,gcnum,country,area,golfcourse,holes,length,level_c,level_g,par,distance,thumbnail,valid,rating,key,folder,light,courselist\n" +
                "0,0,1,Testland,North,Test Hills,18,1080,1,1,3/3/54,60/60/1080,tst_thumb,T,4.5,TST,test/,50_-30_0,OUT/IN/EAST\n"));
            try { CourseLists(); }
            finally { AddressableContent.Reset(); }
        }

        static void CourseLists()
        {
            OpenMainMenu();
            RunUntil(() => IVUtil.CourseInfoDownloadSucess, 10f, "the course catalogue");
            var course = IVUtil._golfcourse_dic.First(c => c.Value.courselist.Contains('/'));
            IVUtil.SetGameSetting(Key.Course, course.Key);
            IVUtil._courselistNum1 = 0;
            IVUtil._courselistNum2 = 1;

            IVUtil.ShowSettingPopup(Key.CourseList1);
            Frames.Step(2);
            var popup = Find<IVSettingPopup_ver2>();
            var options = popup._courselistGroup.GetComponentsInChildren<IVSelectData>();
            var lists = course.Value.courselist.Split('/');
            Assert.Equal(lists, options.Select(o => o._title.text));
            Assert.True(options[0]._toggle.isOn);
            options[1]._toggle.isOn = true;
            Frames.Step(2);
            Assert.Equal((1, 0), (IVUtil._courselistNum1, IVUtil._courselistNum2));
            Assert.Equal(string.Join("/", lists), IVUtil.GetGameSetting(Key.CourseList1));
            Assert.Equal(string.Join("/", lists), IVUtil.GetGameSetting(Key.CourseList2));
        }

        [Fact]
        public void SettingsPageShowsVersionsOpensTheAspectRatioEditorAndTakesTheTestCode()
        {
            var main = OpenMainMenu();
            (IVConfig.CONNECTED_DEVICE_MMI_VERSION, IVConfig.CONNECTED_DEVICE_LM_VERSION) = ("2.1.0", "");
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            var page = main._settingsContainer.GetComponent<IVSettingPanel>();
            Assert.Equal("APP Version " + Application.version, page._appVersionText.text);
            Assert.Equal((true, "MMI Version 2.1.0", false), (page._mmiVersionText.enabled, page._mmiVersionText.text, page._lmVersionText.enabled));

            page._aspecRatioButton.onClick.Invoke();
            Frames.Step(2);
            var aspect = Find<IVAspectRatioSettingPopup>();
            Assert.Equal(IVUtil.aspectRatioTexts[0], aspect._aspectRatioText.text);
            aspect._aspectRatioSlider.value = 7;
            Assert.Equal("1 : 1", aspect._aspectRatioText.text);
            float width = Camera.main.rect.width;
            aspect._aspectRatioButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal(7, IVUtil.GetGameSetting(Key.AspectRatio));
            Assert.True(Camera.main.rect.width < width);
            Assert.Null(Find<IVAspectRatioSettingPopup>());

            try
            {
                foreach (var k in new[] { KeyCode.V, KeyCode.E, KeyCode.L, KeyCode.S, KeyCode.A, KeyCode.L, KeyCode.I, KeyCode.O, KeyCode.Alpha5, KeyCode.Alpha2, KeyCode.Alpha2 })
                {
                    Frames.PressKey(k);
                    Frames.Step(2);
                }
                Assert.True(IVConfig.TEST_MODE);
            }
            finally { IVConfig.TEST_MODE = false; }
        }

        [Fact]
        public void LocalizationComesFromTheServerOrItsCacheInEachLanguageWithTheVariable()
        {
            var csv = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization_lorrovex.csv"));
            try
            {
                Host.Server.PutFile("/common/Localization.csv", csv + "Test.Score,Score [x],점수 [x],スコア [x],Điểm [x]\n");
                var text = GameScenes.Child(GameScenes.Ui(), "Text", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVLocalizedText)).GetComponent<IVLocalizedText>();
                AwaitServer(() => IVUtil.Localize("Test.Score") == "Score [x]", "the downloaded table");
                text.UpdateLocalizeKey("Test.Score");
                text.UpdateValue("3");
                var shown = new List<string>();
                foreach (IVLocalizationManager.Language language in Enum.GetValues(typeof(IVLocalizationManager.Language)))
                {
                    IVLocalizationManager.Instance.ChangeLanguage(language);
                    Frames.Step(2);
                    shown.Add(text.text);
                }
                Assert.Equal(new[] { "Score 3", "점수 3", "スコア 3", "Điểm 3" }, shown);

                // Without the server's table, the cached copy is read at the next start.
                Host.Server.RemoveFile("/common/Localization.csv");
                Frames.Reset();
                Host.Start(DataPath);
                GameScenes.Ui();
                AwaitServer(() => IVUtil.Localize("Test.Score") == "Score [x]", "the cached table");
            }
            finally { Host.Server.PutFile("/common/Localization.csv", csv); }
        }

        [Fact]
        public void WeatherPanelRollsTheWindIntoTheSettingsAndFollowsTheSpeedUnit()
        {
            OpenMainMenu();
            var weather = Find<IVAdditionalSetting>();
            float speed = (float)IVUtil.GetGameSetting(Key.Wind_speed);
            float direction = (float)IVUtil.GetGameSetting(Key.Wind_direction);
            Assert.InRange(speed, 1f, 5f);
            Assert.InRange(direction, 0f, 360f);
            Assert.Equal(speed.ToString("N1") + "m/s", weather._windSpeedText.text);
            Assert.Equal(new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW", "N" }[(int)((direction + 22.5f) / 45f)], weather._windDirText.text);
            IVUtil.SetGameSetting(Key.Speed_unit, 1);
            Assert.Equal((speed * 3600 / 1000 / 1.60934f).ToString("N1") + "mph", weather._windSpeedText.text);
        }

        [Fact]
        public void InGameSettingsPopupNamesTheModeMarksTheMenuAndGoesHomeOnQuit()
        {
            Scenes.Load("Intro");
            Frames.Step(5);
            Scenes.Load("DrivingRange");
            Frames.Step(5);
            var menu = new List<object>();
            IVGameData.GameDataDelegate listen = (key, value) => { if (key == IVGameData.GameDataEnum.GameMenu) menu.Add(value); };
            IVGameData._gameDataDelegate += listen;
            try
            {
                bool closed = false;
                IVUtil.ShowSettingInGamePopup(() => closed = true);
                Frames.Step(3);
                var popup = Find<IVEditSettingPopup>();
                Assert.Equal("Driving range", popup._titleText.text);
                Assert.False(popup._creditObject.activeSelf);
                popup._backbutton.onClick.Invoke();
                Frames.Step(3);
                Assert.True(closed);
                Assert.Equal(new object[] { 1, 0 }, menu);

                IVUtil.ShowSettingInGamePopup();
                Frames.Step(3);
                Find<IVEditSettingPopup>()._quitbutton.onClick.Invoke();
                Frames.Step(2);
                var confirm = Find<IVConfirmPopup>();
                Assert.Equal("Popup.GoMain", confirm._titleText.GetComponent<IVLocalizedText>().LocalizationKey);
                confirm._rightButton.onClick.Invoke();
                RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main", 10f, "the main menu");
            }
            finally { IVGameData._gameDataDelegate -= listen; }
        }
    }
}
