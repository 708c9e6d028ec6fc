// Part of the player stand-in: the credit and notice pieces as the authored scene "Main" and its popups hold them: the credit
// page (IVChargeCreditUI on the charge container), the notice list (IVNotification on the notification container, with its
// row template, the unread badges), the coupon popup's input template titled for its localization keys, the entrance popup's credit alert hidden, and the crash reporter (IVBacktraceManager on its BacktraceClient).
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static partial void RegisterCredits()
        {
            Placeholders.PrefabBuilders["Popup2/IVCouponCodeRegisterPopup"] = p => p.GetComponent<IVCouponCodeRegisterPopup>()._input._title.text = "Coupon";
            // The start-up notice popup selects its OK button.
            Placeholders.PrefabBuilders["Popup2/IVNoticePopup"] = p =>
            {
                var ok = ((Button)typeof(IVNoticePopup).GetField("_OKButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(p.GetComponent<IVNoticePopup>())).gameObject;
                Placeholders.Complete(ok);
                p.GetComponent<IVNoticePopup>().m_firstSelectedObject = ok;
            };
            Placeholders.PrefabBuilders["Popup2/IVGameSceneEntrancePopup"] = p => p.GetComponent<IVGameSceneEntrancePopup>()._creditAlert.SetActive(false);
        }

        /// <summary>The crash reporter, the credit page and the notice list of the main menu; the containers start hidden, as IVMain shows them.</summary>
        static void MainCredits(IVMain main)
        {
            var crash = Root("Backtrace", typeof(Backtrace.Unity.BacktraceClient), typeof(IVBacktraceManager));
            Set(crash.GetComponent<IVBacktraceManager>(), "client", crash.GetComponent<Backtrace.Unity.BacktraceClient>());
            main._chargeCreditContainer.SetActive(false);
            main._chargeCreditContainer.AddComponent<IVChargeCreditUI>();

            var notices = main._notificationContainer;
            notices.SetActive(false);
            var view = Child(notices, "Scroll View", typeof(RectTransform), typeof(ScrollRect));
            var content = Child(view, "Content", typeof(RectTransform));
            var row = Child(notices, "NotificationItem", typeof(RectTransform), typeof(Image), typeof(Button), typeof(EventTrigger));
            row.SetActive(false);
            var item = row.AddComponent<IVNotificationItem>();
            foreach (var name in new[] { "_tagText", "_titleText", "_dateText", "_bodyText" })
                Set(item, name, Child(row, name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            var list = notices.AddComponent<IVNotification>();
            list._container = content;
            list._notificationItem = row.GetComponent<RectTransform>();
            list._notificationButton = main._notificationButton;
            // The unread badges on the notice tab start hidden.
            main._noticeImage1 = Child(main._notificationButton.gameObject, "Badge", typeof(RectTransform), typeof(Image));
            main._noticeImage2 = Child(main._notificationButton.gameObject, "Badge Dot", typeof(RectTransform), typeof(Image));
            main._noticeImage1.SetActive(false);
            main._noticeImage2.SetActive(false);
        }
    }
}
