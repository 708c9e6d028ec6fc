/*
 * Opens the main menu's dialogs the way the program does (the tutorial offer, the tutorial pages,
 * the sleep popup) and checks which dialog comes next. Private fields are read through
 * User.Private, and Frames.Step(2) after a click gives popups time to open or close.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    /// <summary>The main menu's dialogs as the program opens them: the tutorial offer and the tutorial, the sleep popup.</summary>
    public class DialogTests : GameTest
    {
        static T GetPrivate<T>(object target, string field) => User.Private<T>(target, field);

        /// <summary>The tutorial's exit button, which carries its label.</summary>
        static UnityEngine.UI.Button Exit(IVTutorial tutorial) => GetPrivate<IVLocalizedText>(tutorial, "_exit").GetComponent<UnityEngine.UI.Button>();

        [Fact]
        public void FirstSignInOffersTheTutorialOnceThenThePairing()
        {
            OpenMainMenu();
            string name = User.NewAccount();
            User.SignIn(name);
            // The two extra frames let the offer popup finish opening before its OK button is
            // pressed.
            GameTest.Wait(() => Find<IVTutorialPopup>() != null, "the tutorial offer");
            Frames.Step(2);
            GetPrivate<UnityEngine.UI.Button>(Find<IVTutorialPopup>(), "_okButton").onClick.Invoke();
            Frames.Step(2);
            // Accepting the offer stores 1 under the "Tutorial" key in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("Tutorial", 0));
            Exit(Find<IVTutorial>()).onClick.Invoke();
            Frames.Step(2);
            Assert.Null(Find<IVTutorial>());
            // Leaving the tutorial opens the pairing popup.
            Assert.NotNull(Find<IVBluetoothPopup>());

            // The next sign-in goes straight to the pairing.
            Find<IVBluetoothPopup>()._skipBtn.onClick.Invoke();
            Frames.Step(2);
            IVUtil.GetIVMain()._logOutButton.onClick.Invoke();
            Frames.Step(2);
            Find<IVConfirmPopup>()._rightButton.onClick.Invoke();
            GameTest.Wait(() => !VELSALIO.Model.Me.Instance.IsLogin && Find<IVLoginPopup>() != null, "the login popup");
            User.SignIn(name);
            GameTest.Wait(() => Find<IVBluetoothPopup>() != null, "the pairing");
            // When the same account signs in again, the offer is not shown again.
            Assert.Null(Find<IVTutorialPopup>());
        }

        [Fact]
        public void TutorialFromTheSettingsPagePagesThroughASectionAndReturnsHome()
        {
            var main = OpenMainMenu();
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            main._settingsContainer.GetComponent<IVSettingPanel>()._tutorialButton.onClick.Invoke();
            Frames.Step(2);
            var tutorial = Find<IVTutorial>();
            var title = GetPrivate<IVLocalizedText>(tutorial, "_title");
            var next = GetPrivate<UnityEngine.UI.Button>(tutorial, "_nextButton");
            var previous = GetPrivate<UnityEngine.UI.Button>(tutorial, "_prevButton");
            var pages = GetPrivate<GameObject[]>(tutorial, "_usingLaunchMonitorPages");
            // Opens the section on using the launch monitor at its first page.
            ModeTests.Part<UnityEngine.UI.Button>(tutorial, "UsingLaunchMonitorButton").onClick.Invoke();
            Assert.Equal("Place the ball", title.GetComponent<TMPro.TMP_Text>().text);
            // On the first page Next is shown and the exit is hidden.
            Assert.True(next.gameObject.activeSelf && !GetPrivate<IVLocalizedText>(tutorial, "_exit").gameObject.activeSelf);
            next.onClick.Invoke();
            next.onClick.Invoke();
            // Two presses of Next reach the third page: its Next button is relabelled Common.OK,
            // and only the third page object is active.
            Assert.Equal(("Tutorial.UsingLaunchMonitor.Title3", "Common.OK"), (title.LocalizationKey, next.GetComponentInChildren<IVLocalizedText>().LocalizationKey));
            Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
            previous.onClick.Invoke();
            // Going back one page restores the "Next" label.
            Assert.Equal(("Tutorial.UsingLaunchMonitor.Title2", "Next"), (title.LocalizationKey, next.GetComponentInChildren<TMPro.TMP_Text>().text));
            next.onClick.Invoke();
            next.onClick.Invoke();
            // OK on the last page returns to the tutorial's home page, where Next is hidden.
            Assert.Equal("Tutorial", title.GetComponent<TMPro.TMP_Text>().text);
            Assert.True(GetPrivate<GameObject>(tutorial, "_homePage").activeSelf && !next.gameObject.activeSelf);

            Exit(tutorial).onClick.Invoke();
            Frames.Step();
            Assert.Null(Find<IVTutorial>());
        }

        [Fact]
        public void AnHourWithoutInputShowsTheSleepPopupAndATapStartsTheTimerAgain()
        {
            OpenMainMenu();
            Assert.NotNull(Find<IVGameManager>());
            float frameTime = Frames.FrameTime;
            // 5-second frames: 3500 s takes 700 frames, and the next 200 s at most 40.
            Frames.FrameTime = Time.fixedDeltaTime = 5f; // an hour of game time in fewer frames
            try
            {
                Frames.RunFor(3500f);
                Assert.Null(Find<IVSleepPopup>());
                // The popup shows between 3500 and 3700 s without input, and while it is up the
                // frame rate is capped at 10.
                RunUntil(() => Find<IVSleepPopup>() != null, 200f, "the sleep popup");
                Assert.Equal(10, Application.targetFrameRate);
                Frames.Step();
                Find<IVSleepPopup>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Frames.Step(2);
                Assert.Null(Find<IVSleepPopup>());
                // The tap removes the cap (-1) and restarts the timer, so another 3500 s passes
                // without the popup.
                Assert.Equal(-1, Application.targetFrameRate);
                Frames.RunFor(3500f);
                Assert.Null(Find<IVSleepPopup>());
            }
            finally { Frames.FrameTime = frameTime; }
        }
    }
}
