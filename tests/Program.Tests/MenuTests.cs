using System;
using StandIn;
using StandIn.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using VELSALIO;
using VELSALIO.Model;
using Xunit;

namespace Program.Tests
{
    /// <summary>The main menu (IVMain, IVHome, IVMainMenuPanel) as the user drives it with clicks and the remote.</summary>
    public class MenuTests : GameTest
    {
        static IVHome Home(IVMain main) => main._homePanel.GetComponent<IVHome>();

        static void Remote(IVInputManager.Event key)
        {
            SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(key);
            Frames.RunFor(0.3f); // the input manager pauses 0.2 s after each key but Left and Right
        }

        [Fact]
        public void TabsSwitchContainersAndModeButtonsOpenTheirPanelAndScene()
        {
            var main = OpenMainMenu();
            Assert.True(main._homeContainer.activeSelf);

            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            Assert.True(main._settingsContainer.activeSelf);
            Assert.False(main._homeContainer.activeSelf);
            Assert.Equal("Settings", main._title.text);
            Assert.Equal(1f, main._settingsButton.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0.7f, main._homeButton.GetComponent<CanvasGroup>().alpha);

            main._homeButton.onClick.Invoke();
            Frames.Step(2);
            Assert.True(main._homeContainer.activeSelf);
            Assert.False(main._settingsContainer.activeSelf);

            // A mode button opens its panel; the panel's home button closes it again.
            Home(main)._drivingRangesButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal(IVConfig.LANDINGPAGE.DRIVINGRANGES_PAGE, IVConfig._landingPage);
            Assert.True(main._drivingRangesPanel.activeSelf);
            var driving = main._drivingRangesPanel.GetComponent<IVMainMenuPanel>();
            driving._homeButton.onClick.Invoke();
            Frames.Step(2);
            Assert.False(main._drivingRangesPanel.activeSelf);
            Assert.Equal(IVConfig.LANDINGPAGE.HOME_PAGE, IVConfig._landingPage);

            Home(main)._puttingPracticeButton.onClick.Invoke();
            Frames.Step(2);
            Assert.True(main._puttingPracticePanel.activeSelf);
            main._puttingPracticePanel.GetComponent<IVMainMenuPanel>()._dataModeButton.onClick.Invoke();
            RunUntil(() => SceneManager.GetActiveScene().name != "Main", 10f, "the mode's loading scene");
            Assert.Equal(IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE, IVConfig._landingPage);
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GameButtonIsLockedSignedOutAndWaitsForTheCourseCatalogue()
        {
            // The catalogue is not there yet: its loads fail (and are retried) until it is provided.
            AddressableContent.Reset();
            AddressableContent.Root = null;
            AddressableContent.Register("GolfCourseThumbnailAtlas", () => (SpriteAtlas)Activator.CreateInstance(typeof(SpriteAtlas), true));
            string name = "m" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Host.Server.AddUser(name, "password1", name + "@mail.test");

            try { GameButtonWaits(name); }
            finally { AddressableContent.Reset(); } // leaves no catalogue of this test to later ones
        }

        void GameButtonWaits(string name)
        {
            var main = OpenMainMenu();
            var home = Home(main);
            Assert.False(home._gameButton.interactable);
            Assert.Null(home._drivingRangesButton.navigation.selectOnDown);

            var login = Find<IVLoginPopup>();
            login._idInputTPL._inputField.text = name;
            login._idInputTPL._inputField.onEndEdit.Invoke(name);
            login._pwInputTPL._inputField.text = "password1";
            login._pwInputTPL._inputField.onEndEdit.Invoke("password1");
            login._loginButton.onClick.Invoke();
            Frames.Paced = true; // the server answers in wall-clock time
            RunUntil(() => Me.Instance.IsLogin && home._gameButton.interactable, 10f, "the sign-in");
            Frames.Paced = false;
            Assert.Equal(home._gameButton, home._drivingRangesButton.navigation.selectOnDown);

            home._gameButton.onClick.Invoke();
            Frames.Step(5);
            Assert.True(home._gameButtonProgress.activeSelf);
            Assert.False(home._gameButton.enabled);
            Assert.False(main._gamePanel.activeSelf);

            AddressableContent.Register("golf_course", () => new TextAsset(
                "cnum,anum,gcnum,country,area,golfcourse,holes,length,level_c,level_g,par,distance,thumbnail,valid,rating,key,folder,light,courselist\n" +
                "0,0,1,Testland,North,Test Hills,18,1080,1,1,3/3/54,60/60/1080,tst_thumb,T,4.5,TST,test/,50_-30_0,OUT/IN\n"));
            RunUntil(() => home._gameButton.enabled, 10f, "the catalogue");
            Assert.False(home._gameButtonProgress.activeSelf);
            home._gameButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal(IVConfig.LANDINGPAGE.GAME_PAGE, IVConfig._landingPage);
            Assert.True(main._gamePanel.activeSelf);
        }

        [Fact]
        public void RemoteKeysMoveSubmitGoBackAndPowerAsksToQuit()
        {
            var main = OpenMainMenu();
            var home = Home(main);
            EventSystem.current.SetSelectedGameObject(home._drivingRangesButton.gameObject);

            Remote(IVInputManager.Event.Right);
            Assert.Equal(home._puttingPracticeButton.gameObject, EventSystem.current.currentSelectedGameObject);
            Remote(IVInputManager.Event.Select);
            Assert.True(main._puttingPracticePanel.activeSelf);

            // Back closes the open popups (the login popup and those it chains) first, then returns home.
            for (int i = 0; i < 6 && main._puttingPracticePanel.activeSelf; i++)
                Remote(IVInputManager.Event.Back);
            Assert.Equal(0, IVUtil.PopupCount);
            Assert.False(main._puttingPracticePanel.activeSelf);
            Assert.Equal(home._drivingRangesButton.gameObject, EventSystem.current.currentSelectedGameObject);

            Remote(IVInputManager.Event.Power);
            var confirm = Find<IVConfirmPopup>();
            Assert.Equal("Common.Application.Quit.Question", confirm._titleText.GetComponent<IVLocalizedText>().LocalizationKey);
            confirm._leftButton.onClick.Invoke();
            Frames.Step(2);
            Assert.False(Frames.QuitRequested);
            Remote(IVInputManager.Event.Power);
            try
            {
                Find<IVConfirmPopup>()._rightButton.onClick.Invoke();
                Frames.Step(2);
                Assert.True(Frames.QuitRequested);
            }
            finally
            {
                // The game's singletons stop making instances once the application quits; later tests start anew.
                typeof(SingletonMonoBehaviour).GetProperty("Quitting").SetValue(null, false);
            }
        }
    }
}
