/*
 * Fills each golf course row as it is built, makes the rows write the chosen course to the game
 * settings, and keeps the selected row in view while the panel is enabled.
 * IVCourseItemInfiniteScroll calls OnUpdateItem for every clone, which looks up the row's data by
 * index, greys out rows marked 'F' and attaches click, pointer-down and select handlers. A
 * coroutine started on enable runs every frame. It smoothly scrolls the content to the selected
 * row, or moves it by the wheel amount when the mouse wheel turns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IVCourseItemScrollController : UIBehaviour, IVInfiniteScrollSetup
{
    public IVCourseItemInfiniteScroll _infiniteScroll;
    public IVGamePlayerPanel _ivGamePlayerPanel; 
    public GameObject _homeUI;

    private int _page;
    /// <summary>
    /// Rows per page; _page is the selected key divided by this, so key 12 gives page 2.
    /// </summary>
    private int _stepCount = 5;
    /// <summary>
    /// Both the follow-selection scrolling and the wheel scrolling share this SmoothDamp velocity,
    /// so switching between them carries momentum over.
    /// </summary>
    private Vector2 m_velocity;

    private int _currentSelectedGameObjectNum;

    public Dictionary<int, IVUtil.GolfCourseInfo> _courseInfo = new Dictionary<int, IVUtil.GolfCourseInfo>();

    /// <summary>
    /// Units per step of the wheel axis; ScrollMove flips the sign.
    /// </summary>
    readonly float _mouseScrollSpeed = 1000.0f;
    private float _mouseScroll;

    private void OnEnable()
    {
        StartCoroutine(ScrollMove());
    }
    
    public void OnPostSetupItems()
    {
        _infiniteScroll._onUpdateItem.AddListener(OnUpdateItem);
        GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Clamped;

        RectTransform rect = GetComponent<RectTransform>();

        var sizeDelta = rect.sizeDelta;
        // Content height is pitch × row count, so 30 rows at 86 units give 2580.
        sizeDelta.y = _infiniteScroll._itemScale * _infiniteScroll._instantateItemCount;
        rect.sizeDelta = sizeDelta;
    }

    public void OnUpdateItem(int itemCount, GameObject obj)
    {
        var item = obj.GetComponent<IVGolfCourseItem>();
        obj.SetActive(true);
        IVUtil.GolfCourseInfo info;

        // The row index is also the key into the numbered course dictionary; on a miss,
        // TryGetValue leaves info at its default.
        IVUtil._golfcourse_dic_numbering.TryGetValue(itemCount, out info);

        item.UpdateItem(itemCount, info);

        // Rows marked 'F' stay interactable, so navigation can still land on them, but their four
        // data labels turn grey and both selection handlers below return early.
        if (info.isValid == 'F')
        {
            item.GetComponent<Button>().interactable = true;

            for (int i = 0; i < 4; i++)
            {
                item.transform.Find("Item").transform.Find("Data (" + i + ")").transform.GetChild(0).GetComponent<TMP_Text>().color = Color.gray;
            }
        }

        item.GetComponent<Button>().onClick.AddListener(() =>
        {
            if(info.isValid == 'F')
            {
                return;
            }
            // Stores the course as three parts joined by '_'; IVCourseItemInfiniteScroll later
            // reads the third part back to highlight the row.
            IVGameSetting._course = item._cnum + "_" + item._anum + "_" + item._gcnum;
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Course, IVGameSetting._course);
        });
        
        // PointerDown writes the same setting as onClick, so the choice is recorded as soon as the
        // pointer goes down.
        EventTrigger.Entry entryOnClick = new EventTrigger.Entry();
        entryOnClick.eventID = EventTriggerType.PointerDown;
        entryOnClick.callback.AddListener((e) =>
        {
            if(info.isValid == 'F')
            {
                return;
            }
            IVGameSetting._course = item._cnum + "_" + item._anum + "_" + item._gcnum;
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Course, IVGameSetting._course);
        } );
        item.gameObject.GetComponent<EventTrigger>().triggers.Add(entryOnClick);

        EventTrigger _trigger = item.GetComponent<EventTrigger>();

        // The Select entry is added only when the row has none yet, so setting up the same row
        // again does not stack handlers.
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
        // Reads the static key held by IVGolfCourseItem, not anything on the selected object.
        _currentSelectedGameObjectNum = IVGolfCourseItem._key;

        var rect = data.selectedObject.GetComponent<RectTransform>();
        var sizeDelta = rect.sizeDelta;
        sizeDelta.y = _infiniteScroll._itemScale * _infiniteScroll._instantateItemCount;
        _page = _currentSelectedGameObjectNum / _stepCount;

        // OK is shown only while the selected row is not marked 'F'.
        _infiniteScroll._okbtn.gameObject.SetActive(data.selectedObject.GetComponent<IVGolfCourseItem>()._data.isValid != 'F');
    }

    private IEnumerator ScrollMove()
    {
        while (true)
        {
            // Only course rows are followed; selecting a category button or OK leaves the content
            // where it is.
            if (EventSystem.current.currentSelectedGameObject?.GetComponent<IVGolfCourseItem>() != null)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    int num = int.Parse(EventSystem.current.currentSelectedGameObject.transform.name);

                    // The target y is pitch × row index, which puts the selected row at the top;
                    // with pitch 86 and row 4 the target is (0, 344). SmoothDamp moves part of the
                    // way each frame and takes about 0.2 s to get there.
                    _infiniteScroll._rectTransform.anchoredPosition = Vector2.SmoothDamp(_infiniteScroll._rectTransform.anchoredPosition, Vector2.zero - new Vector2(0, -(_infiniteScroll._itemScale * num)), ref m_velocity, 0.2f);
                }

            }
            // Turning the wheel up gives a positive axis value, which becomes a negative offset
            // and moves the content toward the start.
            _mouseScroll = Input.GetAxis("Mouse ScrollWheel") * -_mouseScrollSpeed;

            if (_mouseScroll != 0)
            {
                // Clearing the selection stops the follow branch above from pulling the content
                // back to the selected row.
                EventSystem.current.SetSelectedGameObject(null);

                _infiniteScroll._rectTransform.anchoredPosition = Vector2.SmoothDamp(_infiniteScroll._rectTransform.anchoredPosition, new Vector2(0, _infiniteScroll._rectTransform.anchoredPosition.y + _mouseScroll), ref m_velocity, 0.2f);

            }

            yield return null;
        }
    }
}
