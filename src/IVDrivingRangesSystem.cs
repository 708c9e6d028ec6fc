/*
 * Runs the driving-range scene: it tees up a ball, accepts shot data from game-data events or
 * input, launches the ball through IVShot, and drives the cameras and cubemap backdrops that
 * follow it until it stops. A shot flows from GameDataEvent or ShootBallButtonEvent into Shot,
 * which stores the launch values, simulates the flight to get apex and carry times, and starts
 * CheckShotDone, SetupCubemaps and, in camera mode 1, LookAtBall. CheckShotDone publishes apex,
 * carry, run and side error, then after three seconds restores the cameras and calls
 * InitializeScene, which re-tees the ball and sets _shotReady again. Cubemap images are chosen
 * from files found in Start, whose names carry x, y and z in underscore-separated fields 4 to 6,
 * and are loaded through one shared IVCubemapImageController. Event subscriptions made in Awake
 * are removed in OnDestroy.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/*
 * IVDrivingRangesSystem.cs
 */
public class IVDrivingRangesSystem : IVSceneManager
{
    /// <summary>
    /// Rotation step in degrees per fixed update for the tee view. ShowTeeView ramps it, and
    /// ShowBounceView and LookAtBall also reset it, so its value depends on which of them ran last.
    /// </summary>
    float _cameraRotationSpeedBeforeHitGround = 7.0f;
    /// <summary>
    /// Rotation step for the bound camera. ShowBounceView resets it to 12 when the bound view opens
    /// and adds 0.05 on every later call, with no upper limit.
    /// </summary>
    float _boundCameraRotationSpeedAfterHitGround = 0.1f;
    float _fov = 45;
    /// <summary>
    /// Aim point for every shot: passed to IVShot and the flight simulation, and used by
    /// CheckShotDone for distance to hole and side error.
    /// </summary>
    Vector3 _targetpos = new Vector3(165.5f, 10f, 347f);
    /// <summary>
    /// False from the moment Shot launches the ball until InitializeScene re-tees it. While it is
    /// false, input events and gated shot requests are ignored.
    /// </summary>
    public bool _shotReady = true;
    /// <summary>
    /// Image names found in Start, each kept once. FindSpot searches them and reads coordinates
    /// from underscore-separated fields 4, 5 and 6.
    /// </summary>
    List<string> _localImagePathList = new List<string>();
    public IVShot _ivShot;

#region INSPECTOR_PROPERTIES
    public bool _moveCam;
    public Camera _ballCam, _boundCam, _uiCam;
    public Canvas _UICanvas;
    /// <summary>
    /// Renderer of the DR_Tee_Shot prefab (DR_800_600)
    /// </summary>
    public Renderer _teeShotRender;
    public GameObject _NextShotImage;
    public GameObject _teeCube, _boundCube;
    public Renderer[] _teeCubeRender, _boundCubeRender;

    [SerializeField]
    private IVErrorEventChannelSO _loadingErrorChannel;

    [SerializeField]
    private IVCubemapImageController _cubemapImageController;
#region INSPECTOR_PROPERTIES
    public GameObject _ball;
    [SerializeField]
    private GameObject _ballTarget;
    public GameObject _ballShadow, _teeHolder;
#endregion

#endregion // INSPECTOR_PROPERTIES

#region PRIVATE_PROPERTIES
    Rigidbody _ballRb;
    /// <summary>
    /// Two tee positions indexed by the Floor setting, so that setting must stay 0 or 1.
    /// ChangeFloorButtonEvent only ever writes those two values.
    /// </summary>
    Vector3[] _teePosition;
    /// <summary>
    /// Camera positions read back from the names of the chosen cubemap images: the tee one in
    /// InitializeScene and the bound one in SetupCubemaps.
    /// </summary>
    Vector3 _tee_camera_position, _bound_camera_position;
    Coroutine _lookatObjCoroutine;
    /// <summary>
    /// Seconds after launch. _teeTime is how long LookAtBall keeps the tee view, while _apexTime
    /// and _carryTime are simulated step indices multiplied by Time.fixedDeltaTime.
    /// </summary>
    float _teeTime;
    float _carryTime;
    float _apexTime;
    /// <summary>
    /// Set by CalculateTeeTime for short flights, so that LookAtBall never leaves the tee view.
    /// </summary>
    bool _skipBoundView;
    Vector3 _carryPosition, _apexPosition;
    /// <summary>
    /// Simulated position one second's worth of steps before carry, used to measure the
    /// camera-to-ball distance.
    /// </summary>
    Vector3 _carryPositionOneStepBefore;
    /// <summary>
    /// Counts ground hits reported for this ball during a shot. Only the first one matters, and
    /// CheckShotDone resets it to zero.
    /// </summary>
    int _bounceCount;
    /// <summary>
    /// 0 or 1, taken from the Camera setting. Only mode 1 starts LookAtBall after a shot.
    /// </summary>
    int _currentCameraMode;
    /// <summary>
    /// _canShowCarryText and _ballMadeFirstBounce are raised by the first bounce. _menuflag and
    /// _club_menuflag mark an open settings or club popup and block new shots and other popups
    /// until it closes.
    /// </summary>
    bool _canShowCarryText, _ballMadeFirstBounce, _ballHasStopMoving, _menuflag, _club_menuflag;
    /// <summary>
    /// Handles to the two sound coroutines, kept so that InitializeScene starts each only once and
    /// OnDestroy can stop them.
    /// </summary>
    Coroutine _coTrySoundPlayForShotWaitTime;
    Coroutine _coSoundPlayWhileBallFlight;

#endregion // PRIVATE_PROPERTIES
    float _totalDistance;

    public GameObject _boats;
    bool _isonCheck;
    bool _isSceneLoaded;

    private void Awake()
    {
        // The ball camera stays off until SetupScreen finishes the first load and turns it on.
        _ballCam.gameObject.SetActive(false);
        IVUtil.SetCameraLetterBox(_ballCam);
        IVUtil.SetCameraLetterBox(_boundCam);
        IVUtil.SetCameraLetterBoxMenu(_uiCam);

        // Every handler added here is removed in OnDestroy. Leaving one attached would let the
        // static event call into a destroyed object.
        IVUtil._ballLandedOnTargetEvent += this.BallHitTargetEvent;
        IVGameData._gameDataDelegate += this.GameDataEvent;
        IVGameSetting._gameSettingDelegate += this.GameSettingEvent;
        IVInputManager._EventDelegate += OnIMEventDelegate;
        IVManagers.Init();
        IVFieldChecker.SetHoleOneMesh(GameObject.Find("DrivingRange_onemesh"));
    }

    void Start()
    {
        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed));
        IVUtil.ChangeClub(IVClubData.ClubType.driver);

        // Boats appear only at graphic quality 1 or above.
        if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Graphic_quality) >= 1)
        {
            _boats.SetActive(true);
        }
        else
        {
            _boats.SetActive(false);
        }

        // Indices 0 and 1 match the Floor setting values. The two tees share x and z and differ
        // only in height.
        _teePosition = new Vector3[] { new Vector3(432.1171f, 9.42f, 347f), new Vector3(432.1171f, 15.93f, 347f) };
        _ballRb = _ball.GetComponent<Rigidbody>();
        _ball.GetComponent<IVBallController>().SetCameras(_ballCam, _boundCam);

        if (_ivShot == null)
            _ivShot = _ball.GetComponent<IVShot>();

        // Collects cubemap image names from the map folder. A missing folder or read error raises
        // E204 on the loading error channel and leaves the list empty or partial.
        DirectoryInfo info = new DirectoryInfo(IVUtil.GetPath() + "/AssetData/maps/dr/default/map_c");
        try
        {
            foreach (var f in info.GetFiles())
            {
                if (f.Extension.ToLower().CompareTo(".astc") == 0)
                {
                    // The stored name drops the last six characters of the file name, and the
                    // Contains check keeps each name only once.
                    string sn = f.Name.Substring(0, f.Name.Length - 6);
                    if (_localImagePathList.Contains(sn) == false)
                    {
                        _localImagePathList.Add(sn);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            _loadingErrorChannel?.RaiseEvent(IVErrorCode.E204);
            Debug.LogException(e);
        }

        _currentCameraMode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Camera);
        // In camera mode 0 the trail is kept for 100 seconds, so the whole flight stays visible.
        if (_currentCameraMode == 0)
        {
            _ball.GetComponent<TrailRenderer>().time = 100.0f;
        }

        // Scene setup is deferred to CoInitializeScene rather than done here.
        StartCoroutine(CoInitializeScene());

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Ingame, 0);
        
    }

    IEnumerator CoInitializeScene()
    {
        // Waits ten frames before placing the ball and cameras.
        for (int i = 0; i < 10; i++)
        {
            yield return null;
        }

        InitializeScene();
    }

    void OnDestroy()
    {
        // An exception stops the remaining teardown steps and is only logged.
        try
        {
            IVUtil._ballLandedOnTargetEvent -= this.BallHitTargetEvent;
            IVGameData._gameDataDelegate -= this.GameDataEvent;
            IVGameSetting._gameSettingDelegate -= this.GameSettingEvent;

            if (_coTrySoundPlayForShotWaitTime != null)
            {
                StopCoroutine(_coTrySoundPlayForShotWaitTime);
            }
            _coTrySoundPlayForShotWaitTime = null;

            if (_coSoundPlayWhileBallFlight != null)
            {
                StopCoroutine(_coSoundPlayWhileBallFlight);
            }
            _coSoundPlayWhileBallFlight = null;

            IVSoundHelper.StopAll();

            IVInputManager._EventDelegate -= OnIMEventDelegate;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
            Debug.LogWarning(e.StackTrace);
        }
    }

    /// <summary>
    /// Re-tees the ball for the next shot. It is called after the ten-frame delay, on a Floor
    /// setting change, on GameMenu start and at the end of CheckShotDone.
    /// </summary>
    void InitializeScene()
    {
        // Each sound coroutine starts only when no handle is stored, so repeated calls don't stack
        // copies.
        if (_coTrySoundPlayForShotWaitTime == null)
        {
            _coTrySoundPlayForShotWaitTime = StartCoroutine(CoTrySoundPlayForShotWaitTime());
        }
        if (_coSoundPlayWhileBallFlight == null)
        {
            _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());
        }

        Vector3 teePosition = _teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)];

        _ball.GetComponent<MeshRenderer>().enabled = true;
        _ball.SetActive(true);
        _ball.transform.position = teePosition;

        // The tee holder sits one ball radius below the ball's centre, so the ball rests on top of
        // it.
        _teeHolder.transform.position = teePosition - Vector3.up * IVUtil.IV_BALL_RADIUS;
        // Resets the ball camera rig to the origin so that the local position set below equals a
        // world position.
        _ballCam.transform.parent.rotation = Quaternion.identity;
        _ballCam.transform.parent.position = Vector3.zero;
        _ballCam.transform.localPosition = Vector3.zero;

        // Picks the cubemap image nearest the teed ball and puts the ball camera at that image's
        // coordinates. For example, a name whose fields 4 to 6 read 436.1171, 11.0335 and 347
        // places the camera at (436.1171, 11.0335, 347).
        var imageName = FindSpot(_ball.transform.position, false);
        string[] cuts = imageName.Split('_');

        float x = float.Parse(cuts[4]);
        float y = float.Parse(cuts[5]);
        float z = float.Parse(cuts[6]);

        _tee_camera_position = new Vector3(x, y, z);
        _ballCam.transform.localPosition = _tee_camera_position;
        // Pitches the camera 5 degrees and yaws it -90 degrees, keeping the current roll.
        _ballCam.transform.localEulerAngles = new Vector3(5f, -90f, _ballCam.transform.localEulerAngles.z);

        // SetupScreen loads the tee backdrop in the background, so _shotReady turns true below
        // before that image has finished loading.
        StartCoroutine(SetupScreen());
        IVUtil.UpdateBaseMatrixToShader(_ballCam);
        Shader.SetGlobalVector("_IVBallPos", Vector4.zero);
        Shader.SetGlobalVector("_IVBasePosNRotY", Vector4.zero);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.MaskType.MT_TEE);
        _shotReady = true;
    }

    /// <summary>
    /// Throws rather than returning a default when no ball is assigned.
    /// </summary>
    public override Vector3 GetActiveBallPosition()
    {
        if (_ball == null)
        {
            throw new System.Exception("Ball has not been set. (ball == null)");
        }

        return _ball.transform.position;
    }

    /// <summary>
    /// Called once per fixed update by LookAtBall after tee time. The first call (bound false)
    /// switches from the tee cube to the bound camera and cube at _bound_camera_position, aims at
    /// the ball with a 60-degree field of view, and sets bound through the ref, so later calls only
    /// turn the camera.
    /// </summary>
    void ShowBounceView(GameObject ball, ref bool bound)
    {
        // Per-call increase in the bound turn speed: starting at 12, it reaches 13 degrees per
        // step after 20 calls.
        float t = 0.05f;
        if (!bound)
        {
            // Also resets the tee-view speed, which ShowTeeView shares.
            _cameraRotationSpeedBeforeHitGround = 7f;
            _boundCameraRotationSpeedAfterHitGround = 12f;
            _teeCube.gameObject.SetActive(false);
            _ballCam.gameObject.SetActive(false);
            _boundCam.gameObject.SetActive(true);
            _boundCube.gameObject.SetActive(true);
            _boundCam.transform.position = _bound_camera_position;
            _UICanvas.worldCamera = _boundCam;

            _boundCam.transform.LookAt(ball.transform.position);
            _boundCube.transform.position = _bound_camera_position;
            _boundCube.transform.eulerAngles = new Vector3(0, 180f, 0);
            _boundCam.fieldOfView = 60;
            bound = true;
        }
        else
        {
            // After the first bounce, the look rotation keeps only y and w, reducing it to a turn
            // about the vertical axis. The camera then pans to follow the rolling ball without
            // tilting; before the bounce it also pitches toward the ball in flight.
            if (_ballMadeFirstBounce)
            {
                _boundCameraRotationSpeedAfterHitGround += t;
                var rot = Quaternion.LookRotation(ball.transform.position - _boundCam.transform.position);
                rot = new Quaternion(0, rot.y, 0, rot.w);
                _boundCam.transform.rotation = Quaternion.RotateTowards(_boundCam.transform.rotation, rot, _boundCameraRotationSpeedAfterHitGround);
            }
            else
            {
                _boundCameraRotationSpeedAfterHitGround += t;
                var rot = Quaternion.LookRotation(ball.transform.position - _boundCam.transform.position);
                _boundCam.transform.rotation = Quaternion.RotateTowards(_boundCam.transform.rotation, rot, _boundCameraRotationSpeedAfterHitGround);
            }
        }
    }

    /// <summary>
    /// Called per fixed update while the tee view is active. The first call (tee false) swaps the
    /// ball camera for the bound camera at the same local pose and shows the tee cube at
    /// _tee_camera_position with a 47-degree field of view. It returns true, which the caller
    /// stores and passes back.
    /// </summary>
    bool ShowTeeView(GameObject ball, bool tee)
    {
        if (!tee)
        {
            _fov = 47;
            _cameraRotationSpeedBeforeHitGround = 0.1f;
            _boundCam.gameObject.SetActive(true);
            _ballCam.gameObject.SetActive(false);
            _boundCam.transform.localPosition = _ballCam.transform.localPosition;
            _boundCam.transform.localRotation = _ballCam.transform.localRotation;
            _UICanvas.worldCamera = _boundCam;

            _teeCube.gameObject.SetActive(true);
            _teeCube.transform.eulerAngles = new Vector3(0, 180f, 0);
            _teeCube.transform.position = _tee_camera_position;
            _boundCam.fieldOfView = _fov;
            tee = true;
        }
        else
        {
            // The turn speed starts at 0.1 degrees per step and grows by 0.05 per call until it
            // reaches 3, which takes about 58 calls.
            if (_cameraRotationSpeedBeforeHitGround < 3f)
            {
                _cameraRotationSpeedBeforeHitGround += 0.05f;
            }
            var rot = Quaternion.LookRotation(ball.transform.position - _boundCam.transform.position);
            // The camera only turns while the x component of the look rotation is negative;
            // otherwise it holds its current rotation.
            if (rot.x < 0.0f)
            {
                _boundCam.transform.rotation = Quaternion.RotateTowards(_boundCam.transform.rotation, rot, _cameraRotationSpeedBeforeHitGround);
            }
        }
        return tee;
    }

    /// <summary>
    /// Launches one shot and prepares everything that follows it. Callers check first that speed is
    /// non-zero.
    /// </summary>
    void Shot(float speed, float angle, float dir, float srate, float saxis, float sback, float sside)
    {
        Debug.Log($"[Dr.Shot] speed:{speed}, angle:{angle}, dir:{dir}, srate:{srate}, saxis:{saxis}, sback:{sback}, sside:{sside}");

        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_rate, srate);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, saxis);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, sback);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sside);

        // Clearing this before launch makes input and further gated shot requests be ignored until
        // InitializeScene runs.
        _shotReady = false;
        IVSoundHelper.PlayShotEffectSound(speed);
        // This launches the physical ball. The sim_flight call below runs a separate simulation
        // with the same inputs only to read apex and carry.
        _ivShot.Shot(_ballRb,_targetpos, speed, angle, dir, srate, saxis, 0, 0, 0, false, 2);

        _skipBoundView = false;
        _carryTime = 0;
        _teeTime = 0;

        _ballMadeFirstBounce = false;
        _ballHasStopMoving = false;

        //simulate ball flight to get carry point and time to wait before switching to bounce view
        _ivShot._phy.sim_flight(_ballRb.transform.position, _targetpos, Time.fixedDeltaTime, speed, angle, dir, srate, saxis, 0f, 0f, 0f, 0, true);
        // Simulated step indices become seconds through fixedDeltaTime: a carry index of 150 at
        // 0.02 s per step gives 3 s.
        _apexPosition = _ivShot._phy._sim_apex;
        _apexTime = _ivShot._phy._sim_apex_index * Time.fixedDeltaTime;
        _carryPosition = _ivShot._phy._sim_carry;
        _carryTime = _ivShot._phy._sim_carry_index * Time.fixedDeltaTime;

        float fixedTime = Time.fixedDeltaTime;
        float carryWaitTime = 1; //in seconds

        int sim_index = _ivShot._phy._sim_carry_index;
        // Steps back one second's worth of simulation steps from carry. At 0.02 s per step that is
        // 50, so a carry index of 200 uses _sim_pos[150]; a carry index below 50 falls back to the
        // first simulated position.
        if (sim_index - (int)(carryWaitTime / fixedTime) < 0)
        {
            _carryPositionOneStepBefore = _ivShot._phy._sim_pos[0];
        }
        else
        {
            _carryPositionOneStepBefore = _ivShot._phy._sim_pos[sim_index - (int)(carryWaitTime / fixedTime)];
        }

        // Must run after the apex and carry times are set above, since CalculateTeeTime reads them
        // and may set _skipBoundView.
        _teeTime = CalculateTeeTime();

        Vector3 camPosition = _ballCam.GetComponent<Camera>().transform.position;
        // Distance from the ball camera to the position one second before carry.
        _totalDistance = (_carryPositionOneStepBefore - camPosition).magnitude;

        // Restarts the flight-sound loop only if its handle was cleared.
        if (_coSoundPlayWhileBallFlight == null)
            _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());

        Debug.Log("[##]::Shot(" + System.DateTime.Now.ToString("hh-mm-ss-fff") + ")" +
                  "\n > BallPosition: (" + _ball.transform.position.x.ToString("N6") + ", " + _ball.transform.position.y.ToString("N6") + ", " + _ball.transform.position.z.ToString("N6") + ")" +
                  "\n > TargetPos:(" + _targetpos.x.ToString("N6") + ","  + _targetpos.y.ToString("N6") + "," + _targetpos.z.ToString("N6") + ") " +
                  "\n > BallSpeed:" + speed.ToString("N6") +
                  "\n > LaunchAngle:" + angle.ToString("N6") +
                  "\n > LauchDirection:" + dir.ToString("N6") +
                  "\n > SpinRate:" + srate.ToString("N6") +
                  "\n > SpinAxis:" + saxis.ToString("N6")
        );

        // CheckShotDone and SetupCubemaps run alongside the flight. SetupCubemaps needs the
        // _carryPosition produced by the simulation above.
        StartCoroutine(CheckShotDone());
        StartCoroutine(SetupCubemaps(_ball.transform.position));

        if (_currentCameraMode == 1)
        {
            // The handle is kept so that CheckShotDone can stop this camera loop when the shot
            // ends.
            _lookatObjCoroutine = StartCoroutine(LookAtBall(true, _ball));
        }
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);
    }
    
    /// <summary>
    /// Apex 2 s and carry 5 s give 2 + 1 = 3 s of tee view. Apex 0.5 s and carry 1.1 s give 0.7 s,
    /// which is raised to 1 s and also sets _skipBoundView.
    /// </summary>
    float CalculateTeeTime()
    {
        // tee time = apex time + ((carry time - apex time) /3)
        float teeTime = Mathf.Max(_apexTime + ((_carryTime - _apexTime) / 3), 1.0f);

        // Only true after the clamp, that is, when the formula gave one second or less.
        if (teeTime <= 1.0f)
        {
            _skipBoundView = true;
        }
        return teeTime;
    }

    /// <summary>
    /// Entry point for shots that arrive as game data. A shot is dropped while a popup is open or
    /// the previous shot is still running, and a zero speed is logged and dropped.
    /// </summary>
    void ShootBallButtonEvent(float speed, float angle, float dir, float srate, float saxis, float sback, float sside)
    {
        if (_menuflag || _club_menuflag || !_shotReady)
            return;

        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }

        Shot(speed, angle, dir, srate, saxis, sback, sside);
    }

    /// <summary>
    /// Publishes the ball camera's projection and view matrices as global shader matrices,
    /// computing the projection from fixed values instead of the camera's own. Field of view and
    /// aspect are overwritten only for the calculation and restored at the end.
    /// </summary>
    void UpdateBaseMatrixToShader()
    {
        Camera cam = _ballCam.GetComponent<Camera>();
        float fov = cam.fieldOfView;
        float aspect = cam.aspect;
        float width = 2688;
        float height = 1360;
        float viewZoom = 49.247086f;
        float viewRatio = width / height;
        cam.fieldOfView = viewZoom;
        cam.aspect = viewRatio;
        float n = cam.nearClipPlane;
        float f = cam.farClipPlane;
        // Half-height of the near plane. For a near plane of 0.3, tan(24.62°) ≈ 0.458 gives v ≈
        // 0.137 and r ≈ 0.137 × 1.976 ≈ 0.272, producing a symmetric frustum.
        float v = Mathf.Tan(Mathf.Deg2Rad * (viewZoom / 2.0f)) * n;
        float b = -v;
        float r = v * viewRatio;
        
        Matrix4x4 P = IVUtil.PerspectiveOffCenter(-r, r, b, v, n, f);
        Matrix4x4 Pinv = P.inverse;

        // The view matrices are read while the temporary values are set, but they don't depend on
        // field of view or aspect.
        Matrix4x4 V = cam.worldToCameraMatrix;
        Matrix4x4 Vinv = cam.cameraToWorldMatrix;

        Shader.SetGlobalMatrix("_IVBaseCamProj", P);
        Shader.SetGlobalMatrix("_IVBaseCamInvProj", Pinv);
        Shader.SetGlobalMatrix("_IVBaseWorldToCamera", V);
        Shader.SetGlobalMatrix("_IVBaseCameraToWorld", Vinv);

        cam.fieldOfView = fov;
        cam.aspect = aspect;
    }

    /// <summary>
    /// Returns the stored name whose coordinates are closest to spot by the sum of absolute x, y
    /// and z differences, skipping names with fewer than seven underscore fields. Only a sum under
    /// 1000 can be chosen; if none is, index 0 is returned.
    /// </summary>
    string FindSpot(Vector3 spot, bool randomOffset = false)
    {
        int id = 0;
        float d = 1000;
        // With randomOffset true, each coordinate difference gets a random shift: x in −10 to 50,
        // y in −5 to 5 and z in −10 to 10. Both calls in this file pass false.
        int rand = randomOffset ? 1 : 0;

        try
        {
            string[] cuts;
            for (int i = 0; i < _localImagePathList.Count; i++)
            {
                cuts = _localImagePathList[i].Split('_');
                if (cuts.Length >= 7)
                {
                    float x = Mathf.Abs(float.Parse(cuts[4]) - spot.x + (UnityEngine.Random.Range(-10.0f, 50.0f) * rand));
                    float y = Mathf.Abs(float.Parse(cuts[5]) - spot.y + (UnityEngine.Random.Range(-5.0f, 5.0f) * rand));
                    float z = Mathf.Abs(float.Parse(cuts[6]) - spot.z + (UnityEngine.Random.Range(-10.0f, 10.0f) * rand));

                    float dd = x + y + z;
                    if (d > dd)
                    {
                        id = i;
                        d = dd;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // A parse failure raises E302 and returns the best match found before it.
            _loadingErrorChannel?.RaiseEvent(IVErrorCode.E302);
            Debug.LogException(e);
        }

        return _localImagePathList[id];
    }

    /// <summary>
    /// Fires a shot from values already stored in game data. Unlike the overload above, it doesn't
    /// check popups or _shotReady, only zero speed.
    /// </summary>
    public void ShootBallButtonEvent()
    {
        float speed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        float angle = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        float dir = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);
        float srate = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        float sside = IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin);
        float sback = IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin);
        float saxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);

        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }

        Shot(speed, angle, dir, srate, saxis, sback, sside);
    }

    public void ChangeFloorButtonEvent()
    {
        // Toggles Floor between 0 and 1; any value other than 1 becomes 1.
        int floor = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor) == 1 ? 0 : 1;
        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Floor, floor);
    }

    /// <summary>
    /// Counts landing events for this scene's ball only. The first one marks the carry point for
    /// CheckShotDone and switches ShowBounceView to horizontal panning.
    /// </summary>
    void BallHitTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        if (_ball != ball)
        {
            return;
        }

        _bounceCount++;
        if (_bounceCount == 1)
        {
            _canShowCarryText = true;
            _ballMadeFirstBounce = true;
        }
    }

    /// <summary>
    /// Turns the ball's mesh off if it has one and it is showing.
    /// </summary>
    private void HideBall()
    {
        MeshRenderer ballMeshRenderer = _ball.GetComponent<MeshRenderer>();
        if (ballMeshRenderer != null && ballMeshRenderer.enabled)
        {
            ballMeshRenderer.enabled = false;
        }
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Shot:
                IVGameData.ShotData shot = (IVGameData.ShotData)value;
                // Goes through the gated overload, so shot data is dropped while a popup is open
                // or a shot is in flight.
                ShootBallButtonEvent(shot.speed, shot.angle, shot.dir, shot.srate, shot.saxis, shot.backspin, shot.sidespin);
                break;
            case IVGameData.GameDataEnum.Mqtt_Ready:
                // The ball is drawn at 30% alpha when the value is 0 and opaque otherwise.
                if ((int)value == 0)
                {
                    _ball.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.3f);
                }
                else
                {
                    _ball.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1.0f);
                }
                break;
            case IVGameData.GameDataEnum.GameMenu:
                // Only value 0 re-initializes the scene.
                if ((int)value == 0 /* start */)
                {
                    Debug.Log($"DrivingRangesSystem.GameDataEvent.GameMenu -----> key:{key}, value:{value}");
                    InitializeScene();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A Floor change re-tees the ball at the new height. A Camera change sets the mode read by
    /// Shot and the trail length: 100 for mode 0 and 2 for any other value.
    /// </summary>
    void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        if (key == IVGameSetting.GameSettingEnum.Floor)
        {
            InitializeScene();
        }

        if (key == IVGameSetting.GameSettingEnum.Camera)
        {
            if ((int)value == 0)
            {
                _currentCameraMode = 0;
                _ball.GetComponent<IVBallTrailer2D>().timeLength = 100;
            }
            else
            {
                _currentCameraMode = 1;
                _ball.GetComponent<IVBallTrailer2D>().timeLength = 2;
            }
        }
    }

#region KEY_EVENT
    public void OnIMEventDelegate(IVInputManager.Event EventID, object param)
    {
        // Input is ignored entirely while a shot is in flight, and Select with param 1 is dropped
        // before the switch.
        if (!_shotReady)
            return;

        if (EventID == IVInputManager.Event.Select && (int)param == 1) // Premium
            return;

        switch (EventID)
        {
            case IVInputManager.Event.Power:
                IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", (ago, req) =>
                {
                    GameObject selobj = EventSystem.current.currentSelectedGameObject;
                    // Answer 0 plays a click and reselects the UI object that is current when the
                    // popup answers; any other answer quits the application.
                    if (req == 0)
                    {
                        IVSoundHelper.PlayMenuClick();
                        IVUtil.SetSelectedGameObject(selobj);
                    }
                    else
                    {
                        IVSoundHelper.PlayMenuClick();
                        Application.Quit();
                    }
                });
                break;
            case IVInputManager.Event.Select:
                // prevent event sspam
                if (!_club_menuflag && EventSystem.current.currentSelectedGameObject != null)
                {
                    // Sends a submit to the selected UI object, as a click would. This is skipped
                    // while the club popup is open.
                    ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
                }
                break;
            case IVInputManager.Event.Up:
                IVUtil.UIMove(MoveDirection.Up);
                break;
            case IVInputManager.Event.Down:
                IVUtil.UIMove(MoveDirection.Down);
                break;
            case IVInputManager.Event.Right:
                IVUtil.UIMove(MoveDirection.Right);
                break;
            case IVInputManager.Event.Left:
                IVUtil.UIMove(MoveDirection.Left);
                break;
            case IVInputManager.Event.Menu:
                // prevent event sspam
                if (!_menuflag && !_club_menuflag)
                {
                    // The flag blocks shots and a second popup. Mqtt_Setup is held at 0 while the
                    // menu is open, and the close callback restores the ball camera, clears the
                    // flag and sets it back to 1.
                    _menuflag = true;
                    _uiCam.gameObject.SetActive(true);
                    _UICanvas.worldCamera = _uiCam;
                    _ballCam.gameObject.SetActive(false);

                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
                    IVUtil.ShowSettingInGamePopup(() =>
                    {
                        _ballCam.gameObject.SetActive(true);
                        _UICanvas.worldCamera = _ballCam;
                        _uiCam.gameObject.SetActive(false);
                        _menuflag = false;
                        IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                    });
                }
                break;
            case IVInputManager.Event.Back:
                // prevent event sspam
                if (_menuflag || _club_menuflag)
                {
                    // Back does nothing except play a click, and only while a popup is open.
                    IVSoundHelper.PlayMenuClick();
                }
                break;
            case IVInputManager.Event.Stat:
                // prevent event sspam
                if (!_menuflag && !_club_menuflag)
                {
                    // Stat and both club buttons open the same club popup. The flag is cleared
                    // only by its close callback.
                    _club_menuflag = true;
                    IVUtil.ShowClubChangePopup(() =>
                    {
                        _club_menuflag = false;
                    });
                }
                break;
            case IVInputManager.Event.ClubUp:
            case IVInputManager.Event.ClubDown:
                // prevent event sspam
                if (!_menuflag && !_club_menuflag)
                {
                    _club_menuflag = true;
                    IVUtil.ShowClubChangePopup(() =>
                    {
                        _club_menuflag = false;
                    });
                }
                break;
            default:
                break;
        }
    }
#endregion // KEY_EVENT

    /// <summary>
    /// Loads the tee cubemap for the current floor into the tee cube. It waits on the shared image
    /// controller's states in order: GetDone after GetImage, then SetDone after SetImage, so each
    /// set follows a completed get.
    /// </summary>
    IEnumerator SetupScreen()
    {
        string path;
        if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor) == 0)
        {
            path = IVUtil.GetPath() + "/AssetData/maps/dr/default/map_c/dr_4608_3072_0_436.1171_11.0335_347_m.astc";
            _teeCube.transform.position = new Vector3(436.1171f, 11.0335f, 347);
        }
        else
        {
            path = IVUtil.GetPath() + "/AssetData/maps/dr/default/map_c/dr_4608_3072_0_436.1171_17.5435_347_m.astc";
            _teeCube.transform.position = new Vector3(436.1171f, 17.5435f, 347);
        }
        _cubemapImageController.GetImage(path);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }

        _cubemapImageController.SetImage(_teeCubeRender);
        
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }

        _teeCube.SetActive(true);
        // The first run, before the scene counts as loaded, reports 0.8 loading progress, waits
        // for loading to finish and then enables the ball camera. Later runs skip the progress
        // report and the camera step.
        if(_isSceneLoaded == false)
        {
            IVUtil._loadingProgressValue = 0.8f;
        }
        yield return new WaitUntil(IVUtil.HasDoneLoading);

        if (_isSceneLoaded == false)
        {
            _isSceneLoaded = true;
            _ballCam.gameObject.SetActive(true);
        }
       
        // Without a BLE connection outside test mode, a Bluetooth popup is shown, and it raises
        // Mqtt_Setup 1 on a positive result. Mqtt_Setup 1 is also raised right after, in every
        // case.
        if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !IVConfig.TEST_MODE)
        {
            IVUtil.ShowBluetoothPopup((bool res) =>
            {
                if (res)
                {
                    IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                }
            });
        }
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
    }

    /// <summary>
    /// Camera loop for mode 1, advancing one step per fixed update. The tee view runs until
    /// _teeTime seconds after start, or for the whole loop when _skipBoundView is set; after that
    /// the bound view runs only once the image controller reports SetDone. The loop ends when
    /// _moveCam goes false or CheckShotDone stops the coroutine.
    /// </summary>
    public IEnumerator LookAtBall(bool set, GameObject ball)
    {
        _moveCam = set;

        _cameraRotationSpeedBeforeHitGround = 0.5f;
        _fov = 47;

        float time = Time.time;
        // These flags carry each view's first-call state between iterations.
        bool tee = false;
        bool bound = false;

        _ballCam.gameObject.SetActive(false);

        while (_moveCam)
        {
            if (Time.time - time <= _teeTime || _skipBoundView)
            {
                tee = ShowTeeView(ball, tee);
            }
            else
            {
                if (_cubemapImageController.State == IVCubemapImageController.ImageState.SetDone)
                {
                    ShowBounceView(ball, ref bound);
                }
            }

            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }

        yield return null;
    }

   /// <summary>
   /// Chooses and loads the bound-view backdrop. The helper takes the tee, target and carry points
   /// in the horizontal x–z plane, and the image nearest that point at carry height sets
   /// _bound_camera_position and fills the bound cube.
   /// </summary>
   IEnumerator SetupCubemaps(Vector3 ballpos)
    {
        Vector2 P1 = new Vector2(ballpos.x, ballpos.z);
        Vector2 P2 = new Vector2(_ballTarget.transform.position.x, _ballTarget.transform.position.z);
        Vector2 P3 = new Vector2(_carryPosition.x, _carryPosition.z);
        var bound = IVSceneManager.Helper.FindBoundCameraPosition(P1, P2, P3);

        // find Bound
        var imageName = FindSpot(new Vector3(bound.x, _carryPosition.y, bound.y), false);
        string[] cuts = imageName.Split('_');

        float x = float.Parse(cuts[4]);
        float y = float.Parse(cuts[5]);
        float z = float.Parse(cuts[6]);

        _bound_camera_position = new Vector3(x, y, z);
        var path = IVUtil.GetPath() + "/AssetData/maps/dr/default/map_c/" + imageName + ".astc";
        _cubemapImageController.GetImage(path);

        // Shares the image controller with SetupScreen. LookAtBall reads the same state to know
        // when the bound image is applied.
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }
        _cubemapImageController.SetImage(_boundCubeRender);
       
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Tracks the ball each frame after launch and publishes distance, apex and carry as they
    /// happen. When IVShot reports m_start false, it publishes run, distance to hole and side
    /// error, waits three seconds and resets the scene for the next shot.
    /// </summary>
    IEnumerator CheckShotDone()
    {
        Vector3 teePos = _teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)];
        // Holds the previous frame's height. The first frame in which the ball is lower than
        // before is taken as the apex.
        float minBallPositionY = _ball.transform.position.y;
        bool apexTriggerOnceCheck = true;
        bool carryTriggerOnceCheck = true;

        _canShowCarryText = false;

        //wait for ball to start moving
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.1f);

        float toHoleDistance = 0;

        while (true)
        {
            float distance = Vector3.Distance(teePos, _ball.transform.position);
            float diff = distance - Vector3.Distance(teePos, _targetpos);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, distance);

            // Apex is reported only once, as height above the tee.
            if (apexTriggerOnceCheck && minBallPositionY > _ball.transform.position.y)
            {
                IVUtil.SetGameData(IVGameData.GameDataEnum.Apex, _ball.transform.position.y - teePos.y);
                IVUtil.SetGameData(IVGameData.GameDataEnum.Apex_vector, _ball.transform.position);
                minBallPositionY = 0;
                apexTriggerOnceCheck = false;
            }
            // Carry is reported only once, on the first frame after BallHitTargetEvent sets
            // _canShowCarryText, as straight-line distance from the tee.
            if (_canShowCarryText && carryTriggerOnceCheck)
            {
                IVUtil.SetGameData(IVGameData.GameDataEnum.Carry, Vector3.Distance(_teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)], _ball.transform.position));
                IVUtil.SetGameData(IVGameData.GameDataEnum.Carry_vector, _ball.transform.position);
                carryTriggerOnceCheck = false;
            }
            minBallPositionY = _ball.transform.position.y;
            if (!_ivShot.m_start)
            {
                // Run is total distance minus carry, for example 230 − 210 = 20.
                IVUtil.SetGameData(IVGameData.GameDataEnum.Run, IVUtil.GetGameData(IVGameData.GameDataEnum.Distance) - IVUtil.GetGameData(IVGameData.GameDataEnum.Carry));
                break;
            }
            yield return null;

            // This is assigned after the yield, so on exit it holds the difference from the last
            // frame that didn't end the loop. If the loop ends on its first pass, it stays 0.
            toHoleDistance = diff;
        }

        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, Mathf.Abs(toHoleDistance));
        IVUtil.SetGameData(IVGameData.GameDataEnum.Etc_vector, _ball.transform.position);
        // Side error is measured against tee 0, whatever the floor setting.
        IVUtil.SetGameData(IVGameData.GameDataEnum.SideError, CalculateSideError(_targetpos, _teePosition[0], _ball.transform.position));
        _ballHasStopMoving = true;
        // The three-second wait keeps the result on screen before Shot_Done and the reset.
        yield return new WaitForSeconds(3);

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);

        // Resetting the count makes the next shot's first landing count as 1 again.
        _bounceCount = 0;
        _ballCam.gameObject.SetActive(true);
        _teeCube.gameObject.SetActive(true);
        _boundCam.gameObject.SetActive(false);
        _boundCube.gameObject.SetActive(false);
        _uiCam.gameObject.SetActive(false);
        _UICanvas.worldCamera = _ballCam;

        // Stops the mode-1 camera loop if one was started.
        if (_lookatObjCoroutine != null)
        {
            StopCoroutine(_lookatObjCoroutine);
        }

        // The ball is re-teed last, which also sets _shotReady so that new shots are accepted.
        InitializeScene();
    }

    float CalculateSideError(Vector3 targetPosition, Vector3 startPosition, Vector3 landingPosition)
    {
        Vector3 startToTarget = targetPosition - startPosition;
        // This projects the landing point onto the tee-to-target line. Side error is the
        // horizontal distance from that point, positive right of the line and negative left of it.
        // For example, with the target straight down z, a landing 5 m off in -x gives -5. The
        // target and start must differ or the division is by zero.
        float t = Vector3.Dot(landingPosition - startPosition, startToTarget) / startToTarget.sqrMagnitude;
        Vector3 intersectionPoint = startPosition + (startToTarget * t);
        Vector3 intersectionToLanding = landingPosition - intersectionPoint;
        intersectionToLanding.y = 0;
        return intersectionToLanding.magnitude * Mathf.Sign(Vector3.Dot(Vector3.Cross(Vector3.up, startToTarget), intersectionToLanding));
    }

    /// <summary>
    /// Wraps the helper's coroutine so it can be started and stopped through the stored handle.
    /// </summary>
    IEnumerator CoTrySoundPlayForShotWaitTime()
    {
        yield return IVSoundHelper.CoTrySoundPlayForShotWaitTime(_ivShot);
    }

    /// <summary>
    /// Runs the flight-sound helper again after each pass, forever, so the handle stays set until
    /// OnDestroy stops it. The leading yield keeps a pass that finishes immediately from repeating
    /// within one frame.
    /// </summary>
    IEnumerator CoSoundPlayWhileBallFlight()
    {
        while (true)
        {
            yield return null;
            yield return IVSoundHelper.CoSoundPlayWhileBallFlight(_ivShot, new Camera[] { _ballCam, _boundCam }, _ball);
        }
    }
}
