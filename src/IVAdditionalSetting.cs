/*
 * Generates random weather once at start, shows it on the text labels and a wind arrow, and
 * publishes wind speed and direction as game settings so other code can read them. After that, it
 * listens to game setting changes and redraws only the wind speed when the speed unit changes. The
 * values never change after Start, so every label stays consistent with the published wind values.
 */
using UnityEngine;
using TMPro;


/// <summary>
/// 화면에 표시될 날씨 데이터
/// </summary>
public class IVAdditionalSetting : MonoBehaviour
{
    private float _windSpeed;
    private float _windDirection;
    private float _airPressure;
    private float _humidity;
    private float _temperature;

    public TMP_Text _windSpeedText;
    public TMP_Text _windDirText;
    public TMP_Text _airPressureText;
    public TMP_Text _humidityText;
    public TMP_Text _temperatureText;
    public TMP_Text _temperatureFText;
    public RectTransform _windDirectionImage;

    private void Start()
    {
        Set();

        // The subscription comes after Set, so _windSpeed is already filled when a unit change
        // arrives.
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }

    private void OnDestroy()
    {
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }
    
    private void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        switch (key)
        {
            case IVGameSetting.GameSettingEnum.Speed_unit:
                {
                    // The stored speed is formatted again under the new unit; the other labels do
                    // not depend on this setting.
                    _windSpeedText.text = IVUtil.GetSpeedUIText(_windSpeed, "N1");
                }
                break;
        }
    }

    private void Set()
    {
        _windSpeed = UnityEngine.Random.Range(1f, 5f);
        _windDirection = UnityEngine.Random.Range(0f, 360f);

        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed, _windSpeed);
        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction, _windDirection);

        // These use the int overload of Random.Range, whose upper bound is exclusive, so pressure
        // is a whole number from 1000 to 1019 and humidity from 30 to 69.
        _airPressure = UnityEngine.Random.Range(1000, 1020);
        _humidity = UnityEngine.Random.Range(30, 70);
        _temperature = UnityEngine.Random.Range(15f, 30f);

        _windSpeedText.text = IVUtil.GetSpeedUIText(_windSpeed, "N1");
        _airPressureText.text = _airPressure.ToString() + "hPa";
        _humidityText.text = _humidity.ToString() + "%";
        // Entry 0 of the temperature unit list labels the Celsius value and entry 1 labels the
        // Fahrenheit value below.
        _temperatureText.text = _temperature.ToString("N1") + IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Temperature_unit)[0];

        // 화씨계산
        float temperatureF = (9f / 5f) * _temperature + 32f;
        // For example, 20 °C gives 9/5 × 20 + 32 = 68.
        _temperatureFText.text = temperatureF.ToString("N1") + IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Temperature_unit)[1];

        // Each compass point covers a 45° sector centred on its direction. Where two ranges share
        // an edge, such as 157.5, the earlier branch wins, so 157.5 shows SE.
        if(_windDirection >= 337.5f && _windDirection <= 360f || _windDirection >= 0f && _windDirection < 22.5f)
        {
            _windDirText.text = "N";
        }
        else if(_windDirection >= 22.5f && _windDirection < 67.5f)
        {
            _windDirText.text = "NE";
        }
        else if (_windDirection >= 67.5f && _windDirection < 112.5f)
        {
            _windDirText.text = "E";
        }
        else if (_windDirection >= 112.5f && _windDirection <= 157.5f)
        {
            _windDirText.text = "SE";
        }
        else if (_windDirection >= 157.5f && _windDirection <= 202.5f)
        {
            _windDirText.text = "S";
        }
        else if (_windDirection >= 202.5f && _windDirection < 247.5f)
        {
            _windDirText.text = "SW";
        }
        else if (_windDirection >= 247.5f && _windDirection < 292.5f)
        {
            _windDirText.text = "W";
        }
        else if (_windDirection >= 292.5f && _windDirection < 337.5f)
        {
            _windDirText.text = "NW";
        }

        // The arrow is rotated by -90 minus the direction, so 0° gives a z angle of -90 and 90°
        // gives -180.
        _windDirectionImage.eulerAngles = new Vector3(0, 0, -90 - _windDirection);

    }

}
