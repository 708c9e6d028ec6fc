/*
 * Fills notification rows from IVNoticeManager's notices, sizes the list to the notice count, and
 * scrolls the content to follow either the selected row or the mouse wheel. IVInfiniteScroll on
 * the same GameObject builds the rows and calls OnUpdateItem for each one; rows past the last
 * notice are hidden. On enable it also points the home panel's five top buttons down to the first
 * row and starts a per-frame scrolling coroutine.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class IVNotificationItemScrollController : UIBehaviour, IVInfiniteScrollSetup
{
    private int _page;
    private int _stepCount = 5;
    private Vector2 m_velocity;

    private int _currentSelectedGameObjectNum;

    private RectTransform _scrollRect;
    private IVInfiniteScroll _infiniteScroll;

    readonly float _mouseScrollSpeed = 1000.0f;
    private float _mouseScroll;

    void Awake()
    {
        // Awake runs before this object's OnEnable, so the reference is set by the time OnEnable
        // reads _itemList.
        _infiniteScroll = GetComponent<IVInfiniteScroll>();
    }

    private void OnEnable()
    {
        // IVInfiniteScroll builds its rows in Start, which Unity runs after OnEnable, so on the
        // first enable the list is empty and this wiring happens only on a later enable.
        if (_infiniteScroll._itemList.Count > 0)
        {
            IVHome _home = transform.GetComponentInParent<IVHome>();
            Button[] buttons = new Button[] { _home._homeButton, _home._notificationButton, _home._settingsButton, _home._myAccountButton, _home._logOutButton };

            for (int i = 0; i < buttons.Length; i++)
            {
                Navigation navi = buttons[i].navigation;
                navi.selectOnDown = _infiniteScroll._itemList.First.Value.GetComponent<Button>();
                buttons[i].navigation = navi;
            }
        }

        StartCoroutine(ScrollMove());

        var rect = GetComponent<RectTransform>();
        var sizeDelta = rect.sizeDelta;
        // The height is 86 units per notice, or 0 when the notice array is null; 12 notices give
        // 1032.
        sizeDelta.y = 86 * (SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices?.Length ?? 0);

        rect.sizeDelta = sizeDelta;

    }

    public void OnPostSetupItems()
    {
    }

    public void OnUpdateItem(int itemCount, GameObject obj)
    {
        var item = obj.GetComponent<IVNotificationItem>();

        // An index outside the notice array hides the row; with 4 notices and 10 rows, rows 4 to 9
        // are switched off.
        if (itemCount < 0 || itemCount >= (SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices?.Length ?? 0))
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);
            item.UpdateItem(itemCount, SingletonMonoBehaviour<IVNoticeManager>.Instance.notice);
        }

        // The Select handler is added only once per row, even if setup repeats.
        EventTrigger _trigger = item.GetComponent<EventTrigger>();

        EventTrigger.Entry _entry2 = _trigger.triggers.Find((x) => x.eventID == EventTriggerType.Select);
        if (_entry2 == null)
        {
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.Select;
            entry2.callback.AddListener((data) => { OnPointerClickDelegate(data); });
            _trigger.triggers.Add(entry2);
        }
    }

    private void OnPointerClickDelegate(BaseEventData data)
    {
        _currentSelectedGameObjectNum = IVNotificationItem._key;

        var rect = data.selectedObject.GetComponent<RectTransform>();
        var sizeDelta = rect.sizeDelta;
        sizeDelta.y = _infiniteScroll._itemScale * _stepCount;
        // The page is the static key divided by five, so key 7 gives page 1.
        _page = _currentSelectedGameObjectNum / _stepCount;
    }

    private IEnumerator ScrollMove()
    {
        while (true)
        {
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                if (EventSystem.current.currentSelectedGameObject?.GetComponent<IVNotificationItem>() != null)
                {

                    int num = int.Parse(EventSystem.current.currentSelectedGameObject.transform.name);
                    // Following stops for the last seven notices: with 20 notices, only rows 0 to
                    // 12 pull the content, and selecting a later row leaves the content where it
                    // was.
                    if (num < SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices.Length - 7)
                    {
                        // The target y is pitch × index, so the selected row moves to the top over
                        // about 0.2 s.
                        _infiniteScroll._rectTransform.anchoredPosition = Vector2.SmoothDamp(_infiniteScroll._rectTransform.anchoredPosition, Vector2.zero - new Vector2(0, -(_infiniteScroll._itemScale * num)), ref m_velocity, 0.2f);

                    }
                }
            }

            _mouseScroll = Input.GetAxis("Mouse ScrollWheel") * -_mouseScrollSpeed;

            if (_mouseScroll != 0)
            {
                // Dropping the selection leaves the wheel in control until a row is selected
                // again.
                EventSystem.current.SetSelectedGameObject(null);

                _infiniteScroll._rectTransform.anchoredPosition = Vector2.SmoothDamp(_infiniteScroll._rectTransform.anchoredPosition, new Vector2(0, _infiniteScroll._rectTransform.anchoredPosition.y + _mouseScroll), ref m_velocity, 0.2f);

            }
            yield return null;
        }
    }
}
