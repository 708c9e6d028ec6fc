using System;
using System.Collections.Generic;
using StandIn.Sensor;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>The practice modes, each from its scene as the player builds it, with shots arriving from the sensor.</summary>
    public class ModeTests : GameTest
    {
        readonly List<(IVGameData.GameDataEnum key, object value)> _events = new List<(IVGameData.GameDataEnum, object)>();

        public ModeTests()
        {
            IVGameData._gameDataDelegate += Record;
        }

        public override void Dispose()
        {
            IVGameData._gameDataDelegate -= Record;
            base.Dispose();
        }

        void Record(IVGameData.GameDataEnum key, object value) => _events.Add((key, value));

        int Count(IVGameData.GameDataEnum key) => _events.FindAll(e => e.key == key).Count;

        static float Data(IVGameData.GameDataEnum key) => IVUtil.GetGameData(key);

        /// <summary>The last value published on the data bus under a key (those that IVGameData keeps no field for).</summary>
        object Published(IVGameData.GameDataEnum key) => _events.FindLast(e => e.key == key).value;

        /// <summary>Runs frames at the real pace until the condition holds: image loading and pairing run on worker threads.</summary>
        static void Wait(Func<bool> condition, string what)
        {
            Frames.Paced = true;
            try { RunUntil(condition, 20f, what); }
            finally { Frames.Paced = false; }
        }

        /// <summary>Pairs the virtual sensor as the connector does, so the modes take its shots.</summary>
        static void ConnectSensor()
        {
            Scenes.Load("DRANOFENConnect");
            StandIn.Player.GameScenes.Ui(); // where a popup at pairing (a firmware notice) opens
            Frames.Step(2);
            DRANOFENConnector.Instance.ConnectBLE("00:11:22:33:44:55");
            Wait(() => VirtualSensor.IsNotifying() && DRANOFENConnector.Instance.IsBLEConnected, "the sensor to connect");
            Frames.RunFor(4f); // the connector sends the club again 2 and 3 s after pairing outside the main menu
        }

        /// <summary>The sensor's shot event: speed m/s, angle and direction degrees, spin rpm, axis degrees (hundredths on the wire).</summary>
        static void SensorShot(float speed, float angle, float dir, float spin, float axis)
        {
            var m = new byte[16];
            m[0] = 2;
            BitConverter.GetBytes((short)(speed * 100)).CopyTo(m, 2);
            BitConverter.GetBytes((short)(angle * 100)).CopyTo(m, 4);
            BitConverter.GetBytes((short)(dir * 100)).CopyTo(m, 6);
            BitConverter.GetBytes((short)spin).CopyTo(m, 8);
            BitConverter.GetBytes((short)(axis * 100)).CopyTo(m, 10);
            BitConverter.GetBytes((short)(spin * 0.95f)).CopyTo(m, 12);
            BitConverter.GetBytes((short)(spin * 0.05f)).CopyTo(m, 14);
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage, m));
        }

        /// <summary>The sensor's club event: path, face, attack angle and dynamic loft in hundredths of a degree.</summary>
        static void SensorClub(float path, float face, float attack, float loft)
        {
            var m = new byte[10];
            m[0] = 7;
            BitConverter.GetBytes((short)(path * 100)).CopyTo(m, 2);
            BitConverter.GetBytes((short)(face * 100)).CopyTo(m, 4);
            BitConverter.GetBytes((short)(attack * 100)).CopyTo(m, 6);
            BitConverter.GetBytes((short)(loft * 100)).CopyTo(m, 8);
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage, m));
        }

        static TMP_Text Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>();

        [Fact]
        public void DrivingRangeDataModeReplaysTheShotAndShowsTheClubData()
        {
            ConnectSensor();
            IVUtil._loadingProgressValue = 0.6f; // the loading screen's share
            Scenes.Load("DrivingRangeDataMode");
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the data mode to be ready");

            SensorShot(60f, 12f, -3f, 3000f, -5f);
            SensorClub(2.5f, -1.5f, -3f, 14f);
            RunUntil(() => Count(IVGameData.GameDataEnum.After_Shot) == 1, 5f, "the replay");
            float distance = Data(IVGameData.GameDataEnum.Distance), carry = Data(IVGameData.GameDataEnum.Carry);
            Assert.InRange(carry, 160f, 200f);
            Assert.Equal(distance - carry, Data(IVGameData.GameDataEnum.Run), 2);
            RunUntil(() => Text("Total").text.Contains(distance.ToString("F1")), 5f, "the total");
            Assert.Contains("2.5", Text("InToOutValue").text);
            Assert.Contains("1.5", Text("FaceOpenedValue").text);
            Assert.Contains("14.0", Text("DynamicLoftValue").text);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            RunUntil(() => Count(IVGameData.GameDataEnum.RealtimeBallPos) > 100, 5f, "the path to stream to the traces");
            Frames.RunFor(2f);
            var last = (Vector3)Published(IVGameData.GameDataEnum.RealtimeBallPos);
            Assert.InRange(last.x, distance - 5f, distance + 1f);
            Assert.Empty(Frames.Errors);

            SensorShot(50f, 15f, 0f, 4000f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 2, 30f, "the second shot");
            Assert.True(Data(IVGameData.GameDataEnum.Carry) < carry);
        }

        static void Setting(IVGameSetting.GameSettingEnum key, int value) => IVUtil.SetGameSetting(key, value);

        [Fact]
        public void PuttingPracticePlacesTheHoleAndHolesOut()
        {
            PhysicsTests.Database();
            Setting(IVGameSetting.GameSettingEnum.Green_speed, 0); // 8 m on the stimpmeter
            Setting(IVGameSetting.GameSettingEnum.Sound_effect, 0); // on
            IVSoundHelper.Init(); // as the home menu does
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 1); // consecutive, from 2 + min metres
            Setting(IVGameSetting.GameSettingEnum.Distance_Min__pt, 2);
            Setting(IVGameSetting.GameSettingEnum.Distance_Max__pt, 3);
            ConnectSensor();
            Scenes.Load("Mode_Putting");
            var putting = Find<IVPuttingSceneManager>();
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the green to be ready");
            var start = putting._ball.transform.position;
            Assert.Equal(4f, Data(IVGameData.GameDataEnum.Distance_To_Hole), 3);
            Assert.Equal(4f, Vector3.Distance(start, putting._holecupRoot.transform.position), 1);

            // A putt straight at the hole that stops short.
            SensorShot(1.5f, 0f, 0f, 0f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            float rolled = Data(IVGameData.GameDataEnum.Distance);
            Assert.InRange(rolled, 0.5f, 3.5f);
            Assert.Equal(4f - rolled, Data(IVGameData.GameDataEnum.Distance_To_Hole), 1);
            Assert.InRange(Data(IVGameData.GameDataEnum.SideError), 0f, 0.05f);
            Assert.Equal(0, Count(IVGameData.GameDataEnum.HoleIn));

            // The next hole is a metre further, the ball back at the start; this putt drops.
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 1, "the next hole");
            Assert.Equal(5f, Data(IVGameData.GameDataEnum.Distance_To_Hole), 3);
            Assert.Equal(start, putting._ball.transform.position);
            SensorShot(2.85f, 0f, 0f, 0f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 2, 30f, "the second Shot_Done");
            Assert.True(Count(IVGameData.GameDataEnum.HoleIn) > 0, "the ball drops into the cup");
            Assert.InRange(putting._holecupRoot.transform.position.y - putting._ball.transform.position.y, 0.05f, 0.1f);
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance_To_Hole), 0f, 0.1f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name.Contains("hole_in"));
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void NearPinShotEndsNearThePinInsideTheConcedeRing()
        {
            PhysicsTests.Database();
            IVGameSetting.Init(); // as the intro does: the club distances among them
            IVManagers.Init();
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__np, 0); // fixed: 10 + 10 * n metres
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, 4);
            ConnectSensor();
            Scenes.Load("Mode_NearPin");
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the tee to be ready");
            var ball = GameObject.FindWithTag("Ball");
            var pin = GameObject.Find("HoleCupRoot").transform.position;
            var start = ball.transform.position;
            Assert.Equal(50f, Data(IVGameData.GameDataEnum.Distance_To_Hole), 3);
            Assert.Equal(50f, Vector2.Distance(new Vector2(start.x, start.z), new Vector2(pin.x, pin.z)), 1);
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.currentClub);

            // The speed that the flight model itself says stops the ball half a metre short of the pin.
            var phy = ball.GetComponent<IVShot>()._phy;
            float speed = 15f;
            for (; speed < 40f; speed += 0.1f)
            {
                phy.sim_flight(start, pin, Time.fixedDeltaTime, speed, 30f, 0f, 6000f, 0f, 0, 0, 0, 0, true);
                if (Vector3.Distance(start, phy._sim_total) > 49.5f) break;
            }
            var concedeText = (TMP_Text)typeof(IVNearPinSceneManager).GetField("_concedeText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find<IVNearPinSceneManager>());
            float alpha = 0f;
            SensorShot(speed, 30f, 0f, 6000f, 0f);
            RunUntil(() => { alpha = Mathf.Max(alpha, concedeText.alpha); return Count(IVGameData.GameDataEnum.Shot_Done) == 1; }, 30f, "Shot_Done");
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance_To_Hole), 0f, 1.5f);
            Assert.InRange(Data(IVGameData.GameDataEnum.Carry), 35f, 49f);
            Assert.InRange((float)Published(IVGameData.GameDataEnum.Apex), 3f, 20f);
            Assert.True(alpha > 0.5f, "the concede text shows");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void NearPinDataModeTargetFollowsTheSettings()
        {
            PhysicsTests.Database();
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__np, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, 2);
            ConnectSensor();
            IVUtil._loadingProgressValue = 0.6f; // the loading screen's share
            Scenes.Load("NearPinDataMode");
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the data mode to be ready");
            Assert.Equal("30 m", Text("TargetDistanceValue").text);
            Assert.Equal(30f, Data(IVGameData.GameDataEnum.Distance_To_Hole));

            SensorShot(30f, 25f, 0f, 6000f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance), 40f, 80f);

            // Yards chosen in the in-game settings: the target shows in yards when the menu closes.
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 1);
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.GameMenu, 0);
            RunUntil(() => Text("TargetDistanceValue").text == "30 yd", 5f, "the target in yards");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void PuttingDataModeMeasuresThePuttToTheTarget()
        {
            PhysicsTests.Database();
            Setting(IVGameSetting.GameSettingEnum.Green_speed, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, 3);
            ConnectSensor();
            var landing = IVConfig._landingPage;
            IVConfig._landingPage = IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE; // as the home menu sets it
            Scenes.Load("PuttingDataMode");
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the data mode to be ready");
            string target = Text("TargetDistanceValue").text;
            Assert.EndsWith("m", target);
            float targetMetres = float.Parse(target.TrimEnd('m'));
            Assert.InRange(targetMetres, 2f, 15f);

            SensorShot(2f, 0f, 0f, 0f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            float distance = Data(IVGameData.GameDataEnum.Distance);
            Assert.InRange(distance, 1f, 6f);
            Assert.Equal(Math.Abs(targetMetres - distance), Data(IVGameData.GameDataEnum.Distance_To_Hole), 1);
            Assert.True(Count(IVGameData.GameDataEnum.RealtimeBallPos) > 20, "the putt streams to the green view");
            Assert.Empty(Frames.Errors);
            IVConfig._landingPage = landing;
        }

        [Fact]
        public void DrivingRangeShotPublishesItsResultsAndResets()
        {
            PhysicsTests.Database();
            ConnectSensor();
            Scenes.Load("DrivingRange");
            var range = Find<IVDrivingRangesSystem>();
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the range to be ready");
            var tee = range._ball.transform.position;

            SensorShot(60f, 12f, 0f, 3000f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            Assert.Equal(1, Count(IVGameData.GameDataEnum.After_Shot));
            float distance = Data(IVGameData.GameDataEnum.Distance), carry = Data(IVGameData.GameDataEnum.Carry);
            Assert.InRange(carry, 160f, 200f);
            Assert.InRange((float)Published(IVGameData.GameDataEnum.Apex), 15f, 25f);
            Assert.Equal(distance - carry, Data(IVGameData.GameDataEnum.Run), 2);
            Assert.True(distance > carry);
            Assert.InRange(Data(IVGameData.GameDataEnum.SideError), 0f, 1f);
            Assert.Equal(tee, range._ball.transform.position);
            Assert.True(range._shotReady);

            // The floor button moves the tee to the upper deck, and distances are measured from there.
            range.ChangeFloorButtonEvent();
            Assert.Equal(1, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor));
            Assert.Equal(15.93f, range._ball.transform.position.y, 2);
            SensorShot(55f, 14f, 8f, 3500f, 15f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 2, 30f, "the second Shot_Done");
            Assert.InRange(Data(IVGameData.GameDataEnum.SideError), 10f, 60f);
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance) - Data(IVGameData.GameDataEnum.SideError), 120f, 200f);
            Assert.Equal(15.93f, range._ball.transform.position.y, 2);
            Assert.Empty(Frames.Errors);
        }
    }
}
