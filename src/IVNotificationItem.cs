/*
 * List entry for one notice. UpdateItem hides urgent notices, colours the tag by category and
 * fills the texts, while the click handler opens the notice popup and records the notice as read
 * in PlayerPrefs under its id. Drags are passed to the enclosing ScrollRect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IVNotificationItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image _tagImage;
    public TMP_Text _tagText;
    public TMP_Text _titleText;
    public TMP_Text _dateText;
    public TMP_Text _bodyText;
    public static int _key;

    private IVNoticeManager.NoticeData _notice;
    private ScrollRect _sr;
    public Image _readObject;

    private void Start()
    {
        _sr = transform.parent.parent.GetComponent<ScrollRect>();

        gameObject.GetComponent<Button>().onClick.AddListener(()=> {

            // The object name must parse as an integer; otherwise the click throws before the
            // popup opens.
            _key = int.Parse(gameObject.name);
            IVUtil.ShowNotificationPopup(_notice);

            PlayerPrefs.SetInt(_notice._id, 1);
            PlayerPrefs.Save();

            _readObject.color = Color.clear;

        });
    }
    public void UpdateItem(int num, IVNoticeManager.Notice notice) {


        // Only the exact lowercase urgent hides the entry, while the switch below lowercases
        // first, so other categories match in any case and unknown ones keep the current tag
        // colour.
        if (notice.notices[num].category == "urgent")
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        _notice = notice.notices[num];


        switch (notice.notices[num].category.ToLower())
        {
            case "notice":
                _tagImage.color = IVUtil.IV_COLOR_NOTICE;
                break;
            case "update":
                _tagImage.color = IVUtil.IV_COLOR_UPDATE;
                break;
            case "event":
                _tagImage.color = IVUtil.IV_COLOR_BLUE;
                break;
        }

        if (PlayerPrefs.GetInt(notice.notices[num]._id, 0) == 1)
        {
            _readObject.color = Color.clear;
        }



        // Uppercases the first letter, so event becomes Event; an empty category throws here.
        _tagText.text = char.ToUpper(notice.notices[num].category[0]) + notice.notices[num].category.Substring(1);
        _titleText.text = notice.notices[num].title;
        // Keeps the text before the first T, the date part of an ISO-style timestamp.
        _dateText.text = $"{notice.notices[num].createdAt.Split('T')[0]}";
        _bodyText.text = notice.notices[num].content;

    }

    public void OnBeginDrag(PointerEventData e)
    {
        _sr.OnBeginDrag(e);
    }
    public void OnDrag(PointerEventData e)
    {
        _sr.OnDrag(e);
    }

    public void OnEndDrag(PointerEventData e)
    {
        _sr.OnEndDrag(e);
    }

}
