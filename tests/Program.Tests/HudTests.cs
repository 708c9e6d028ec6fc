using System.Linq;
using StandIn.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VELSALIO;
using Xunit;
using Setting = IVGameSetting.GameSettingEnum;

namespace Program.Tests
{
    /// <summary>Player setup, the course list and the in-game HUD, each run from the panel or scene that shows it.</summary>
    public class HudTests : GameTest
    {
        const string Catalogue = "cnum,anum,gcnum,country,area,golfcourse,holes,length,level_c,level_g,par,distance,thumbnail,valid,rating,key,folder,light,courselist\n"
            + "1,1,1,Korea,East,cedar Hills,18,6100,35,20,4/4/72,1/2/6100,c_thumb,T,4.5,CED,cedar/,0_0_0,OUT/IN\n"
            + "1,1,2,Japan,West,Alpine Links,9,3000,50,10,4/4/36,1/2/3000,a_thumb,T,3.9,ALP,alpine/,0_0_0,OUT\n"
            + "1,2,3,Australia,South,Birch Park,27,9000,10,40,4/4/99,1/2/9000,b_thumb,F,4.1,BIR,birch/,0_0_0,OUT/IN/EAST\n";

        public override void Dispose()
        {
            IVConfig._landingPage = IVConfig.LANDINGPAGE.NONE; // as the program starts
            base.Dispose();
        }

        static IVGamePlayerPanel GamePanel()
        {
            Scenes.Register("GamePanelTest", () => GameScenes.GamePlayerPanel(GameScenes.Child(GameScenes.Ui(), "Game Panel", typeof(RectTransform))));
            Scenes.Load("GamePanelTest");
            Frames.Step(2);
            return Find<IVGamePlayerPanel>();
        }

        static bool[] Rows(GameObject[] rows) => rows.Select(r => r.activeSelf).ToArray();

        [Fact]
        public void GamePanelAddsAndRemovesPlayersAndSavesTheCount()
        {
            IVUtil.SetGameSetting(Setting.Number_of_players__gm, 2);
            var panel = GamePanel();
            Assert.Equal(new[] { true, true, false, false }, Rows(panel._playerList));

            panel._onPlayerSetting.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            panel._subPlayer[0].onClick.Invoke();
            Assert.Equal(new[] { true, false, true, false }, Rows(panel._playerList));
            Assert.Equal(panel._playerList[2].transform.GetChild(1).GetComponent<Button>(), panel._playerList[0].transform.GetChild(1).GetComponent<Button>().navigation.selectOnDown);
            panel._addPlayer.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            Assert.Equal(new[] { true, true, true, true }, Rows(panel._playerList));
            panel._playerContainerOK.onClick.Invoke();
            Assert.Equal(4, IVUtil.GetGameSetting(Setting.Number_of_players__gm));
            Assert.True(panel._mainContainer.activeSelf && !panel._playerContainer.activeSelf);
        }

        [Fact]
        public void RemovingAPlayerShiftsTheLaterPlayersSettingsDown()
        {
            IVUtil.SetGameSetting(Setting.Number_of_players__gm, 3);
            IVUtil.SetGameSetting(Setting.Player__p2, "Ben");
            IVUtil.SetGameSetting(Setting.Player__p3, "Cho");
            IVUtil.SetGameSetting(Setting.Level__p3, 2);
            IVUtil.SetGameSetting(Setting.Tee__p3, 2);
            IVUtil.SetGameSetting(Setting.Handed__p3, 1);
            GameScenes.Ui();
            IVUtil.ShowPlayerSettingPopup();
            Frames.Step();
            var popup = Find<IVPlayerSettingPopup>();
            Assert.Equal(new[] { true, true, true, false }, Rows(popup._playerSettings));

            popup._playerSubButtons[0].onClick.Invoke();
            Assert.Equal(("Cho", 2, 2, 1), (IVUtil.GetGameSetting(Setting.Player__p2), IVUtil.GetGameSetting(Setting.Level__p2), IVUtil.GetGameSetting(Setting.Tee__p2), IVUtil.GetGameSetting(Setting.Handed__p2)));
            Assert.Equal(("Player3", 0, 0, 0), (IVUtil.GetGameSetting(Setting.Player__p3), IVUtil.GetGameSetting(Setting.Level__p3), IVUtil.GetGameSetting(Setting.Tee__p3), IVUtil.GetGameSetting(Setting.Handed__p3)));
            Assert.Equal(new[] { true, true, false, false }, Rows(popup._playerSettings));
            Assert.Equal(3, IVUtil.GetGameSetting(Setting.Number_of_players__gm));
            popup._saveButton.onClick.Invoke();
            Assert.Equal(2, IVUtil.GetGameSetting(Setting.Number_of_players__gm));
        }

        static IVCourseItemInfiniteScroll OpenCourseList(string catalogue)
        {
            StandIn.AddressableContent.Reset(); // the test's own catalogue, not one registered by an earlier test
            StandIn.AddressableContent.Register("golf_course", () => new TextAsset(catalogue));
            StandIn.AddressableContent.Register("GolfCourseThumbnailAtlas", () => (UnityEngine.U2D.SpriteAtlas)System.Activator.CreateInstance(typeof(UnityEngine.U2D.SpriteAtlas), true));
            IVUtil.CSVread();
            RunUntil(() => IVUtil.CourseInfoDownloadSucess, 5f, "the course catalogue");
            var panel = GamePanel();
            panel._onCourseSelect.onClick.Invoke();
            Frames.Step();
            return Find<IVCourseItemInfiniteScroll>();
        }

        static string[] Names(IVCourseItemInfiniteScroll list) =>
            list._itemList.OrderBy(i => int.Parse(i.name)).Select(i => i._courseName.text).ToArray();

        [Fact]
        public void CourseListShowsTheCatalogueSortsAndStoresTheChosenCourse()
        {
            IVUtil.SetGameSetting(Setting.Course, "1_1_2");
            var list = OpenCourseList(Catalogue);
            Assert.Equal(new[] { "cedar Hills", "Alpine Links", "Birch Park" }, Names(list));
            Assert.Equal("1", EventSystem.current.currentSelectedGameObject.name);

            list._categorybtn[0].onClick.Invoke();
            Assert.Equal(new[] { "Alpine Links", "Birch Park", "cedar Hills" }, Names(list));
            list._categorybtn[0].onClick.Invoke();
            Assert.Equal(new[] { "cedar Hills", "Birch Park", "Alpine Links" }, Names(list));
            list._categorybtn[1].onClick.Invoke();
            Assert.Equal(new[] { "Birch Park", "Alpine Links", "cedar Hills" }, Names(list));

            var cedar = list._itemList.Single(i => i._courseName.text == "cedar Hills");
            IVUtil.SetSelectedGameObject(cedar.gameObject);
            Frames.Step(2);
            Assert.Equal("cedar Hills", GetText(Find<IVCourseThumbnail>(), "_courseNameText"));
            cedar.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("1_1_1", IVUtil.GetGameSetting(Setting.Course));
            Assert.True(list._okbtn.gameObject.activeSelf);

            var birch = list._itemList.Single(i => i._courseName.text == "Birch Park");
            IVUtil.SetSelectedGameObject(birch.gameObject);
            Frames.Step(2);
            birch.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("1_1_1", IVUtil.GetGameSetting(Setting.Course));
            Assert.False(list._okbtn.gameObject.activeSelf);
        }

        [Fact]
        public void CourseRowShowsStarsAndCutsALongName()
        {
            var list = OpenCourseList(Catalogue.Replace("Alpine Links", "Royal Alpine Mountain Links Golf and Country Club"));
            var alpine = list._itemList[1];
            Assert.StartsWith("Royal Alpine", alpine._courseName.text);
            Assert.EndsWith("...", alpine._courseName.text);
            Assert.True(alpine._courseName.preferredWidth <= 350 + alpine._courseName.fontSize * 2);
            var cedar = list._itemList[0];
            Assert.Equal(new[] { true, true, true, true, false }, cedar._levelCourse.Select(s => s.gameObject.activeSelf).ToArray());
            Assert.Equal(cedar._empty, cedar._levelCourse[3].sprite);
            Assert.Equal(cedar._filled, cedar._levelCourse[2].sprite);
        }

        /// <summary>The settings database as the Intro scene makes it (unit settings are written to it).</summary>
        static void Database()
        {
            var database = Placeholders.MakePrefab("Database", typeof(IVDatabase));
            database.tag = "Database";
            Placeholders.MakePrefabChild(database, "SimpleSQL", typeof(SimpleSQL.SimpleSQLManager));
            Object.Instantiate(database);
        }

        /// <summary>A scene of the given name holding the canvas and what the builder adds to it.</summary>
        static void HudScene(string name, System.Action<GameObject> build)
        {
            Scenes.Register(name, () => build(GameScenes.Ui()));
            Scenes.Load(name);
            Frames.Step(2);
        }

        static IVGameDataUI Stat(GameObject canvas, IVGameData.GameDataEnum key, string format = "N1")
        {
            var stat = GameScenes.Child(canvas, key.ToString(), typeof(RectTransform), typeof(IVGameDataUI)).GetComponent<IVGameDataUI>();
            (stat._gamedataEnum, stat._format) = (key, format);
            return stat;
        }

        [Fact]
        public void ShotValuesShowInTheUsersUnits()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            IVUtil.SetGameSetting(Setting.Speed_unit, 1);
            IVGameDataUI distance = null, side = null, speed = null, spin = null, direction = null;
            HudScene("DrivingRangeDataMode", canvas =>
            {
                distance = Stat(canvas, IVGameData.GameDataEnum.Distance);
                side = Stat(canvas, IVGameData.GameDataEnum.SideError);
                speed = Stat(canvas, IVGameData.GameDataEnum.Ball_speed);
                spin = Stat(canvas, IVGameData.GameDataEnum.Side_spin, "N0");
                direction = Stat(canvas, IVGameData.GameDataEnum.Launch_direction);
            });
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, 100f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.SideError, -3f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, 40f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, -350f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, 2.5f);
            Assert.Equal(new[] { "109.4 yd", "L3.3 yd", "89.5 mph", "R350 rpm", "R2.5 deg" },
                new[] { distance, side, speed, spin, direction }.Select(s => s._value.text).ToArray());

            IVUtil.SetGameSetting(Setting.Distance_unit, 0);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, 100f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.SideError, 3f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, -9999f);
            Assert.Equal(new[] { "100.0 m", "R3.0 m", "-" }, new[] { distance, side, speed }.Select(s => s._value.text).ToArray());
        }

        [Fact]
        public void PuttDistancesShowFeetAndInches()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            IVGameDataUI toHole = null;
            HudScene("PuttingDataMode", canvas =>
            {
                toHole = Stat(canvas, IVGameData.GameDataEnum.Distance_To_Hole);
                toHole._value_Ft = GameScenes.Child(canvas, "Ft", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TMP_Text>();
                toHole._value_In = GameScenes.Child(canvas, "In", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TMP_Text>();
            });
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, 2f);
            Assert.Equal(("6'", "6\"", false), (toHole._value_Ft.text, toHole._value_In.text, toHole._value.gameObject.activeSelf));
        }

        [Fact]
        public void PlayerCardsFollowTheirPlayer()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            var players = new[] { ScriptableObject.CreateInstance<IVPlayerInfoSO>(), ScriptableObject.CreateInstance<IVPlayerInfoSO>() };
            var cards = new IVPlayerInfoItem[2];
            HudScene("Game", canvas =>
            {
                for (int i = 0; i < 2; i++)
                {
                    players[i]._playerNetID = i + 1;
                    cards[i] = GameScenes.Child(canvas, "Player Card " + i, typeof(RectTransform), typeof(IVPlayerInfoItem)).GetComponent<IVPlayerInfoItem>();
                    GameScenes.Set(cards[i], "_player", players[i]);
                }
            });
            Assert.False(cards[0].gameObject.activeSelf);
            players[0].nickName = "Kim";
            players[0].yardage = 150f;
            players[0].shot = 1;
            IVGameUI._gameUIDelegate(1, IVGameUI.GameUIEnum.ChangePlayer, players[0]);
            Assert.True(cards[0].gameObject.activeSelf && !cards[1].gameObject.activeSelf);
            Assert.Equal(("Kim", "164.0 yd", "2nd"), (GetText(cards[0], "_nameText"), GetText(cards[0], "_distanceText"), GetText(cards[0], "_shotCountText")));

            players[0].score = 3;
            players[0].shot = 6;
            IVGameUI._gameUIDelegate(1, IVGameUI.GameUIEnum.HoleOut, true);
            Assert.Equal(("DOUBLE PAR", "+3"), (GetText(cards[0], "_holeOutScoreName"), GetText(cards[0], "_holeOutScoreValue")));
            players[0].score = -1;
            IVGameUI._gameUIDelegate(1, IVGameUI.GameUIEnum.HoleOut, true);
            Assert.Equal(("BIRDIE", "-1"), (GetText(cards[0], "_holeOutScoreName"), GetText(cards[0], "_holeOutScoreValue")));
            Assert.Equal("", GetText(cards[1], "_holeOutScoreName"));
        }

        [Fact]
        public void HoleOutBannerNamesTheScoreAndHidesAfterThreeSeconds()
        {
            IVHoleInNoticeUI notice = null;
            HudScene("Game", canvas =>
            {
                notice = GameScenes.Child(canvas, "Hole In Notice", typeof(RectTransform), typeof(IVHoleInNoticeUI)).GetComponent<IVHoleInNoticeUI>();
                notice._backgrounds = Enumerable.Range(0, 4).Select(i => { var sprite = (Sprite)System.Activator.CreateInstance(typeof(Sprite), true); sprite.name = "background " + i; return sprite; }).ToArray();
            });
            IVHoleInNoticeUI._holeInNoticeDelegate(-1);
            Frames.Step();
            Assert.Equal(("BIRDIE", "background 1", true), (notice._holeIn_text.text, notice._backgroundImage.sprite.name, notice._backgroundImage.gameObject.activeSelf));
            Frames.RunFor(3.5f);
            Assert.False(notice._backgroundImage.gameObject.activeSelf);

            IVHoleInNoticeUI._holeInNoticeDelegate(2);
            Assert.Equal(("DOUBLE BOGEY", "background 3"), (notice._holeIn_text.text, notice._backgroundImage.sprite.name));
            IVHoleInNoticeUI._holeInNoticeDelegate(4, false, true);
            Assert.Equal("DOUBLE PAR", notice._holeIn_text.text);
        }

        [Fact]
        public void HoleBoardShowsTheCourseHoleParAndDistance()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            IVGameBoardUI board = null;
            HudScene("Game", canvas => board = GameScenes.Child(canvas, "Game Board", typeof(RectTransform), typeof(IVGameBoardUI)).GetComponent<IVGameBoardUI>());
            var course = new IVGameSystem.CourseInfo { name = "Cedar Hills", holeNum = 2, par = new[] { "4", "3", "5" }, distance = new[] { "350", "150", "480" } };
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.ChangeHole, course);
            Assert.Equal(("Cedar Hills", "HOLE 01", "PAR3", "164yd"), (board._title.text, board._holeNum.text, board._parNum.text, board._totalDistance.text));
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
            Assert.True(board._parentUI.activeSelf);
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);
            Assert.False(board._parentUI.activeSelf);
        }

        [Fact]
        public void ClubChangePopupWalksTheClubOrderAndTheIndicatorFollows()
        {
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            IVClubUI indicator = null;
            HudScene("DrivingRangeDataMode", canvas => indicator = GameScenes.Child(canvas, "Club", typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVClubUI)).GetComponent<IVClubUI>());
            IVClubData.currentClub = IVClubData.ClubType.wood3;
            bool closed = false;
            IVUtil.ShowClubChangePopup(() => closed = true);
            Frames.Step();
            var popup = Find<IVClubChangePopup>();
            string Texts() => popup._upText.text + "|" + popup._clubName.text + "|" + popup._downText.text;
            Assert.Equal("Driver|3 Wood|5 Wood", Texts());
            popup._upButton.onClick.Invoke();
            Assert.Equal("-|Driver|3 Wood", Texts());
            for (int i = 0; i < 13; i++) popup._downButton.onClick.Invoke();
            Assert.Equal("A.Wedge|S.Wedge|-", Texts());
            popup._upButton.onClick.Invoke();
            popup._clubButton.onClick.Invoke();
            Frames.Step();
            Assert.True(closed);
            Assert.Equal(IVClubData.ClubType.A_Wedge, IVClubData.currentClub);
            Assert.Equal("AW", indicator._clubText.text);
        }

        [Fact]
        public void ChosenStatisticReplacesTheShownOne()
        {
            IVData data = null;
            HudScene("DrivingRangeDataMode", canvas => data = GameScenes.Child(canvas, "Data", typeof(RectTransform), typeof(IVData)).GetComponent<IVData>());
            IVGameData._selectGameDataList.Remove(IVGameData.GameDataEnum.Carry);
            var choices = new System.Collections.Generic.List<(string, System.Collections.Generic.List<IVGameData.GameDataEnum>)>
                { ("Ball", new System.Collections.Generic.List<IVGameData.GameDataEnum> { IVGameData.GameDataEnum.Ball_speed, IVGameData.GameDataEnum.Carry }) };
            data.Set(IVGameData.GameDataEnum.Distance, choices);
            data._button.onClick.Invoke();
            Frames.Step();
            var popup = Find<IVChooseDataPopup>();
            var rows = Object.FindObjectsOfType<IVSelectData>().Where(r => r.gameObject.activeInHierarchy).OrderBy(r => r._dataKey).ToArray();
            Assert.Equal(new[] { IVGameData.GameDataEnum.Ball_speed, IVGameData.GameDataEnum.Carry }, rows.Select(r => r._dataKey));
            Assert.Equal(new[] { false, true }, rows.Select(r => r._toggle.interactable));
            rows[1]._toggle.isOn = true;
            popup._saveButton.onClick.Invoke();
            Frames.Step();
            Assert.Null(Find<IVChooseDataPopup>());
            IVUtil.SetGameData(IVGameData.GameDataEnum.Carry, 130.4f);
            Assert.Equal(("Carry", "130.4"), (data._title.text, data._gameDataValue.text));
            Assert.Contains(IVGameData.GameDataEnum.Carry, IVGameData._selectGameDataList);
            Assert.DoesNotContain(IVGameData.GameDataEnum.Distance, IVGameData._selectGameDataList);
        }

        static GameObject[] Objects(GameObject parent, string name, int count) =>
            Enumerable.Range(0, count).Select(i => GameScenes.Child(parent, name + " " + i, typeof(RectTransform))).ToArray();

        [Fact]
        public void LiePanelShowsTheLieItsPenaltyAndTheGreenSpeed()
        {
            IVConfig._landingPage = IVConfig.LANDINGPAGE.GAME_SCENE;
            IVFieldLayerUI lie = null;
            GameObject[] images = null, names = null, penalties = null;
            HudScene("Game", canvas =>
            {
                lie = GameScenes.Child(canvas, "Field Layer", typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVFieldLayerUI)).GetComponent<IVFieldLayerUI>();
                GameScenes.Set(lie, "_layerImages", images = Objects(lie.gameObject, "Image", 5));
                GameScenes.Set(lie, "_layerNames", names = Objects(lie.gameObject, "Name", 10));
                GameScenes.Set(lie, "_panelty", penalties = Objects(lie.gameObject, "Penalty", 3));
            });
            var greenSpeed = Field<TMPro.TMP_Text>(lie, "_greenSpeedText");
            IVUtil.GetGameSettingUpdownDataList(Setting.Green_speed, out var speeds);
            Assert.Equal(speeds[(int)IVUtil.GetGameSetting(Setting.Green_speed)], greenSpeed.text);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.MaskType.MT_ROUGH_HEAVY);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
            Assert.Equal(new[] { 4 }, Enumerable.Range(0, 5).Where(i => images[i].activeSelf));
            Assert.Equal(new[] { 4 }, Enumerable.Range(0, 10).Where(i => names[i].activeSelf));
            Assert.Equal(new[] { false, true, false }, penalties.Select(p => p.activeSelf));
            Assert.False(greenSpeed.gameObject.activeSelf);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, (int)IVFieldChecker.MaskType.MT_GREEN);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
            Assert.True(greenSpeed.gameObject.activeSelf);
            Assert.Equal(new[] { false, false, false }, penalties.Select(p => p.activeSelf));
            IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.MaskType.MT_OB);
            Assert.Equal(new[] { 9 }, Enumerable.Range(0, 10).Where(i => names[i].activeSelf));
            IVUtil.SetGameData(IVGameData.GameDataEnum.GameMenu, 1);
            Assert.False(lie.gameObject.activeSelf);
        }

        [Fact]
        public void HoleCupMarkerShowsYardsOffTheGreenAndFeetOnIt()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            IVHoleCupMarkerUI marker = null;
            HudScene("Game", canvas => marker = GameScenes.Child(canvas, "Marker", typeof(RectTransform), typeof(IVHoleCupMarkerUI)).GetComponent<IVHoleCupMarkerUI>());
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, 100f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, 1f);
            Assert.Equal(("109.4", " yd", "1.1", (Color)new Color32(255, 55, 55, 255)), (marker._markerDistanceValue.text, marker._markerDistanceUnit.text, marker._markerHeightValue.text, marker._updownDirector.color));

            IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.MaskType.MT_GREEN);
            Frames.Step();
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, 2f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, -0.1f);
            Assert.Equal(("7", " ft", "0.33", Color.blue), (marker._markerDistanceValue.text, marker._markerDistanceUnit.text, marker._markerHeightValue.text, marker._updownDirector.color));
        }

        [Fact]
        public void PracticeBoardCountsHoleInsOverShotsAndWinnersShowTheirNames()
        {
            IVGameBoardMiniUI board = null;
            IVWinnerUI winners = null;
            HudScene("Mode_Putting", canvas =>
            {
                board = GameScenes.Child(canvas, "Board", typeof(RectTransform), typeof(IVGameBoardMiniUI)).GetComponent<IVGameBoardMiniUI>();
                winners = GameScenes.Child(canvas, "Winners", typeof(RectTransform), typeof(IVWinnerUI)).GetComponent<IVWinnerUI>();
                GameScenes.Set(winners, "_frames", Enumerable.Range(0, 4).Select(i => GameScenes.Child(winners.gameObject, "Frame " + i, typeof(RectTransform), typeof(IVWinnerFrame)).GetComponent<IVWinnerFrame>()).ToArray());
            });
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleIn, 1);
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);
            Frames.RunFor(65f);
            Assert.Equal("1 / 2", GetText(board, "_shotsValue"));
            Assert.StartsWith("00:01:0", GetText(board, "_timeValue"));
            Assert.Equal("Scene.Main.Menu.PuttingPractice.Title", Field<TMPro.TMP_Text>(board, "InfoTitle").GetComponent<IVLocalizedText>().LocalizationKey);

            var frames = Field<IVWinnerFrame[]>(winners, "_frames");
            Assert.All(frames, f => Assert.False(f.gameObject.activeSelf));
            var players = new[] { "Kim", "Lee" }.Select(n => { var p = ScriptableObject.CreateInstance<IVPlayerInfoSO>(); p.nickName = n; return p; }).ToArray();
            winners.ShowWinnerUI(players);
            Assert.Equal(new[] { true, true, false, false }, frames.Select(f => f.gameObject.activeSelf));
            Assert.Equal(new[] { "Kim", "Lee" }, frames.Take(2).Select(f => GetText(f, "PlayerNameText")));
        }

        [Fact]
        public void InGameShotPanelShowsPuttsInFeetAndInchesAndHidesSpins()
        {
            Database();
            IVUtil.SetGameSetting(Setting.Distance_unit, 1);
            IVConfig._landingPage = IVConfig.LANDINGPAGE.GAME_SCENE;
            IVPlayInfoUIInGame panel = null;
            HudScene("Game", canvas => panel = GameScenes.Child(canvas, "Play Info", typeof(RectTransform), typeof(CanvasGroup), typeof(IVPlayInfoUIInGame)).GetComponent<IVPlayInfoUIInGame>());
            panel.Distance_m_title.text = "Distance";
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Ingame, 1);
            Assert.Equal("Distance (yd)", panel.Distance_m_title.text);

            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, 100f);
            Assert.Equal(("109.4", true, false), (panel.Distance_m_value.text, panel.Distance_M.activeSelf, panel.Distance_Ft.activeSelf));
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 2);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, 2f);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, 0.5f);
            Assert.Equal(("6'", "6\"", "1'", "7\""), (panel.Distance_ft_value_ft.text, panel.Distance_ft_value_in.text, panel.ToHole_ft_value_ft.text, panel.ToHole_ft_value_in.text));
            Assert.True(panel.Distance_Ft.activeSelf && !panel.Distance_M.activeSelf);
            Assert.False(Field<TMPro.TMP_Text>(panel, "_sidespinValue").enabled);
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);
            Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
        }

        static T Field<T>(object target, string field) =>
            (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        static string GetText(object target, string field) => Field<TMPro.TMP_Text>(target, field).text;
    }
}
