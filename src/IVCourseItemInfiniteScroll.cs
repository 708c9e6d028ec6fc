/*
 * Builds a list with one row per entry in IVUtil._golfcourse_dic, cloning the _GolfCourseItem
 * template each time the object is enabled and passing every clone to the IVInfiniteScrollSetup
 * components on the same GameObject to fill in. After the rows exist it links them with explicit
 * Up/Down navigation, with the category buttons above and the OK button below. It then tries to
 * select the row for the course stored in the game settings. The Sort methods reorder _itemList in
 * place, and ReOreder moves, renames and relinks the rows to match. Each row is named with its
 * index as text, which the scroll controller parses to follow the selected row.
 */
#define IV_DEBUG_ON

using System.Linq;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IVCourseItemInfiniteScroll : MonoBehaviour
{
    public RectTransform _GolfCourseItem;
    public float _spacing;
    public List<string> _list;



    #region declare
    /// <summary>
    /// OnEnable overwrites this with the dictionary's entry count, so the inspector value does not
    /// decide how many rows are built.
    /// </summary>
    public int _instantateItemCount = 30;

    [SerializeField] public Direction _direction = Direction.Vertical;

    public OnItemPositionChange _onUpdateItem = new OnItemPositionChange();

    public List<IVGolfCourseItem> _itemList = new List<IVGolfCourseItem>();

    private float _diffPreFramePosition;
    private int _currentItemNo;

    /// <summary>
    /// Only element 0 is used, as the Up target of the first row; every element gets its Down
    /// target set to either the first row or OK.
    /// </summary>
    public Button[] _categorybtn;
    public Button _okbtn;
    /// <summary>
    /// The content RectTransform whose height OnEnable sets; it is sized separately from this
    /// object's own RectTransform.
    /// </summary>
    public RectTransform _itemListSize;

    #endregion
    
    private RectTransform m_rectTransform;
    public RectTransform _rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }
    /// <summary>
    /// Scroll offset along the active axis, with vertical negated so that moving down the list
    /// gives a positive value.
    /// </summary>
    private float _anchoredPosition
    {
        get
        {
            return _direction == Direction.Horizontal ? _rectTransform.anchoredPosition.x : -_rectTransform.anchoredPosition.y;
        }
    }

    /// <summary>
    /// -1 means not yet measured; the first read of _itemScale replaces it and later reads return
    /// the cached value, so changing _spacing, _direction or the template size afterwards has no
    /// effect.
    /// </summary>
    private float m_itemScale = -1f;
    public float _itemScale
    {
        get
        {
            if (_GolfCourseItem != null && m_itemScale == -1f)
            {
                // Row pitch along the scroll axis is the template's height (or width) plus
                // spacing; an 80-unit tall template with _spacing 6 puts rows 86 units apart.
                m_itemScale = _direction == Direction.Vertical
                    ? _GolfCourseItem.sizeDelta.y + _spacing
                    : _GolfCourseItem.sizeDelta.x + _spacing;
            }
            return m_itemScale;
        }
    }
    
    private void OnEnable()
    {
        // Clears the rows from any earlier enable before building; otherwise a second enable would
        // stack a new set on top of the old one.
        Reset();
        _instantateItemCount = IVUtil._golfcourse_dic.Count;

        // Sizes the content to count times the row height plus spacing, so every row lies inside
        // the content.
        Vector2 _tmpVal = new Vector2(_itemListSize.sizeDelta.x, _instantateItemCount * (_GolfCourseItem.GetComponent<RectTransform>().sizeDelta.y + _spacing));
        _itemListSize.sizeDelta = _tmpVal;

        // Setup components are gathered from this GameObject only; each gets OnUpdateItem for
        // every new row, and OnPostSetupItems is not called here.
        var list = GetComponents<MonoBehaviour>().Where((item) => item is IVInfiniteScrollSetup).Select((item) => item as IVInfiniteScrollSetup).ToList();
        
        // Locks the parent ScrollRect to the configured axis and makes this object the scrolled
        // content.
        var scrollRect = GetComponentInParent<ScrollRect>();
        scrollRect.horizontal = _direction == Direction.Horizontal;
        scrollRect.vertical = _direction == Direction.Vertical;
        scrollRect.content = _rectTransform;

        for (var instantateCount = 0; instantateCount < _instantateItemCount; instantateCount++)
        {
            var item = Instantiate(_GolfCourseItem, transform);

            // The name is the row index as text; the controller's ScrollMove reads it back with
            // int.Parse, so it must stay numeric.
            item.name = instantateCount.ToString();
            // Row i sits i pitches from the start: with a pitch of 86, row 3 is at y = -258.
            item.anchoredPosition = _direction == Direction.Vertical
                ? new Vector2(0, -_itemScale * instantateCount)
                : new Vector2(_itemScale * instantateCount, 0);
            _itemList.Add(item.GetComponent<IVGolfCourseItem>());
            // A clone copies the template's active state, so each one is switched on explicitly
            // before the setup callbacks run.
            item.gameObject.SetActive(true);

            foreach (var l in list)
            {
                l.OnUpdateItem(instantateCount, item.gameObject);
            }
        }

        Navigation navigation;

        // A single row links Up to the first category button and Down to OK directly, because the
        // loop below needs a neighbour at i - 1 or i + 1.
        if (_itemList.Count <= 1)
        {
            navigation = _itemList[0].GetComponent<Button>().navigation;

            navigation.selectOnUp = _categorybtn[0];
            navigation.selectOnDown = _okbtn;

            _itemList[0].GetComponent<Button>().navigation = navigation;
        }
        else
        {
            for (int i = 0; i < _itemList.Count; i++)//　★Up, Down 구문 추가
            {
                //　★加算↓
                if (i == _itemList.Count - 1)
                {
                    // Last row: Up goes to the previous row, and Down leaves the list for the OK
                    // button.
                    navigation = _itemList[i].GetComponent<Button>().navigation;
                    navigation.selectOnUp = _itemList[i - 1].GetComponent<Button>();
                    navigation.selectOnDown = _okbtn;
                    _itemList[i].GetComponent<Button>().navigation = navigation;
                }
                //　★加算↑
                else if (i == 0)
                {
                    //　★加算↓
                    navigation = _itemList[0].GetComponent<Button>().navigation;
                    // First row: Up leaves the list for the first category button.
                    navigation.selectOnUp = _categorybtn[0];
                    navigation.selectOnDown = _itemList[i + 1].GetComponent<Button>();
                    _itemList[0].GetComponent<Button>().navigation = navigation;
                    //　★加算↑
                }
                else
                {
                    navigation = _itemList[i].GetComponent<Button>().navigation;
                    navigation.selectOnUp = _itemList[i - 1].GetComponent<Button>();
                    navigation.selectOnDown = _itemList[i + 1].GetComponent<Button>();
                    _itemList[i].GetComponent<Button>().navigation = navigation;
                }
            }
        }

        // When the first row is not active in the hierarchy, the category buttons and OK are
        // linked to each other instead, skipping the rows entirely.
        if (_itemList[0].gameObject.activeInHierarchy)//　★Active判定条件 추가
        {
            for (int i = 0; i < _categorybtn.Length; i++)//　★Navigation補正値
            {
                //　★加算↓
                navigation = _categorybtn[i].navigation;
                navigation.selectOnDown = _itemList[0].GetComponent<Button>();
                _categorybtn[i].navigation = navigation;
                //　★加算↑
            }
            //　★加算↓
            navigation = _okbtn.navigation;
            // OK's Up target is the last row in list order, matching that row's Down link.
            navigation.selectOnUp = _itemList[_itemList.Count - 1].GetComponent<Button>();
            _okbtn.navigation = navigation;
            //　★加算↑
        }
        else
        {
            for (int i = 0; i < _categorybtn.Length; i++)
            {
                //　★加算↓
                navigation = _categorybtn[i].navigation;
                navigation.selectOnDown = _okbtn;
                _categorybtn[i].navigation = navigation;
                //　★加算↑
            }
            //　★加算↓
            navigation = _okbtn.navigation;
            navigation.selectOnUp = _categorybtn[0];
            _okbtn.navigation = navigation;
            //　★加算↑
        }

        //Current Course Highlight

        try
        {
            // The stored course setting is split on '_' and its third part minus one picks the row
            // by list index, so a setting of "2_1_5" selects _itemList[4]. The row click handlers
            // in IVCourseItemScrollController write the setting in this three-part form.
            var courseNum = int.Parse(IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Course).ToString().Split("_")[2]) - 1;
            IVUtil.SetSelectedGameObject(_itemList[courseNum].gameObject);
        }
        catch
        {
            // A setting with fewer than three parts, a non-numeric part or an index outside the
            // list ends up here; it is only logged, and this method selects nothing.
            Debug.Log("Current Course Highligt Fail");
        }
    }
    public void Reset()
    {
        // Replaces the event object, which drops every listener added to the previous one.
        _onUpdateItem = new OnItemPositionChange();

        foreach (var item in _itemList)
        {
            // Destroy takes effect at the end of the frame, but Clear empties the list at once, so
            // rows built right after this call start from an empty list.
            Destroy(item.gameObject);
        }
        _itemList.Clear();
    }
    
    #region Sorting

    /// <summary>
    /// There is one direction flag per sort key; each call sorts using the flag's current value and
    /// then flips it, so repeated presses alternate the order.
    /// </summary>
    private bool _nameAscending;
    private bool _countryAscending;
    private bool _holeAscending;
    private bool _distanceAscending;
    private bool _courseAscending;
    private bool _greenAscending;

    public void SortByName()
    {
        // A false flag gives multiplier 1 (A to Z); the flag then flips, so the next press gives
        // -1 (Z to A).
        int ascending = _nameAscending ? -1 : 1;
        _nameAscending = !_nameAscending;
        // Compares course names case-insensitively; multiplying the result by -1 reverses the
        // order.
        _itemList.Sort((x,y) => x._data.golfcourse.ToLower().CompareTo(y._data.golfcourse.ToLower()) * ascending);
        ReOreder();
    }
    public void SortByCountry()
    {
        int ascending = _countryAscending ? -1 : 1;
        _countryAscending = !_countryAscending;
        _itemList.Sort((x, y) => x._data.country.ToLower().CompareTo(y._data.country.ToLower()) * ascending);
        ReOreder();
    }
    public void SortByHole()
    {
        int ascending = _holeAscending ? -1 : 1;
        _holeAscending = !_holeAscending;
        _itemList.Sort((x, y) => x._data.holes.ToLower().CompareTo(y._data.holes.ToLower()) * ascending);
        ReOreder();
    }
    public void SortByDistance()
    {
        int ascending = _distanceAscending ? -1 : 1;
        _distanceAscending = !_distanceAscending;
        _itemList.Sort((x, y) => x._data.length.ToLower().CompareTo(y._data.length.ToLower()) * ascending);
        ReOreder();
    }
    public void SortByCourse()
    {
        int ascending = _courseAscending ? -1 : 1;
        _courseAscending = !_courseAscending;
        _itemList.Sort((x, y) => x._data.level_c.ToLower().CompareTo(y._data.level_c.ToLower()) * ascending);
        ReOreder();
    }
    public void SortByGreen()
    {
        int ascending = _greenAscending ? -1 : 1;
        _greenAscending = !_greenAscending;
        _itemList.Sort((x, y) => x._data.level_g.ToLower().CompareTo(y._data.level_g.ToLower()) * ascending);
        ReOreder();
    }

    /// <summary>
    /// Lays the rows out along y in their new list order, rebuilds every row's navigation from
    /// scratch, renames each row to its new index and scrolls back to the start.
    /// </summary>
    private void ReOreder()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -_itemScale * i);
            // A fresh Navigation is built; the last row links down to OK, like the wiring in
            // OnEnable.
            Navigation navi = new Navigation();
            // A new Navigation struct defaults to Mode.None, which would ignore the links set
            // below, so Explicit is set first.
            navi.mode = Navigation.Mode.Explicit;
            if (i > 0)
            {
                navi.selectOnUp = _itemList[i - 1].GetComponent<Button>();
            }
            else if (i == 0)
            {
                navi.selectOnUp = _categorybtn[0];
            }


            if (i < _itemList.Count - 1)
            {
                navi.selectOnDown = _itemList[i + 1].GetComponent<Button>();
            }
            else
            {
                navi.selectOnDown = _okbtn;
            }

            _itemList[i].GetComponent<Button>().navigation = navi;

            // Renaming keeps the index that ScrollMove parses equal to the row's new position, so
            // following the selection scrolls to the right place.
            _itemList[i].transform.name = i.ToString();
        }

        // Moves the content back to the top so the first row of the new order is in view.
        _rectTransform.anchoredPosition = Vector2.zero;

        for (int i = 0; i < _categorybtn.Length; i++)
        {
            Navigation navi = _categorybtn[i].navigation;
            // Category buttons now go Down to whichever row sorted first.
            navi.selectOnDown = _itemList[0].GetComponent<Button>();
            _categorybtn[i].navigation = navi;
        }
    }
    #endregion

    [Serializable]
    public enum Direction
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Event carrying a row index and its GameObject; Reset replaces the instance.
    /// </summary>
    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject> { }

    #region IV Settings
    #endregion IV Settings
}
