/*
 * Keeps one club setting value that moves in steps of 10, shows it in _valueText, and writes it to
 * the game settings only when Save is called. Drag events that start on this control are passed to
 * the ScrollRect on the grandparent transform, so the list still scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;

public class IVClubSettingButtonAnim : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public TMP_Text _valueText;
    public IVGameSetting.GameSettingEnum _club;
    public IVClubData.ClubType _clubType;

    public int _value;
    private ScrollRect _sr;

    void Start()
    {
        _sr = transform.parent.parent.GetComponent<ScrollRect>();
        _value = (int)IVUtil.GetGameSetting(_club);
        _valueText.text = _value.ToString();
    }

    public void PlusValue()
    {
        // 490 + 10 = 500 is the highest value a press can reach. At 500 or above, a press leaves
        // the value unchanged.
        if (_value <= 490)
        {
            _value += 10;
            _valueText.text = _value.ToString();
        }
        
        IVUtil.SetSelectedGameObject(gameObject);
    }

    public void MinusValue()
    {
        // 10 is the lowest value a press can reach. From 20 a press gives 10, and from 10 nothing
        // changes.
        if (_value > 10)
        {
            _value -= 10;
            _valueText.text = _value.ToString();
        }

        IVUtil.SetSelectedGameObject(gameObject);
    }

    public void Save()
    {
        IVUtil.SetGameSetting(_club, _value);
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
