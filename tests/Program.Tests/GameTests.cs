using System;
using System.Collections.Generic;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>The 18-hole stroke-play game from the first tee to the score board, with shots from the virtual sensor.</summary>
    public class GameTests : GameTest
    {
        readonly List<(IVGameData.GameDataEnum key, object value)> _data = new List<(IVGameData.GameDataEnum, object)>();
        IVGameSystem _system;
        int _restField;

        public GameTests()
        {
            // A new player process: the shot manager's status loop is started once per process.
            typeof(IVShotManager).GetField("_mainCoroutine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            IVGameData._gameDataDelegate += Record;
        }

        public override void Dispose()
        {
            IVGameData._gameDataDelegate -= Record;
            IVHoleInNoticeUI._holeInNoticeDelegate -= Notice;
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            base.Dispose();
        }

        void Record(IVGameData.GameDataEnum key, object value)
        {
            // The lie where the ball came to rest is the last one published before Shot_Done.
            if (key == IVGameData.GameDataEnum.Shot_Done) _restField = Last<int>(IVGameData.GameDataEnum.Field_Layer);
            _data.Add((key, value));
        }

        readonly List<int> _notices = new List<int>();
        void Notice(int score, bool concede, bool doublePar, bool ace) => _notices.Add(score);

        T Last<T>(IVGameData.GameDataEnum key) => (T)_data.Last(d => d.key == key).value;
        float Value(IVGameData.GameDataEnum key) => Convert.ToSingle(_data.Last(d => d.key == key).value);
        IVPlayerInfoSO Current => _system._currentPlayer;

        static void Wait(Func<bool> condition, string what)
        {
            Frames.Paced = true;
            try { RunUntil(condition, 20, what); }
            finally { Frames.Paced = false; }
        }

        /// <summary>A shot as the sensor sends it (event 2: speed, angle, direction in hundredths, spin rate, axis, back and side spin),
        /// then the turn to its end: the next shot ready, or the game's end.</summary>
        void Play(float speed, float angle, float dir, int spin)
        {
            _data.Clear();
            var values = new[] { (int)(speed * 100), (int)(angle * 100), (int)(dir * 100), spin, 0, spin, 0 }.SelectMany(v => BitConverter.GetBytes((short)v));
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage, new byte[] { 2, 0 }.Concat(values).ToArray()));
            Wait(() => _data.Any(d => d.key == IVGameData.GameDataEnum.Shot), "the shot");
            RunUntil(() => _data.Any(d => d.key == IVGameData.GameDataEnum.Shot_Done), 40f, "the shot's end");
            RunUntil(() => _system._shotReady || _system._holenum >= 18, 60f, "the next turn");
        }

        /// <summary>The putt speed that the game's own putt model gives for rolling to the cup and a little past.</summary>
        float PuttSpeed()
        {
            var phy = Current.ivShot._phy;
            var ball = Current.ball.transform.position;
            float stimp = phy._smeter_surface_green[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed)];
            float distance = IVUtil.Get2DDistance(ball, Current.newholePos) + 0.2f, lo = 0.1f, hi = 15f;
            for (int i = 0; i < 25; i++)
            {
                float mid = (lo + hi) / 2;
                phy.sim_putt(ball, Current.targetPos, Time.fixedDeltaTime, mid, 0, 0, 0, 0, 0, 0, _system._localDir, stimp, true);
                if (phy.GetSimDistance() < distance) lo = mid; else hi = mid;
            }
            return lo;
        }

        /// <summary>A key of the remote as the sensor relays it (IR message: the code, then a press).</summary>
        static void Key(uint code) => Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.IRMessage, BitConverter.GetBytes(code).Concat(new byte[] { 0 }).ToArray()));

        static GameObject Popup(string name) => GameObject.FindGameObjectsWithTag(IVConfig.TAG_MODAL_WINDOWS)
            .SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name.Contains(name) && g.name.EndsWith("(Clone)"));

        static string Text(Component c, string field) => ((TMPro.TMP_Text)c.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c)).text;

        [Fact]
        public void TwoPlayersPlayTheRoundToTheScoreBoard()
        {
            // Signed in on the main menu (with the local database that the intro leaves), the sensor connected.
            Host.Server.AddUser("golfer", "password1", "golfer@example.com");
            Host.Server.SetUserCredit("golfer", 5);
            Host.Server.SetDeviceWallet("SN0001", 1);
            Scenes.Load("DRANOFENConnect");
            Scenes.Load("Main");
            var database = Placeholders.MakePrefab("Database", typeof(IVDatabase));
            database.tag = "Database";
            Placeholders.MakePrefabChild(database, "SimpleSQL", typeof(SimpleSQL.SimpleSQLManager));
            Object.Instantiate(database).name = "Database";
            RunUntil(() => Find<VELSALIO.IVLoginPopup>() != null, 10f, "the login popup");
            var login = Find<VELSALIO.IVLoginPopup>();
            login._idInputTPL._inputField.text = "golfer";
            login._pwInputTPL._inputField.text = "password1";
            login._loginButton.onClick.Invoke();
            RunUntil(() => VELSALIO.Model.Me.Instance.IsLogin, 10f, "the sign-in");
            var connector = SingletonMonoBehaviour<DRANOFENConnector>.Instance;
            connector.ConnectBLE("00:11:22:33:44:55");
            Wait(() => connector.IsBLEConnected && IVConfig.CONNECTED_DEVICE_SERIALNUMBER == "SN0001", "the sensor");
            RunUntil(() => IVUtil.courseInfoDownloadFlag.DownloadSuccess, 10f, "the course catalogue");

            // Two players on the catalogue's first course, as the game panel stores them; a 4 ft concede ring.
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm, 2);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Course, "0_0_1");
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Concede_Distance__pt, 3);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            IVConfig._landingPage = IVConfig.LANDINGPAGE.GAME_SCENE;
            Scenes.Load("Game");
            _system = Find<IVGameSystem>();
            IVHoleInNoticeUI._holeInNoticeDelegate += Notice;
            RunUntil(() => _system._shotReady, 30f, "the first tee");

            // 1. The hole: the ball on its tee, the cup on the green, the lie published, the board.
            var board = Find<IVGameBoardUI>();
            Assert.Equal(("Test Hills GC", "HOLE 01", "PAR3", "60m"), (board._title.text, board._holeNum.text, board._parNum.text, board._totalDistance.text));
            Assert.True(Current.ball.transform.position.z < 8f && Value(IVGameData.GameDataEnum.Distance_To_Hole) > 40f);
            Assert.Equal((int)IVFieldChecker.MaskType.MT_GREEN, IVFieldChecker.GetFieldMask(_system._holecup_pos));
            Assert.Equal((int)IVFieldChecker.MaskType.MT_FAIRWAY, Last<int>(IVGameData.GameDataEnum.Field_Layer));

            // 2. A shot: its figures published, Shot_Done, the turn to the farther player (still on the tee).
            var first = Current;
            Play(24f, 45f, 0f, 9000);
            foreach (var key in new[] { IVGameData.GameDataEnum.Distance, IVGameData.GameDataEnum.Distance_To_Hole, IVGameData.GameDataEnum.Carry, IVGameData.GameDataEnum.Apex, IVGameData.GameDataEnum.Run })
                Assert.True(Value(key) > 0f, key + " published");
            Assert.Equal(Value(IVGameData.GameDataEnum.Distance) - Value(IVGameData.GameDataEnum.Carry), Value(IVGameData.GameDataEnum.Run), 3);
            Assert.NotSame(first, Current);

            // 3. OB: stroke and distance, back on the tee with two strokes.
            var second = Current;
            var tee = second.ball.transform.position;
            Play(40f, 20f, 60f, 3000);
            Assert.Equal((int)IVFieldChecker.MaskType.MT_OB, _restField);
            Assert.Equal(2, second.shot);
            Assert.Equal(tee, second.ball.transform.position);

            // 4. Mulligan: the popup's use button restores the stroke before the OB.
            _system.UseMulligan();
            Frames.Step(2);
            var mulligan = Find<IVMulliganPopup>();
            Assert.Equal("3", mulligan._countValueText.text);
            mulligan._useButton.onClick.Invoke();
            RunUntil(() => _system._shotReady && second.shot == 0, 30f, "the stroke restored");
            Assert.Equal(2, second.mulligan);

            // 7. Remote keys (after the view's 2 s lock): right and left turn the aim, the club keys open the club change.
            Frames.RunFor(6f);
            int dir = _system._dir;
            Key(0x6A);
            RunUntil(() => _system._dir == (dir + 1) % 360, 5f, "the aim turned right");
            Key(0x69);
            RunUntil(() => _system._dir == dir, 5f, "the aim turned back");
            Key(0x68);
            RunUntil(() => Popup("ClubChange") != null, 5f, "the club change");
            Frames.Step(3);
            Popup("ClubChange").GetComponent<IVClubChangePopup>()._clubButton.onClick.Invoke();
            Frames.Step(3);

            // 3. The hole played out (putts aimed with the game's own putt model): each player's score on the notice and the card.
            for (int i = 0; i < 12 && _system._holenum == 0; i++)
            {
                if (Current.isPutt) Play(PuttSpeed(), 0f, 0f, 0);
                else Play(24f, 45f, 0f, 9000);
            }
            Assert.Equal(1, _system._holenum);
            Assert.Equal(2, _notices.Count);
            Assert.All(Object.FindObjectsOfType<IVPlayerInfoItem>(true).Take(2), c => Assert.NotEqual("", Text(c, "_holeOutScoreName")));

            // 5. The hole's credit, device credit first, then the user's; points earned.
            Assert.Equal((0, 4), (Host.Server.GetDeviceWallet("SN0001"), Host.Server.GetUser("golfer").Credit));
            Assert.True(Host.Server.GetUser("golfer").Points > 0);

            // The other holes: three OB tee shots each reach the double-par cap (score par).
            while (_system._holenum < 18)
                Play(10f, 10f, 180f, 0);
            Assert.Equal(3, _notices.Last());

            // 6. The winners (ties share), then the score board with each player's scores; the game end logged.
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
        }
    }
}
