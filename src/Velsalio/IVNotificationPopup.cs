/*
 * Shows one notice in a popup and lets the user page through all notices. Set fills the tag
 * colour, capitalised category, title, the date part of createdAt and the body. NextBtn and
 * BackBtn move the static index IVNotificationItem._key through the notice manager's notices array
 * and call Set again, clamping at both ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace VELSALIO
{
    public class IVNotificationPopup : IVBasePopup
    {
        public Button _closeButton;
        public Button _bgClose;

        public Button _nextButton;
        public Button _backButton;

        public Image _tagImage;
        public TMP_Text _tagText;

        public TMP_Text _titleText;
        public TMP_Text _dateText;
        public TMP_Text _bodyText;


        void Start()
        {
            _nextButton.onClick.AddListener(NextBtn);
            _backButton.onClick.AddListener(BackBtn);
        }

        public void Set(IVNoticeManager.NoticeData notice)
        {
            // The category is matched case-insensitively. Any other category leaves the tag colour
            // as it was.
            switch (notice.category.ToLower())
            {
                case "notice": _tagImage.color = IVUtil.IV_COLOR_NOTICE; break;
                case "update": _tagImage.color = IVUtil.IV_COLOR_UPDATE; break;
                case "event": _tagImage.color = IVUtil.IV_COLOR_BLUE; break;
            }

            // Only the first character is upper-cased and the rest is kept as given, so "notice"
            // becomes "Notice".
            _tagText.text = notice.category[0].ToString().ToUpper() + notice.category.Substring(1);
            _titleText.text = notice.title;
            // Keeps the text before the first 'T', which is the date part of a date-time value.
            _dateText.text = notice.createdAt.Split('T')[0].ToString();
            _bodyText.text = notice.content;
            

            SetCallback(IVUtil.SetLastSelectedGameObject);
            _closeButton.onClick.AddListener(Close);
            _bgClose.onClick.AddListener(Close);
        }


        public void NextBtn()
        {
            IVNotificationItem._key++;

            // If the step passes the end, it is undone, so the index stays on the last notice. For
            // example, with 3 notices, 2 becomes 3 and then goes back to 2.
            if (IVNotificationItem._key >= SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices.Length)
            {
                IVNotificationItem._key--;
                return;
            }

            Set(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[IVNotificationItem._key]);
        }

        public void BackBtn()
        {
            IVNotificationItem._key--;

            // At the start, the index goes from 0 to -1 and is reset to 0, with no redraw.
            if (IVNotificationItem._key < 0)
            {
                IVNotificationItem._key = 0;
                return;
            }

            Set(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[IVNotificationItem._key]);
        }
    }
}
