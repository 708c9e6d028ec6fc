/*
 * Checks the ball flight and putt models through the running game. A driving-range sensor shot is
 * recorded through IVGameData._gameDataDelegate: IVShot's prediction is captured when the Shot
 * entry arrives and the ball's position when Shot_Done arrives, then the two are compared.
 * sim_flight is also called directly for an aimed shot and for each ball type. A putt on a rotated
 * green mesh is checked for downhill break. IVClubData's automatic club choice is checked against
 * set distances.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>Flight and putt model: a sensor shot on the driving range flown by IVShot on the ball's rigidbody against
    /// IV_Ball_Physics's prediction, direction and the ball-type setting, a putt across a tilted green, and the club chosen for a distance.</summary>
    public class PhysicsTests : GameTest
    {
        [Fact]
        public void LiveShotComesToRestWhereTheFlightModelPredicts()
        {
            var main = ModeTests.SignInAndPair();
            ModeTests.EnterMode(main, h => h._drivingRangesButton);
            var range = Find<IVDrivingRangesSystem>();
            Wait(() => range._shotReady, "the driving range");
            var ball = range._ball;
            // _phy is the flight model whose sim_flight fills _sim_total, _sim_apex and
            // _sim_carry.
            var phy = ball.GetComponent<IVShot>()._phy;

            // The range predicts the shot with the model as the sensor's shot arrives, then flies it; where the ball rests when
            // the shot is done is measured.
            Vector3 predicted = default, predictedApex = default, predictedCarry = default;
            Vector3? rest = null;
            IVGameData.GameDataDelegate record = (key, value) =>
            {
                // The prediction is copied when the Shot entry arrives, before the ball has flown.
                if (key == IVGameData.GameDataEnum.Shot) (predicted, predictedApex, predictedCarry) = (phy._sim_total, phy._sim_apex, phy._sim_carry);
                if (key == IVGameData.GameDataEnum.Shot_Done) rest = ball.transform.position;
            };
            IVGameData._gameDataDelegate += record;
            float apex = 0f;
            var tee = ball.transform.position;
            ModeTests.SensorShot(60f, 12f, 0f, 3000f, 0f);
            // The apex is the highest y seen in any frame while waiting for the ball to rest.
            RunUntil(() => { apex = Mathf.Max(apex, ball.transform.position.y); return rest != null; }, 30f, "the ball to stop");
            IVGameData._gameDataDelegate -= record;
            // The predicted apex is 15 to 25 m above the tee, and the carry is 160 to 200 m from
            // it.
            Assert.InRange(predictedApex.y - tee.y, 15f, 25f);
            Assert.InRange(Vector3.Distance(tee, predictedCarry), 160f, 200f);
            Assert.True(Vector3.Distance(tee, predicted) > Vector3.Distance(tee, predictedCarry), "the ball runs on after landing");
            // The rest point must lie within 1 m of the predicted total.
            Assert.True(Vector3.Distance(rest.Value, predicted) < 1f, $"rests at {rest}, predicted {predicted}");
            // The sampled apex may differ by 0.5 m, since the height is only read once per frame.
            Assert.InRange(apex, predictedApex.y - 0.5f, predictedApex.y + 0.5f);

            // The model for other settings, from the same tee down the range: a shot aimed 10° right with spin tilted right
            // lands right of the line, and the tour balls carry further.
            var forward = new Vector3(predicted.x - tee.x, 0, predicted.z - tee.z).normalized;
            // In Unity's left-handed axes, Cross(up, forward) points to the right of forward.
            var right = Vector3.Cross(Vector3.up, forward);
            var target = tee + forward * 100f;
            phy.sim_flight(tee, target, Time.fixedDeltaTime, 60f, 12f, 10f, 3000f, 20f, 0, 0, 0, 0, false);
            // The aimed shot must end more than 15 m right of the line.
            Assert.True(Vector3.Dot(phy._sim_total - tee, right) > 15f, "direction and spin axis move the ball right: " + phy._sim_total);
            // The same 50 m/s, 14°, 4000 rpm shot each time, measured as carry along forward.
            float Flight() { phy.sim_flight(tee, target, Time.fixedDeltaTime, 50f, 14f, 0f, 4000f, 0f, 0, 0, 0, 0, false); return Vector3.Dot(phy._sim_carry - tee, forward); }
            // Only the ball-type setting changes between the three flights.
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 0);
            float standard = Flight();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 1);
            float tour5 = Flight();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 2);
            float tour10 = Flight();
            Assert.True(standard < tour5 && tour5 < tour10, $"ball speed gains 2.6 % and 5.3 %: {standard} {tour5} {tour10}");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void PuttOnATiltedGreenBreaksDownhill()
        {
            var main = ModeTests.SignInAndPair();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 1);
            // Putting distance settings are set before the mode is entered.
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt, 2);
            ModeTests.EnterMode(main, h => h._puttingPracticeButton);
            var putting = Find<IVPuttingSceneManager>();
            Wait(() => DataBus.Exists(e => e.key == IVGameData.GameDataEnum.Mqtt_Setup), "the green to be ready");
            var ball = putting._ball;
            var start = ball.transform.position;
            var hole = putting._holecupRoot.transform.position;
            // The aim is the flattened direction from ball to cup, and right is taken across it.
            var aim = new Vector3(hole.x - start.x, 0f, hole.z - start.z).normalized;
            var right = Vector3.Cross(Vector3.up, aim);

            // The green's surface mesh tilted 2° across the line, as the scene manager's TestSlope tilts it.
            GameObject.Find("Putting_onemesh").transform.Rotate(aim, 2f, Space.World);
            // A ray from 500 m above the ball hits only the Onemesh layer. The assertion fails if
            // the green is missed.
            Assert.True(Physics.Raycast(start + Vector3.up * 500f, Vector3.down, out var hit, 1000f, IVUtil.FindLayerMask("Onemesh")));
            // The tilted surface's normal leans toward the low side, so +1 means downhill is to
            // the right and −1 means it is to the left.
            float downhill = Mathf.Sign(Vector3.Dot(hit.normal, right));
            Vector3? rest = null;
            IVGameData.GameDataDelegate record = (key, value) => { if (key == IVGameData.GameDataEnum.Shot_Done) rest = ball.transform.position; };
            IVGameData._gameDataDelegate += record;
            ModeTests.SensorShot(1.5f, 0f, 0f, 0f, 0f);
            RunUntil(() => rest != null, 30f, "the ball to stop");
            IVGameData._gameDataDelegate -= record;
            // Multiplying by the sign makes a positive side mean downhill, whichever way the mesh
            // tilted.
            float side = Vector3.Dot(rest.Value - start, right) * downhill;
            Assert.True(side > 0.1f, $"the putt breaks {side} m downhill");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void ClubIsChosenForTheDistance()
        {
            (int, int) sent = default;
            // sent keeps the last (club, value) pair raised as Mqtt_Club.
            IVGameData._gameDataDelegate += (k, v) => { if (k == IVGameData.GameDataEnum.Mqtt_Club) sent = ((int, int))v; };
            // 143 m picks the 6 iron and 146 m the 5 iron, so the switch between them lies between
            // those distances.
            Assert.Equal(IVClubData.ClubType.iron6, IVClubData.UpdateAutoChangeClub(143f));
            Assert.Equal(IVClubData.ClubType.iron5, IVClubData.UpdateAutoChangeClub(146f));
            Assert.Equal(IVClubData.ClubType.wood3, IVClubData.UpdateAutoChangeClub(260f));
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.UpdateAutoChangeClub(30f));
            // The last call, for 30 m, also leaves currentClub set to the sand wedge.
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.currentClub);
            // The pair sent for that 30 m choice carries 12 as its second item.
            Assert.Equal(12, sent.Item2);
        }
    }
}
