/*
 * Map choice entry with a title; Start replaces _button with this object's own Button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class IVMapSelectItem : MonoBehaviour
{
    public TMP_Text _title;
    public Button _button;


    void Start()
    {
        _button = gameObject.GetComponent<Button>();

    }
}
