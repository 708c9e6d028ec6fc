using System;
using System.Collections.Generic;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>The 18-hole stroke-play game as the player reaches it from the start, with shots from the virtual sensor.</summary>
    public class GameTests : GameTest
    {
        readonly List<(IVGameData.GameDataEnum key, object value)> _data = new List<(IVGameData.GameDataEnum, object)>();
        readonly List<(int score, bool doublePar)> _notices = new List<(int, bool)>();
        IVGameSystem _system;
        int _restField;

        public GameTests()
        {
            IVGameData._gameDataDelegate += Record;
            IVHoleInNoticeUI._holeInNoticeDelegate += Notice;
        }

        public override void Dispose()
        {
            IVGameData._gameDataDelegate -= Record;
            IVHoleInNoticeUI._holeInNoticeDelegate -= Notice;
            base.Dispose();
        }

        void Record(IVGameData.GameDataEnum key, object value)
        {
            // The lie where the ball came to rest is the last one published before Shot_Done.
            if (key == IVGameData.GameDataEnum.Shot_Done) _restField = Convert.ToInt32(_data.Last(d => d.key == IVGameData.GameDataEnum.Field_Layer).value);
            _data.Add((key, value));
        }
        void Notice(int score, bool concede, bool doublePar, bool ace) => _notices.Add((score, doublePar));

        float Value(IVGameData.GameDataEnum key) => Convert.ToSingle(_data.Last(d => d.key == key).value);
        IVPlayerInfoSO Current => _system._currentPlayer;

        /// <summary>The player looks at the view for a while (real time: the minimap's images decode on their own threads).</summary>
        internal static void Look(float seconds)
        {
            Frames.Paced = true;
            try { Frames.RunFor(seconds); }
            finally { Frames.Paced = false; }
        }

        internal static T Field<T>(object target, string field) =>
            (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);

        /// <summary>The start as the player goes: the intro (with the sensor link scene that it loads), the main menu, sign-in
        /// (with credit on the account and on the sensor), the tutorial question skipped; the sensor list opens.</summary>
        internal static IVMain SignIn()
        {
            Host.Server.AddUser("golfer", "password1", "golfer@example.com");
            Host.Server.SetUserCredit("golfer", 40);
            Host.Server.SetDeviceWallet("SN0001", 1);
            Scenes.Load("DRANOFENConnect", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            var main = OpenMainMenu();
            var login = Find<VELSALIO.IVLoginPopup>();
            login._idInputTPL._inputField.text = "golfer";
            login._pwInputTPL._inputField.text = "password1";
            login._loginButton.onClick.Invoke();
            Wait(() => Find<IVTutorialPopup>() != null, "the tutorial question");
            Field<Button>(Find<IVTutorialPopup>(), "_skipButton").onClick.Invoke();
            Wait(() => Find<IVBluetoothItem>() != null, "the sensor list");
            return main;
        }

        /// <summary>From the start to the first tee: sign-in, the sensor paired from its list, the game panel with two players on
        /// course TST, the entrance popup, the loading scene and the Game scene.</summary>
        internal static IVGameSystem StartRound(int distanceUnit = 0)
        {
            var system = EnterGame(distanceUnit);
            RunUntil(() => system._shotReady, 60f, "the first tee");
            SeeTheMinimap(null);
            return system;
        }

        static IVGameSystem EnterGame(int distanceUnit = 0)
        {
            var main = SignIn();
            Find<IVBluetoothItem>().GetComponent<Button>().onClick.Invoke();
            Wait(() => Find<IVBluetoothPopup>() == null && IVConfig.CONNECTED_DEVICE_SERIALNUMBER == "SN0001" && IVUtil.CourseInfoDownloadSucess, "the sensor and the course catalogue");
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, distanceUnit);

            main._homePanel.GetComponent<IVHome>()._gameButton.onClick.Invoke();
            Frames.Step(3);
            var panel = main._gamePanel.GetComponent<IVGamePlayerPanel>();
            panel._onPlayerSetting.onClick.Invoke();
            panel._addPlayer.onClick.Invoke();
            panel._playerContainerOK.onClick.Invoke();
            panel._onCourseSelect.onClick.Invoke();
            Frames.Step(3);
            var course = panel.GetComponentsInChildren<IVGolfCourseItem>().First(i => i._courseName.text.StartsWith("Test Hills"));
            IVUtil.SetSelectedGameObject(course.gameObject);
            course.GetComponent<Button>().onClick.Invoke();
            panel._courseSelectOK.onClick.Invoke();
            main._gamePanel.GetComponent<IVMainMenuPanel>()._graphicModeButton.onClick.Invoke();
            Frames.Step(2);
            var entrance = Find<IVGameSceneEntrancePopup>();
            Assert.Equal("41", entrance._yourCreditsText.text);
            entrance._playButton.onClick.Invoke();
            Wait(() => Find<IVLoadingSystem>() != null, "the loading scene");
            Wait(() => Find<IVGameSystem>() != null, "the game scene", 60f);
            return Find<IVGameSystem>();
        }

        /// <summary>A shot as the sensor sends it (event 2: speed, angle, direction in hundredths, spin rate, axis, back and side
        /// spin), then the turn to its end: the next shot ready, or the game's end.</summary>
        internal static void Play(IVGameSystem system, float speed, float angle, float dir, int spin)
        {
            var view = MinimapView();
            var values = new[] { (int)(speed * 100), (int)(angle * 100), (int)(dir * 100), spin, 0, spin, 0 }.SelectMany(v => BitConverter.GetBytes((short)v));
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage, new byte[] { 2, 0 }.Concat(values).ToArray()));
            Wait(() => !system._shotReady, "the shot");
            RunUntil(() => system._shotReady || system._holenum >= 18, 90f, "the next turn");
            if (system._holenum < 18) SeeTheMinimap(view);
        }

        static Sprite MinimapView() => Find<IVMinimap>()._minimapImage.sprite;

        /// <summary>The player looks at the turn's view until its minimap is drawn anew (real time: its images decode on their own
        /// threads while a turn begins, as a player's look at the view gives them time to).</summary>
        static void SeeTheMinimap(Sprite before) => Wait(() => MinimapView() != before, "the turn's minimap");

        /// <summary>The current player's next stroke aimed with the game's own models: on the green the putt speed that rolls
        /// a little past the cup, elsewhere the pitch (45°) whose flight and roll end at the cup.</summary>
        internal static void PlayToTheHole(IVGameSystem system)
        {
            var player = system._currentPlayer;
            var phy = player.ivShot._phy;
            var ball = player.ball.transform.position;
            float distance = IVUtil.Get2DDistance(ball, player.newholePos), lo = 0.1f, hi = player.isPutt ? 15f : 60f;
            for (int i = 0; i < 25; i++)
            {
                float mid = (lo + hi) / 2;
                if (player.isPutt) phy.sim_putt(ball, player.targetPos, Time.fixedDeltaTime, mid, 0, 0, 0, 0, 0, 0, system._localDir, 0, true);
                else phy.sim_flight(ball, player.targetPos, Time.fixedDeltaTime, mid, 45, 0, 6000, 0, 0, 0, system._localDir, 0, true);
                if (phy.GetSimDistance() < distance + (player.isPutt ? 0.2f : 0f)) lo = mid; else hi = mid;
            }
            if (player.isPutt) Play(system, lo, 0f, 0f, 0);
            else Play(system, lo, 45f, 0f, 6000);
        }

        /// <summary>The current player's pitch (45°) to come to rest at p, aimed with the game's own model as the shot gives it
        /// its inputs (the level's bonus, then the wind; the game's pre-shot simulation reads the wind of the shot before): the
        /// speed for the distance, then the sensor's direction for the side, in turn.</summary>
        static void PitchTo(IVGameSystem system, Vector3 p)
        {
            var player = system._currentPlayer;
            var ball = player.ball.transform.position;
            var phy = new IV_Ball_Physics(player.ivShot);
            phy.init();
            float windDir = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction), speed = 0f, dir = 0f;
            float Yaw(Vector3 v) => Mathf.Atan2(v.x - ball.x, v.z - ball.z) * Mathf.Rad2Deg;
            for (int n = 0; n < 4; n++, dir += Yaw(p) - Yaw(phy._sim_total))
                for (float lo = 5f, hi = 60f, i = 0; i < 25; i++)
                {
                    float s = speed = (lo + hi) / 2, a = 45f, d = dir, spin = 6000f, axis = 0f, wind = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);
                    player.ivShot.LevelBonus(player.ball.GetComponent<Rigidbody>(), player.targetPos, ref s, ref a, ref d, ref spin, ref axis, ref wind, false, player.level);
                    phy.set_Input(Vector3.zero, spin, axis, wind, windDir, s, false);
                    phy.sim_flight(ball, player.targetPos, Time.fixedDeltaTime, s, a, d, spin, axis, wind, windDir, system._localDir, 0, true);
                    if (IVUtil.Get2DDistance(ball, phy._sim_total) < IVUtil.Get2DDistance(ball, p)) lo = speed; else hi = speed;
                }
            Play(system, speed, 45f, dir, 6000);
        }

        /// <summary>A key of the remote as the sensor relays it (IR message: the code, then a press).</summary>
        internal static void Key(uint code) => Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.IRMessage, BitConverter.GetBytes(code).Concat(new byte[] { 0 }).ToArray()));

        static string Text(Component c, string field) => Field<TMPro.TMP_Text>(c, field).text;

        [Fact]
        public void TwoPlayersPlayTheRoundToTheScoreBoard()
        {
            _system = StartRound();

            // 1. The hole: the ball on its tee, the cup on the green, the lie published, the board.
            var board = Find<IVGameBoardUI>();
            Assert.Equal(("Test Hills GC", "HOLE 01", "PAR3", "60m"), (board._title.text, board._holeNum.text, board._parNum.text, board._totalDistance.text));
            Assert.True(Current.ball.transform.position.z < 8f && Value(IVGameData.GameDataEnum.Distance_To_Hole) > 40f);
            Assert.Equal((int)IVFieldChecker.MaskType.MT_GREEN, IVFieldChecker.GetFieldMask(_system._holecup_pos));
            Assert.Equal((int)IVFieldChecker.MaskType.MT_FAIRWAY, Convert.ToInt32(_data.Last(d => d.key == IVGameData.GameDataEnum.Field_Layer).value));

            // 2. A shot: its figures published, Shot_Done, the turn to the farther player (still on the tee).
            var first = Current;
            _data.Clear();
            Play(_system, 24f, 30f, 0f, 3000);
            foreach (var key in new[] { IVGameData.GameDataEnum.Distance, IVGameData.GameDataEnum.Distance_To_Hole, IVGameData.GameDataEnum.Carry, IVGameData.GameDataEnum.Apex, IVGameData.GameDataEnum.Run })
                Assert.True(Value(key) > 0f, key + " published");
            Assert.Equal(Value(IVGameData.GameDataEnum.Distance) - Value(IVGameData.GameDataEnum.Carry), Value(IVGameData.GameDataEnum.Run), 3);
            Assert.Contains(_data, d => d.key == IVGameData.GameDataEnum.Shot_Done);
            Assert.NotSame(first, Current);

            // 3. OB: stroke and distance, back on the tee with two strokes.
            var second = Current;
            var tee = second.ball.transform.position;
            Play(_system, 60f, 15f, 0f, 3000);
            Assert.Equal((int)IVFieldChecker.MaskType.MT_OB, _restField);
            Assert.Equal(2, second.shot);
            Assert.Equal(tee, second.ball.transform.position);

            // 4. Mulligan (the HUD's button, a moment after the view shows): the popup's use button restores the stroke before the OB.
            Look(1f);
            Find<IVMulliganUI>()._parentUI.GetComponent<Button>().onClick.Invoke();
            RunUntil(() => Find<IVMulliganPopup>() != null, 5f, "the mulligan popup");
            Frames.Step(2);
            var mulligan = Find<IVMulliganPopup>();
            Assert.Equal("3", mulligan._countValueText.text);
            var view = MinimapView();
            mulligan._useButton.onClick.Invoke();
            Frames.RunFor(5f); // the view of the restored lie loads
            RunUntil(() => _system._shotReady, 30f, "the stroke restored");
            SeeTheMinimap(view);
            Assert.Equal(0, second.shot);
            Assert.Equal(2, second.mulligan);

            // 5. The remote's right and left keys turn the aim a degree each (the view's 2 s lock is over).
            int dir = _system._dir;
            Key(0x6A);
            RunUntil(() => _system._dir == (dir + 1) % 360, 5f, "the aim turned right");
            Key(0x69);
            RunUntil(() => _system._dir == dir, 5f, "the aim turned back");

            // 6. The hole played out, each stroke aimed with the game's own models: each player holes out with a score.
            for (int i = 0; i < 12 && _system._holenum == 0; i++)
                PlayToTheHole(_system);
            Assert.Equal(1, _system._holenum);
            Assert.Equal(2, _notices.Count);
            Assert.Contains(_notices, n => !n.doublePar);
            Assert.All(new[] { first, second }, p => Assert.Equal(p.scoreArray[0], p.totalScore));
            var cards = Object.FindObjectsOfType<IVPlayerInfoItem>(true).Take(2).Select(c => Text(c, "_holeOutScoreName")).ToArray();
            Assert.All(cards, c => Assert.NotEqual("", c));

            // 7. The hole's credit, device credit first, then the user's; points earned.
            Assert.Equal((0, 39), (Host.Server.GetDeviceWallet("SN0001"), Host.Server.GetUser("golfer").Credit));
            Assert.True(Host.Server.GetUser("golfer").Points > 0);

            // 8. The other holes: three OB tee shots each reach the double-par cap (score par). Nothing there waits on a reply
            // that a game timeout bounds (the server's are bounded in wall time), so frames run without their 1 ms.
            Frames.MinFrameMilliseconds = 0;
            try
            {
                while (_system._holenum < 18)
                    Play(_system, 60f, 15f, 0f, 3000);
            }
            finally { Frames.MinFrameMilliseconds = 1; }
            Assert.Equal((3, true), _notices.Last());

            // 9. The winners (ties share), then the score board with each player's scores; the game end logged.
            var winner = Find<IVWinnerUI>();
            RunUntil(() => winner.GetComponentsInChildren<IVWinnerFrame>().Length > 0, 10f, "the winners");
            var players = new[] { first, second };
            int low = players.Min(p => p.totalShot);
            Assert.Equal(players.Count(p => p.totalShot == low), winner.GetComponentsInChildren<IVWinnerFrame>().Length);
            var scoreBoard = Object.FindObjectsOfType<IVScoreBoard>(true).Single();
            RunUntil(() => scoreBoard.gameObject.activeSelf, 10f, "the score board");
            var rows = scoreBoard.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).Where(t => t.Length > 0).ToList();
            Assert.All(players, p => Assert.Contains(rows, r => r.StartsWith(p.nickName) && r.Split("  ").Length == 20));
            RunUntil(() => Host.Server.GetActivityPosts().Any(a => a.Activity == "Game End"), 10f, "the game end activity");
            Assert.True(Frames.Errors.Count == 0, string.Join("\n", Frames.Errors));
        }

        [Fact]
        public void AnApproachThatStopsBetweenPhotoSpotsIsShownWhereItStopped()
        {
            // The first hole's photo spots as the server lists them; the point on the green a few metres short of the cup that
            // lies farthest from them all.
            _system = StartRound();
            string list;
            using (var http = new System.Net.Http.HttpClient()) list = http.GetStringAsync(Host.Server.BaseAddress + "live/AssetData/maps/games/test/h01/map_p/h01.json").Result;
            var spots = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(list).Values.SelectMany(l => l).Select(n => n.Split('_'))
                .Select(n => new Vector3(float.Parse(n[3]), 0f, float.Parse(n[5]))).ToList();
            var cup = _system._holecup_pos;
            var stop = (from x in Enumerable.Range(-20, 41) from z in Enumerable.Range(30, 21) select new Vector3(cup.x + x / 10f, 0f, cup.z - z / 10f))
                .Where(q => IVFieldChecker.GetFieldMask(q) == (int)IVFieldChecker.MaskType.MT_GREEN)
                .OrderByDescending(q => spots.Min(s => IVUtil.Get2DDistance(s, q))).First();

            // The approach stops there; at its putt the ball and the cup are shown as far apart as the HUD says they are.
            var putter = Current;
            PitchTo(_system, stop);
            for (int i = 0; i < 8 && Current != putter; i++) PlayToTheHole(_system);
            Assert.True(Current == putter && putter.isPutt && IVUtil.Get2DDistance(putter.stopBallPos, stop) < 0.5f);
            Assert.Equal(putter.yardage, IVUtil.Get2DDistance(putter.ball.transform.position, putter.newholePos), 2);
            Assert.Equal(putter.yardage, Value(IVGameData.GameDataEnum.Distance_To_Hole), 3);
        }

        [Fact]
        public void ABrokenSpotListShowsTheErrorPopupAndRetryOpensTheHole()
        {
            // The first hole's list of photo spots on the CDN is damaged: the hole can't be set up.
            string list = "live/AssetData/maps/games/test/h01/map_p/h01.json";
            string good;
            using (var http = new System.Net.Http.HttpClient()) good = http.GetStringAsync(Host.Server.BaseAddress + list).Result;
            Host.Server.PutFile("/" + list, "<html>");
            _system = EnterGame();
            RunUntil(() => Find<IVErrorPopup>() != null, 30f, "the error popup");
            Frames.Step(2);
            var popup = Find<IVErrorPopup>();
            Assert.Equal("Server error", Field<IVLocalizedText>(popup, "_titleText").text);
            Assert.Equal("The server did not answer. Try again. [E304]", Field<IVLocalizedText>(popup, "_contentText").text);

            // Mended on the server, Retry sets the hole up again: the first tee.
            Host.Server.PutFile("/" + list, good);
            Field<Button>(popup, "_retryButton").onClick.Invoke();
            RunUntil(() => _system._shotReady, 60f, "the first tee");
            Assert.Equal(0, _system._holenum);
            Assert.Null(Find<IVErrorPopup>());
        }
    }
}
