/*
 * Shows one game value, chosen by _gamedataEnum, and keeps it current from the IVGameData
 * delegate, which is subscribed in Awake and removed in OnDestroy. SetGameData fills the title and
 * value at once from IVUtil, and ClearData shows a dash. Each event updates the putt flag and the
 * distance-to-hole lock, then formats the value if its key matches.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// IVPlayInfoValueItem
/// </summary>
public class IVPlayInfoValueItem : MonoBehaviour
{
    public IVGameData.GameDataEnum _gamedataEnum;

    public TMP_Text _title;
    public TMP_Text _value;
    public string _format = "N1";

    bool _holeIn = false;
    /// <summary>
    /// Distance to hole refreshes only between After_Shot (unlock) and Shot_Done (lock). After
    /// HoleIn it stays at 0 until the next Shot_Done.
    /// </summary>
    bool _toHoleLock = true;
    bool isPutt = false;

    void Awake()
    {
        IVGameData._gameDataDelegate += this.GameDataEvent;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= this.GameDataEvent;
    }

    public void SetGameData(IVGameData.GameDataEnum gamedataEnum, string format = "N1")
    {
        _gamedataEnum = gamedataEnum;
        _format = format;
        _title.text = IVUtil.GetGameDataName(_gamedataEnum);
        _value.text = IVUtil.GetGameData(_gamedataEnum).ToString(_format) + IVUtil.GetGameDataUnitName(_gamedataEnum);
    }

    public void ClearData()
    {
        _value.text = "-";
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        // After_Shot must carry a boxed int. This runs before the key match below, so later
        // distance values are converted with the putt flag already updated.
        if (key == IVGameData.GameDataEnum.After_Shot)
        {
            // putt = 2 
            isPutt = (int)value == 2;
        }

        if (_gamedataEnum == IVGameData.GameDataEnum.Distance_To_Hole)
        {
            if (key == IVGameData.GameDataEnum.HoleIn)
            {
                _value.text = "0";
                _holeIn = true;
            }
            else if (key == IVGameData.GameDataEnum.Shot_Done)
            {
                _holeIn = false;
                _toHoleLock = true;
            }
            else if (key == IVGameData.GameDataEnum.After_Shot)
            {
                _toHoleLock = false;
            }
        }


        // The matching value must be a boxed float. -9999 shows a dash, even while distance to
        // hole is locked, because this check comes before the switch.
        if (_gamedataEnum == key)
        {
            if ((float)value == -9999f)
            {
                _value.text = "-";
                return;
            }

            float newValue;

            switch (key)
            {
                case IVGameData.GameDataEnum.Ball_speed:

                    newValue = IVUtil.ConvertMsToMph((float)value, IVGameSetting.GameSettingEnum.Mph);
                    _value.text = newValue.ToString(_format) ?? "";
                    break;

                case IVGameData.GameDataEnum.Launch_direction:

                    string str1 = string.Empty;
                    // Positive gives R and negative gives L. For example, -2.4 with N1 shows L2.4,
                    // and 0 shows no letter.
                    if ((float)value > 0)
                    {
                        str1 = "R";
                    }
                    else if ((float)value < 0)
                    {
                        str1 = "L";
                    }

                    _value.text = str1 + Mathf.Abs((float)value).ToString(_format);
                    break;

                case IVGameData.GameDataEnum.Side_spin:

                    string str = string.Empty;
                    if ((float)value > 0)
                    {
                        str = "L";
                    }
                    else if ((float)value < 0)
                    {
                        str = "R";
                    }

                    _value.text = str + Mathf.Abs((float)value).ToString(_format);
                    break;

                case IVGameData.GameDataEnum.Apex:
                case IVGameData.GameDataEnum.Carry:
                case IVGameData.GameDataEnum.Run:
                case IVGameData.GameDataEnum.Distance:
                    newValue = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, isPutt);
                    _value.text = newValue.ToString(_format) ?? "";
                    break;

                case IVGameData.GameDataEnum.Distance_To_Hole:
                    if (_holeIn == false && _toHoleLock == false)
                    {
                        newValue = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, isPutt);
                        _value.text = newValue.ToString(_format) ?? "";
                    }
                    break;

                default:
                    _value.text = ((float)value).ToString(_format) ?? "";
                    break;
            }
        }
    }
}
