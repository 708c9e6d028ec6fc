using System;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Vectrosity;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    /// <summary>The practice modes as the player reaches them (signed in, the sensor paired, a mode button, Graphic or Data mode,
    /// the loading screen), with shots arriving from the sensor.</summary>
    public class ModeTests : GameTest
    {
        int Count(IVGameData.GameDataEnum key) => DataBus.FindAll(e => e.key == key).Count;

        static float Data(IVGameData.GameDataEnum key) => IVUtil.GetGameData(key);

        /// <summary>The last value published on the data bus under a key (those that IVGameData keeps no field for).</summary>
        object Published(IVGameData.GameDataEnum key) => DataBus.FindLast(e => e.key == key).value;

        /// <summary>The player's start up to the home menu: the sensor scene that the intro adds, the main menu, signing in as a
        /// new user who skips the tutorial, which leaves the Bluetooth popup open.</summary>
        internal static IVMain SignIn()
        {
            Host.Server.AddUser("golfer", "password1", "golfer@example.com");
            Scenes.Load("DRANOFENConnect");
            var main = OpenMainMenu();
            var login = Find<IVLoginPopup>();
            login._idInputTPL._inputField.text = "golfer";
            login._pwInputTPL._inputField.text = "password1";
            login._loginButton.onClick.Invoke();
            Wait(() => Find<IVTutorialPopup>() != null, "the tutorial offer");
            Frames.Step(2);
            Part<Button>(Find<IVTutorialPopup>(), "_skipButton").onClick.Invoke();
            Wait(() => Find<IVBluetoothPopup>() != null, "the Bluetooth popup");
            return main;
        }

        /// <summary>Signs in and pairs the player's sensor, the one listed in the Bluetooth popup.</summary>
        internal static IVMain SignInAndPair()
        {
            var main = SignIn();
            var popup = Find<IVBluetoothPopup>();
            Wait(() => popup._devices.Count == 1, "the sensor listed");
            Frames.Step(5);
            popup._container.GetComponentInChildren<IVBluetoothItem>().GetComponent<Button>().onClick.Invoke();
            Wait(() => !popup && DRANOFENConnector.Instance.IsBLEConnected && VirtualSensor.IsNotifying(), "the sensor paired");
            return main;
        }

        /// <summary>A mode button of the home menu, then its panel's Graphic or Data mode button; the loading screen asks the
        /// sensor for its charge and closes once the sensor answers and the mode's scene is ready.</summary>
        internal static void EnterMode(IVMain main, Func<IVHome, Button> mode, bool dataMode = false)
        {
            mode(main._homePanel.GetComponent<IVHome>()).onClick.Invoke();
            Frames.Step(2);
            var panel = Find<IVMainMenuPanel>();
            (dataMode ? panel._dataModeButton : panel._graphicModeButton).onClick.Invoke();
            Wait(() => VirtualSensor.GetCommands().Any(c => c[0] == 0x86), "the loading screen's charge request");
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage, 6, 0, 1));
            Wait(() => !SceneManager.GetSceneByName("LoadingScene").isLoaded, "the loading screen to close");
        }

        internal static T Part<T>(Component c, string name) where T : Component =>
            c.GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == name).GetComponent<T>();

        /// <summary>The sensor's shot event: speed m/s, angle and direction degrees, spin rpm, axis degrees (hundredths on the wire).</summary>
        internal static void SensorShot(float speed, float angle, float dir, float spin, float axis)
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

        /// <summary>The sensor's ready event: its status (0: no ball in the zone) and the ball found at x, y (hundredths).</summary>
        static void SensorReady(byte status, int x, int y) =>
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.EventMessage,
                new byte[] { 1, 0, status, 1 }.Concat(BitConverter.GetBytes(x)).Concat(BitConverter.GetBytes(y)).Concat(BitConverter.GetBytes(0)).ToArray()));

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

        static void Setting(IVGameSetting.GameSettingEnum key, int value) => IVUtil.SetGameSetting(key, value);

        /// <summary>The ready event as the sensor sends it: no ball in the zone draws the ball faint, a ball found draws it
        /// whole, and the zone is published each time.</summary>
        void ReadyBallShowsTheZone(GameObject ball)
        {
            int zones = Count(IVGameData.GameDataEnum.Mqtt_ReadyZone);
            SensorReady(0, 0, 0);
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_ReadyZone) == zones + 1, "the empty ready zone");
            Assert.Equal(0.3f, ball.GetComponent<Renderer>().material.color.a, 3);
            SensorReady(2, 1234, -250);
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_ReadyZone) == zones + 2, "the ready zone with the ball");
            Assert.Equal(1f, ball.GetComponent<Renderer>().material.color.a);
            Assert.Equal(12.34f, ((ReadyZoneData)Published(IVGameData.GameDataEnum.Mqtt_ReadyZone)).bx);
        }

        [Fact]
        public void DrivingRangeDataModeReplaysTheShotAndShowsTheClubData()
        {
            var main = SignInAndPair();
            EnterMode(main, h => h._drivingRangesButton, true);
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the data mode to be ready");

            SensorShot(60f, 12f, -3f, 3000f, -5f);
            // The sensor measures the club after the ball: its data follows the shot.
            Wait(() => Count(IVGameData.GameDataEnum.Shot) == 1, "the shot");
            SensorClub(2.5f, -1.5f, -3f, 14f);
            RunUntil(() => Count(IVGameData.GameDataEnum.After_Shot) == 1, 5f, "the replay");
            float distance = Data(IVGameData.GameDataEnum.Distance), carry = Data(IVGameData.GameDataEnum.Carry);
            Assert.InRange(carry, 160f, 200f);
            Assert.Equal(distance - carry, Data(IVGameData.GameDataEnum.Run), 2);
            RunUntil(() => Text("Total").text.Contains(distance.ToString("F1")), 5f, "the total");
            Wait(() => Text("InToOutValue").text.Contains("2.5"), "the club data");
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

        [Fact]
        public void PuttingPracticePlacesTheHoleAndHolesOut()
        {
            var main = SignInAndPair();
            Setting(IVGameSetting.GameSettingEnum.Green_speed, 0); // 8 m on the stimpmeter
            Setting(IVGameSetting.GameSettingEnum.Sound_effect, 0); // on
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 1); // consecutive, from 2 + min metres
            Setting(IVGameSetting.GameSettingEnum.Distance_Min__pt, 2);
            Setting(IVGameSetting.GameSettingEnum.Distance_Max__pt, 3);
            EnterMode(main, h => h._puttingPracticeButton);
            var putting = Find<IVPuttingSceneManager>();
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the green to be ready");
            var start = putting._ball.transform.position;
            Assert.Equal(4f, Data(IVGameData.GameDataEnum.Distance_To_Hole), 3);
            Assert.Equal(4f, Vector3.Distance(start, putting._holecupRoot.transform.position), 1);
            ReadyBallShowsTheZone(putting._ball);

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

            // The putt model on this green: the same putt rolls further on a faster green (8 to 13 on the stimpmeter).
            var phy = putting._ball.GetComponent<IVShot>()._phy;
            float Putt(int greenSpeed)
            {
                Setting(IVGameSetting.GameSettingEnum.Green_speed, greenSpeed);
                phy.sim_putt(start, putting._holecupRoot.transform.position, Time.fixedDeltaTime, 1.5f, 0, 0, 0, 0, 0, 0, 0, 0, true);
                return Vector3.Distance(start, phy._sim_total);
            }
            float slow = Putt(0), fast = Putt(5);
            Assert.True(slow > 0.5f && fast > slow * 1.3f, $"a faster green rolls the putt further: {slow} {fast}");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void NearPinInYardsShowsTheMinimapAndTheShotEndsInsideTheConcedeRing()
        {
            var main = SignInAndPair();
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 1); // yards
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__np, 0); // fixed: 10 + 10 * n
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, 0);
            EnterMode(main, h => h._nearPinButton);
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the tee to be ready");
            var ball = GameObject.FindWithTag("Ball");
            var pin = GameObject.Find("HoleCupRoot").transform.position;
            var start = ball.transform.position;
            float target = 10f * 0.9144f;
            Assert.Equal(target, Data(IVGameData.GameDataEnum.Distance_To_Hole), 3);
            Assert.Equal(target, Vector2.Distance(new Vector2(start.x, start.z), new Vector2(pin.x, pin.z)), 1);
            Assert.Equal(IVClubData.ClubType.S_Wedge, IVClubData.currentClub);

            // The minimap: the green round the hole, the hole straight up from the ball, 60 m over its 512 pixels.
            var minimap = Find<IVMinimapNearPin>();
            var map = Part<Image>(minimap, "Map");
            Wait(() => map.sprite != null, "the minimap image");
            Assert.Equal((256, 512), (map.sprite.texture.width, map.sprite.texture.height));
            var hole = Part<RectTransform>(minimap, "HoleMarker").anchoredPosition;
            var marker = Part<RectTransform>(minimap, "BallMarker").anchoredPosition;
            Assert.Equal(new Vector2(0.5f, -0.5f), hole);
            Assert.Equal(0f, marker.x - hole.x, 1);
            Assert.Equal(-target * 512f / 60f, marker.y - hole.y, 1);
            RunUntil(() => Part<TMP_Text>(minimap, "Distance").text == "10.0 yd", 2f, "the distance on the minimap");

            // The speed that the flight model itself says stops the ball half a metre short of the pin.
            var phy = ball.GetComponent<IVShot>()._phy;
            float speed = 5f;
            for (; speed < 40f; speed += 0.05f)
            {
                phy.sim_flight(start, pin, Time.fixedDeltaTime, speed, 30f, 0f, 6000f, 0f, 0, 0, 0, 0, true);
                if (Vector3.Distance(start, phy._sim_total) > target - 0.5f) break;
            }
            var concedeText = (TMP_Text)typeof(IVNearPinSceneManager).GetField("_concedeText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find<IVNearPinSceneManager>());
            float alpha = 0f;
            SensorShot(speed, 30f, 0f, 6000f, 0f);
            RunUntil(() => { alpha = Mathf.Max(alpha, concedeText.alpha); return Count(IVGameData.GameDataEnum.Shot_Done) == 1; }, 30f, "Shot_Done");
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance_To_Hole), 0f, 1.5f);
            Assert.InRange(Data(IVGameData.GameDataEnum.Carry), target - 6f, target - 0.5f);
            Assert.InRange((float)Published(IVGameData.GameDataEnum.Apex), 0.5f, 5f);
            Assert.True(alpha > 0.5f, "the concede text shows");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void NearPinDataModeDrawsTheLineToTheBallAndTheTargetFollowsTheSettings()
        {
            var main = SignInAndPair();
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__np, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, 2);
            EnterMode(main, h => h._nearPinButton, true);
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the data mode to be ready");
            Assert.Equal("30 m", Text("TargetDistanceValue").text);
            Assert.Equal(30f, Data(IVGameData.GameDataEnum.Distance_To_Hole));

            SensorShot(30f, 25f, 0f, 6000f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            Assert.InRange(Data(IVGameData.GameDataEnum.Distance), 40f, 80f);
            // The line from the target to where the ball stopped, drawn in the top view.
            var system = Find<IVNearPinDataModeSystem>();
            var line = (VectorLine)typeof(IVNearPinDataModeSystem).GetField("_vectorLine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(system);
            Assert.Equal(1, line.drawCount);
            Assert.Equal(2, line.points2.Count);
            Assert.Equal("TopViewDistanceFrame", line.mask.name);

            // Yards chosen in the in-game settings (the Setting button): the target shows in yards when the popup closes.
            GameObject.Find("Setting").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => Find<IVEditSettingPopup>() != null, 2f, "the in-game settings");
            Frames.Step(2);
            Find<IVEditSettingPopup>().GetComponentsInChildren<IVSettingOption>().First(o => o._settingKey == IVGameSetting.GameSettingEnum.Distance_unit).GetComponent<Button>().onClick.Invoke();
            Frames.Step(2);
            Find<IVSettingPopup_ver2>()._toggleGroup.GetComponentsInChildren<IVSelectData>()[1]._toggle.isOn = true;
            Frames.Step(2);
            Find<IVEditSettingPopup>()._backbutton.onClick.Invoke();
            RunUntil(() => Text("TargetDistanceValue").text == "30 yd", 5f, "the target in yards");
            Assert.Empty(Frames.Errors);
        }

        [Fact]
        public void PuttingDataModeMeasuresThePuttToTheTarget()
        {
            var main = SignInAndPair();
            Setting(IVGameSetting.GameSettingEnum.Green_speed, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_unit, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, 0);
            Setting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, 3);
            EnterMode(main, h => h._puttingPracticeButton, true);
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
        }

        [Fact]
        public void DrivingRangeShowsTheReadyBallPublishesTheShotAndResets()
        {
            var main = SignInAndPair();
            EnterMode(main, h => h._drivingRangesButton);
            var range = Find<IVDrivingRangesSystem>();
            Wait(() => Count(IVGameData.GameDataEnum.Mqtt_Setup) > 0, "the range to be ready");
            var tee = range._ball.transform.position;
            ReadyBallShowsTheZone(range._ball);

            SensorShot(60f, 12f, 0f, 3000f, 0f);
            RunUntil(() => Count(IVGameData.GameDataEnum.Shot_Done) == 1, 30f, "Shot_Done");
            Assert.Equal(1, Count(IVGameData.GameDataEnum.After_Shot));
            float distance = Data(IVGameData.GameDataEnum.Distance), carry = Data(IVGameData.GameDataEnum.Carry);
            Assert.InRange(carry, 160f, 200f);
            Assert.InRange((float)Published(IVGameData.GameDataEnum.Apex), 15f, 25f);
            Assert.Equal(distance - carry, Data(IVGameData.GameDataEnum.Run), 2);
            Assert.True(distance > carry);
            // The range's target stands 266.62 m from the lower tee: the distance to it is how far short or long the ball is.
            Assert.Equal(Math.Abs(distance - 266.62f), Data(IVGameData.GameDataEnum.Distance_To_Hole), 1);
            Assert.InRange(Data(IVGameData.GameDataEnum.SideError), 0f, 1f);
            Wait(() => range._shotReady, "the next shot");
            Assert.Equal(tee, range._ball.transform.position);

            // The floor button moves the tee to the upper deck, and distances are measured from there.
            GameObject.Find("FloorButton").GetComponent<Button>().onClick.Invoke();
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
