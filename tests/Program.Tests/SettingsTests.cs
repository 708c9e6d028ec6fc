using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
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
        /// <summary>
        /// Searches every IVSettingOption in the scene, not just the open popup, and takes the
        /// first with the key; First throws when no such row is shown.
        /// </summary>
        static IVSettingOption Row(Key key) => UnityEngine.Object.FindObjectsOfType<IVSettingOption>().First(o => o._settingKey == key);

        static IVSettingPanel Page(IVMain main) => main._settingsContainer.GetComponent<IVSettingPanel>();

        /// <summary>Opens the settings tab and the sub-page of the button; returns its popup.</summary>
        static IVEditSettingPopup SubPage(IVMain main, Func<IVSettingPanel, UnityEngine.UI.Button> button)
        {
            // Both clicks are followed by two frames; Find then returns whichever
            // IVEditSettingPopup is open, or null.
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            button(Page(main)).onClick.Invoke();
            Frames.Step(2);
            return Find<IVEditSettingPopup>();
        }

        /// <summary>Clicks the row of the key in the open setting popup and returns the editor it opens.</summary>
        static IVSettingPopup_ver2 Edit(Key key)
        {
            Row(key).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            return Find<IVSettingPopup_ver2>();
        }

        /// <summary>Waits for an answer of the stand-in server: frames paced to the wall clock, so the game time does not run out first.</summary>
        static void NoMissingTexts(Component root) =>
            Assert.DoesNotContain(root.GetComponentsInChildren<TMP_Text>(), t => t.text != null && t.text.Contains("No Key"));

        [Fact]
        public void SettingsAreRaisedAndReadBackAfterARestart()
        {
            Scenes.Load("Intro");
            Frames.Step(5);
            var raised = new List<Key>();
            IVGameSetting.GameSettingDelegate listen = (key, value) => raised.Add(key);
            // The listener is removed in finally, so a failing assert leaves no handler on the
            // static delegate for later tests.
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
            // Six writes raise six events, one for each key and in call order, covering int, float
            // and string values.
            Assert.Equal(new[] { Key.Tee, Key.Slant, Key.Club_mode__pt, Key.Wind_speed, Key.Wind_direction, Key.Emoji__p2 }, raised);

            // A restart: a new world on the same persistent data; the intro's IVGameSetting.Init reads every value back.
            Frames.Reset();
            // A fresh world on the same DataPath, so only what the store persisted can bring the
            // values back. Assert.Equal compares boxed values, so each key must come back as the
            // type it was written with, e.g. 45.5f as a float.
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
        public void SettingsPageOpensItsSubPagesWhoseRowsChangeTheirSettings()
        {
            var main = OpenMainMenu();
            // The weather panel is taken now so that its wind text can be checked after the speed
            // unit changes.
            var weather = Find<IVAdditionalSetting>();
            // Each sub-page button with the keys of its rows in display order. The comparison is
            // exact, so adding, removing or reordering a row must be mirrored here.
            var expected = new (Func<IVSettingPanel, UnityEngine.UI.Button> button, Key[] keys)[]
            {
                (p => p._clubDistanceButton, new[] { Key.Distance_by_Club }),
                (p => p._environmentButton, new[] { Key.Green_speed, Key.Floor }),
                (p => p._configurationsButton, new[] { Key.Language, Key.Distance_unit, Key.Speed_unit, Key.Handed, Key.Camera, Key.Graphic_quality,
                    Key.Sound_effect, Key.Background_sound, Key.Swingstick_drir }),
            };
            foreach (var (button, keys) in expected)
            {
                var popup = SubPage(main, button);
                Assert.Equal(keys, popup.GetComponentsInChildren<IVSettingOption>().Select(o => o._settingKey));
                // No label on a sub-page may read "No Key".
                NoMissingTexts(popup);
                // Back must remove the popup entirely so that the next SubPage call finds the new
                // one.
                popup._backbutton.onClick.Invoke();
                Frames.Step(2);
                Assert.Null(Find<IVEditSettingPopup>());
            }

            // A row opens its editor; the option chosen there is the setting, which the row and the weather panel show.
            float speed = (float)IVUtil.GetGameSetting(Key.Wind_speed);
            // Speed unit option 1 is mph. The toggle alone applies it, and the weather panel
            // follows.
            SubPage(main, p => p._configurationsButton);
            var editor = Edit(Key.Speed_unit);
            Assert.True(editor._selectContainer.activeSelf);
            editor._toggleGroup.GetComponentsInChildren<IVSelectData>()[1]._toggle.isOn = true;
            Frames.Step(3);
            Assert.Equal(1, IVUtil.GetGameSetting(Key.Speed_unit));
            // Wind is stored in m/s: multiplying by 3600 and dividing by 1000 gives km/h, and
            // dividing by 1.60934 gives mph. For 3 m/s that is 10.8 km/h, then 6.71 mph, shown as
            // "6.7mph".
            Assert.Equal((speed * 3600 / 1000 / 1.60934f).ToString("N1") + "mph", weather._windSpeedText.text);
        }

        [Fact]
        public void UpDownEditorStepsWithinItsListAndSavesToProfileAndDatabase()
        {
            var main = OpenMainMenu();
            // A new signed-in account, so that saving has a profile and a database row to write
            // to.
            string name = User.NewAccount();
            User.SignIn(name);
            SubPage(main, p => p._environmentButton);
            var popup = Edit(Key.Green_speed);
            Assert.True(popup._updownContainer.activeSelf);
            // The editor starts at 2.4, and the values asserted below fit a list 2.4, 2.7, 3.0,
            // 3.3, 3.6, 3.9 stored by index 0 to 5.
            Assert.Equal("2.4", popup._dataValue.text);

            // Held, the up button repeats every 0.25 s; it stops at the list's end.
            ExecuteEvents.Execute(popup._upButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            // The 0.6 s hold moves two entries, from 2.4 to 3.0. Five clicks then go to 3.3, 3.6
            // and 3.9 and stay at 3.9, and one Down gives 3.6.
            Frames.RunFor(0.6f);
            ExecuteEvents.Execute(popup._upButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Assert.Equal("3.0", popup._dataValue.text);
            for (int i = 0; i < 5; i++) popup._upButton.onClick.Invoke();
            Assert.Equal("3.9", popup._dataValue.text);
            popup._downButton.onClick.Invoke();
            // Until Save, the stepping lives only in the editor; the stored setting is still index
            // 0.
            Assert.Equal(0, IVUtil.GetGameSetting(Key.Green_speed));

            popup._updownSaveButton.onClick.Invoke();
            Frames.Step(3);
            // Save writes index 4, shown as 3.6, to the store, the signed-in profile and the
            // GreenSpeed column of the account's database row. The row then reads 3.6 and the
            // editor closes.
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
            SubPage(main, p => p._configurationsButton);
            var popup = Edit(Key.Language);
            Assert.True(popup._selectContainer.activeSelf);
            var options = popup._toggleGroup.GetComponentsInChildren<IVSelectData>();
            // The option index is the stored value, as Japanese at index 2 storing 2 shows below.
            Assert.Equal(new[] { "English", "Korean", "Japanese", "Vietnamese" }, options.Select(o => o._title.text));
            Assert.True(options[0]._toggle.isOn);
            Assert.Equal("Settings", main._title.text);
            // Requests made before the switch are skipped, so that only a refetch caused by it
            // counts.
            int before = Host.Server.GetRequestLog().Count;

            options[2]._toggle.isOn = true;
            Frames.Step(3);
            // One toggle updates the setting, the "Language" PlayerPrefs key and the localization
            // manager. The header and the rows of the open page are re-read in the new language at
            // once.
            Assert.Equal(2, IVUtil.GetGameSetting(Key.Language));
            Assert.Equal(2, PlayerPrefs.GetInt("Language"));
            Assert.Equal(IVLocalizationManager.Language.japanese, IVLocalizationManager.Instance.CurrentLanguage);
            Assert.Equal("設定", main._title.text);
            Assert.Equal("言語", Row(Key.Language)._nameText.text);
            // The notice request carries the code "jp" for Japanese; the wait allows up to 10 s
            // for it.
            Wait(() => Host.Server.GetRequestLog().Skip(before).Any(r => r.Path.Contains("notice") && r.Fields.TryGetValue("lang", out var l) && l == "jp"), "the notices in Japanese", 10f);
        }

        [Fact]
        public void ClubDistancesChangeWithTheRemoteWithinTheirRangeAndReachTheProfile()
        {
            var main = OpenMainMenu();
            string name = User.NewAccount();
            User.SignIn(name);
            User.SkipTutorialAndPair();
            SubPage(main, p => p._clubDistanceButton);
            var popup = Edit(Key.Distance_by_Club);
            // Ten frames let the club list build and select its first item before it is read.
            Frames.Step(10);
            var driver = popup._clubItems[0];
            Assert.Equal("200", driver._valueText.text);
            Assert.Equal(driver.gameObject, EventSystem.current.currentSelectedGameObject);
            // The remote flag is up while this editor is open and drops on Select.
            Assert.True(IVMain._remoteflag_DistanceByClub);

            // Right adds 10 and Left takes 10 away, with 10 as the floor. From 210, twenty presses
            // reach 10 and the last two hold there.
            User.Remote(IVInputManager.Event.Right);
            Assert.Equal("210", driver._valueText.text);
            for (int i = 0; i < 22; i++) User.Remote(IVInputManager.Event.Left);
            Assert.Equal("10", driver._valueText.text);
            // The stored Driver value stays 200 until Select commits the edit.
            Assert.Equal(200, IVUtil.GetGameSetting(Key.Driver));

            User.Remote(IVInputManager.Event.Down);
            Assert.Equal(popup._clubItems[1].gameObject, EventSystem.current.currentSelectedGameObject);
            User.Remote(IVInputManager.Event.Up);
            Assert.Equal(driver.gameObject, EventSystem.current.currentSelectedGameObject);
            // Select commits: the flag drops, Driver becomes 10, and Distance_by_Club is rebuilt
            // as underscore-joined distances with the driver first and the other clubs unchanged.
            User.Remote(IVInputManager.Event.Select);
            Assert.False(IVMain._remoteflag_DistanceByClub);
            Assert.Equal(10, IVUtil.GetGameSetting(Key.Driver));
            Assert.StartsWith("10_190_180", (string)IVUtil.GetGameSetting(Key.Distance_by_Club));
            // As on the account page, the distances are the profile's: the server keeps them for the next sign-in.
            Wait(() => Host.Server.GetUser(name).Settings.Contains("\"distance_by_club\":\"10_190_180"), "the profile", 10f);
        }

        [Fact]
        public void EmojiGridNavigatesInTwoColumnsAndTheChosenIconReachesTheProfile()
        {
            var main = OpenMainMenu();
            string name = User.NewAccount();
            User.SignIn(name);
            User.SkipTutorialAndPair();
            main._myAccountButton.onClick.Invoke();
            Frames.Step(2);
            User.Private<UnityEngine.UI.Button>(Find<IVUsersettings>(), "_editEmojiButton").onClick.Invoke();
            Frames.Step(2);
            var popup = Find<IVSettingPopup_ver2>();
            // The icons form a two-column grid: Down from the first selects the third, Up returns,
            // and Right then Select picks the second icon, Animal2.
            var buttons = popup._emojiContent.GetComponentsInChildren<UnityEngine.UI.Button>();
            Assert.Equal(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
            User.Remote(IVInputManager.Event.Down);
            Assert.Equal(buttons[2].gameObject, EventSystem.current.currentSelectedGameObject);
            User.Remote(IVInputManager.Event.Up);
            Assert.Equal(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);
            User.Remote(IVInputManager.Event.Right);
            User.Remote(IVInputManager.Event.Select);
            // The choice lands in the setting, in Me.Instance and, after a wait, in the server's
            // profile; the editor closes on Select.
            Assert.Equal("Animal2", IVUtil.GetGameSetting(Key.Emoji__p1));
            Assert.Equal("Animal2", Me.Instance.Emoji);
            Assert.Null(Find<IVSettingPopup_ver2>());
            Wait(() => Host.Server.GetUser(name).Emoji == "Animal2", "the profile", 10f);
        }

        [Fact]
        public void CourseHalvesEditorIsReachedFromTheGamePanelAndSwapsTheTwoChoices()
        {
            var main = OpenMainMenu();
            User.SignIn(User.NewAccount());
            var home = main._homePanel.GetComponent<IVHome>();
            // The course catalogue download is awaited before the game button is pressed.
            RunUntil(() => IVUtil.CourseInfoDownloadSucess, 10f, "the course catalogue");
            home._gameButton.onClick.Invoke();
            Frames.Step(2);
            var panel = main._gamePanel.GetComponent<IVGamePlayerPanel>();
            panel._onCourseSelect.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal("0_0_1", IVUtil.GetGameSetting(Key.Course));
            // The default course setting selects both halves in order, 0 then 1.
            Assert.Equal((0, 1), (IVUtil._courselistNum1, IVUtil._courselistNum2));

            var popup = Edit(Key.CourseList1);
            var options = popup._courselistGroup.GetComponentsInChildren<IVSelectData>();
            Assert.Equal(new[] { "OUT", "IN" }, options.Select(o => o._title.text));
            Assert.True(options[0]._toggle.isOn);
            // Picking IN for the first half swaps the pair to (1, 0), with the second half taking
            // the other choice. Both CourseList keys then answer the same combined text.
            options[1]._toggle.isOn = true;
            Frames.Step(2);
            Assert.Equal((1, 0), (IVUtil._courselistNum1, IVUtil._courselistNum2));
            Assert.Equal("OUT/IN", IVUtil.GetGameSetting(Key.CourseList1));
            Assert.Equal("OUT/IN", IVUtil.GetGameSetting(Key.CourseList2));
        }

        [Fact]
        public void SettingsPageShowsVersionsOpensTheAspectRatioEditorAndTakesTheTestCode()
        {
            var main = OpenMainMenu();
            (IVConfig.CONNECTED_DEVICE_MMI_VERSION, IVConfig.CONNECTED_DEVICE_LM_VERSION) = ("2.1.0", "");
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            var page = Page(main);
            Assert.Equal("APP Version 1.1.0", page._appVersionText.text);
            // With an empty LM version its text is disabled, while the MMI text shows the version
            // set just before.
            Assert.Equal((true, "MMI Version 2.1.0", false), (page._mmiVersionText.enabled, page._mmiVersionText.text, page._lmVersionText.enabled));

            page._aspecRatioButton.onClick.Invoke();
            Frames.Step(2);
            var aspect = Find<IVAspectRatioSettingPopup>();
            // The popup opens on the first ratio text. Moving the slider to 7 updates the label at
            // once, but the setting and the camera change only on the apply button.
            Assert.Equal(IVUtil.aspectRatioTexts[0], aspect._aspectRatioText.text);
            aspect._aspectRatioSlider.value = 7;
            Assert.Equal("1 : 1", aspect._aspectRatioText.text);
            // The width is taken before applying, to show that ratio 7, 1 : 1, narrows the camera
            // viewport.
            float width = Camera.main.rect.width;
            aspect._aspectRatioButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal(7, IVUtil.GetGameSetting(Key.AspectRatio));
            Assert.True(Camera.main.rect.width < width);
            Assert.Null(Find<IVAspectRatioSettingPopup>());

            try
            {
                // Typing this eleven-key sequence, with two frames per key, turns TEST_MODE on.
                // The finally block turns it off again because the flag is static and would carry
                // into later tests.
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
        public void LocalizationComesFromTheServerOrItsCache()
        {
            var csv = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization_lorrovex.csv"));
            Host.Server.PutFile("/common/Localization.csv", csv.Replace("Scene.Main.Header.Settings.Title,Settings,", "Scene.Main.Header.Settings.Title,Preferences,"));
            var main = OpenMainMenu();
            main._settingsButton.onClick.Invoke();
            Wait(() => main._title.text == "Preferences", "the downloaded table", 10f);

            // Without the server's table, the cached copy is read at the next start.
            Host.Server.RemoveFile("/common/Localization.csv");
            // With the file gone, a restart on the same DataPath still shows Preferences. The
            // download was therefore cached there and is read when the server has none.
            Frames.Reset();
            Host.Start(DataPath);
            main = OpenMainMenu();
            main._settingsButton.onClick.Invoke();
            Wait(() => main._title.text == "Preferences", "the cached table", 10f);
        }

        [Fact]
        public void LocalizationReadsATableWithARowNotYetInEveryLanguage()
        {
            var csv = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization_lorrovex.csv"));
            // A row added before its Vietnamese text: key, English, Korean, Japanese.
            Host.Server.PutFile("/common/Localization.csv", csv.Replace("Common.OK,", "Common.New,New,새,新\nCommon.OK,"));
            // The inserted row has four cells, one fewer than the others. The header still
            // localizes, so the short row does not stop the table from loading.
            var main = OpenMainMenu();
            main._settingsButton.onClick.Invoke();
            Wait(() => main._title.text == "Settings", "the downloaded table", 10f);
        }

        [Fact]
        public void WeatherPanelRollsTheWind()
        {
            OpenMainMenu();
            var weather = Find<IVAdditionalSetting>();
            float speed = (float)IVUtil.GetGameSetting(Key.Wind_speed);
            float direction = (float)IVUtil.GetGameSetting(Key.Wind_direction);
            // The wind is rolled at start, within 1 to 5 m/s and 0 to 360 degrees.
            Assert.InRange(speed, 1f, 5f);
            Assert.InRange(direction, 0f, 360f);
            Assert.Equal(speed.ToString("N1") + "m/s", weather._windSpeedText.text);
            // The compass label is picked by the sector index (direction + 22.5) / 45, truncated.
            // For 350 degrees this gives 8.27, so index 8, which is N again; that is why N appears
            // twice.
            Assert.Equal(new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW", "N" }[(int)((direction + 22.5f) / 45f)], weather._windDirText.text);
        }

        [Fact]
        public void InGameSettingsPopupOpensOnTheMenuKeyChangesItsRowsAndGoesHomeOnQuit()
        {
            var main = OpenMainMenu();
            User.SignIn(User.NewAccount());
            User.SkipTutorialAndPair();
            main._homePanel.GetComponent<IVHome>()._drivingRangesButton.onClick.Invoke();
            Frames.Step(2);
            main._drivingRangesPanel.GetComponent<IVMainMenuPanel>()._graphicModeButton.onClick.Invoke();
            RunUntil(() => SceneManager.GetSceneByName("DrivingRange").isLoaded, 20f, "the driving range");
            // The loading screen stays until the sensor answers its charge request.
            StandIn.Sensor.VirtualSensor.InjectMessage(0x11, 6, 0, 1);
            GameTest.Wait(() => !SceneManager.GetSceneByName("LoadingScene").isLoaded, "the loading screen to close");
            Frames.Step(10);
            var menu = new List<object>();
            // Collects every GameMenu value published while the in-game popup opens and closes.
            IVGameData.GameDataDelegate listen = (key, value) => { if (key == IVGameData.GameDataEnum.GameMenu) menu.Add(value); };
            IVGameData._gameDataDelegate += listen;
            try
            {
                // The remote's Menu key opens the in-game settings popup for the current mode,
                // which has its own four rows.
                User.Remote(IVInputManager.Event.Menu);
                var popup = Find<IVEditSettingPopup>();
                Assert.Equal("Driving range", popup._titleText.text);
                Assert.Equal(new[] { Key.Handed, Key.Camera, Key.Floor, Key.BallType }, popup.GetComponentsInChildren<IVSettingOption>().Select(o => o._settingKey));
                NoMissingTexts(popup);
                var editor = Edit(Key.Handed);
                // Option 1 of Handed is left-handed, and the row text follows the choice.
                editor._toggleGroup.GetComponentsInChildren<IVSelectData>()[1]._toggle.isOn = true;
                Frames.Step(3);
                Assert.Equal(1, IVUtil.GetGameSetting(Key.Handed));
                Assert.Equal("Left-handed", Row(Key.Handed)._valueText.text);

                popup._backbutton.onClick.Invoke();
                Frames.Step(3);
                Assert.Null(Find<IVEditSettingPopup>());
                // Opening the popup published 1 and closing it published 0, in that order.
                Assert.Equal(new object[] { 1, 0 }, menu);

                User.Remote(IVInputManager.Event.Menu);
                var settings = Find<IVEditSettingPopup>();
                settings._quitbutton.onClick.Invoke();
                Frames.Step(2);
                // The question selects No; No leaves the quit button selected, and Select on it asks again (no setting editor opens).
                User.Remote(IVInputManager.Event.Select);
                // The confirmation starts on No. The first Select answers No and returns focus to
                // the quit button, and the second Select asks again instead of opening an editor.
                Assert.Equal(settings._quitbutton.gameObject, EventSystem.current.currentSelectedGameObject);
                User.Remote(IVInputManager.Event.Select);
                Assert.Null(Find<IVSettingPopup_ver2>());
                var confirm = Find<IVConfirmPopup>();
                // The question is identified by its localization key, so the check holds in any
                // language; the right button accepts it and loads Main.
                Assert.Equal("Popup.GoMain", confirm._titleText.GetComponent<IVLocalizedText>().LocalizationKey);
                confirm._rightButton.onClick.Invoke();
                RunUntil(() => SceneManager.GetActiveScene().name == "Main", 10f, "the main menu");
            }
            finally { IVGameData._gameDataDelegate -= listen; }
        }
    }
}
