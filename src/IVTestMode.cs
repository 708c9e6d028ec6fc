/*
 * Drives a test panel for setting golf shot parameters by hand and writing them into the shared
 * game data through IVUtil. Values come from five text fields, from step methods bound to buttons,
 * from hold-to-repeat flags that Update turns into repeated steps, and from club presets. Changes
 * to spin or spin axis also recompute back spin and side spin. The CanvasGroup's alpha acts as the
 * panel's on/off state and gates both the OnGUI overlay and the Space-key shot. Start must run
 * before the other methods, since it fetches the CanvasGroup and registers the field listeners.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class IVTestMode : MonoBehaviour
{
    public TMP_InputField _speedInput;
    public TMP_InputField _spinInput;
    public TMP_InputField _spinAxisInput;
    public TMP_InputField _directionInput;
    public TMP_InputField _angleInput;

    /// <summary>
    /// Per-step increments used by ShotSpeedUp and ShotBallAngle.
    /// </summary>
    public float _speedStep = 5f;
    public float _angleStep = 2f;
    public float _spinStep = 50f;

    GUIStyle _fpsStyle;
    Rect _fpsPos;
    Rect _shotInfoPos;

    CanvasGroup _canvasGroup;

    bool _ready;
    /// <summary>
    /// Counts frames of the current hold; Update uses its parity to run rotation only on every
    /// other frame.
    /// </summary>
    uint frame;

    /// <summary>
    /// Set by the *Trigger methods from their onClick argument; while any is true, Update counts
    /// hold time and, after 0.5 s, repeats the matching action.
    /// </summary>
    [HideInInspector] public bool _speedUpTrigger;
    [HideInInspector] public bool _speedDownTrigger;
    [HideInInspector] public bool _dirRightTrigger;
    [HideInInspector] public bool _dirLeftTrigger;
    [HideInInspector] public bool _spinUpTrigger;
    [HideInInspector] public bool _spinDownTrigger;
    [HideInInspector] public bool _spinAxisUpTrigger;
    [HideInInspector] public bool _spinAxisDownTrigger;
    [HideInInspector] public bool _upTrigger;
    [HideInInspector] public bool _downTrigger;
    [HideInInspector] public bool _rotateLeftTrigger;
    [HideInInspector] public bool _rotateRightTrigger;

    /// <summary>
    /// Seconds of continuous hold across all flags; it and frame return to zero in the first frame
    /// no flag is set.
    /// </summary>
    float _triggerTime;

    /// <summary>
    /// Limits the putting-speed preset in Update to the first Ctrl+Shift+F1.
    /// </summary>
    bool isFirst = true;

    void Start()
    {
        _fpsStyle = new GUIStyle();
        _fpsStyle.fontSize = 20;
        _fpsStyle.normal.textColor = Color.white;
        _fpsStyle.alignment = TextAnchor.MiddleCenter;
        // Strips 30 pixels high across the top and bottom of the screen. They are sized from
        // Screen once in Start, so later resolution changes do not move them.
        _fpsPos = new Rect(0.0f, 0.0f, Screen.width, 30.0f);
        _shotInfoPos = new Rect(0.0f, Screen.height - 30.0f, Screen.width, 30.0f);

        float sideSpin = 0.0f;
        float backSpin = 0.0f;
        float attackAngle = -25;
        float clubPath = 5.0f;
        float dynamicLoft = 15.0f;
        float faceAngle = 5.0f;

        float speed = 50;
        float direction = 0.0f;
        float angle = 15.0f;
        float spin = 500.0f;

        // Seeds the shared game data with a default shot; Spin_axis is not written here and keeps
        // whatever value it already had.
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Launch_direction, direction);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Launch_spin, spin);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Side_spin, sideSpin);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Back_spin, backSpin);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Attack_angle, attackAngle);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Club_path, clubPath);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Dynamic_loft, dynamicLoft);
        IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Face_angle, faceAngle);

        _canvasGroup = GetComponent<CanvasGroup>();

        // Typed text reaches the game data only through these handlers.
        _speedInput.onValueChanged.AddListener(OnSpeedValueChanged);
        _spinInput.onValueChanged.AddListener(OnSpinValueChanged);
        _spinAxisInput.onValueChanged.AddListener(OnSpinAxisValueChanged);
        _directionInput.onValueChanged.AddListener(OnDirectionValueChanged);
        _angleInput.onValueChanged.AddListener(OnAngleValueChanged);
    }

    private void OnGUI()
    {
        // The overlay draws only while the panel is fully visible, the same alpha test used by
        // ActiveButton, the Pause key and the Space shot.
        if (_canvasGroup.alpha == 1)
        {
            // Instantaneous rate from the last frame's duration: 0.016 s gives 62.5 fps, with no
            // smoothing.
            float fps = 1 / Time.deltaTime;
            GUI.Label(_fpsPos, string.Format("{0:N1}fps", fps), _fpsStyle);
            GUI.Label(_shotInfoPos, string.Format("speed={0:N1} angle={1:N0} spin={2:N0} saxis={3:N0}",
                IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed),
                IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle),
                IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin),
                IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis)),
                _fpsStyle);
        }
    }

    public void ready()
    {
        // Writes Mqtt_Ready as the inverse of the game system's _shotReady: 0 when it is true, 1
        // when it is false.
        _ready = IVUtil.GetGameSystem()._shotReady;
        if (_ready)
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Ready, 0);
        }
        else
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Ready, 1);
        }
    }

    public void ShotSpeedUp(bool up)
    {
        // No bounds are applied, so repeated steps can take speed below zero.
        float speed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        if (up)
            speed += _speedStep;
        else
            speed -= _speedStep;

        _speedInput.text = speed.ToString("N1");
        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
    }

    public void ShotSpinAxis(bool up)
    {
        float spinAxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
        if (up)
            spinAxis += 1;
        else
            spinAxis -= 1;

        _spinAxisInput.text = spinAxis.ToString("N1");
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, spinAxis);

        // 2.0
        float spin = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        // Splits total spin by the axis in degrees: spin 500 at axis 30 gives back spin about 433
        // and side spin 250; axis 0 puts all of it into back spin.
        float backSpin = spin * Mathf.Cos(spinAxis * Mathf.PI / 180f);
        float sideSpin = spin * Mathf.Sin(spinAxis * Mathf.PI / 180f);

        IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, backSpin);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sideSpin);
    }

    public void ShotBallDir(bool right)
    {
        // Direction moves by a fixed 1 per step.
        float dir = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);
        if (right)
            dir += 1;
        else
            dir -= 1;

        _directionInput.text = dir.ToString("N1");
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
    }

    public void ShotBallAngle(bool up)
    {
        float angle = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        if (up)
            angle += _angleStep;
        else
            angle -= _angleStep;

        _angleInput.text = angle.ToString("N1");

        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
    }

    public void ShotBallSpin(bool up)
    {
        float spin = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        if (up)
        {
            // Spin moves by a fixed 100 per step. Back and side spin are then recomputed from the
            // current Spin_axis, as in ShotSpinAxis.
            spin += 100;
        }
        else
        {
            spin -= 100;
        }

        _spinInput.text = spin.ToString("N1");
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_spin, spin);

        // 2.0
        float spinAxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
        float backSpin = spin * Mathf.Cos(spinAxis * Mathf.PI / 180f);
        float sideSpin = spin * Mathf.Sin(spinAxis * Mathf.PI / 180f);

        IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, backSpin);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sideSpin);
    }

    public void Hide(bool hide)
    {
        if (hide)
        {
            foreach (Transform child in this.gameObject.transform)
            {
                // Hiding leaves the children named "Shot" and "Hide" active; showing reactivates
                // every child.
                if (child.name == "Shot" || child.name == "Hide")
                    continue;
                child.gameObject.SetActive(false);
            }
        }
        else
        {
            foreach (Transform child in this.gameObject.transform)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    public void ActiveButton()
    {
        // Toggles visibility and raycast blocking together, so a hidden panel neither draws the
        // overlay nor takes UI clicks.
        if (_canvasGroup.alpha == 1)
        {
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
        }
        else
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.blocksRaycasts = true;
        }
    }

    public void ShotSpeedUpTrigger(bool onClick)
    {
        // These setters only record state; the action itself runs from Update once the hold passes
        // 0.5 s.
        _speedUpTrigger = onClick;
    }

    public void ShotSpeedDownTrigger(bool onClick)
    {
        _speedDownTrigger = onClick;
    }

    public void DirRightTrigger(bool onClick)
    {
        _dirRightTrigger = onClick;
    }

    public void DirLeftTrigger(bool onClick)
    {
        _dirLeftTrigger = onClick;
    }

    public void UpTrigger(bool onClick)
    {
        _upTrigger = onClick;
    }

    public void DownTrigger(bool onClick)
    {
        _downTrigger = onClick;
    }

    public void SpinAxisUpTrigger(bool onClick)
    {
        _spinAxisUpTrigger = onClick;
    }

    public void SpinAxisDownTrigger(bool onClick)
    {
        _spinAxisDownTrigger = onClick;
    }

    public void SpinUpTrigger(bool onClick)
    {
        _spinUpTrigger = onClick;
    }

    public void SpinDownTrigger(bool onClick)
    {
        _spinDownTrigger = onClick;
    }

    public void RotateLeftTrigger(bool onClick)
    {
        _rotateLeftTrigger = onClick;
    }

    public void RotateRightTrigger(bool onClick)
    {
        _rotateRightTrigger = onClick;
    }

    void Update()
    {
        // 키보드로 조작할때
        if (IVConfig.TEST_MODE)
        {
            // 테스트 모드 ON/OFF
            if (Input.GetKeyDown(KeyCode.Pause))
            {
                // The same toggle as ActiveButton, written inline.
                if (_canvasGroup.alpha == 1)
                {
                    _canvasGroup.alpha = 0;
                    _canvasGroup.blocksRaycasts = false;
                }
                else
                {
                    _canvasGroup.alpha = 1;
                    _canvasGroup.blocksRaycasts = true;
                }
            }

            // 팬텀 골프 쇼트
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F1))
            {
                ActiveButton();

                // Speed 3 is applied on the first use only, and only in the two putting scenes;
                // isFirst clears even when another scene is active.
                if (isFirst)
                {
                    SetPuttingSceneBallSpeed(3f);
                    isFirst = false;
                }
            }

            // 샷
            if (Input.GetKeyDown(KeyCode.Space) && (_canvasGroup.alpha == 1))
            {
                // Searches the scene for the driving-range system on every press.
                FindObjectOfType<IVDrivingRangesSystem>().ShootBallButtonEvent();
            }
        }

        // 키보드 조작
        if (_speedUpTrigger || _speedDownTrigger || _dirRightTrigger || _dirLeftTrigger 
            || _rotateLeftTrigger || _rotateRightTrigger || _upTrigger || _downTrigger 
            || _spinAxisUpTrigger || _spinAxisDownTrigger || _spinUpTrigger || _spinDownTrigger)
        {
            _triggerTime += Time.deltaTime;
            frame += 1;
        }
        else
        {
            _triggerTime = 0;
            frame = 0;
        }
        
        // After half a second of holding, one action fires per frame, checked in this fixed order.
        // Each return skips the rest, so holding speed-up and angle-up together changes only
        // speed. At 60 fps a held speed button adds _speedStep (5) per frame, 300 per second.
        if (_triggerTime > 0.5f)
        {
            if (_speedUpTrigger)
            {
                ShotSpeedUp(true);
                return;
            }

            if (_speedDownTrigger)
            {
                ShotSpeedUp(false);
                return;
            }

            if (_dirRightTrigger)
            {
                ShotBallDir(true);
                return;
            }

            if (_dirLeftTrigger)
            {
                ShotBallDir(false);
                return;
            }

            // Rotation runs only on even frame counts, half the rate of the other actions; on an
            // odd frame the check falls through to the triggers after it.
            if (_rotateLeftTrigger)
                if (frame % 2 == 0)
                {
                    IVUtil.GetGameSystem().BallDirectionalButtonEvent(false);
                    return;
                }

            if (_rotateRightTrigger)
                if (frame % 2 == 0)
                {
                    IVUtil.GetGameSystem().BallDirectionalButtonEvent(true);
                    return;
                }

            if (_upTrigger)
            {
                ShotBallAngle(true);
                return;
            }

            if (_downTrigger)
            {
                ShotBallAngle(false);
                return;
            }

            if (_spinAxisUpTrigger)
            {
                ShotSpinAxis(true);
                return;
            }

            if (_spinAxisDownTrigger)
            {
                ShotSpinAxis(false);
                return;
            }

            if (_spinUpTrigger)
            {
                ShotBallSpin(true);
                return;
            }

            if (_spinDownTrigger)
            {
                ShotBallSpin(false);
                return;
            }
        }
    }

    private void SetPuttingSceneBallSpeed(float value)
    {
        // Only scenes named Mode_Putting and PuttingDataMode are affected; in any other scene the
        // call does nothing.
        if (SceneManager.GetActiveScene().name == "Mode_Putting" || SceneManager.GetActiveScene().name == "PuttingDataMode")
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, value);
        }
    }

    public void OnSpeedValueChanged(string data)
    {
        try
        {
            // float.Parse uses the current culture. Text that does not parse, such as an empty or
            // half-typed field, throws and is ignored, so the stored value stays unchanged.
            float speed = float.Parse(data);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        }
        catch
        {
            return;
        }
    }

    public void OnSpinValueChanged(string data)
    {
        try
        {
            // 스핀에 변경이 올 경우 스핀축을 기준으로 백스핀과 사이드 스핀을 구해준다.
            float spin = float.Parse(data);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_spin, spin);

            // Reads the value back from game data so the components are derived from what was
            // stored.
            spin = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
            float spinAxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
            float backSpin = spin * Mathf.Cos(spinAxis * Mathf.PI / 180f);
            float sideSpin = spin * Mathf.Sin(spinAxis * Mathf.PI / 180f);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, backSpin);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sideSpin);
        }
        catch
        {
            return;
        }
    }

    public void OnSpinAxisValueChanged(string data)
    {
        try
        {
            // 스핀축에 변경이 올 경우 스핀축을 기준으로 백스핀과 사이드 스핀을 구해준다.
            float spinAxis = float.Parse(data);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, spinAxis);

            // Back and side spin are recomputed from the new axis and the stored Launch_spin.
            float spin = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
            spinAxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
            float backSpin = spin * Mathf.Cos(spinAxis * Mathf.PI / 180f);
            float sideSpin = spin * Mathf.Sin(spinAxis * Mathf.PI / 180f);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, backSpin);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sideSpin);
        }
        catch
        {
            return;
        }
    }

    public void OnDirectionValueChanged(string data)
    {
        try
        {
            float dir = float.Parse(data);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        }
        catch
        {
            return;
        }
    }

    public void OnAngleValueChanged(string data)
    {
        try
        {
            float angle = float.Parse(data);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
        }
        catch
        {
            return;
        }
    }

    public void Preset(int clubType)
    {
        // Each named club writes fixed speed, spin rate and launch angle with zero axis and
        // direction; any other club type derives the shot from the distance to the hole.
        switch ((IVClubData.ClubType)clubType)
        {
            case IVClubData.ClubType.iron4:
                SetShotData(54, 3500, 0, 0, 17);
                break;
            case IVClubData.ClubType.iron6:
                SetShotData(50, 4500, 0, 0, 19);
                break;
            case IVClubData.ClubType.iron8:
                SetShotData(46, 6000, 0, 0, 21);
                break;
            case IVClubData.ClubType.P_Wedge:
                SetShotData(42, 8000, 0, 0, 23);
                break;
            case IVClubData.ClubType.S_Wedge:
                SetShotData(38, 10000, 0, 0, 25);
                break;
            case IVClubData.ClubType.wood5:
                SetShotData(58, 2500, 0, 0, 15);
                break;
            case IVClubData.ClubType.driver:
                SetShotData(65, 2000, 0, 0, 13);
                break;
            case IVClubData.ClubType.putter:
                SetShotData(3, 0, 0, 0, 0);
                break;
            default:
                float dist = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance_To_Hole);
                // A missing or non-positive distance falls back to 225.
                if (dist <= 0)
                {
                    // default distance
                    dist = 225;
                }
                // Mathf.Lerp clamps its fraction to 0..1, so any distance of 225 or more gives
                // speed 65. For 112.5 the speed is 36.25, the angle about 18.9 and, since speed is
                // not above 38, spin about 2673.
                float speed = Mathf.Lerp(7.5f, 65, dist / 225f);
                float angle = Mathf.Lerp(25f, 14f, speed / 65f);
                float spin;
                // Above 38 spin falls with speed (10000 toward 2000); at or below 38 it rises
                // (1000 toward 4000). The curves do not meet: just above 38 spin is about 5320, at
                // 38 about 2754.
                if (speed > 38)
                    spin = Mathf.Lerp(10000, 2000, speed / 65f);
                else
                    spin = Mathf.Lerp(1000, 4000, speed / 65f);
                SetShotData(speed, spin, 0, 0, angle);
                break;
        }
    }

    private void SetShotData(float speed, float srate, float saxis, float dir, float angle)
    {
        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        // Writes Spin_rate, a different entry from the Launch_spin used by the spin field handler
        // and the overlay; back and side spin are not recomputed here.
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_rate, srate);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, saxis);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);

        // "N0" rounds the displayed values to whole numbers, so a derived speed of 36.25 shows as
        // 36 while the stored value keeps its fraction.
        _speedInput.text = speed.ToString("N0");
        _spinInput.text = srate.ToString("N0");
        _spinAxisInput.text = saxis.ToString("N0");
        _directionInput.text = dir.ToString("N0");
        _angleInput.text = angle.ToString("N0");
    }
}
