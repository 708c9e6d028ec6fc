/*
 * List entry that shows a shortened device name and passes its drag events on to the ScrollRect
 * two levels up, so dragging on the entry still scrolls the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class IVBluetoothItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public TMP_Text _nameText;
    public GameObject _signal;
    public GameObject _progress;
    private ScrollRect _sr;
    public Image _rssiicon;
    void Start()
    {
        _sr = transform.parent.parent.GetComponent<ScrollRect>();
    }

    public void UpdateItem(string name)
    {
        string _name = string.Copy(name);
        // Drops the last six characters, then appends a hyphen and the four characters from index
        // 11 in upper case; "abcdefghijklmnop" becomes "abcdefghij-LMNO", and names under 15
        // characters throw.
        _nameText.text = _name.Substring(0, _name.Length - 6) + "-" + _name.Substring(11, 4).ToUpper();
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
