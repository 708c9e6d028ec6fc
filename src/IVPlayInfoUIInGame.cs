/*
 * Fills the in-game shot panel from game data events: After_Shot reveals the panel and decides
 * from its value whether the shot was a putt, which sets the rows shown and the distance format,
 * while each measurement event formats one value. Titles get unit suffixes from the distance and
 * speed settings on Ingame, and Shot_Done hides the panel in the game scene. Start must run before
 * events arrive, since handling uses its canvas group.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IVPlayInfoUIInGame : MonoBehaviour
{
    //===== titles =====
    [SerializeField] private TMP_Text _ballSpeedTitle;
    [SerializeField] private TMP_Text _directionTitle;
    [SerializeField] private TMP_Text _angleTitle;
    [SerializeField] private TMP_Text _backspinTitle;
    [SerializeField] private TMP_Text _sidespinTitle;
    [SerializeField] private TMP_Text _apexTitle;
    [SerializeField] private TMP_Text _carryTitle;

    //===== values =====
    [SerializeField]
    [Space]
    private TMP_Text _ballSpeedValue;
    [SerializeField] private TMP_Text _directionValue;
    [SerializeField] private TMP_Text _angleValue;
    [SerializeField] private TMP_Text _backspinValue;
    [SerializeField] private TMP_Text _sidespinValue;
    [SerializeField] private TMP_Text _apexValue;
    [SerializeField] private TMP_Text _carryValue;

    //===Distance

    public TMP_Text Distance_m_title;
    public TMP_Text Distance_m_value;

    public TMP_Text Distance_ft_title;
    public TMP_Text Distance_ft_value_in;
    public TMP_Text Distance_ft_value_ft;

    public TMP_Text ToHole_m_title;
    public TMP_Text ToHole_m_value;

    public TMP_Text ToHole_ft_title;
    public TMP_Text ToHole_ft_value_in;
    public TMP_Text ToHole_ft_value_ft;

    public GameObject Distance_M;
    public GameObject Distance_Ft;
    public GameObject ToHole_M;
    public GameObject ToHole_Ft;

    /// <summary>
    /// Taken from this object in Start; alpha 0 hides the whole panel without deactivating it.
    /// </summary>
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Set on each After_Shot; until the first one it is false, so earlier distance events use the
    /// non-putt format.
    /// </summary>
    private bool _isPutt;

    private void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    // Start is called before the first frame update
    void Start()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0.0f;

        // The panel starts with to-hole rows and the apex, carry and spin rows hidden; After_Shot
        // and the Apex and Carry events reveal them.
        ToHole_M.SetActive(false);
        ToHole_Ft.SetActive(false);

        _apexTitle.enabled = false;
        _apexValue.enabled = false;
        _carryTitle.enabled = false;
        _carryValue.enabled = false;
        _sidespinTitle.enabled = false;
        _sidespinValue.enabled = false;
        _backspinTitle.enabled = false;
        _backspinValue.enabled = false;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                _canvasGroup.alpha = 1.0f;
                // Apex and carry stay hidden until their own events arrive for this shot.
                _apexTitle.enabled = false;
                _apexValue.enabled = false;
                _carryTitle.enabled = false;
                _carryValue.enabled = false;

                // A value of 2 marks a putt; the boxed value must be an int or the cast throws.
                _isPutt = ((int)value == 2) ? true : false;

                // Angle and spin rows show only for a full shot outside the putting practice page;
                // a putt, or any shot on that page, hides all four.
                _angleTitle.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE)?true:false;
                _angleValue.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE)?true:false;

                _sidespinTitle.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                _sidespinValue.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;

                _backspinTitle.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                _backspinValue.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                break;

            case IVGameData.GameDataEnum.Shot_Done:

                // On other landing pages the panel stays visible after the shot ends.
                if(IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE)
                {
                    _canvasGroup.alpha = 0.0f;
                }

                break;

            case IVGameData.GameDataEnum.Distance:
                // The boxed value must be a float; a boxed double or int throws an invalid cast.
                ShowDistance((float)value);
                break;

            case IVGameData.GameDataEnum.Distance_To_Hole:
                // Skipped in the loading and driving range scenes, matched by exact name.
                if (SceneManager.GetActiveScene().name != "LoadingScene" && SceneManager.GetActiveScene().name != "DrivingRange")
                {
                    ShowToHole((float)value);
                }
                break;
            case IVGameData.GameDataEnum.Ingame:
                // Suffixes are appended to the current title text: distance unit 0 gives " (m)",
                // any other " (yd)", so a title "Carry" becomes "Carry (m)". Feet rows and the
                // spin, direction and angle titles always get fixed units.
                if ((int)(IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit)) == 0)
                {
                    Distance_m_title.text += " (m)";
                    ToHole_m_title.text += " (m)";

                    _apexTitle.text += " (m)";
                    _carryTitle.text += " (m)";
                }
                else
                {
                    Distance_m_title.text += " (yd)";
                    ToHole_m_title.text += " (yd)";

                    _apexTitle.text += " (yd)";
                    _carryTitle.text += " (yd)";
                }
                Distance_ft_title.text += " (ft)";
                ToHole_ft_title.text += " (ft)";

                if((int)(IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit)) == 0)
                {
                    _ballSpeedTitle.text += " (m/s)";
                }
                else
                {
                    _ballSpeedTitle.text += " (mph)";
                }

                _backspinTitle.text += " (rpm)";
                _sidespinTitle.text += " (rpm)";

                _directionTitle.text += " (deg)";
                _angleTitle.text += " (deg)";

                break;

            case IVGameData.GameDataEnum.Apex:
                _apexTitle.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                _apexValue.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                
                // Apex and carry are converted with the putt flag false; "N1" keeps one decimal,
                // so 31.46 shows as "31.5".
                float _apex = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, false);
                _apexValue.text = _apex.ToString("N1");
                break;

            case IVGameData.GameDataEnum.Carry:
                _carryTitle.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;
                _carryValue.enabled = (_isPutt == false && IVConfig._landingPage != IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE) ? true : false;

                float _carry = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, false);
                _carryValue.text = _carry.ToString("N1");
                break;

            case IVGameData.GameDataEnum.Ball_speed:
                float _convert = IVUtil.ConvertMsToMph((float)value, IVGameSetting.GameSettingEnum.Mph);
                _ballSpeedValue.text = _convert.ToString("N1");
                break;

            case IVGameData.GameDataEnum.Launch_direction:
                string strDirection = string.Empty;
                // Positive direction is right, negative left, and zero gets no letter: -3.46 shows
                // as "L3.5".
                if ((float)value > 0.0f)
                {
                    strDirection = "R";
                }
                else if ((float)value < 0.0f)
                {
                    strDirection = "L";
                }
                _directionValue.text = strDirection + Mathf.Abs((float)value).ToString("N1");
                break;

            case IVGameData.GameDataEnum.Launch_angle:
                _angleValue.text = ((float)value).ToString("N1");
                break;

            case IVGameData.GameDataEnum.Side_spin:
                string strSideSpin = string.Empty;
                // Side spin uses the opposite sign convention: 850 shows as "L850", -420.6 as
                // "R421".
                if ((float)value > 0.0f)
                {
                    strSideSpin = "L";
                }
                else if ((float)value < 0.0f)
                {
                    strSideSpin = "R";
                }
                _sidespinValue.text = strSideSpin + Mathf.Abs((float)value).ToString("N0");
                break;

            case IVGameData.GameDataEnum.Back_spin:
                // "N0" rounds to whole rpm and may add group separators depending on culture, e.g.
                // "3,200" for 3200.
                _backspinValue.text = ((float)value).ToString("N0");
                break;
        }
    }

    /// <summary>
    /// Hides both distance rows and shows one: feet and inches when the distance unit is 1 and the
    /// shot is a putt, otherwise a single one-decimal value.
    /// </summary>
    private void ShowDistance(float value)
    {
        Distance_M.SetActive(false);
        Distance_Ft.SetActive(false);

        int selectedUnitSelector = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        List<string> _unitNames = IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);

        // Converted with the putt flag; in the feet branch ConvertFt2InchUnit splits the result
        // into whole feet and inches, shown for example as 12' and 4".
        float _value = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, _isPutt);

        if (selectedUnitSelector == 1 && _isPutt == true)
        {
            Distance_Ft.SetActive(true);
            IVUtil.ConvertFt2InchUnit(_value, out int _ft, out int _in);

            Distance_ft_value_ft.text = string.Format("{0}'",_ft);
            Distance_ft_value_in.text = string.Format("{0}\"",_in);
        }
        else
        {
            Distance_M.SetActive(true);
            Distance_m_value.text = _value.ToString("N1");
        }
    }

    /// <summary>
    /// Same layout choice as ShowDistance, applied to the to-hole rows.
    /// </summary>
    private void ShowToHole(float value)
    {
        ToHole_M.SetActive(false);
        ToHole_Ft.SetActive(false);

        int selectedUnitSelector = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        List<string> _unitNames = IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);

        float _value = IVUtil.ConvertMeterToCurrentUnitSetting((float)value, _isPutt);

        if (selectedUnitSelector == 1 && _isPutt == true)
        {
            ToHole_Ft.SetActive(true);
            IVUtil.ConvertFt2InchUnit(_value, out int _ft, out int _in);

            ToHole_ft_value_ft.text = string.Format("{0}'", _ft);
            ToHole_ft_value_in.text = string.Format("{0}\"", _in);
        }
        else
        {
            ToHole_M.SetActive(true);
            ToHole_m_value.text = _value.ToString("N1");
        }
    }
}
