using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>Flight and putt model: IV_Ball_Physics's predictions, a live shot driven by IVShot on the ball's rigidbody,
    /// the ball-type and green-speed settings, and the club chosen for a distance.</summary>
    public class PhysicsTests : GameTest
    {
        /// <summary>The settings database, as the intro leaves it (setting changes are written to it).</summary>
        internal static void Database()
        {
            var database = new GameObject("Database") { tag = "Database" };
            GameScenes.Child(database, "SimpleSQL", typeof(SimpleSQL.SimpleSQLManager));
            database.AddComponent<IVDatabase>();
        }

        static IVShot Setup(string surface, out GameObject ball)
        {
            IVFieldChecker.SetHoleOneMesh(GameScenes.Ground("Onemesh", "Onemesh", surface, new Vector3(0, 0, 150), 600f));
            ball = GameScenes.Ball();
            ball.transform.position = new Vector3(0, 0.02135f, 0);
            Frames.Step();
            return ball.GetComponent<IVShot>();
        }

        [Fact]
        public void LiveShotComesToRestWhereTheFlightModelPredicts()
        {
            var shot = Setup("fairway", out var ball);
            var phy = shot._phy;
            var target = new Vector3(0, 0, 100);
            phy.sim_flight(ball.transform.position, target, Time.fixedDeltaTime, 60f, 12f, 0f, 3000f, 0f, 0, 0, 0, 0, true);
            Assert.InRange(phy._sim_apex.y, 15f, 25f);
            Assert.InRange(phy._sim_carry.z, 160f, 200f);
            Assert.True(phy._sim_total.z > phy._sim_carry.z, "the ball runs on after landing");
            var predicted = phy._sim_total;

            float apex = 0f;
            shot.Shot(ball.GetComponent<Rigidbody>(), target, 60f, 12f, 0f, 3000f, 0f, 0, 0, 0);
            RunUntil(() => { apex = Mathf.Max(apex, ball.transform.position.y); return shot.HasBallStopped(); }, 30f, "the ball to stop");
            Assert.True(Vector3.Distance(ball.transform.position, predicted) < 1f, $"rests at {ball.transform.position}, predicted {predicted}");
            Assert.InRange(apex, phy._sim_apex.y - 0.5f, phy._sim_apex.y + 0.5f);
            Assert.InRange(ball.transform.position.y, 0f, 0.05f);

            // A shot aimed 10° right with spin tilted right lands right of the line (x > 0 is right of +z).
            phy.sim_flight(Vector3.zero, target, Time.fixedDeltaTime, 60f, 12f, 10f, 3000f, 20f, 0, 0, 0, 0, false);
            Assert.True(phy._sim_total.x > 15f, "direction and spin axis move the ball right: " + phy._sim_total);
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void BallTypeAndGreenSpeedChangeTheResult()
        {
            Database();
            var shot = Setup("green", out var ball);
            var phy = shot._phy;
            var start = ball.transform.position;
            var target = start + Vector3.forward * 10f;
            float Flight() { phy.sim_flight(start, target, Time.fixedDeltaTime, 50f, 14f, 0f, 4000f, 0f, 0, 0, 0, 0, false); return phy._sim_carry.z; }
            float Putt() { phy.sim_putt(start, target, Time.fixedDeltaTime, 3f, 0, 0, 0, 0, 0, 0, 0, 0, true); return phy._sim_total.z - start.z; }

            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 0);
            float standard = Flight();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 1);
            float tour5 = Flight();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 2);
            float tour10 = Flight();
            Assert.True(standard < tour5 && tour5 < tour10, $"ball speed gains 2.6 % and 5.3 %: {standard} {tour5} {tour10}");
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 0);

            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Green_speed, 0);
            float slow = Putt();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Green_speed, 6);
            float fast = Putt();
            Assert.True(slow > 2f && fast > slow * 1.3f, $"a faster green (8 to 14 m) rolls the putt further: {slow} {fast}");

            // The live putt rolls on the green at the set speed and stops near the prediction.
            float predicted = Putt();
            shot.Shot(ball.GetComponent<Rigidbody>(), target, 3f, 0, 0, 0, 0, 0, 0, 0, true);
            RunUntil(() => shot.HasBallStopped(), 20f, "the putt to stop");
            Assert.InRange(ball.transform.position.z - start.z, predicted - 0.5f, predicted + 0.5f);
        }

        [Fact]
        public void ClubIsChosenForTheDistance()
        {
            (int, int) sent = default;
            IVGameData._gameDataDelegate += (k, v) => { if (k == IVGameData.GameDataEnum.Mqtt_Club) sent = ((int, int))v; };
            Assert.Equal(IVClubData.ClubType.iron6, IVClubData.UpdateAutoChangeClub(143f));
            Assert.Equal(IVClubData.ClubType.iron5, IVClubData.UpdateAutoChangeClub(146f));
            Assert.Equal(IVClubData.ClubType.wood3, IVClubData.UpdateAutoChangeClub(260f));
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.UpdateAutoChangeClub(30f));
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.currentClub);
            Assert.Equal(12, sent.Item2);
        }
    }
}
