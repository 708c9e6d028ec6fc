/*
 * Displays one shot measurement, chosen by _gamedataEnum. SetGameData fills the title and a first
 * value, and after that the game data delegate updates the value only for the matching key. The
 * sign of a reading becomes a direction letter in front of its absolute size, and units are
 * converted to mph, yards, or feet and inches. The unit can be wrapped in a smaller size tag.
 * Distance readings follow the distance unit setting and switch which of the three value labels is
 * active.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class IVGameDataUI : MonoBehaviour
{
    public IVGameData.GameDataEnum _gamedataEnum;
    public TMP_Text _title;
    public TMP_Text _value;
    public string _format;

    public TMP_Text _value_Ft;
    public TMP_Text _value_In;
    public bool smallUnit;
    public float smallUnitSize = 18;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
    }
    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    /// <summary>
    /// The format defaults to N1, one decimal place.
    /// </summary>
    public void SetGameData(IVGameData.GameDataEnum gamedataEnum, string format = "N1")
    {
        _gamedataEnum = gamedataEnum;
        _format = format;

        _title.text = IVUtil.GetGameDataName(_gamedataEnum);
        _value.text = IVUtil.GetGameData(_gamedataEnum).ToString(_format) + IVUtil.GetGameDataUnitName(_gamedataEnum);
    }

    /// <summary>
    /// Shows a dash until the next matching event arrives.
    /// </summary>
    public void ClearData()
    {
        _value.text = "-";
    }
    void Start()
    {
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (_gamedataEnum == key)
        {
            // -9999 marks a missing reading and shows a dash. The value may be boxed as a float
            // or an int, so it is converted rather than unboxed.
            if (-9999 == System.Convert.ToSingle(value))
            {
                _value.text = "-";
                return;
            }

            if (IVGameData.GameDataEnum.Field_Layer == key)
            {
                // Field_Layer values are unboxed as an int mask tag and shown by name.
                _value.text = IVUtil.MaskTagToName((int)value);
                return;
            }

            string direction = string.Empty;

            // Beyond this point the value is unboxed as a float. In this general convention a
            // positive value means L and a negative value means R.
            if ((float)value > 0)
                direction = "L";
            else if ((float)value < 0)
                direction = "R";

            string unitName = IVUtil.GetGameDataUnitName(_gamedataEnum);
            if (smallUnit)
            {
                // For example, with size 18 and unit "m", the unit becomes <size=18>m</size>.
                unitName = string.Format("<size={0}>{1}</size>", smallUnitSize, unitName);
            }

            // Side spin returns here. For example, 350 gives L350.0 and -350 gives R350.0,
            // followed by the unit, with the default N1 format.
            if (_gamedataEnum == IVGameData.GameDataEnum.Side_spin)
            {
                _value.text = direction + Mathf.Abs((float)value).ToString(_format) + unitName;
                return;
            }

            switch (_gamedataEnum)
            {
                case IVGameData.GameDataEnum.Ball_speed:
                    // Always converted from m/s to mph, whatever the settings say.
                    var speed = IVUtil.ConvertMsToMph((float)value, IVGameSetting.GameSettingEnum.Mph);
                    _value.text = speed.ToString(_format) + unitName;
                    break;
                case IVGameData.GameDataEnum.Apex:
                case IVGameData.GameDataEnum.Carry:
                case IVGameData.GameDataEnum.Run:
                    // Apex, carry and run are always converted to yards here, and the distance
                    // unit setting is not read.
                    var dist = IVUtil.ConvertMeterToYardOrFeet((float)value, IVGameSetting.GameSettingEnum.yd);
                    _value.text = dist.ToString(_format) + unitName;
                    break;
                case IVGameData.GameDataEnum.Distance:
                case IVGameData.GameDataEnum.Distance_To_Hole:
                case IVGameData.GameDataEnum.SideError:
                    // Setting 0 means metres and 1 means yards. Any other value falls through to
                    // the last branch. The first two unit names come from the list at indexes 0
                    // and 1.
                    var unitIdx = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
                    var unitTypeNameList = IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);

                    if (unitIdx == 0) // m
                    {
                        _value.gameObject.SetActive(true);
                        _value_Ft?.gameObject.SetActive(false);
                        _value_In?.gameObject.SetActive(false);
                        var val = (float)value;

                        direction = string.Empty;
                        // For distances the sign convention is the reverse of the one above:
                        // positive means R and negative means L. Only SideError shows the letter,
                        // and it shows the absolute value.
                        if ((float)value > 0)
                            direction = "R";
                        else if ((float)value < 0)
                            direction = "L";

                        if (key == IVGameData.GameDataEnum.SideError)
                            val = Mathf.Abs(val);

                        string strValue;
                        if (smallUnit)
                        {
                            strValue = string.Format("{0}<size={1}>{2}</size>", val.ToString(_format), smallUnitSize, unitTypeNameList[0]);
                        }
                        else
                        {
                            strValue = val.ToString(_format) + unitTypeNameList[0];
                        }

                        if (key == IVGameData.GameDataEnum.SideError)
                            _value.text = direction + strValue;
                        else
                            _value.text = strValue;
                    }
                    else if (unitIdx == 1) // yd
                    {
                        // Putting scenes show feet and inches in two separate labels instead of
                        // yards. The combined string returned here is not used.
                        if (SceneManager.GetActiveScene().name == "Mode_Putting" || SceneManager.GetActiveScene().name == "PuttingDataMode")
                        {
                            _value.gameObject.SetActive(false);
                            _value_Ft?.gameObject.SetActive(true);
                            _value_In?.gameObject.SetActive(true);
                            int ft, inch;
                            string strValue = IVUtil.ConvertFt2InchUnit((float)IVUtil.ConvertMeterToYardOrFeet((float)value, IVGameSetting.GameSettingEnum.ft), out ft, out inch);
                            // Both labels are written only when _value_Ft is set. _value_In is
                            // assumed to be set whenever _value_Ft is.
                            if (_value_Ft != null)
                            {
                                _value_Ft.text = string.Format("{0}'", ft);
                                _value_In.text = string.Format("{0}\"", inch);
                            }
                            return;
                        }
                        else
                        {
                            _value.gameObject.SetActive(true);
                            _value_Ft?.gameObject.SetActive(false);
                            _value_In?.gameObject.SetActive(false);
                            var val = (float)value;

                            direction = string.Empty;
                            if ((float)value > 0)
                                direction = "R";
                            else if ((float)value < 0)
                                direction = "L";

                            if (key == IVGameData.GameDataEnum.SideError)
                                val = Mathf.Abs(val);

                            string strValue;
                            if (smallUnit)
                            {
                                // The small-unit yard display always uses N1 and ignores _format.
                                strValue = string.Format("{0}<size={1}>{2}</size>", IVUtil.ConvertMeterToYardOrFeet((float)val, IVGameSetting.GameSettingEnum.yd).ToString("N1"), smallUnitSize, unitTypeNameList[1]);
                            }
                            else
                            {
                                strValue = IVUtil.AttachUnitNameToValue((float)val, IVGameSetting.GameSettingEnum.yd);
                            }

                            if (key == IVGameData.GameDataEnum.SideError)
                                _value.text = direction + strValue;
                            else
                                _value.text = strValue;

                        }
                    }
                    else
                    {
                        // Any other unit setting is shown in yards, with no direction letter, no
                        // absolute value and no change to which labels are active.
                        string strValue;
                        if (smallUnit)
                        {
                            strValue = string.Format("{0}<size={1}>{2}</size>", IVUtil.ConvertMeterToYardOrFeet((float)value, IVGameSetting.GameSettingEnum.yd).ToString("N1"), smallUnitSize, unitTypeNameList[1]);
                        }
                        else
                        {
                            strValue = IVUtil.AttachUnitNameToValue((float)value, IVGameSetting.GameSettingEnum.yd);
                        }
                        _value.text = strValue;
                    }
                    break;
                case IVGameData.GameDataEnum.Launch_direction:
                    direction = string.Empty;
                    // Launch direction uses the distance convention: positive means R.
                    if ((float)value > 0)
                        direction = "R";
                    else if ((float)value < 0)
                        direction = "L";

                    _value.text = direction + Mathf.Abs((float)value).ToString(_format) + unitName;
                    break;
                case IVGameData.GameDataEnum.Launch_spin:
                    // Launch spin shows its magnitude only, with a literal rpm unit.
                    _value.text = Mathf.Abs((float)value).ToString(_format) + "rpm";
                    break;
                case IVGameData.GameDataEnum.Spin_axis:
                    direction = string.Empty;
                    // Spin axis uses the general convention: positive means L. It ends with a
                    // degree sign.
                    if ((float)value > 0)
                        direction = "L";
                    else if ((float)value < 0)
                        direction = "R";

                    _value.text = direction + Mathf.Abs((float)value).ToString(_format) + "°";
                    break;
                case IVGameData.GameDataEnum.Launch_angle:
                case IVGameData.GameDataEnum.Skid:
                case IVGameData.GameDataEnum.Spin_rate:
                case IVGameData.GameDataEnum.Side_spin:
                case IVGameData.GameDataEnum.Back_spin:
                default:
                    // Any other key shows its signed value with the chosen format and unit name.
                    _value.text = ((float)value).ToString(_format) + unitName;
                    break;
            }
        }
    }
}
