using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One section of the choose-data popup: a title and one IVSelectData toggle per game data key,
/// all in the popup's toggle group. Keys already shown elsewhere can't be chosen.
/// </summary>
public class IVSelectDataContainer : MonoBehaviour
{
    public TMP_Text _title;
    public Transform _selectDataParent;
    public IVSelectData _selectDataTemplate;

    public void Set(string title, List<IVGameData.GameDataEnum> keys, List<IVGameData.GameDataEnum> alreadySelected, ToggleGroup group)
    {
        _title.text = title;

        foreach (var key in keys)
        {
            var item = Instantiate(_selectDataTemplate, _selectDataParent);
            item.gameObject.SetActive(true);
            item.Set(key);
            item._toggle.group = group;
            item._toggle.isOn = false;
            item._toggle.interactable = !alreadySelected.Contains(key);
        }
        _selectDataTemplate.gameObject.SetActive(false);
    }
}
