/*
 * Golf course entry in a scrolling list. UpdateItem copies a course record into the labels,
 * shortens long names, and turns the course and green levels into rows of five icons. Drags are
 * handed to the enclosing ScrollRect, and selecting the entry lights its glow and sends the record
 * to the game UI delegate as a CourseThumbnail event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class IVGolfCourseItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, ISelectHandler, IDeselectHandler
{
    private ScrollRect _sr;
    public string _cnum;
    public string _anum;
    public string _gcnum;
    public TMP_Text _courseName;
    public TMP_Text _country;
    public TMP_Text _holes;
    public TMP_Text _length;
    public Image[] _levelCourse;
    public Image[] _levelGreen;
    public Image _imageGlow;

    public Sprite _empty;
    public Sprite _filled;

    /// <summary>
    /// Static, so every entry shares it, and it holds the key from the latest UpdateItem call.
    /// </summary>
    public static int _key;
    
    public IVUtil.GolfCourseInfo _data;


    void Start()
    {
        _sr = transform.parent.parent.GetComponent<ScrollRect>();
    }

    public void UpdateItem(int key, object info)
    {
        _data = (IVUtil.GolfCourseInfo)info;

        _cnum = _data.cnum;
        _anum = _data.anum;
        _gcnum = _data.gcnum;

        string golfcourse = _data.golfcourse;
        _courseName.text = golfcourse;
        // Trims one character at a time until the text fits 350 units, then appends an ellipsis
        // that is not counted in that width.
        if (_courseName.preferredWidth > 350)
        {
            while (_courseName.preferredWidth > 350)
            {
                golfcourse = golfcourse.Remove(golfcourse.Length - 1);
                _courseName.text = golfcourse;
            }
            golfcourse += "...";
        }
        _courseName.text = golfcourse;

        _country.text = _data.country;
        _holes.text = _data.holes;
        _length.text = _data.length;

        // Each 10 points fills one icon, a partial step shows an empty icon and the rest are
        // hidden: 32 gives three filled, one empty and one hidden, while 30 gives three filled and
        // two hidden. Parsing throws on non-numeric text.
        float level = float.Parse(_data.level_c);
        for (int i = 0; i < 5; i++)
        {
            float lf = (i + 1) * 10;
            if (lf <= level)
            {
                _levelCourse[i].sprite = _filled;
            }
            else if (lf - level < 10 && lf - level > 0)
            {
                _levelCourse[i].sprite = _empty;
            }
            else
            {
                _levelCourse[i].gameObject.SetActive(false);
            }
        }
        float level2 = float.Parse(_data.level_g);
        for (int i = 0; i < 5; i++)
        {
            float lf = (i + 1) * 10;
            if (lf <= level2)
            {
                _levelGreen[i].sprite = _filled;
            }
            else if (lf - level2 < 10 && lf - level2 > 0)
            {
                _levelGreen[i].sprite = _empty;
            }
            else
            {
                _levelGreen[i].gameObject.SetActive(false);
            }
        }

        _key = key;
    }

    public void OnBeginDrag(PointerEventData e)
    {
        _sr.OnBeginDrag(e);
        IVUtil.SetSelectedGameObject(null);
    }
    public void OnDrag(PointerEventData e)
    {
        _sr.OnDrag(e);
    }

    public void OnEndDrag(PointerEventData e)
    {
        _sr.OnEndDrag(e);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Sends this entry's course record under player id 0.
        IVGameUI._gameUIDelegate(0, IVGameUI.GameUIEnum.CourseThumbnail, this._data);
        _imageGlow.gameObject.SetActive(true);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        _imageGlow.gameObject.SetActive(false);
    }
}
