/*
 * Shows a calibration popup for an aiming stick. It listens to game-data events that carry aiming
 * readings, draws each reading's angle and a rotated line, and lets the player confirm or cancel.
 * Awake subscribes to the static game-data delegate, sets the club and setup state from the handed
 * setting, and picks which sensor image is highlighted; OnDestroy unsubscribes. Each stable
 * reading is stored as the last stable one and, until a button is pressed, redrawn with a range
 * check that hides OK when the angle is too large. OK saves the stored reading to player prefs, or
 * loads the saved one when the stored status is unstable, and sends it to the sensor; Cancel sends
 * it with a 0 flag; both then publish a finish reading and close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using VELSALIO;
using System.Threading.Tasks;

public class IVAimingStickPopup : IVBasePopup
{
    [SerializeField] private TMP_Text _amingTitle;
    [SerializeField] GameObject PointLine;
    [SerializeField] GameObject Ok;
    [SerializeField] GameObject Cancel;
    [SerializeField] GameObject CenterLine;
    [SerializeField] private Image LSensor;
    [SerializeField] private Image RSensor;
    [SerializeField] private TMP_Text AngleText;
    [SerializeField] private TMP_Text MessageText;
    [SerializeField] private TMP_Text _amingOK;
    [SerializeField] private TMP_Text _amingCancle;

    /// <summary>
    /// Selects the localization key shown in MessageText through GetMessageTextLocalizationKey.
    /// </summary>
    private enum Message { None, RemovePlz, RangeOver }
    /// <summary>
    /// Full-opacity tint for the active hand's sensor; the other sensor gets alpha 80/255, about 31
    /// percent.
    /// </summary>
    private readonly Color _originSensorColor = new Color(1, 1, 1, 1f);
    private readonly Color _transparentSensorColor = new Color(1f, 1f, 1f, 80f / 255f);

    /// <summary>
    /// Status codes carried in AimingData.Status; GameDataEvent and OnClickOkButton switch on them,
    /// and finish is the value published when the popup ends.
    /// </summary>
    private const int unstable = 0;
    private const int stable = 1;
    private const int finish = 2;

    private const int ex = 2;

    private const float _limitAngle = 5.1f; //가로모듈 설정 크기/2-여유범위 (27.5/2-8.6)
    /// <summary>
    /// Most recent reading whose status was stable; OK and Cancel send its angle, and OK persists
    /// it.
    /// </summary>
    private IVGameData.AimingData _lastStatusStableAimingData;

    /// <summary>
    /// Set once OK or Cancel is pressed; they stop further redraws and make a repeated click of the
    /// same button return early.
    /// </summary>
    private bool _isOk;
    private bool _isCancel;

    private const float _mmTopixel_x = 0.75f;
    private const float _mmTopixel_y = 0.75f;

    /// <summary>
    /// True for right-handed play (handed setting 0), set in Awake.
    /// </summary>
    private bool _right;

    private const float _destroyWaitSeconds = 0;

    /// <summary>
    /// Declared with new, so it hides the base Name and returns this string when called through
    /// this type.
    /// </summary>
    public static new string Name()
    {
        return "IVAimingStickPopup";
    }


    public void Awake()
    {
        // Removing before adding keeps at most one registration of this handler on the static
        // delegate.
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameData._gameDataDelegate += GameDataEvent;

        // The handed setting decides both the club setup sent to the shot manager and which sensor
        // image is highlighted below.
        int handed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed);
        SingletonMonoBehaviour<IVShotManager>.Instance.HG_Set_Club(handed, 8, 8);
        // Mqtt_Setup stays at 2 while the popup is up; the callback registered in Open sets it
        // back to 0.
        IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 2);

        // 1 selects left-handed, with the left sensor opaque and the right one faded; 0 does the
        // reverse. Any other value leaves both colors as authored and _right false.
        if (handed == 1)
        {
            _right = false;
            LSensor.color = _originSensorColor;
            RSensor.color = _transparentSensorColor;
        }
        else if (handed == 0)
        {
            _right = true;
            LSensor.color = _transparentSensorColor;
            RSensor.color = _originSensorColor;
        }

        Ok.GetComponent<Button>().onClick.AddListener(OnClickOkButton);
        Cancel.GetComponent<Button>().onClick.AddListener(OnClickCancelButton);

        // Starts with the normal color, the text 0.0 and the None message until the first stable
        // reading arrives.
        AngleText.color = GetTextColor(true);
        AngleText.text = GetAngleText(0) ?? "";
        MessageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(GetMessageTextLocalizationKey(Message.None));


    }

    public override void Open(float duration = 0)
    {
        base.Open(duration);

        // The callback restores Mqtt_Setup to 0, undoing the value set in Awake.
        this.SetCallback(() =>
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
        });

    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        // Only AimingDataToUI events matter here; value is cast directly, so it must hold an
        // AimingData for that key.
        if (key == IVGameData.GameDataEnum.AimingDataToUI)
        {
            var aimingData = (IVGameData.AimingData)value;

            switch (aimingData.Status)
            {
                // An unstable reading hides the point line but keeps the previously stored stable
                // reading.
                case unstable:
                    if (PointLine.gameObject.activeSelf)
                        PointLine.SetActive(false);

                    break;
                case stable:
                    if (!PointLine.gameObject.activeSelf)
                        PointLine.SetActive(true);

                    // After OK or Cancel the line is no longer redrawn, but the reading is still
                    // stored.
                    if (_isOk == false && _isCancel == false)
                        Draw(aimingData);

                    _lastStatusStableAimingData = aimingData;
                    break;
                // The finish reading that OK and Cancel publish falls here and changes nothing.
                case finish:
                    break;
                default:
                    break;
            }
        }

    }

    private void OnClickOkButton()
    {
        // Guards against a second OK; both buttons are hidden right away so neither can be pressed
        // again.
        if (_isOk == true)
            return;
        Ok.SetActive(false);
        Cancel.SetActive(false);

        _isOk = true;

        // An unstable stored status loads the saved calibration from player prefs, with the
        // current values as fallbacks, and sends that angle; a stable one is written to player
        // prefs first and then sent.
        if (_lastStatusStableAimingData.Status == unstable)
        {
            ReadAimingDataFromPlayerPref();
            IVUtil.SendAimingDataToSensor(1, _lastStatusStableAimingData.Angle);
        }

        else if (_lastStatusStableAimingData.Status == stable)
        {
            WriteAimingData();
            IVUtil.SendAimingDataToSensor(1, _lastStatusStableAimingData.Angle);
            MessageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(GetMessageTextLocalizationKey(Message.RemovePlz));
        }
        Debug.Log($"To PlayPref -----> Status: { _lastStatusStableAimingData.Status}, Angle: {_lastStatusStableAimingData.Angle}, Position: {_lastStatusStableAimingData.Position}"); 

        // Publishes a finish reading with zero angle and position; in GameDataEvent the finish
        // case does nothing.
        IVUtil.SetGameData(IVGameData.GameDataEnum.AimingDataToUI, new IVGameData.AimingData() { Status = finish, Angle = 0, Position = Vector3.zero });
        ClearAndDestroy(_destroyWaitSeconds);
    }

    private void OnClickCancelButton()
    {
        if (_isCancel == true)
            return;
        Ok.SetActive(false);
        Cancel.SetActive(false);

        _isCancel = true;

        // The first argument is 0 here and 1 on OK; the angle sent is the last stable one.
        IVUtil.SendAimingDataToSensor(0, _lastStatusStableAimingData.Angle);

        MessageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(GetMessageTextLocalizationKey(Message.RemovePlz));

        IVUtil.SetGameData(IVGameData.GameDataEnum.AimingDataToUI, new IVGameData.AimingData() { Status = finish, Angle = 0, Position = Vector3.zero });
        ClearAndDestroy(_destroyWaitSeconds);
    }

    private void Draw(IVGameData.AimingData aimingData)
    {
        // Angles are rounded to one decimal before comparing with the 5.1 limit, and both
        // comparisons test the same magnitude. For example -5.06 rounds to 5.1 and is out of
        // range, while 5.04 rounds to 5.0 and stays in range.
        if (Math.Round(-Mathf.Abs(aimingData.Angle), 1) <= -Math.Round(_limitAngle, 1) || Math.Round(_limitAngle, 1) <= Math.Round(Mathf.Abs(aimingData.Angle), 1))
        {
            AngleText.color = GetTextColor(false);
            MessageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(GetMessageTextLocalizationKey(Message.RangeOver));
            // Hiding OK means an out-of-range angle cannot be confirmed; OK returns as soon as a
            // reading is back inside the limit.
            Ok.SetActive(false);
        }

        else
        {
            AngleText.color = GetTextColor(true);
            MessageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(GetMessageTextLocalizationKey(Message.None));
            Ok.SetActive(true);
        }

        AngleText.text = GetAngleText(aimingData.Angle) ?? "";

        var pointLineTransform = PointLine.transform;
        var leftTransform = LSensor.transform;
        var rightTransform = RSensor.transform;

        var centerLineTransform = CenterLine.transform;

        Vector3 sp;
        sp.x = (aimingData.Position.y * _mmTopixel_x);
        sp.y = (aimingData.Position.x * _mmTopixel_y);
        sp.z = 0;
        sp.x = -sp.x;
        sp = centerLineTransform.localPosition;
        // The point line is placed at the center line's local position.
        pointLineTransform.localPosition = sp;

        // The line is rotated about Z by the negated angle, so a positive angle turns it clockwise
        // on screen.
        if (_right)
            pointLineTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -aimingData.Angle));
        else
            pointLineTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -aimingData.Angle));
    }

    /// <summary>
    /// Saves the stored reading under five player-pref keys, which ReadAimingDataFromPlayerPref
    /// reads back.
    /// </summary>
    private void WriteAimingData()
    {
        IVUtil.GetSharedData().SetPlayerPrefsInt("aiming_stick_status", _lastStatusStableAimingData.Status);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_angle", _lastStatusStableAimingData.Angle);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.x", _lastStatusStableAimingData.Position.x);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.y", _lastStatusStableAimingData.Position.y);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.z", _lastStatusStableAimingData.Position.z);
    }

    /// <summary>
    /// Each key falls back to the current stored value, so a missing key leaves that field
    /// unchanged.
    /// </summary>
    private void ReadAimingDataFromPlayerPref()
    {
        _lastStatusStableAimingData.Status = IVUtil.GetSharedData().GetPlayerPrefsInt("aiming_stick_status", _lastStatusStableAimingData.Status);
        _lastStatusStableAimingData.Angle = IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_angle", _lastStatusStableAimingData.Angle);
        _lastStatusStableAimingData.Position = new Vector3(
            IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_position.x", _lastStatusStableAimingData.Position.x),
            IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_position.y", _lastStatusStableAimingData.Position.y),
            IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_position.z", _lastStatusStableAimingData.Position.z));
    }

    /// <summary>
    /// Normal gives the standard angle color; otherwise it returns the warning color used for
    /// out-of-range angles.
    /// </summary>
    private Color GetTextColor(bool normal)
    {
        Color color;
        if (normal == true)
            UnityEngine.ColorUtility.TryParseHtmlString("#F3BC11", out color);
        else
            UnityEngine.ColorUtility.TryParseHtmlString("#FF8800", out color);

        return color;
    }

    /// <summary>
    /// RangeOver is the only message with its own key; None, RemovePlz and unknown values all
    /// return the same key as None.
    /// </summary>
    private string GetMessageTextLocalizationKey(Message msg)
    {
        switch (msg)
        {
            case Message.None:
                return "";

            case Message.RemovePlz:
                return "";

            case Message.RangeOver:
                return "AmingStick.Wrong";

            default:
                return "";
        }
    }

    /// <summary>
    /// Formats the magnitude with one decimal and a side prefix: -2.4 gives L2.4, 1.5 gives R1.5
    /// and 0 gives 0.0. Only values Mathf.Approximately treats as zero drop the prefix, so 0.02
    /// shows as R0.0.
    /// </summary>
    private string GetAngleText(float angle)
    {
        string text = string.Format("R{0:N1}", Mathf.Abs(angle));
        if (Mathf.Approximately(0, angle))
            text = string.Format("{0:N1}", 0);
        else if (angle < 0)
            text = string.Format("L{0:N1}", Mathf.Abs(angle));

        return text;

    }

    private void OnDestroy()
    {
        // Without this, the static delegate would keep calling this handler after the popup is
        // destroyed.
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    private void ClearAndDestroy(float seconds)
    {

        // Closes through the base popup and then restores the previously selected UI object.
        Close();
        IVUtil.SetLastSelectedGameObject();
    }

    private async Task CoDisable(float seconds)
    {

        await Task.Delay(System.TimeSpan.FromSeconds(seconds));

        gameObject.SetActive(false);
        _isOk = false;
        _isCancel = false;
        Ok.SetActive(true);
        Cancel.SetActive(true);
    }



}
