using System;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using UnityEngine.StandIn;
using VELSALIO;
using VELSALIO.Model;
using Xunit;

namespace Program.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void IntroStopsAtTheWindowsGate()
        {
            Scenes.Load("Intro");
            RunUntil(() => Find<IVMiniAlertPopup>() != null, 5f, "the alert");
            Frames.Step(2);
            var alert = Find<IVMiniAlertPopup>();
            Assert.Equal("Unsupported Windows", alert._title.text);
            Assert.Equal("This program needs Windows 10 version 2004 (build 19041) or later.", alert._description.text);
            alert._rightButton.onClick.Invoke();
            Frames.Step(2);
            Assert.True(Frames.QuitRequested);
            // The steps after the gate never ran: no sensor scene, no config request.
            Assert.Null(Find<DRANOFENConnector>());
            Assert.DoesNotContain(Host.Server.GetRequestLog(), r => r.Path.StartsWith("/v1/config"));
        }

        [Fact]
        public void MainMenuPingsEachRegionAndTakesTheFastestCdn()
        {
            OpenMainMenu();
            Frames.Paced = true; // the frames of the player, which time the pings
            try { RunUntil(() => IVConfig.IV_GET_MAP_CDN_ROOT, 10f, "the server choice"); }
            finally { Frames.Paced = false; }
            var pings = Host.Server.GetRequestLog().Where(r => r.Path == "/ping").Select(r => r.Host).ToArray();
            Assert.Equal(new[] { "dynamodb.ap-northeast-2.amazonaws.com", "dynamodb.eu-central-1.amazonaws.com", "dynamodb.us-west-1.amazonaws.com" },
                pings.Distinct().OrderBy(h => h));
            Assert.Equal(6, pings.Length); // a first request to open each connection, then the timed one
            Assert.Contains(IVConfig.IV_GET_MAP_CDN_TEXT, new[] { "USA", "Europe", "Asia" });
            Assert.Equal("https://cdn.example/live/AssetData/maps/games/", IVConfig.IV_MAP_CDN_ROOT);

            // The public-address lookup that the intro makes after its Windows gate answers this machine's address.
            string address = null;
            IVUtil.GetPublicIPAddress(a => address = a);
            GameTest.Wait(() => address != null, "the public address");
            Assert.Equal("127.0.0.1", address);
            Assert.Contains(Host.Server.GetRequestLog(), r => r.Host == "api.ipify.org");
        }
    }

    /// <summary>What a user does from the start: signs in through the login popup, pairs the sensor through the pairing
    /// popup, presses the remote's keys (they reach the game through the virtual sensor).</summary>
    internal static class User
    {
        internal const string Password = "password1";

        /// <summary>A new account on the stand-in server (nickname "N" + name) with its wallet.</summary>
        internal static string NewAccount(int credit = 0, bool verified = true)
        {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Host.Server.AddUser(name, Password, name + "@mail.test", verified, "N" + name);
            Host.Server.SetUserCredit(name, credit);
            return name;
        }

        /// <summary>Types into an input template's field and leaves it.</summary>
        internal static void Type(IVInputfieldTemplate field, string text)
        {
            field._inputField.text = text;
            field._inputField.onEndEdit.Invoke(text);
            Frames.Step();
        }

        /// <summary>Closes the notice that the main menu shows once at start (over the login popup), then signs in through the login popup.</summary>
        internal static void SignIn(string name, string password = Password)
        {
            GameTest.Wait(() => UnityEngine.Object.FindObjectOfType<IVNoticeManager>()?.requestFinished == true, "the notices");
            Frames.Step(2);
            if (UnityEngine.Object.FindObjectOfType<IVNoticePopup>() != null)
                Private<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<IVNoticePopup>(), "_OKButton").onClick.Invoke();
            var popup = UnityEngine.Object.FindObjectOfType<IVLoginPopup>();
            Type(popup._idInputTPL, name);
            Type(popup._pwInputTPL, password);
            popup._loginButton.onClick.Invoke();
            GameTest.Wait(() => Me.Instance.IsLogin && !popup, "the sign-in");
        }

        /// <summary>After the sign-in: skips the tutorial offer, then taps the sensor in the pairing popup that follows.</summary>
        internal static void SkipTutorialAndPair()
        {
           
            GameTest.Wait(() => UnityEngine.Object.FindObjectOfType<IVTutorialPopup>() != null, "the tutorial offer");
            Frames.Step(2);
            Private<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<IVTutorialPopup>(), "_skipButton").onClick.Invoke();
            GameTest.Wait(() => UnityEngine.Object.FindObjectOfType<IVBluetoothPopup>()?._devices.Count > 0, "the sensor in the pairing list");
            var pairing = UnityEngine.Object.FindObjectOfType<IVBluetoothPopup>();
            Frames.Step(2);
            pairing._container.GetComponentsInChildren<IVBluetoothItem>().First().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            GameTest.Wait(() => !pairing && VirtualSensor.IsNotifying(), "the pairing");
            Frames.Step(5);
        }

        /// <summary>Turns test mode on as a user does: types its code on the settings page (a key a frame), then goes home.</summary>
        internal static void TestMode()
        {
            var main = IVUtil.GetIVMain();
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            foreach (char c in "velsalio522")
            {
                Frames.PressKey((UnityEngine.KeyCode)c);
                Frames.Step(2);
            }
            main._homeButton.onClick.Invoke();
            Frames.Step(2);
        }

        /// <summary>A serialized private field of a component, as its prefab wired it.</summary>
        internal static T Private<T>(object o, string field) =>
            (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

        static readonly (IVInputManager.Event key, uint code)[] s_Codes =
        {
            (IVInputManager.Event.Up, 0x67), (IVInputManager.Event.Down, 0x6C), (IVInputManager.Event.Left, 0x69), (IVInputManager.Event.Right, 0x6A),
            (IVInputManager.Event.Select, 0x160), (IVInputManager.Event.Back, 0x9E), (IVInputManager.Event.Menu, 0x8B), (IVInputManager.Event.Power, 0xffffffff)
        };

        /// <summary>Presses a remote key: the sensor sends its IR code; then the game's pause between keys (0.2 s) passes.</summary>
        internal static void Remote(IVInputManager.Event key)
        {
            uint code = s_Codes.First(c => c.key == key).code;
            Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(VirtualSensor.IRMessage, BitConverter.GetBytes(code).Append((byte)0).ToArray()));
            Frames.RunFor(0.3f);
        }
    }
}
