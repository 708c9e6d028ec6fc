using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;
using static StandIn.Player.Host;

namespace Program.Tests
{
    /// <summary>Notices: the list in the user's language, read marks, the badge, detail paging, the urgent notice.</summary>
    public class NoticeTests : SessionTest
    {
        /// <summary>The notice manager as the intro leaves it: made at start and kept across scenes, its list fetched.</summary>
        static IVNoticeManager FetchNotices()
        {
            var manager = SingletonMonoBehaviour<IVNoticeManager>.Instance;
            Wait(() => manager.requestFinished, "the notices");
            Frames.Step();
            return manager;
        }

        const string Notices = "[" +
            "{\"language\":\"en\",\"category\":\"notice\",\"_id\":\"n-0001\",\"title\":\"Welcome\",\"content\":\"Thank you.\",\"createdAt\":\"2026-11-02T09:00:00.000Z\"}," +
            "{\"language\":\"en\",\"category\":\"update\",\"_id\":\"n-0002\",\"title\":\"Version 1.0.0\",\"content\":\"New modes.\",\"createdAt\":\"2026-11-20T09:00:00.000Z\"}," +
            "{\"language\":\"en\",\"category\":\"event\",\"_id\":\"n-0003\",\"title\":\"Winter credits\",\"content\":\"Bonus credits.\",\"createdAt\":\"2026-12-01T09:00:00.000Z\"}]";

        [Fact]
        public void NoticeListMarksReadNoticesAndPagesThroughThem()
        {
            Server.SetNotices(null, Notices);
            FetchNotices();
            Scenes.Load("Main");
            var main = IVUtil.GetIVMain();
            Frames.RunFor(1.5f);
            Assert.True(main._noticeImage1.activeSelf, "the unread badge");

            main._notificationButton.onClick.Invoke();
            Frames.Step(2);
            var list = Find<IVNotification>();
            var rows = list._container.GetComponentsInChildren<IVNotificationItem>();
            Assert.Equal(new[] { "Welcome", "Version 1.0.0", "Winter credits" }, rows.Select(r => r._titleText.text));
            Assert.Equal(new[] { "Notice", "Update", "Event" }, rows.Select(r => r._tagText.text));
            Assert.Equal("2026-11-20", rows[1]._dateText.text);

            rows[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            var popup = Find<IVNotificationPopup>();
            Assert.Equal("Version 1.0.0", popup._titleText.text);
            Assert.Equal(1, PlayerPrefs.GetInt("n-0002", 0));
            Assert.Equal(Color.clear, rows[1]._readObject.color);
            popup._nextButton.onClick.Invoke();
            Assert.Equal("Winter credits", popup._titleText.text);
            popup._nextButton.onClick.Invoke();
            Assert.Equal("Winter credits", popup._titleText.text);
            popup._backButton.onClick.Invoke();
            popup._backButton.onClick.Invoke();
            popup._backButton.onClick.Invoke();
            Assert.Equal("Welcome", popup._titleText.text);

            // With every notice read, the menu shows no badge the next time.
            PlayerPrefs.SetInt("n-0001", 1);
            PlayerPrefs.SetInt("n-0003", 1);
            Scenes.Load("Main");
            Frames.RunFor(1.5f);
            Assert.False(IVUtil.GetIVMain()._noticeImage1.activeSelf, "the badge after reading");
        }

        [Fact]
        public void UrgentNoticeIsFoundInTheUsersLanguage()
        {
            Server.SetNotices("vt", "[{\"category\":\"notice\",\"_id\":\"v1\",\"title\":\"A\",\"content\":\"a\",\"createdAt\":\"2026-12-01T00:00:00Z\"}," +
                "{\"category\":\"urgent\",\"_id\":\"v2\",\"title\":\"Maintenance\",\"content\":\"Servers stop at 02:00.\",\"createdAt\":\"2026-12-02T00:00:00Z\"}]");
            Assert.Equal(-9999, FetchNotices().ExistUrgent());

            IVLocalizationManager.Instance.ChangeLanguage(IVLocalizationManager.Language.vietnamese);
            var manager = FetchNotices();
            manager.requestFinished = false;
            manager.GetNotice();
            Wait(() => manager.requestFinished, "the notices");
            Assert.Equal(1, manager.ExistUrgent());
            Assert.Equal("Maintenance", manager.notice.notices[1].title);
            Assert.Contains(Server.GetRequestLog(), r => r.Path == "/v1/notice" && r.Fields.TryGetValue("lang", out var l) && l == "vt");
        }

        [Fact]
        public void InfiniteScrollFillsItsRowsWithTheNotices()
        {
            Server.SetNotices(null, Notices);
            FetchNotices();
            StandIn.Player.GameScenes.Ui();
            // The pooled list as a menu page holds it: a ScrollRect whose content carries the scroll and its row template.
            var view = Placeholders.MakePrefab("Notice Scroll", typeof(RectTransform), typeof(UnityEngine.UI.ScrollRect));
            var content = Placeholders.MakePrefabChild(view, "Content", typeof(RectTransform), typeof(IVInfiniteScroll), typeof(IVNotificationItemScrollController));
            var row = Placeholders.MakePrefabChild(content, "Row", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button),
                typeof(UnityEngine.EventSystems.EventTrigger), typeof(IVNotificationItem));
            content.GetComponent<IVInfiniteScroll>()._NotificationItem = row.GetComponent<RectTransform>();
            var scroll = Object.Instantiate(view).GetComponentInChildren<IVInfiniteScroll>();
            Frames.Step(2);

            var rows = scroll._itemList.Select(r => r.gameObject).ToArray();
            Assert.Equal(10, rows.Length);
            Assert.Equal(3, rows.Count(r => r.activeSelf));
            Assert.Equal(new[] { "Welcome", "Version 1.0.0", "Winter credits" }, rows.Take(3).Select(r => r.GetComponent<IVNotificationItem>()._titleText.text));
            rows[2].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            Assert.Equal("Winter credits", Find<IVNotificationPopup>()._titleText.text);
        }
    }
}
