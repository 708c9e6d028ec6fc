/*
 * Drives the game's mode tools end to end through their own buttons on a signed-in, paired
 * session, then checks scenes, on-screen texts, report files and game data. The tests share static
 * helpers: DrivingRangeMenu enters the driving range and opens the game menu through OpenGameMenu,
 * SessionMessage reads and dismisses the popup that an export or load leaves, and ReportFolder
 * locates the CSV the exports write. Each shot-driven test adds a handler to
 * IVGameData._gameDataDelegate before the shot and removes it once Shot_Done is seen. The spot
 * finder test serves hole map JSON from the test host's server through Relative and Put.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using StandIn.Player;
using StandIn.Sensor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The mode tools as the player reaches them: the loading screen, the session report and the test-mode panel from
    /// the practice scene's game menu, and the spot finder of a course hole.</summary>
    public class ModeToolTests : GameTest
    {
        // ---- Loading screen ----

        [Fact]
        public void LoadingScreenLoadsTheModeAdditivelyAndWaitsForTheCharge()
        {
            // Pairing comes first, because the mode buttons are pressed on the menu object it
            // returns.
            var main = ModeTests.SignInAndPair();
            main._homePanel.GetComponent<IVHome>()._puttingPracticeButton.onClick.Invoke();
            // Two frames let the practice panel open before its data-mode button is pressed.
            Frames.Step(2);
            main._puttingPracticePanel.GetComponent<IVMainMenuPanel>()._dataModeButton.onClick.Invoke();
            RunUntil(() => SceneManager.GetSceneByName("PuttingDataMode").isLoaded, 10f, "the mode scene");
            // The mode scene is loaded while LoadingScene is still loaded, so both are open at
            // once.
            Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded);
            var loading = Find<IVLoadingSystem>();
            // Texts are keyed by object name, and inactive children are included. A duplicate name
            // would make ToDictionary throw.
            var texts = loading.GetComponentsInChildren<TMPro.TMP_Text>(true).ToDictionary(t => t.name);

            // Connected: the charge is asked for every 2 s and the screen stays until the sensor answers.
            float start = Time.time;
            // Commands whose first byte is 0x86 are counted as the charge requests. At one every 2
            // s, with the first near the start, the third comes about 4 s in, which is inside the
            // 3.5 to 6 s range checked next.
            Wait(() => VirtualSensor.GetCommands().Count(c => c[0] == 0x86) == 3, "three charge requests", 10f);
            Assert.InRange(Time.time - start, 3.5f, 6f);
            Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded);
            // While the charge is awaited, the slider shows 80 to 98 percent and never 100. The
            // '%' is trimmed before parsing.
            Assert.InRange(int.Parse(texts["SliderText"].text.TrimEnd('%')), 80, 98);
            Assert.Equal("", texts["ErrorText"].text);

            // The injected event message is the sensor's answer that lets the loading screen
            // finish.
            VirtualSensor.InjectMessage(VirtualSensor.EventMessage, 6, 0, 1);
            Wait(() => !SceneManager.GetSceneByName("LoadingScene").isLoaded, "the loading scene to unload", 5f);
            // Progress reads exactly 1 once the loading scene has unloaded.
            Assert.Equal(1f, IVUtil._loadingProgressValue);
            Assert.True(SceneManager.GetSceneByName("PuttingDataMode").isLoaded);
        }

        [Fact]
        public void LoadingScreenShowsTheErrorOfABrokenTeeImage()
        {
            // The driving range's tee image in the local map folder is damaged (both halves hold no image).
            string folder = Path.Combine(DataPath, "AssetData", "maps", "dr", "default", "map_c");
            // The folder is created before pairing, so the driving range finds these files when it
            // loads.
            Directory.CreateDirectory(folder);
            // 60000 bytes, seeded with 1, so both halves hold the same, repeatable noise.
            var noise = Data(60000, 1);
            File.WriteAllBytes(Path.Combine(folder, "dr_4608_3072_0_436.1171_11.0335_347_m0.astc"), noise);
            File.WriteAllBytes(Path.Combine(folder, "dr_4608_3072_0_436.1171_11.0335_347_m1.astc"), noise);
            var main = ModeTests.SignInAndPair();
            main._homePanel.GetComponent<IVHome>()._drivingRangesButton.onClick.Invoke();
            Frames.Step(2);
            main._drivingRangesPanel.GetComponent<IVMainMenuPanel>()._graphicModeButton.onClick.Invoke();
            // The wait is for the IVLoadingSystem object itself, not a scene, because only its
            // error text is read.
            RunUntil(() => Find<IVLoadingSystem>() != null, 10f, "the loading screen");
            var error = Find<IVLoadingSystem>().GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.name == "ErrorText");
            // ErrorText stays empty until the loading screen reports a failure.
            Wait(() => error.text != "", "the error code", 10f);
            Assert.Equal("E402", error.text); // the cubemap faces do not decompress
        }

        // ---- Session report and the game menu ----

        /// <summary>The driving range from the home menu (test mode first turned on, if asked), and the game menu that its menu
        /// button opens.</summary>
        static VELSALIO.IVGameMenuPopup DrivingRangeMenu(bool testMode = false)
        {
            var main = ModeTests.SignInAndPair();
            // Test mode is switched on after pairing and before the range is entered.
            if (testMode) User.TestMode();
            ModeTests.EnterMode(main, h => h._drivingRangesButton);
            // _shotReady turns true once the range accepts a shot, so the menu opens on a settled
            // scene.
            Wait(() => Find<IVDrivingRangesSystem>()._shotReady, "the driving range", 10f);
            return OpenGameMenu();
        }

        static VELSALIO.IVGameMenuPopup OpenGameMenu()
        {
            // The game menu opens from the Button on the IVPuttingMainPanel object, also in the
            // driving range.
            Find<IVPuttingMainPanel>().GetComponent<Button>().onClick.Invoke();
            Frames.Step(2);
            return Find<VELSALIO.IVGameMenuPopup>();
        }

        /// <summary>The session report's folder: Downloads\DorvoRix four levels above the persistent data.</summary>
        string ReportFolder => Path.Combine(Path.GetFullPath(Path.Combine(DataPath, "../../../..")), "Downloads\\DorvoRix");

        /// <summary>The message of the session popup that the last export or load opened, then its OK.</summary>
        static string SessionMessage()
        {
            // The popup needs two frames to appear after the button that opened it.
            Frames.Step(2);
            var popup = Find<IVSessionPopup>();
            string message = ModeTests.Part<TMPro.TMP_Text>(popup, "_contentText").text;
            // OK is pressed and two more frames pass, so the popup is gone before the caller
            // presses another button.
            ModeTests.Part<Button>(popup, "_OKButton").onClick.Invoke();
            Frames.Step(2);
            return message;
        }

        [Fact]
        public void ExportDataWritesTheSessionReportAndEditDataLoadsOneToAppend()
        {
            IVConfig._landingPage = IVConfig.LANDINGPAGE.NONE;
            var menu = DrivingRangeMenu();
            // The menu that DrivingRangeMenu opened is closed before shooting.
            menu._closeButton.onClick.Invoke();
            Frames.Step(2);
            foreach (var (speed, dir) in new[] { (60f, 0f), (64f, -6f) })
            {
                // A fresh counter for each shot counts only Shot_Done. It is removed after the
                // shot, so the next shot starts from zero.
                int done = 0;
                IVGameData.GameDataDelegate count = (key, value) => done += key == IVGameData.GameDataEnum.Shot_Done ? 1 : 0;
                IVGameData._gameDataDelegate += count;
                ModeTests.SensorShot(speed, 12f, dir, 3000f, 0f);
                RunUntil(() => done == 1, 30f, "the shot");
                IVGameData._gameDataDelegate -= count;
                // The next shot is sent only once the range is ready again.
                Wait(() => Find<IVDrivingRangesSystem>()._shotReady, "the next shot", 10f);
            }

            // Export Data: the report in Downloads\DorvoRix four levels above the persistent data, and the session popup.
            string folder = ReportFolder;
            string report = Path.Combine(folder, "Session.csv");
            OpenGameMenu()._exportDataButton.onClick.Invoke();
            // The popup shows "Saved Session.", a blank line, then the full report path.
            Assert.Equal("Saved Session.\n\n" + report, SessionMessage());
            string[] lines = File.ReadAllLines(report);
            // Row 0 carries the dates and ends with the place. Row 2 is the column header, rows 3
            // and 4 are the two shots, and row 5 is their average.
            Assert.StartsWith("Dates,", lines[0]);
            Assert.EndsWith("Place,Driving Range", lines[0]);
            Assert.StartsWith("Club,Index,Ball Speed(m/s)", lines[2]);
            Assert.Contains("Total(m)", lines[2]);
            // The club is read from the first row, so the checks do not depend on which club the
            // range chose.
            string club = lines[3].Split(',')[0];
            Assert.StartsWith(club + ",0,60.0,", lines[3]);
            Assert.StartsWith(club + ",1,64.0,", lines[4]);
            // The average row has an empty club field. Its ball speed is (60 + 64) / 2 = 62.0.
            Assert.StartsWith(",Average,62.0,", lines[5]);
            // The second shot, launched 6 degrees left, rests left of the tee-to-target line.
            string offline = lines[4].Split(',')[Array.IndexOf(lines[2].Split(','), "Offline(m)")];
            // Offline must be a one-decimal number of at least 1.0 followed by L. For example,
            // 4.2L passes, while 0.8L or 4.2R fail.
            Assert.Matches(@"^[1-9][0-9]*\.[0-9]L$", offline);

            // Edit Data loads the last report; the next export appends it after the session's own rows.
            var menu2 = Find<VELSALIO.IVGameMenuPopup>();
            // menu2 is the game menu still open after the export's popup was dismissed.
            menu2._editDataButton.onClick.Invoke();
            Assert.Equal("Loaded Session.\n\n" + report, SessionMessage());
            // A snapshot of the report is taken before the second export, to compare against after
            // it.
            string first = File.ReadAllText(report);
            menu2._exportDataButton.onClick.Invoke();
            SessionMessage();
            // The new export ends with a blank line followed by the loaded report, so the loaded
            // text comes after the session's own rows.
            Assert.EndsWith("\n\n" + first, File.ReadAllText(report));

            // A report of another mode is refused.
            File.WriteAllText(Path.Combine(folder, "putting.csv"), "Dates,20260101,Place,Putting\n");
            // With a putting report now in the folder, Edit Data reports failure instead of
            // loading.
            menu2._editDataButton.onClick.Invoke();
            Assert.StartsWith("Fail to Loaded Session.", SessionMessage());
            // No errors are logged during the whole run.
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void ARefusedReportAfterALoadedOneIsNotAppendedToTheExport()
        {
            IVConfig._landingPage = IVConfig.LANDINGPAGE.NONE;
            DrivingRangeMenu()._closeButton.onClick.Invoke();
            Frames.Step(2);
            // One shot is enough to give the export something to write.
            bool done = false;
            IVGameData.GameDataDelegate onData = (key, value) => done |= key == IVGameData.GameDataEnum.Shot_Done;
            IVGameData._gameDataDelegate += onData;
            ModeTests.SensorShot(60f, 12f, 0f, 3000f, 0f);
            RunUntil(() => done, 30f, "the shot");
            IVGameData._gameDataDelegate -= onData;

            // A report exported and loaded back, then a putting report refused: the next export holds no putting text.
            string folder = ReportFolder;
            // Export, then load the same report back, so there is a loaded report when the refused
            // one comes.
            var menu = OpenGameMenu();
            menu._exportDataButton.onClick.Invoke();
            SessionMessage();
            menu._editDataButton.onClick.Invoke();
            Assert.StartsWith("Loaded Session.", SessionMessage());
            File.WriteAllText(Path.Combine(folder, "putting.csv"), "Dates,20260101,Place,Putting\n");
            menu._editDataButton.onClick.Invoke();
            Assert.StartsWith("Fail to Loaded Session.", SessionMessage());
            // This export follows the refused load. The check below shows that no putting text
            // reached the file.
            menu._exportDataButton.onClick.Invoke();
            SessionMessage();
            Assert.DoesNotContain("Place,Putting", File.ReadAllText(Path.Combine(folder, "Session.csv")));
        }

        [Fact]
        public void PuttingReportInYardsListsEachPuttOfATargetOffTheFiveSteps()
        {
            // Yards (unit 2), a fixed 5 yd putt: logged as 5, below the report's steps of 10, 15, ... 50.
            var main = ModeTests.SignInAndPair();
            // Unit and fixed-distance settings are set before entering the mode, so the green is
            // built with them.
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, 2);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 0);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, 3);
            ModeTests.EnterMode(main, h => h._puttingPracticeButton);
            // DataBus records each game-data entry. This local function counts the entries with
            // one key.
            int Count(IVGameData.GameDataEnum key) => DataBus.Count(d => d.key == key);
            // An Mqtt_Setup entry marks the green as ready for a putt.
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the green to be ready");
            foreach (var speed in new[] { 1f, 1.2f })
            {
                // The counts are taken before each putt. The wait below needs both to grow: the
                // putt done and the green set up again.
                int setups = Count(IVGameData.GameDataEnum.Mqtt_Setup), done = Count(IVGameData.GameDataEnum.Shot_Done);
                ModeTests.SensorShot(speed, 0f, 0f, 0f, 0f);
                RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) > done && Count(IVGameData.GameDataEnum.Mqtt_Setup) > setups, 30f, "the next putt");
            }

            OpenGameMenu()._exportDataButton.onClick.Invoke();
            SessionMessage();
            string[] lines = File.ReadAllLines(Path.Combine(ReportFolder, "Session.csv"));
            Assert.StartsWith("Target Distance(yd),Index,Green Speed,Ball speed(m/s)", lines[2]);
            // Target 5, index 0, any green speed, and the typed ball speed 1.0 with one decimal.
            Assert.Matches(@"^5,0,[0-9.]+,1\.0,", lines[3]);
            Assert.Matches(@"^5,1,[0-9.]+,1\.2,", lines[4]);
        }

        // ---- Test-mode panel ----

        [Fact]
        public void TestModePanelShootsTheTypedShotAndTheClubPresets()
        {
            var menu = DrivingRangeMenu(testMode: true);
            // The panel is found by its GameObject name in the scene.
            var panel = GameObject.Find("Test Mode UI").GetComponent<IVTestMode>();
            var group = panel.GetComponent<CanvasGroup>();
            // The panel stays hidden (alpha 0) until the menu's switch-mode button shows it.
            Assert.Equal(0f, group.alpha);
            menu._switchModeButton.onClick.Invoke();
            Assert.Equal(1f, group.alpha);
            menu._closeButton.onClick.Invoke();
            // The menu is closed so the Space key reaches the panel.
            Frames.Step(2);

            panel._speedInput.text = "60";
            panel._angleInput.text = "14";
            panel._spinInput.text = "3000";
            panel._spinAxisInput.text = "-10";
            panel._directionInput.text = "2";
            // Spin splits by the spin axis as soon as the text is typed, before any shot. Back
            // spin is 3000·cos(−10°) ≈ 2954.4 and side spin is 3000·sin(−10°) ≈ −520.9, each
            // checked to one decimal.
            Assert.Equal(3000f * Mathf.Cos(-10f * Mathf.Deg2Rad), IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin), 1);
            Assert.Equal(3000f * Mathf.Sin(-10f * Mathf.Deg2Rad), IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin), 1);
            Assert.True(ShootWithSpace() > 0f);
            Assert.Equal(60f, IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed));
            Assert.Equal(2f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction));
            Assert.Equal(3000f, IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_rate)); // the shot took the typed spin

            Wait(() => Find<IVDrivingRangesSystem>()._shotReady, "the next shot", 10f);
            // The preset is picked by the club type's integer value. It fills the inputs and sets
            // Launch_spin at once, with the spin text using a thousands separator.
            panel.Preset((int)IVClubData.ClubType.S_Wedge);
            Assert.Equal("10,000", panel._spinInput.text);
            Assert.Equal(10000f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin));
            Assert.True(ShootWithSpace() > 0f);
            // The wedge preset fires at 38 m/s and a 25° launch angle.
            Assert.Equal(38f, IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed));
            Assert.Equal(25f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle));
        }

        /// <summary>Space (in test mode, with the panel shown) shoots; returns the shot's total distance.</summary>
        static float ShootWithSpace()
        {
            // The handler is added before the key press, so a shot finishing within the same
            // frames is still seen.
            bool done = false;
            IVGameData.GameDataDelegate onData = (key, value) => done |= key == IVGameData.GameDataEnum.Shot_Done;
            IVGameData._gameDataDelegate += onData;
            Frames.PressKey(KeyCode.Space);
            RunUntil(() => done, 30f, "the shot");
            IVGameData._gameDataDelegate -= onData;
            // Distance is read after Shot_Done, so it belongs to the finished shot.
            return IVUtil.GetGameData(IVGameData.GameDataEnum.Distance);
        }

        // ---- Spot finder ----

        [Fact]
        public void SpotFinderFindsTheNearestSpotOfTheHole()
        {
            // The course is set before the hole path is built, because the course folder comes
            // from it.
            IVGameSetting._course = "0_0_9";
            string hole = Relative(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)) + "h01";
            // Each file name carries the spot's x, y and z. For the point (7, 1, 4), the spot at
            // (2.5, 1.2, 3.75) is about 4.5 away, and the one at (8.25, 1.2, 4.5) is about 1.4
            // away.
            Put(hole + "/map_p/h01.json", "{\"path\":\"h01\",\"spot_0_0_0\":[\"h01_2688_1360_2.5_1.2_3.75_.jpg\",\"h01_2688_1360_8.25_1.2_4.5_.jpg\"]}");
            Put(hole + "/map_c/h01_4k.json", "{\"path\":\"h01\",\"spot_0_0_0\":[\"h01_4608_3072_1_2.5_1.2_3.75_\",\"h01_4608_3072_1_8.25_1.2_4.5_\"]}");
            var finder = IVSpotFinder.Instance;
            // The hole's JSON is loaded before any FindSpot call.
            finder.GetJsonImagePositionData(1);
            var from = Vector3.zero;
            string pano = finder.FindSpot(new Vector3(7f, 1f, 4f), false, 1, ref from);
            // The panorama path is the CDN root, course folder, hole, map_p and spot key, with the
            // name minus ".jpg". The chosen spot's position comes back through from.
            Assert.Equal(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course) + "h01/map_p/spot_0_0_0/h01_2688_1360_8.25_1.2_4.5_", pano);
            Assert.Equal(new Vector3(8.25f, 1.2f, 4.5f), from);
            // For the cube map at (3, 1, 3), the first spot is about 0.8 away, against about 5.3
            // for the second.
            string cube = finder.FindSpot(new Vector3(3f, 1f, 3f), true, 1, ref from);
            // The cube map path is the map_c entry followed by "m.astc".
            Assert.EndsWith("h01/map_c/spot_0_0_0/h01_4608_3072_1_2.5_1.2_3.75_m.astc", cube);
            finder.GetSpotListFromServer(1);
            // After the server's spot list is fetched, the overload with the hole before the flag
            // gives the same spot with an extra trailing underscore.
            Assert.EndsWith("h01/map_p/spot_0_0_0/h01_2688_1360_8.25_1.2_4.5__", finder.FindSpot(new Vector3(7f, 1f, 4f), 1, false, ref from));
        }

        // ---- Helpers ----

        /// <summary>Runs frames at the clock's pace (so that the server's and the sensor's threads keep up) until the condition holds.</summary>
        static string Relative(string url) => url.Substring(Host.Server.BaseAddress.Length - 1);
        /// <summary>
        /// The text is stored as UTF-8 bytes at that path on the test host's server.
        /// </summary>
        static void Put(string path, string text) => Host.Server.PutFile(path, Encoding.UTF8.GetBytes(text));

        /// <summary>Data with a little noise at its start (so that it does not compress to nothing), zeros after.</summary>
        static byte[] Data(int length, int seed)
        {
            var data = new byte[length];
            var random = new System.Random(seed);
            // Only the first 4096 bytes are filled, so length must be at least 4096. The fixed
            // seed makes the bytes the same on every run.
            for (int i = 0; i < 4096; i++) data[i] = (byte)random.Next(256);
            return data;
        }
    }
}
