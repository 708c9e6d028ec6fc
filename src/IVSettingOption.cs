using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One setting row bound to a GameSettingEnum key: shows the setting's name and current value,
/// opens the setting popup on click and follows changes of its key.
/// </summary>
[RequireComponent(typeof(Button))]
public class IVSettingOption : MonoBehaviour
{
    public IVGameSetting.GameSettingEnum _settingKey;

    public TMP_Text _nameText;
    public TMP_Text _valueText;

    private void Awake()
    {
        // The row itself is the selectable button, as IVEditSettingPopup finds rows by the selected object.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowSettingPopup(_settingKey, (res) =>
            {
                // The club distances are part of the profile, as the account page keeps them.
                if (_settingKey == IVGameSetting.GameSettingEnum.Distance_by_Club && VELSALIO.Model.Me.Instance.IsLogin)
                    VELSALIO.Model.Me.Instance.Distance_By_Club = IVUtil.GetGameSetting(_settingKey).ToString();
                UpdateUI();
                EventSystem.current.SetSelectedGameObject(go);
            });
        });

        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }

    private void OnDestroy()
    {
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }

    private void Start()
    {
        UpdateUI();
    }

    public void Set(IVGameSetting.GameSettingEnum key)
    {
        _settingKey = key;
        UpdateUI();
    }

    private void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        if (key == _settingKey)
            UpdateUI();
    }

    private void UpdateUI()
    {
        _nameText.text = IVUtil.GetGameSettingName(_settingKey);
        _valueText.text = GetValueText();
    }

    private string GetValueText()
    {
        object value = IVUtil.GetGameSetting(_settingKey);
        List<string> list;

        // Index settings show the text of the option they point at, as the setting popup lists them.
        if (value is int index
            && (IVUtil.GetGameSettingStringDataList(_settingKey, out list) || IVUtil.GetGameSettingUpdownDataList(_settingKey, out list))
            && index >= 0 && index < list.Count)
        {
            return list[index];
        }
        return value?.ToString();
    }
}
