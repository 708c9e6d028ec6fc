using System;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Program.Tests.GameTests;
using Setting = IVGameSetting.GameSettingEnum;

namespace Program.Tests
{
    /// <summary>The game panel's player setup and course list, and the in-game HUD of the Game scene, each as the player reaches it.</summary>
    public class HudTests : GameTest
    {
        Action _onShotDone;

        public HudTests() => IVGameData._gameDataDelegate += (key, value) => { if (key == IVGameData.GameDataEnum.Shot_Done) _onShotDone?.Invoke(); };

        static string Text(object target, string field) => Field<TMP_Text>(target, field).text;
        static bool[] Rows(GameObject[] rows) => rows.Select(r => r.activeSelf).ToArray();

        [Fact]
        public void GamePanelAddsAndRemovesPlayersAndListsTheCatalogue()
        {
            var main = SignIn();
            Find<IVBluetoothPopup>()._skipBtn.onClick.Invoke();
            Wait(() => IVUtil.CourseInfoDownloadSucess, "the course catalogue");
            main._homePanel.GetComponent<IVHome>()._gameButton.onClick.Invoke();
            Frames.Step(3);
            var panel = main._gamePanel.GetComponent<IVGamePlayerPanel>();
            Assert.Equal(new[] { true, false, false, false }, Rows(panel._playerList));

            // Players: a removed row leaves a gap that the next add fills first; navigation steps over hidden rows.
            panel._onPlayerSetting.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            panel._subPlayer[0].onClick.Invoke();
            Assert.Equal(new[] { true, false, true, false }, Rows(panel._playerList));
            Assert.Equal(panel._playerList[2].transform.GetChild(1).GetComponent<Button>(), panel._playerList[0].transform.GetChild(1).GetComponent<Button>().navigation.selectOnDown);
            for (int i = 0; i < 3; i++) panel._addPlayer.onClick.Invoke();
            Assert.Equal(new[] { true, true, true, true }, Rows(panel._playerList));
            panel._playerContainerOK.onClick.Invoke();
            Assert.Equal(4, IVUtil.GetGameSetting(Setting.Number_of_players__gm));
            Assert.True(panel._mainContainer.activeSelf && !panel._playerContainer.activeSelf);

            // The course list: the catalogue's rows with their level stars, sorted by name both ways; the chosen row is stored.
            panel._onCourseSelect.onClick.Invoke();
            Frames.Step(3);
            var list = panel.GetComponentInChildren<IVCourseItemInfiniteScroll>();
            string[] Names() => list._itemList.OrderBy(i => int.Parse(i.name)).Select(i => i._courseName.text).ToArray();
            // Each name is cut to its cell.
            Assert.Equal(new[] { "Test Hills Golf Clu...", "Test Dunes Country ..." }, Names());
            Assert.Equal(new[] { true, false, false, false, false }, list._itemList[1]._levelCourse.Select(s => s.gameObject.activeSelf));
            Assert.Equal(list._itemList[1]._empty, list._itemList[1]._levelCourse[0].sprite);
            list._categorybtn[0].onClick.Invoke();
            Assert.Equal(new[] { "Test Dunes Country ...", "Test Hills Golf Clu..." }, Names());
            list._categorybtn[0].onClick.Invoke();
            Assert.Equal(new[] { "Test Hills Golf Clu...", "Test Dunes Country ..." }, Names());
            var dunes = list._itemList.Single(i => i._courseName.text.StartsWith("Test Dunes"));
            IVUtil.SetSelectedGameObject(dunes.gameObject);
            Frames.Step(2);
            Assert.Equal("Test Dunes Country Club", Text(panel.GetComponentInChildren<IVCourseThumbnail>(), "_courseNameText"));
            dunes.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("0_0_2", IVUtil.GetGameSetting(Setting.Course));
            Assert.True(list._okbtn.gameObject.activeSelf);
        }

        [Fact]
        public void InGameHudFollowsTheShotsOfAHole()
        {
            var system = StartRound(distanceUnit: 1);
            var canvas = GameObject.FindGameObjectWithTag(IVConfig.TAG_CANVAS);
            T Hud<T>() where T : Component => canvas.GetComponentsInChildren<T>(true).Single();
            var first = system._currentPlayer;

            // The first tee: the board and the cards in yards, the lie, the club, the marker over the flag, the mulligan count,
            // the sensor icons clear (connected), the minimap with its image and the balls.
            var board = Hud<IVGameBoardUI>();
            Assert.Equal(("HOLE 01", "PAR3", "66yd"), (board._holeNum.text, board._parNum.text, board._totalDistance.text));
            var card = canvas.GetComponentsInChildren<IVPlayerInfoItem>(true).First(c => Field<IVPlayerInfoSO>(c, "_player") == first);
            Assert.True(card.gameObject.activeSelf);
            Assert.Equal((first.nickName, "1st"), (Text(card, "_nameText"), Text(card, "_shotCountText")));
            Assert.EndsWith("yd", Text(card, "_distanceText"));
            var lie = Hud<IVFieldLayerUI>();
            Assert.Equal(new[] { false, true, false, false, false }, Rows(Field<GameObject[]>(lie, "_layerImages")));
            Assert.False(Field<TMP_Text>(lie, "_greenSpeedText").gameObject.activeSelf);
            var club = Hud<IVClubUI>();
            Assert.True(club.gameObject.activeSelf);
            Assert.Equal(IVUtil.GetClubShortName(), club._clubText.text);
            var label = Hud<IVHoleCupMarkerUI>();
            float toHole = Convert.ToSingle(DataBus.Last(d => d.key == IVGameData.GameDataEnum.Distance_To_Hole).value);
            Assert.Equal((IVUtil.ConvertMeterToYardOrFeet(toHole, Setting.yd).ToString("N1"), " yd"), (label._markerDistanceValue.text, label._markerDistanceUnit.text));
            var marker = UnityEngine.Object.FindObjectOfType<IVHoleCupMarker2D>();
            Frames.Step(2);
            Assert.Equal((system._currentPlayer.newholePos.x, system._currentPlayer.newholePos.z), (marker.transform.position.x, marker.transform.position.z));
            Assert.True(marker.transform.position.y > 0.5f);
            var mulligan = Hud<IVMulliganUI>();
            Assert.Equal((true, "3"), (mulligan._parentUI.activeSelf, mulligan._countText.text));
            Assert.Equal(0f, Field<Image>(Hud<IVBluetoothUIGame>(), "_bluetoothImage").color.a);
            Assert.Equal(0f, Field<Image>(Hud<IVBatteryInGameUI>(), "_batteryImage").color.a);
            var minimap = Hud<IVMinimap>();
            Wait(() => minimap._minimapImage.sprite != null, "the minimap image");
            Assert.Empty(Frames.Errors);
            var balls = minimap._ballRect.Take(2).Select(b => b.anchoredPosition).ToArray();
            Assert.True(minimap._ballRect.Take(2).All(b => b.GetComponent<Image>().enabled) && !minimap._ballRect[2].GetComponent<Image>().enabled);
            Assert.NotEqual("", minimap.distanceIP.text);

            // The ready zone (after the view's 2 s), as the sensor reports the ball found at its place: held still, the view
            // tilts down to it; moved, it tilts back and the panel over the ball hides. The zone's icon shows where the ball is.
            Look(2f);
            void ReadyZone(byte status) => Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage,
                new byte[] { 1, 0, status, 1 }.Concat(new[] { 1200, -300, 0 }.SelectMany(BitConverter.GetBytes)).ToArray()));
            ReadyZone(0);
            Wait(() => !system._isReadyToCamera, "the view tilted to the ball");
            var zone = Hud<IVReadyZoneUI>();
            Assert.True(zone._ballIconRect.gameObject.activeSelf);
            Assert.Equal((-2f, -8f), (MathF.Round(zone._ballIconRect.anchoredPosition.x), MathF.Round(zone._ballIconRect.anchoredPosition.y)));
            Look(1f);
            ReadyZone(1);
            Wait(() => DataBus.Any(d => d.key == IVGameData.GameDataEnum.SetReadyUI), "the view tilting back");
            Assert.False(Field<GameObject>(Hud<IVReadyUI>(), "_readyUI").activeSelf);
            Wait(() => system._isReadyToCamera && mulligan._parentUI.activeSelf, "the view back");

            // The club change from the remote: one club up (the wedge chosen for the distance is the last); the indicator follows.
            string before = club._clubText.text;
            Key(0x68);
            RunUntil(() => Find<IVClubChangePopup>() != null, 5f, "the club change");
            Frames.Step(3);
            var popup = Find<IVClubChangePopup>();
            popup._upButton.onClick.Invoke();
            popup._clubButton.onClick.Invoke();
            RunUntil(() => club._clubText.text != before, 5f, "the indicator");
            Assert.Equal(IVUtil.GetClubShortName(), club._clubText.text);

            // A tee shot: the club and mulligan buttons hide while it flies, the shot panel shows its figures in the units set
            // (speed in m/s, distances in yards) and hides when it is done; on the minimap the shooter's marker follows the ball.
            var info = Hud<IVPlayInfoUIInGame>();
            var values = canvas.GetComponentsInChildren<IVPlayInfoValueItem>(true).ToDictionary(v => v._gamedataEnum);
            var rows = canvas.GetComponentsInChildren<IVGameDataUI>(true).ToDictionary(v => v._gamedataEnum);
            Assert.Equal(new[] { "m/s", "yd", "yd" }, values.Values.Select(v => v.GetComponentInChildren<IVPlayInfoUnitItem>()._text.text));
            (bool club, bool mulligan, float panel)? flying = null;
            _onShotDone = () => flying ??= (club.gameObject.activeSelf, mulligan._parentUI.activeSelf, info.GetComponent<CanvasGroup>().alpha);
            Play(system, 24f, 30f, 0f, 3000);
            Assert.Equal((false, false, 1f), flying);
            float carry = Convert.ToSingle(DataBus.Last(d => d.key == IVGameData.GameDataEnum.Carry).value);
            float run = Convert.ToSingle(DataBus.Last(d => d.key == IVGameData.GameDataEnum.Run).value);
            Assert.Equal(("24.0", IVUtil.ConvertMeterToYardOrFeet(carry, Setting.yd).ToString("N1")), (values[IVGameData.GameDataEnum.Ball_speed]._value.text, values[IVGameData.GameDataEnum.Carry]._value.text));
            Assert.Equal(IVUtil.ConvertMeterToYardOrFeet(carry, Setting.yd).ToString("N1"), Text(info, "_carryValue"));
            Assert.StartsWith(IVUtil.ConvertMeterToYardOrFeet(run, Setting.yd).ToString("N1"), rows[IVGameData.GameDataEnum.Run]._value.text);
            Assert.Equal("3,000 rpm", rows[IVGameData.GameDataEnum.Back_spin]._value.text);
            Assert.Equal(0f, info.GetComponent<CanvasGroup>().alpha);
            Wait(() => balls[first.id] != minimap._ballRect[first.id].anchoredPosition, "the shooter's marker to follow");

            // The hole played out with the game's own aim: on the green the minimap's label gives the putt's distance, the lie shows
            // the green and its speed, the marker and the shot panel give feet (and inches); the hole-out notice and the card
            // name the score.
            while (!system._currentPlayer.isPutt) PlayToTheHole(system);
            var p = system._currentPlayer;
            Wait(() => minimap.distanceIP2Hole.enabled && minimap.distanceIP2Hole.text == IVUtil.GetDistanceUIText(Mathf.Min(p.yardage, p.GetClubDistance()), true), "the minimap's distance label");
            Assert.Equal(new[] { false, false, true, false, false }, Rows(Field<GameObject[]>(lie, "_layerImages")));
            Assert.True(Field<TMP_Text>(lie, "_greenSpeedText").gameObject.activeSelf);
            RunUntil(() => label._markerDistanceUnit.text == " ft", 5f, "the marker in feet");
            var putter = p;
            var notice = Hud<IVHoleInNoticeUI>();
            PlayToTheHole(system);
            Assert.True(info.Distance_Ft.activeSelf && !info.Distance_M.activeSelf);
            Assert.Matches("^[0-9]+'$", info.Distance_ft_value_ft.text);
            for (int i = 0; i < 8 && !putter.holeEnd; i++) PlayToTheHole(system);
            Assert.True(putter.holeEnd);
            string[] names = { "EAGLE", "BIRDIE", "PAR", "BOGEY", "DOUBLE BOGEY", "TRIPLE BOGEY" };
            Assert.Equal(names[putter.score + 2], notice._holeIn_text.text);
            Assert.Equal(names[putter.score + 2], Text(canvas.GetComponentsInChildren<IVPlayerInfoItem>(true).First(c => Field<IVPlayerInfoSO>(c, "_player") == putter), "_holeOutScoreName"));
            Assert.Empty(Frames.Errors);
        }
    }
}
