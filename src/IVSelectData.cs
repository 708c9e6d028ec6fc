/*
 * Represents one selectable row with a title and a toggle. Set either names it after a game data
 * key or sets a localized title and the toggle state, and every toggle change plays the menu click
 * sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public class IVSelectData : MonoBehaviour
{
  public TMP_Text _title;
  public Image _background;
  public Toggle _toggle;
  public Image _checkSquare;

  public IVGameData.GameDataEnum _dataKey;

  public void Set(IVGameData.GameDataEnum key)
  {
    _dataKey = key;
    _title.text = IVUtil.GetGameDataName(_dataKey);
  }

  public void Set(string title, bool isOn)
  {
    // The IVLocalizedText setter localizes first and then writes this title over the result.
    _title.GetComponent<IVLocalizedText>().text = title;
    _toggle.isOn = isOn;
  }

  void Start()
  {
    _toggle.onValueChanged.AddListener((value) =>
    {
      IVSoundHelper.PlayMenuClick();
    });
  }
}
