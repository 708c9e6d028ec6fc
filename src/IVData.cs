/*
 * Shows one game data value as a card with a title, value and unit, bound to the key held in
 * _state. Set fills the card for a key, and the overload with a list also makes the button open
 * the data chooser. ChangeSelectData moves a card to a new key when it was showing the replaced
 * key, and UpdateGameData refreshes the value whenever its key is published.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVData : MonoBehaviour
{
    public IVGameData.GameDataEnum _state;
    public TMP_Text _title;
    public Image _background;
    public TMP_Text _gameDataValue;
    public TMP_Text _gameDataUnit;
    public Button _button;


    // Start is called before the first frame update
    void Start()
    {
        // Both events are subscribed here and removed in OnDestroy.
        IVGameData._changeSelectDataDelegate += ChangeSelectData;
        IVGameData._gameDataDelegate += UpdateGameData;
    }

    void OnDestroy()
    {
        IVGameData._changeSelectDataDelegate -= ChangeSelectData;
        IVGameData._gameDataDelegate -= UpdateGameData;
    }

    public void Set(IVGameData.GameDataEnum gameData)
    {
        _state = gameData;
        // Underscores in the enum name become spaces, so a name like A_B shows as "A B".
        _title.text = _state.ToString().Replace("_", " ");
        _gameDataValue.text = IVUtil.GetGameData(_state).ToString();
        _gameDataUnit.text = IVUtil.GetGameDataUnitName(_state);
    }

    public void Set(IVGameData.GameDataEnum gameData, List<(string, List<IVGameData.GameDataEnum>)> dataEnumList)
    {
        _state = gameData;
        _title.text = _state.ToString().Replace("_", " ");
        _gameDataValue.text = $"{IVUtil.GetGameData(_state):F1}";
        _gameDataUnit.text = IVUtil.GetGameDataUnitName(_state);
        // Each call adds another listener. The lambda reads _state when the button is clicked, so
        // after ChangeSelectData the popup receives the new key.
        _button.onClick.AddListener(() => IVUtil.ShowChooseDataPopup(dataEnumList, _state));
    }

    public void ChangeSelectData(IVGameData.GameDataEnum preKey, IVGameData.GameDataEnum laterKey)
    {
        // Only the card currently showing preKey switches. Its value is shown without the F1
        // formatting used elsewhere.
        if (preKey == _state)
        {
            _state = laterKey;
            _title.text = _state.ToString().Replace("_", " ");
            _gameDataValue.text = IVUtil.GetGameData(_state).ToString();
            _gameDataUnit.text = IVUtil.GetGameDataUnitName(_state);
        }
    }

    public void UpdateGameData(IVGameData.GameDataEnum key, object value)
    {
        if (key == _state)
        {
            // The published value argument is ignored; the value is read back through
            // IVUtil.GetGameData and shown with one decimal.
            _gameDataValue.text = $"{IVUtil.GetGameData(_state):F1}";
            _gameDataUnit.text = IVUtil.GetGameDataUnitName(_state);
        }
    }
}
