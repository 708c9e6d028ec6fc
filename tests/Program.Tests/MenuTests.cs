/*
 * Each test opens the main menu and acts as the user, either by invoking button onClick handlers
 * or by sending remote events through User. It then steps frames or waits on a condition before
 * asserting on the containers, IVConfig._landingPage, the EventSystem selection, popups and the
 * active scene. The first test covers the tabs and the mode panels. The second covers remote
 * navigation, Back and the Power quit prompt. The third covers the create-a-game popup up to the
 * Multi round's first tee. The game and multi paths are driven only after an account is signed in.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    /// <summary>The main menu (IVMain, IVHome, IVMainMenuPanel) as the user drives it with clicks and the remote.</summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Looks up the IVHome component on the home panel again at each call instead of caching
        /// it.
        /// </summary>
        static IVHome Home(IVMain main) => main._homePanel.GetComponent<IVHome>();

        [Fact]
        public void TabsSwitchContainersAndModeButtonsOpenTheirPanelAndScene()
        {
            var main = OpenMainMenu();
            Assert.True(main._homeContainer.activeSelf);

            main._settingsButton.onClick.Invoke();
            // Clicks are followed by two stepped frames so that changes applied after the click's
            // own frame are visible to the asserts.
            Frames.Step(2);
            Assert.True(main._settingsContainer.activeSelf);
            Assert.False(main._homeContainer.activeSelf);
            Assert.Equal("Settings", main._title.text);
            // The active tab shows at full opacity and the inactive tab at 0.7, so both alphas
            // confirm which tab is marked.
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
            // Waits up to 10 s for the scene to leave "Main". The next assert shows that the data
            // mode goes through "LoadingScene" rather than straight to its own scene.
            RunUntil(() => SceneManager.GetActiveScene().name != "Main", 10f, "the mode's loading scene");
            Assert.Equal(IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE, IVConfig._landingPage);
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Read at each use, so it reflects the selection after the latest remote event.
        /// </summary>
        static GameObject Selected => EventSystem.current.currentSelectedGameObject;

        [Fact]
        public void RemoteKeysMoveThroughTheModesSubmitGoBackAndPowerAsksToQuit()
        {
            var main = OpenMainMenu();
            var home = Home(main);
            // Signed out, the game button is locked and nothing leads down to it.
            Assert.False(home._gameButton.interactable);
            Assert.Null(home._drivingRangesButton.navigation.selectOnDown);
            // Signing in and then skipping the tutorial and pairing ends with the driving-ranges
            // button selected, which is where remote navigation starts.
            User.SignIn(User.NewAccount());
            User.SkipTutorialAndPair();
            Assert.Equal(home._drivingRangesButton.gameObject, Selected);

            User.Remote(IVInputManager.Event.Down);
            Assert.Equal(home._gameButton.gameObject, Selected);
            User.Remote(IVInputManager.Event.Right);
            Assert.Equal(home._multiButton.gameObject, Selected);
            // Left goes back from multi to the game button, and Up from there returns to driving
            // ranges.
            User.Remote(IVInputManager.Event.Left);
            User.Remote(IVInputManager.Event.Up);
            Assert.Equal(home._drivingRangesButton.gameObject, Selected);
            User.Remote(IVInputManager.Event.Right);
            Assert.Equal(home._puttingPracticeButton.gameObject, Selected);
            User.Remote(IVInputManager.Event.Select);
            Assert.True(main._puttingPracticePanel.activeSelf);

            // Back with no popup open returns home (the first press drops the gate alert that the intro left on the popup stack).
            User.Remote(IVInputManager.Event.Back);
            // Two Back presses are needed, and after them the popup count is zero.
            User.Remote(IVInputManager.Event.Back);
            Assert.Equal(0, IVUtil.PopupCount);
            Assert.False(main._puttingPracticePanel.activeSelf);
            Assert.Equal(home._drivingRangesButton.gameObject, Selected);

            User.Remote(IVInputManager.Event.Power);
            var confirm = Find<IVConfirmPopup>();
            Assert.Equal("Quit the application?", confirm._titleText.text);
            // The left button dismisses the prompt without requesting quit; the right button at
            // 275 confirms it.
            confirm._leftButton.onClick.Invoke();
            Frames.Step(2);
            Assert.False(Frames.QuitRequested);
            User.Remote(IVInputManager.Event.Power);
            Find<IVConfirmPopup>()._rightButton.onClick.Invoke();
            Frames.Step(2);
            Assert.True(Frames.QuitRequested);
        }

        [Fact]
        public void MultiOpensTheCreateAGamePopupWhoseContinueCreatesTheChannelAndStartsTheRound()
        {
            var main = OpenMainMenu();
            User.SignIn(User.NewAccount());
            Home(main)._multiButton.onClick.Invoke();
            Frames.Step(2);
            var popup = Find<IVCreateAGamePopup>();
            Assert.Equal(IVConfig.LANDINGPAGE.MULTI_PAGE, IVConfig._landingPage);
            Assert.Equal("Players", popup._numOfPlayers_setting._nameText.text);

            // One player makes no game.
            popup._continue_button.onClick.Invoke();
            Frames.Step(2);
            // No channel is created, and the popup object still exists, because Unity's bool
            // conversion is true only while it is not destroyed.
            Assert.Null(TNet.TNManager.lastCreatedChannel);
            Assert.True(popup);

            // The players row opens its up/down editor; one step up and save make two players.
            popup._numOfPlayers_setting.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            var editor = Find<IVSettingPopup_ver2>();
            Assert.True(editor._updownContainer.activeSelf);
            Assert.Equal("1", editor._dataValue.text);
            editor._upButton.onClick.Invoke();
            editor._updownSaveButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal("2", popup._numOfPlayers_setting._valueText.text);

            popup._continue_button.onClick.Invoke();
            // This is read immediately after the click without stepping frames, so the channel
            // exists as soon as the click handler returns.
            var channel = TNet.TNManager.lastCreatedChannel;
            Assert.Equal(2, channel.playerLimit);
            // The channel's level string carries the hole count, which must match the current
            // Number_of_holes setting.
            Assert.Equal(IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_holes).ToString(), IVUtil.ParseLevelStr("holes", channel.level));
            RunUntil(() => SceneManager.GetActiveScene().name == "Multi", 10f, "the multiplayer scene");
            Assert.Equal(channel.id, TNet.TNManager.lastChannelID);
            var system = Find<IVGameSystem>();
            // Waits up to 60 s for the Multi round to reach a shot-ready first tee.
            RunUntil(() => system._shotReady, 60f, "the first tee of the Multi round");
        }
    }
}
