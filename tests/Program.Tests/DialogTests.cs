using System.Collections.Generic;
using System.Linq;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    /// <summary>The dialogs as IVUtil's Show... calls open them over a scene's canvas, and the popup stack they keep.</summary>
    public class DialogTests : GameTest
    {
        public DialogTests()
        {
            GameScenes.Ui();
            _ = IVUtil.LastPopup; // drops the entries of popups destroyed with earlier worlds
            Frames.Step();
        }

        static string Key(TMPro.TMP_Text text) => text.GetComponent<IVLocalizedText>().LocalizationKey;

        [Fact]
        public void ConfirmPopupShowsItsKeysAndAnswersWithTheButtonPressed()
        {
            var answers = new List<int>();
            int before = IVUtil.PopupCount;
            IVUtil.ShowConfirmPopup("Title.Key", "Ok.Key", "Cancel.Key", (go, button) => answers.Add(button));
            Frames.Step();
            var popup = Find<IVConfirmPopup>();
            Assert.Equal(popup, IVUtil.LastPopup);
            Assert.Equal(("Title.Key", "Ok.Key", "Cancel.Key"), (Key(popup._titleText), Key(popup._leftButtonText), Key(popup._rightButtonText)));
            Assert.False(popup._buttonEtc.gameObject.activeSelf);

            popup._rightButton.onClick.Invoke();
            Frames.Step(2);
            Assert.Equal(new[] { 1 }, answers);
            Assert.True(popup == null);
            Assert.Equal(before, IVUtil.PopupCount);
        }

        [Fact]
        public void TimedConfirmUnderAnotherPopupAnswersOkAndLeavesTheTopOne()
        {
            var answers = new List<int>();
            IVUtil.ShowConfirmPopup("Timed", "Ok", "Cancel", 3f, (go, button) => answers.Add(button));
            IVUtil.ShowConfirmAndDescriptionPopup("Top", "Text", "Ok", (go, button) => answers.Add(10 + button));
            int open = IVUtil.PopupCount;
            var top = Find<IVConfirmAndDescriptionPopup>();

            RunUntil(() => answers.Count > 0, 5f, "the timeout");
            Frames.Step();
            Assert.Equal(new[] { 0 }, answers);
            Assert.Equal(open - 1, IVUtil.PopupCount);
            Assert.Equal(top, IVUtil.LastPopup);

            top._buttonEtc.onClick.Invoke();
            Frames.Step();
            Assert.Equal(new[] { 0, 12 }, answers);
            Assert.Null(IVUtil.LastPopup);
        }

        [Fact]
        public void WaitingPopupIsSingleClosesItselfAndLeavesTheStack()
        {
            int before = IVUtil.PopupCount;
            IVUtil.ShowWaitingPopup();
            IVUtil.ShowWaitingPopup();
            Frames.Step();
            Assert.Single(Object.FindObjectsOfType<IVWaitingPopup>());
            Assert.Equal(before + 1, IVUtil.PopupCount);
            IVUtil.CloseWaitingPopup();
            Frames.Step();
            Assert.Equal(before, IVUtil.PopupCount);

            IVUtil.ShowWaitingPopup();
            Frames.RunFor((float)IVConfig.IV_TIMEOUT_BESTHTTP + 1f);
            Assert.Null(Find<IVWaitingPopup>());
            Assert.Equal(before, IVUtil.PopupCount);
        }
            [Fact]
        public void SmallPopupsAnswerThroughTheirButtons()
        {
            var answers = new List<string>();
            IVUtil.ShowTutorialPopup(ok => answers.Add("tutorial " + ok));
            Frames.Step();
            GetPrivate<UnityEngine.UI.Button>(Find<IVTutorialPopup>(), "_skipButton").onClick.Invoke();

            IVUtil.ShowSleepPopup(() => answers.Add("awake"));
            Frames.Step();
            Find<IVSleepPopup>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            IVUtil.ShowErrorPopup("Error.Title", "Error.Content", IVErrorCode.E304, () => answers.Add("retry"));
            Frames.Step();
            var error = Find<IVErrorPopup>();
            Assert.EndsWith(" [E304]", GetPrivate<IVLocalizedText>(error, "_contentText").text);
            GetPrivate<UnityEngine.UI.Button>(error, "_retryButton").onClick.Invoke();

            var player = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
            player.nickName = "Kim";
            player.mulligan = 0;
            object setup = null;
            IVGameData.GameDataDelegate watch = (key, value) => { if (key == IVGameData.GameDataEnum.Mqtt_Setup) setup = value; };
            IVGameData._gameDataDelegate += watch;
            IVUtil.ShowMulliganPopup(player, use => answers.Add("mulligan " + use));
            Frames.Step();
            var mulligan = Find<IVMulliganPopup>();
            Assert.Equal(("Kim", "0", false), (mulligan._nameText.text, mulligan._countValueText.text, mulligan._useButton.gameObject.activeSelf));
            mulligan._cancelButton.onClick.Invoke();
            Frames.Step(2);

            Assert.Equal(new[] { "tutorial False", "awake", "retry", "mulligan False" }, answers);
            IVGameData._gameDataDelegate -= watch;
            Assert.Equal(1, setup);
            Assert.Null(IVUtil.LastPopup);
            Assert.Empty(Object.FindObjectsOfType<IVBasePopup>());
        }

        [Fact]
        public void MiniAlertNoticeJoinsItsTextsAndUpdateAlertStaysOpen()
        {
            var answers = new List<bool>();
            IVUtil.ShowMiniAlertPopup("Maintenance", "Back at noon", "Common.OK", IVConfig.AlertType.Notice, answers.Add);
            Frames.Step();
            var notice = Find<IVMiniAlertPopup>();
            Assert.Equal("Maintenance<br><br>Back at noon", notice._description.text);
            Assert.Equal("Alert.Notice.Title", Key(notice._title));
            Assert.False(notice._leftButton.gameObject.activeSelf);
            notice._rightButton.onClick.Invoke();
            Frames.Step();
            Assert.True(notice == null);

            IVUtil.ShowMiniAlertPopup("Alert.Update.Title", "Alert.Update.Description", "Common.OK", IVConfig.AlertType.Update, answers.Add);
            Frames.Step();
            Find<IVMiniAlertPopup>()._rightButton.onClick.Invoke();
            Frames.Step();
            Assert.Equal(new[] { true, true }, answers);
            Assert.NotNull(Find<IVMiniAlertPopup>());
        }

        [Fact]
        public void CreateAGameMakesTheChannelWithTheSettingsString()
        {
            var answers = new List<bool>();
            TNet.TNManager.ResetStandIn();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__mt, 1);
            IVUtil.ShowMultiCreatePopup(answers.Add);
            Frames.Step();
            var popup = Find<IVCreateAGamePopup>();
            popup._continue_button.onClick.Invoke();
            Assert.Null(TNet.TNManager.lastCreatedChannel);
            Assert.Empty(answers);

            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__mt, 3);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Password, "1234");
            popup._continue_button.onClick.Invoke();
            Frames.Step();
            var channel = TNet.TNManager.lastCreatedChannel;
            Assert.Equal((3, "1234"), (channel.playerLimit, channel.password));
            foreach (var (name, key) in new[] { ("holes", IVGameSetting.GameSettingEnum.Number_of_holes),
                ("greenspeed", IVGameSetting.GameSettingEnum.Green_speed), ("strokePoint", IVGameSetting.GameSettingEnum.Stroke_point) })
                Assert.Equal(IVUtil.GetGameSetting(key).ToString(), IVUtil.ParseLevelStr(name, channel.level));
            Assert.Equal(new[] { true }, answers);
            Assert.True(popup == null);
        }

        [Fact]
        public void TutorialPagesThroughASectionAndReturnsHome()
        {
            bool closed = false;
            IVUtil.ShowTutorial(() => closed = true);
            Frames.Step();
            var tutorial = Find<IVTutorial>();
            var title = GetPrivate<IVLocalizedText>(tutorial, "_title");
            var next = GetPrivate<UnityEngine.UI.Button>(tutorial, "_nextButton");
            var pages = GetPrivate<GameObject[]>(tutorial, "_usingLaunchMonitorPages");
            tutorial.OpenUsingLaunchMonitorPage();
            Assert.Equal("Tutorial.UsingLaunchMonitor.Title1", title.LocalizationKey);
            Assert.True(next.gameObject.activeSelf && !GetPrivate<IVLocalizedText>(tutorial, "_exit").gameObject.activeSelf);
            tutorial.NextPage();
            tutorial.NextPage();
            Assert.Equal(("Tutorial.UsingLaunchMonitor.Title3", "Common.OK"), (title.LocalizationKey, next.GetComponentInChildren<IVLocalizedText>().LocalizationKey));
            Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
            tutorial.PreviousPage();
            Assert.Equal(("Tutorial.UsingLaunchMonitor.Title2", "Tutorial.Next"), (title.LocalizationKey, next.GetComponentInChildren<IVLocalizedText>().LocalizationKey));
            tutorial.NextPage();
            tutorial.NextPage();
            Assert.Equal("Tutorial.Title", title.LocalizationKey);
            Assert.True(GetPrivate<GameObject>(tutorial, "_homePage").activeSelf && !next.gameObject.activeSelf);

            tutorial.Close();
            Frames.Step();
            Assert.True(closed);
            Assert.Null(IVUtil.LastPopup);
        }

        [Fact]
        public void TermsPopupShowsTheChosenDocumentAndGameMenuCloses()
        {
            var answers = new List<bool>();
            IVUtil.ShowTermsPopup(true, answers.Add);
            Frames.Step();
            var terms = Find<IVTermsPopup>();
            Assert.Equal(("Account.Privacy.Policy", true, false), (Key(terms._title), terms._privacy.activeSelf, terms._terms.activeSelf));
            terms._backButton.onClick.Invoke();
            Frames.Step();
            Assert.Equal(new[] { true }, answers);

            bool menuClosed = false;
            IVUtil.ShowGameMenuPopup(() => menuClosed = true);
            Frames.Step();
            Find<IVGameMenuPopup>()._closeButton.onClick.Invoke();
            Frames.Step();
            Assert.True(menuClosed);
            Assert.Null(IVUtil.LastPopup);
        }

        static T GetPrivate<T>(object target, string field) =>
            (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
    }
}
