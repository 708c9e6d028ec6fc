/*
 * Sets a label to the unit for its key once, in Awake, from the speed and distance unit settings
 * read at that moment. Later setting changes do not update it, and keys outside the listed cases
 * keep their existing text.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// IVPlayInfoUnitItem
/// </summary>
public class IVPlayInfoUnitItem : MonoBehaviour
{
    public IVGameData.GameDataEnum key;
    public TMP_Text _text;
    public bool isModePutting = false;

    void Awake()
    {
        if (_text == null)
        {
            _text = this.GetComponent<TMP_Text>();
        }

        var speedUnit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit);
        var distanceUnit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);

        switch (key)
        {
            case IVGameData.GameDataEnum.Ball_speed:
                _text.text = speedUnit == 0 ? "m/s" : "mph";
                break;
            case IVGameData.GameDataEnum.Launch_angle:
            case IVGameData.GameDataEnum.Launch_direction:
                _text.text = "deg";
                break;
            case IVGameData.GameDataEnum.Back_spin:
            case IVGameData.GameDataEnum.Side_spin:
                _text.text = "rpm";
                break;
            case IVGameData.GameDataEnum.Apex:
            case IVGameData.GameDataEnum.Carry:
            case IVGameData.GameDataEnum.Run:
            case IVGameData.GameDataEnum.Distance:
            case IVGameData.GameDataEnum.Distance_To_Hole:
                // Distance setting 0 gives m and 2 gives yd. Setting 1 gives ft when isModePutting
                // is set, else yd. Any other value leaves the text unchanged.
                if (distanceUnit == 0)
                {
                    _text.text = "m";
                }
                else if (distanceUnit == 2)
                {
                    _text.text = "yd";
                }
                else if (distanceUnit == 1)
                {
                    _text.text = isModePutting == true ? "ft" : "yd";
                }
                break;
        }
    }
}
