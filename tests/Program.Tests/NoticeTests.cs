using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;
using static StandIn.Player.Host;

namespace Program.Tests
{
    /// <summary>Notices: the start-up notice, the list in the user's language, read marks, the badge, detail paging, the urgent notice.</summary>
    public class NoticeTests : GameTest
    {
        /// <summary>
        /// Three English notices, oldest first, one for each category. The list shows them in this
        /// order, while the start-up popup shows the last one. The urgent test rewrites the middle
        /// entry's category by plain text replacement, so that exact substring must stay in this
        /// constant.
        /// </summary>
        const string Notices = "[" +
            "{\"language\":\"en\",\"category\":\"notice\",\"_id\":\"n-0001\",\"title\":\"Welcome\",\"content\":\"Thank you.\",\"createdAt\":\"2026-11-02T09:00:00.000Z\"}," +
            "{\"language\":\"en\",\"category\":\"update\",\"_id\":\"n-0002\",\"title\":\"Version 1.0.0\",\"content\":\"New modes.\",\"createdAt\":\"2026-11-20T09:00:00.000Z\"}," +
            "{\"language\":\"en\",\"category\":\"event\",\"_id\":\"n-0003\",\"title\":\"Winter credits\",\"content\":\"Bonus credits.\",\"createdAt\":\"2026-12-01T09:00:00.000Z\"}]";

        [Fact]
        public void MainMenuShowsTheLastNoticeOnceAtStart()
        {
            Server.SetNotices(null, Notices);
            OpenMainMenu();
            Wait(() => Find<IVNoticePopup>() != null, "the start-up notice");
            var popup = Find<IVNoticePopup>();
            // The popup's title and content fields are private, so User.Private reads them; they
            // must match the last array entry, not the first.
            Assert.Equal(new[] { "Winter credits", "Bonus credits." }, new[] { "_title", "_content" }.Select(f => User.Private<TMPro.TMP_Text>(popup, f).text));
            // OK closes the notice and leaves the login popup in place, so the notice comes before
            // sign-in.
            User.Private<UnityEngine.UI.Button>(popup, "_OKButton").onClick.Invoke();
            Frames.Step(2);
            Assert.Null(Find<IVNoticePopup>());
            Assert.NotNull(Find<IVLoginPopup>());

            // The main menu again (after a game, say): the notice is not shown twice in a run.
            Scenes.Load("Main");
            // Main is reloaded in the same run and given two seconds; the popup must not return,
            // so the shown-once state outlives the scene.
            Frames.RunFor(2f);
            Assert.Null(Find<IVNoticePopup>());
        }

        [Fact]
        public void NoticeListMarksReadNoticesAndPagesThroughThem()
        {
            Server.SetNotices(null, Notices);
            var main = OpenMainMenu();
            Frames.RunFor(1.5f);
            Assert.True(main._noticeImage1.activeSelf, "the unread badge");

            main._notificationButton.onClick.Invoke();
            Frames.Step(2);
            var list = Find<IVNotification>();
            var rows = list._container.GetComponentsInChildren<IVNotificationItem>();
            // Rows keep the server's order, the tags are the capitalised category names, and the
            // date is the createdAt day as yyyy-MM-dd.
            Assert.Equal(new[] { "Welcome", "Version 1.0.0", "Winter credits" }, rows.Select(r => r._titleText.text));
            Assert.Equal(new[] { "Notice", "Update", "Event" }, rows.Select(r => r._tagText.text));
            Assert.Equal("2026-11-20", rows[1]._dateText.text);

            // Opening a row is what marks it read: PlayerPrefs gets 1 under its _id and the row's
            // read mark turns Color.clear.
            rows[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            var popup = Find<IVNotificationPopup>();
            Assert.Equal("Version 1.0.0", popup._titleText.text);
            Assert.Equal(1, PlayerPrefs.GetInt("n-0002", 0));
            Assert.Equal(Color.clear, rows[1]._readObject.color);
            // Next does nothing on the last notice. From the third, two Back presses reach the
            // first and the third press stays there, so paging stops at both ends instead of
            // wrapping.
            popup._nextButton.onClick.Invoke();
            Assert.Equal("Winter credits", popup._titleText.text);
            popup._nextButton.onClick.Invoke();
            Assert.Equal("Winter credits", popup._titleText.text);
            popup._backButton.onClick.Invoke();
            popup._backButton.onClick.Invoke();
            popup._backButton.onClick.Invoke();
            Assert.Equal("Welcome", popup._titleText.text);
            popup._closeButton.onClick.Invoke();
            Frames.Step(2);

            // With every notice read, the menu shows no badge the next time.
            foreach (var row in new[] { rows[0], rows[2] })
            {
                row.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Frames.Step(2);
                Find<IVNotificationPopup>()._closeButton.onClick.Invoke();
                Frames.Step(2);
            }
            // After the reload, IVMain is fetched again through IVUtil.GetIVMain instead of
            // reusing main. Its badge is off because all three ids are now marked read.
            Scenes.Load("Main");
            Frames.RunFor(1.5f);
            Assert.False(IVUtil.GetIVMain()._noticeImage1.activeSelf, "the badge after reading");
        }

        [Fact]
        public void UrgentNoticeIsLeftOutOfTheList()
        {
            Server.SetNotices(null, Notices.Replace("\"category\":\"update\"", "\"category\":\"urgent\""));
            var main = OpenMainMenu();
            Frames.RunFor(1.5f);
            main._notificationButton.onClick.Invoke();
            Frames.Step(2);
            var list = Find<IVNotification>();
            var rows = list._container.GetComponentsInChildren<IVNotificationItem>();
            Assert.Equal(new[] { "Welcome", "Winter credits" }, rows.Select(r => r._titleText.text));
            // Rows are placed by their position in the filtered list. The second visible row sits
            // one _itemScale down with no gap where the urgent one was, and Down navigation links
            // the visible rows directly.
            Assert.Equal(-list._itemScale, rows[1].GetComponent<RectTransform>().anchoredPosition.y);
            Assert.Equal(rows[1].GetComponent<UnityEngine.UI.Button>(), rows[0].GetComponent<UnityEngine.UI.Button>().navigation.selectOnDown);
        }

        [Fact]
        public void UrgentNoticeIsFoundInTheUsersLanguage()
        {
            Server.SetNotices("vt", "[{\"category\":\"notice\",\"_id\":\"v1\",\"title\":\"A\",\"content\":\"a\",\"createdAt\":\"2026-12-01T00:00:00Z\"}," +
                "{\"category\":\"urgent\",\"_id\":\"v2\",\"title\":\"Maintenance\",\"content\":\"Servers stop at 02:00.\",\"createdAt\":\"2026-12-02T00:00:00Z\"}]");
            var main = OpenMainMenu();
            var manager = Find<IVNoticeManager>();
            Wait(() => manager.requestFinished, "the notices");
            // While the default list is current, ExistUrgent answers -9999. After the switch it
            // answers 1, the index of the urgent entry, as notices[1] confirms.
            Assert.Equal(-9999, manager.ExistUrgent());

            // Vietnamese on the settings page fetches the list in that language.
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            main._settingsContainer.GetComponent<IVSettingPanel>()._configurationsButton.onClick.Invoke();
            Frames.Step(2);
            Object.FindObjectsOfType<IVSettingOption>().First(o => o._settingKey == IVGameSetting.GameSettingEnum.Language).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            // Index 3 of the language options is Vietnamese. Setting the toggle alone applies it
            // and sets off the new fetch.
            Find<IVSettingPopup_ver2>()._toggleGroup.GetComponentsInChildren<IVSelectData>()[3]._toggle.isOn = true;
            Wait(() => manager.ExistUrgent() == 1, "the Vietnamese notices");
            Assert.Equal("Maintenance", manager.notice.notices[1].title);
            // The refetch is checked on the wire: a /v1/notice request whose lang field is "vt".
            Assert.Contains(Server.GetRequestLog(), r => r.Path == "/v1/notice" && r.Fields.TryGetValue("lang", out var l) && l == "vt");
        }
    }
}
