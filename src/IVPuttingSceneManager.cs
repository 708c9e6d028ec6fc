#define IV_DEBUG_ON
using System.Collections;
using System.Collections.Generic;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IVPuttingSceneManager : IVSceneManager
{
    [SerializeField]
    private CubemapStreamRenderer _cubemapStreamRenderer;

    [SerializeField]
    private IVCubemapImageController _cubemapImageController;

    private IVShot _ivShot;

    public IVTreeManager _ivTreeManager;
    private bool _moveCam = false;
    public Camera _puttCam, _rollingCam, _uiCam;
    public Canvas _UICanvas;
    public GameObject _holecupRoot;
    public GameObject _holeBox;
    public GameObject _holeCup;
    public HoleCup _holecupCol, _holeInCol, _ConcedeCol;
    public Collider _greenCollider;
    private Collider _holeBoxCollider;
    public GameObject _puttCube;
    public Renderer[] _puttCubeRender;
    public GameObject _rollingCube;
    public Renderer[] _rollingCubeRender;

    public GameObject _ball;
    private Vector3 _ballPos;

    // 거리 설정 옵션 Mode
    // 2 Random, 1 Consequetive, 0 Fixed
    int _distanceMode;
    int _distance_min;
    int _distance_max;
    int _distance_fixed;

    //거리
    float _distance;
    float _concedeDist = 0.6096f;
    int _distance_step = -1;
    int _shotcnt;
    private Vector3 _targetPos = new Vector3(109.64f, 10f, 99.58f); //50 transform.position
    private Vector3 _startBallPos = new Vector3(94.225f, 20, 83.6348f);
    private Vector3 _dir = (Vector3.right + Vector3.forward).normalized;

    int _currentCameraMode;

    //for get sound coroutine
    private Coroutine _coTrySoundPlayForShotWaitTime;
    private Coroutine _coSoundPlayWhileBallFlight;

    bool _menuflag = false;
    bool _club_menuflag = false;
    bool _shotReady = false;
    public bool _isSceneLoaded = false;

    float cameraRotationSpeedBeforeHitGround = 0.5f;
    float _fov = 47.0f;
    float _previousRandomValue = -1f;
    float _threshold;

    int _trackIndex;

    Vector3[] _trackingCamPos = {   new Vector3(91.39481f, 12.72638f, 80.8083f), 
                                    new Vector3(95.64022f, 12.72638f, 85.04816f),
                                    new Vector3(97.76292f, 12.72638f, 87.1681f),
                                    new Vector3(99.88563f, 12.72638f, 89.28803f),
                                    new Vector3(102.0083f, 12.72638f, 91.40797f)
                                };

    string[] _trackingImageUrls = {
        "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_93.51752_12.72638_82.92823_m.astc",
        "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_95.64022_12.72638_85.04816_m.astc",
        "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_97.76292_12.72638_87.1681_m.astc",
        "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_99.88563_12.72638_89.28803_m.astc",
        "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_102.0083_12.72638_91.40797_m.astc"
    };

    [SerializeField]
    private GameObject _flagShadowProjector;
    [SerializeField]
    private GameObject _flagGroup;
    [SerializeField]
    private GameObject _directionalLight;
    private Vector3 _directionalLightWorldRotation;
    private Vector3 _directionalLightLocalRotation;

    private float _modeRandomValue = 0.0f;

    #region Unity
    private void Awake()
    {
        IVManagers.Init();
        _ivTreeManager.Init();
        _puttCam.gameObject.SetActive(false);
        IVUtil.SetCameraLetterBox(_puttCam);
        IVUtil.SetCameraLetterBox(_rollingCam);
        IVUtil.SetCameraLetterBoxMenu(_uiCam);
        _holecupCol.triggerEvent += HolecupEnter;
        _holecupCol.triggerExitEvent += HolecupExit;
        _holeInCol.triggerEvent += HoleInTrigger;
        _ConcedeCol.triggerEvent += ConcedeInTrigger;
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
        IVInputManager._EventDelegate += OnIMEventDelegate;

        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed));
        IVFieldChecker.SetHoleOneMesh(GameObject.Find("Putting_onemesh")); // 홀인원 체크를 위한 메쉬
    }

    private void OnDestroy()
    {
        _holecupCol.triggerEvent -= HolecupEnter;
        _holecupCol.triggerExitEvent -= HolecupExit;
        _holeInCol.triggerEvent -= HoleInTrigger;
        _ConcedeCol.triggerEvent -= ConcedeInTrigger;
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
        IVInputManager._EventDelegate -= OnIMEventDelegate;

        if (_coTrySoundPlayForShotWaitTime != null)
        {
            StopCoroutine(_coTrySoundPlayForShotWaitTime);
            _coTrySoundPlayForShotWaitTime = null;
        }

        if (_coSoundPlayWhileBallFlight != null)
        {
            StopCoroutine(_coSoundPlayWhileBallFlight);
            _coSoundPlayWhileBallFlight = null;
        }
        
        IVSoundHelper.StopAll();
    }

    private void Start()
    {
        _ivShot = _ball.GetComponent<IVShot>();
        _ball.GetComponent<IVBallController>().SetCameras(_puttCam, _rollingCam);
        _holeBoxCollider = _holeBox.GetComponent<Collider>();
        _distanceMode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt);
        _distance_min = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt);
        _distance_max = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt);       
        _distance_fixed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt);

        IVUtil.ChangeClub(IVClubData.ClubType.putter);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.MaskType.MT_GREEN);
        _currentCameraMode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Camera);

        if (Physics.Raycast(_startBallPos, Vector3.down, out RaycastHit hit, 20f, IVUtil.FindLayerMask("Onemesh")))
        {
            _startBallPos.y = hit.point.y + IVUtil.IV_BALL_RADIUS;
            Vector3 dir = (Vector3.back + Vector3.right).normalized;
            _startBallPos += dir * 0.015f;
        }

        StartCoroutine(CoInitializeScene());

        float distance = Vector3.Distance(_ball.transform.position,
                                     _holecupRoot.transform.position);

        IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, IVUtil.GetHolecupHeight(_holecupRoot.transform.position, _ball.transform.position));

        if (_flagShadowProjector != null && _directionalLight != null)
        {
            _directionalLightWorldRotation = _directionalLight.gameObject.transform.rotation.eulerAngles;
            _flagShadowProjector.transform.rotation = Quaternion.identity;
            _flagShadowProjector.transform.Rotate(_directionalLightWorldRotation, Space.World);
            _flagShadowProjector.transform.Rotate(_directionalLightLocalRotation, Space.Self);
            _flagShadowProjector.transform.localPosition = Vector3.up * 0.65f + _flagShadowProjector.transform.forward * (-4f);
        }
        else
        {
            Debug.LogError("Missing Reference Error: missing reference for Flag shadow projector or Directional light");
        }
        #endregion
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Ingame, 0);
    }

    private IEnumerator CoInitializeScene()
    {
        for (int i = 0; i < 10; i++)
        {
            yield return null;
        }

        InitializeScene();
    }


    void InitializeScene()
    {
        IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, 2);

        if (_coTrySoundPlayForShotWaitTime == null)
        {
            _coTrySoundPlayForShotWaitTime = StartCoroutine(CoTrySoundPlayForShotWaitTime());
        }

        if (_coSoundPlayWhileBallFlight == null)
        {
            _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());
        }

        _greenCollider.enabled = true;
        _holeBoxCollider.enabled = false;
        _UICanvas.worldCamera = _puttCam;
        StartCoroutine(SetupShotScreen());
        _shotReady = true;
    }

#region setup shot&track screen
    private void SetupHole()
    {
        _ball.transform.eulerAngles = Vector3.zero;
        _ball.transform.position = _startBallPos;
        _puttCam.transform.parent.position = _ball.transform.position;
        IVUtil.SetCameraPos3(_puttCam.transform, 45);

        int units = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);

        if (_distanceMode == 0) // Fixed
        {
            if (units == 0) // meters
            {
                if (_distance_fixed + 2 > 15)
                {
                    _distance = 15f;
                }
                else
                {
                    _distance = _distance_fixed + 2;
                }
            }
            else if (units == 1) // feets
            {
                if (_distance_fixed > 9)
                {
                    _distance_fixed = 9;
                }

                _distance = IVUtil.ConvertFeetToMeter((_distance_fixed + 1) * 5f);
            }
            else // yards
            {
                if (_distance_fixed + 2 > 15)
                {
                    _distance = 15f;
                }
                else
                {
                    _distance = _distance_fixed + 2;
                }
                _distance = IVUtil.ConvertYardToMeter(_distance);
            }
        }
        else if (_distanceMode == 1) // Consecutive
        {
            _distance_step++;
            if (_distance_max < _distance_min + _distance_step)
            {
                _distance_step = 0;
            }

            if (units == 0) // meters
            {
                if ((_distance_max + 2) < _distance_min + 2 + _distance_step)
                {
                    _distance = 15f;
                }
                else
                {
                    _distance = _distance_min + 2 + _distance_step;
                }
            }
            else if (units == 1) // feets
            {
                int roundedValue = (_distance_min + 1 + _distance_step) * 5;

                _distance = IVUtil.ConvertFeetToMeter(roundedValue);
            }
            else // yards
            {
                if ((_distance_max + 2) < _distance_min + 2 + _distance_step)
                {
                    _distance = 15f;
                }
                else
                {
                    _distance = _distance_min + 2 + _distance_step;
                }
                _distance = IVUtil.ConvertYardToMeter(_distance);
            }
        }
        else if (_distanceMode == 2)//Random
        {
            int roundedValue = 0;
            if (units == 0) // meters
            {
                roundedValue = UnityEngine.Random.Range(0, (_distance_max - _distance_min) * 2 + 1);
                if (_distance_max != _distance_min)
                {
                    while (roundedValue == _previousRandomValue)
                        roundedValue = UnityEngine.Random.Range(0, (_distance_max - _distance_min) * 2 + 1);
                }
                _previousRandomValue = roundedValue;
                _distance = 2f + _distance_min + (roundedValue / 2f);
            }
            else if (units == 1) // feets
            {
                if (_distance_max > 9)
                {
                    _distance_max = 9;
                }

                roundedValue = UnityEngine.Random.Range((_distance_min + 1) * 5, ((_distance_max + 1) * 5) + 1);
                if (_distance_max != _distance_min)
                {
                    while (roundedValue == _previousRandomValue)
                        roundedValue = UnityEngine.Random.Range((_distance_min + 1) * 5, ((_distance_max + 1) * 5) + 1);
                }

                _previousRandomValue = roundedValue;
                _distance = IVUtil.ConvertFeetToMeter(roundedValue);
            }
            else // yards
            {
                roundedValue = UnityEngine.Random.Range(0, (_distance_max - _distance_min) + 1);
                if (_distance_max != _distance_min)
                {
                    while (roundedValue == _previousRandomValue)
                        roundedValue = UnityEngine.Random.Range(0, (_distance_max - _distance_min) + 1);
                }
                _previousRandomValue = roundedValue;
                _distance = 2f + _distance_min + roundedValue;
                _distance = IVUtil.ConvertYardToMeter(_distance);
            }
        }

        // save set distance info for report
        if (units == 1)
        {
            float distInUnit = IVUtil.ConvertMeterToYardOrFeet(_distance, IVGameSetting.GameSettingEnum.ft);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole_PtOnly, distInUnit);
        }
        else if (units == 2)
        {
            float distInUnit = IVUtil.ConvertMeterToYardOrFeet(_distance, IVGameSetting.GameSettingEnum.yd);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole_PtOnly, distInUnit);
        }
        else
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole_PtOnly, _distance);
        }
        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, _distance);
        Vector3 pos = _ball.transform.position + _dir * _distance;
        pos.y = 100;
        if (IVFieldChecker.GetFieldMask(pos) == 2)
        {
            if (Physics.Raycast(pos, Vector3.down, out RaycastHit hitResult, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                pos = hitResult.point;
            }
        }
        _holecupRoot.transform.position = pos;

        IVUtil.assignMat(_holeBox, 0);
        IVUtil.adjustHoleCupCup(_holeCup, -0.00125f);
    }

    IEnumerator SetupShotScreen()
    {
        string path = IVUtil.GetPath() + "/AssetData/maps/pt/default/map_c/pt_4608_3072_0_91.39481_11.02637_80.8083_m.astc";

        _cubemapImageController.GetImage(path);
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }

        _cubemapImageController.SetImage(_puttCubeRender);
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }

        SetupHole();

        _puttCube.transform.position = new Vector3(91.39481f, 11.02637f, 80.8083f);
        _puttCam.transform.parent.position = new Vector3(91.39481f, 11.02637f, 80.8083f);
        _puttCam.transform.localPosition = Vector3.zero;

        _puttCam.gameObject.SetActive(true);
        _puttCube.SetActive(true);
        _rollingCam.gameObject.SetActive(false);
        _rollingCube.SetActive(false);

        if (!_menuflag)
        {
            _uiCam.gameObject.SetActive(false);
        }
        _ball.SetActive(true);

        _ivTreeManager.CollectTreeData(_puttCam.transform, false);
        _ivTreeManager.SetupTree(0, _puttCam.transform);

        float distance = Vector3.Distance(_ball.transform.position, _holecupRoot.transform.position);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, 0f);

        Vector4 BallPos4 = new Vector4(_ball.transform.position.x, _ball.transform.position.y, _ball.transform.position.z, 1.0f);
        Shader.SetGlobalVector("_IVBallPos", BallPos4);

        Vector4 PosNRot4 = new Vector4(_puttCam.transform.parent.transform.position.x, _puttCam.transform.parent.transform.position.y, _puttCam.transform.parent.transform.position.z, 0.0f);
        Shader.SetGlobalVector("_IVBasePosNRotY", PosNRot4);

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleCupMaker, true);

        if (!_isSceneLoaded)
            IVUtil._loadingProgressValue = 0.80f;

        yield return new WaitUntil(IVUtil.HasDoneLoading);

        if (!_isSceneLoaded)
        {
            _isSceneLoaded = true;
            _puttCam.gameObject.SetActive(true);
        }

        if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !IVConfig.TEST_MODE)
        {
            IVUtil.ShowBluetoothPopup((res) =>
            {
                if (res)
                {
                    IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                }
            });
        }
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
    }

    IEnumerator SetupTrackScreen()
    {
        float[] ranges = { 0, 3f, 6f, 9f, 12f };
        float distance = _distance;

        _trackIndex = 3;

        while (_trackIndex > 0)
        {
            if (distance - 2f >= ranges[_trackIndex])
                break;

            _trackIndex--;
        }

        if (_trackIndex > 0)
        {
            _threshold = ranges[_trackIndex];
        }
        else if (_trackIndex == 0 && distance <= 3f)
        {
            _threshold = 999;
        }
        else
        {
            _threshold = distance * 0.50f;
        }

        _cubemapImageController.GetDGC(IVUtil.GetPath() + _trackingImageUrls[_trackIndex]);
        while (_cubemapImageController.DGCState != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }
        _cubemapImageController.SetDGC(_rollingCubeRender);
        while (_cubemapImageController.DGCState != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }
    }
    #endregion

    public void Shot(bool puttingMode, float speed, float angle, float dir, float srate, float saxis)
    {
        _shotReady = false;

        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_rate, srate);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, saxis);
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 1); //setvisible(false)
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleCupMaker, false); // hide hole cup marker

        IVSoundHelper.PlayShotEffectSound(speed);

        Vector3 target = _holeCup.transform.position;
        target.y = _ball.transform.position.y;

        angle = 0.0f;
        _ivShot.Shot(_ball.GetComponent<Rigidbody>(), target, speed, angle, dir, srate, saxis, 0, 0, 0, puttingMode, (int)IVShot.HitType.HT_PUTTING);

        _shotcnt++;

        //리플레이시 궤적 그리게 넣어줌
        _ivShot._phy.sim_putt(_ball.transform.position, target, Time.fixedDeltaTime, speed, 0, dir, 0, 0f, 0, 0f, 0f, 0f, true);

        StartCoroutine(SetupTrackScreen());

        if (_currentCameraMode == 1) // trackball mode on
        {
            StartCoroutine(LookAtBall(true, _ball));
        }

        StartCoroutine(CheckShotDone());

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, (int)IVGameData.AfterShot.Doing);
    }

    IEnumerator CheckShotDone()
    {
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.1f);
        Debug.Log("QZT:ShotDone_Check-------");
        Vector3 org = _ball.transform.position;
        float speed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        float dist;
        float dist2;
        float timeLimit = 0f;

        while (true)
        {
            dist = IVUtil.Get2DDistance(_startBallPos, _ball.transform.position);
            dist2 = Vector3.Distance(_ball.transform.position, _holeCup.transform.position);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, dist);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, dist2);

            if (IVFieldChecker.GetFieldMask(_ball.transform.position) == 5) 
            {
                _ball.GetComponent<Rigidbody>().velocity = Vector3.zero; //Ball - HoleOut Collider Solution
            }   

            if (_ivShot.m_start == false)
                break;

            timeLimit += Time.deltaTime;
            if (timeLimit > 20f)
            {
                Debug.LogError("timeout");
                break;
            }

            if (_ball.transform.position.y + _holeCup.transform.position.y < -100)
            {
                Debug.LogError("ball pos error");
                break;
            }

            yield return null;
        }

        Vector3 sideTargetPos = new Vector3(_holeCup.transform.position.x, _ball.transform.position.y, _holeCup.transform.position.z);
        var sideError = CalculateSideError(sideTargetPos, _startBallPos, _ball.transform.position);

        IVUtil.SetGameData(IVGameData.GameDataEnum.SideError, sideError);

        yield return new WaitForSeconds(3f);

        _ball.SetActive(false);

        InitializeScene();

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, (int)IVGameData.ShotDone.Calculated);
    }

    public IEnumerator LookAtBall(bool set, GameObject ball)
    {
        _moveCam = set;

        cameraRotationSpeedBeforeHitGround = 0.5f;
        _fov = 47f;
        float time = Time.time;
        bool putt = false;

        //Before hit ground
        _puttCam.gameObject.SetActive(true);

        while (_moveCam)
        {
            if (Vector3.Distance(ball.transform.position, _startBallPos) >= _threshold && _cubemapImageController.DGCState == IVCubemapImageController.ImageState.SetDone)
            {
                putt = ShowPuttView(ball, putt);
            }
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }

        yield return null;
    }

    bool ShowPuttView(GameObject ball, bool putt)
    {
        if (putt == false)
        {
            _rollingCube.gameObject.SetActive(true);
            _puttCube.gameObject.SetActive(false);

            _rollingCam.gameObject.SetActive(true);
            _UICanvas.worldCamera = _rollingCam;
            _rollingCam.transform.position = _trackingCamPos[_trackIndex];
            _puttCam.gameObject.SetActive(false);

            _rollingCam.transform.LookAt(ball.transform.position);
            _rollingCube.transform.position = _trackingCamPos[_trackIndex];
            _rollingCube.transform.eulerAngles = new Vector3(0, 180, 0);
            putt = true;
        }
        else
        {
            Vector3 dir = ball.transform.position - _rollingCam.transform.position;
            _rollingCam.transform.rotation = Quaternion.Lerp(_rollingCam.transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 5f);
        }

        return putt;
    }

    float CalculateSideError(Vector3 targetPosition, Vector3 startPosition, Vector3 landingPosition)
    {
        Vector3 shotDirection = targetPosition - startPosition;
        float projection = Vector3.Dot(landingPosition - startPosition, shotDirection) / shotDirection.sqrMagnitude;
        Vector3 projectedPoint = startPosition + shotDirection * projection;
        Vector3 sideErrorVector = landingPosition - projectedPoint;
        sideErrorVector.y = 0;
        return sideErrorVector.magnitude * Mathf.Sign(Vector3.Dot(Vector3.Cross(Vector3.up, shotDirection), sideErrorVector));
    }

    public void ShootBall(float speed, float angle, float dir, float srate, float saxis)
    {
        if (_menuflag == true)
            return;

        if (_club_menuflag == true)
            return;

        if (_shotReady == false)
            return;


        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }

        Shot(true, speed, angle, dir, srate, saxis);
    }

    public IEnumerator LookatObj(bool set, GameObject ball, Vector3 ballpos)
    {
        _moveCam = set;

        bool change = false;
        while (_moveCam)
        {
            if (change == false)
            {
                //전환
                _puttCam.gameObject.SetActive(false);
                _rollingCam.gameObject.SetActive(true);
                _rollingCube.SetActive(true);

                change = true;
            }
            else
            {
                _rollingCam.transform.LookAt(ball.transform.position);
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Shot:
                {
                    IVGameData.ShotData data = (IVGameData.ShotData)value;
                    ShootBall(data.speed, data.angle, data.dir, data.srate, data.saxis);
                    break;
                }
            case IVGameData.GameDataEnum.Mqtt_Ready:
                {
                    if ((int)value == 0) // disconnected
                    {
                        _ball.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.3f);
                    }
                    else // connected
                    {
                        _ball.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
                    }
                    break;
                }
            case IVGameData.GameDataEnum.GameMenu:
                {
                    if ((int)value == 0) // gameMenuIsClosed
                    {
                        if (_distanceMode == 1)
                        {
                            _distance_step = -1;
                        }
                        InitializeScene();
                    }
                    break;
                }
            case IVGameData.GameDataEnum.HoleIn:
            {
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, 0f);
                    break;
                }
        }
    }

    private void Update()
    {
#if IV_DEBUG_ON
        if (IVConfig.TEST_MODE)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                RandomShoot();
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                TestSlope();
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                TestBallSetHoleSet();
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                Transform tr = GameObject.Find("BG_PLANE (3)_12").transform;
                Transform tr2 = GameObject.Find("Spline__Hole01-path3441_Green").transform;
                Camera cam = Camera.main;
                Debug.LogError($"cam-bg{Vector3.Distance(cam.transform.position,tr.position)}");
                Debug.LogError($"cam-gr{Vector3.Distance(cam.transform.position, tr2.position)}");
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                ShootBallButtonEvent();
            }
        }
#endif
    }

    void TestSlope()
    {
        var ftr = GameObject.Find("FrontPivot").transform;
        GameObject.Find("Putting_onemesh").transform.Rotate(ftr.right, -2f);
    }

    void TestBallSetHoleSet()
    {
        if (Physics.Raycast(_ball.transform.position + Vector3.up * 500, Vector3.down, out RaycastHit ballHit, Mathf.Infinity, 1 << 13))
        {
            Debug.LogError($"ball ray : {_startBallPos}//{ballHit.point}");
            _startBallPos = ballHit.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
            _ball.transform.position = _startBallPos;
        }

        if (Physics.Raycast(_holecupRoot.transform.position + Vector3.up * 500, Vector3.down, out RaycastHit holeHit, Mathf.Infinity, 1 << 13))
        {
            Debug.LogError($"holecup ray : {_holecupRoot.transform.position}//{holeHit.point}");
            _targetPos = holeHit.point;
            _holecupRoot.transform.position = _targetPos;

            IVUtil.assignMat(_holeBox, -0.00125f);
            IVUtil.adjustHoleCupCup(_holeCup, -0.00125f);
        }
    }

    void RandomShoot()
    {
        var data = IVUtil.RandomShoot();

        ShootBall(data.speed, data.angle, data.dir, data.srate, data.saxis);
    }

    void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        switch (key)
        {
            case IVGameSetting.GameSettingEnum.Camera:
                {
                    if ((int)value == 0)
                    {
                        _currentCameraMode = 0;
                    }
                    else
                    {
                        _currentCameraMode = 1;
                    }
                    break;
                }
            case IVGameSetting.GameSettingEnum.Distance_Mode__pt:
                {
                    _distanceMode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt);
                    break;
                }
            case IVGameSetting.GameSettingEnum.Distance_Min__pt:
                {
                    _distance_min = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt);
                    break;
                }
            case IVGameSetting.GameSettingEnum.Distance_Max__pt:
                {
                    _distance_max = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt);
                    break;
                }
            case IVGameSetting.GameSettingEnum.Distance_Fixed__pt:
                {
                    _distance_fixed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt);
                    break;
                }
        }
    }

    #region IVInputManager Response
    public void OnIMEventDelegate(IVInputManager.Event EventID, object param)
    {
        if (_shotReady == false)
            return;

        if (EventID == IVInputManager.Event.Select && (int)param == 1) // onHolded
            return;

        switch (EventID)
        {
            case IVInputManager.Event.Power:
                {
                    IVUtil.CameraCullingChange(true, _puttCam, _rollingCam);
                    IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", (obj, res) =>
                    {
                        GameObject tmpgo = EventSystem.current.currentSelectedGameObject;
                        if (res == 0)
                        {
                            IVSoundHelper.PlayMenuClick();
                            IVUtil.SetSelectedGameObject(tmpgo);
                            IVUtil.CameraCullingChange(false, _puttCam, _rollingCam);
                        }
                        else
                        {
                            IVSoundHelper.PlayMenuClick();
                            Application.Quit();
                        }
                    });
                    break;
                }
            case IVInputManager.Event.Select:
                {
                    if (EventSystem.current.currentSelectedGameObject != null)
                        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
                    break;
                }
            case IVInputManager.Event.Up:
                {
                    IVUtil.UIMove(MoveDirection.Up);
                    break;
                }
            case IVInputManager.Event.Down:
                {
                    IVUtil.UIMove(MoveDirection.Down);
                    break;
                }
            case IVInputManager.Event.Right:
                {
                    IVUtil.UIMove(MoveDirection.Right);
                    break;
                }
            case IVInputManager.Event.Left:
                {
                    IVUtil.UIMove(MoveDirection.Left);
                    break;
                }
            case IVInputManager.Event.Menu:
                {
                    if (_menuflag == true || _club_menuflag == true)
                        break;

                    _menuflag = true;
                    _uiCam.gameObject.SetActive(true);
                    _UICanvas.worldCamera = _uiCam;
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
                    IVUtil.ShowSettingInGamePopup(() =>
                    {
                        _UICanvas.worldCamera = _puttCam;
                        _uiCam.gameObject.SetActive(false);
                        _menuflag = false;
                        IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                    });
                    break;
                }
            case IVInputManager.Event.Back:
                {
                    if (_menuflag == true || _club_menuflag == true)
                    {
                        IVSoundHelper.PlayMenuClick();
                    }
                    break;
                }
            case IVInputManager.Event.Stat:
                {
                    if (_menuflag == true || _club_menuflag == true)
                        break;

                    _club_menuflag = true;
                    IVUtil.ShowClubChangePopup(() =>
                    {
                        _club_menuflag = false;
                    }, false);
                    break;
                }
            case IVInputManager.Event.Hint:
                {
                    break;
                }
            case IVInputManager.Event.Mute:
                {
                    break;
                }
        }
    }
    #endregion

    public void ShootBallButtonEvent()
    {
        float speed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        float angle = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        float spin = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        float dir = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);

        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }

        Shot(true, speed, angle, dir, spin, 0); //speed, angle, dir, spin, axis
    }

    private void HolecupEnter(Collider other)
    {
        if (other.gameObject != _ball) { return; }

        if (_ball.GetComponent<Rigidbody>().velocity.magnitude < 1.8f) //홀인(다운힐에서 떨어질 때) 오판 방지
        {
            _greenCollider.enabled = false;
            _holeBoxCollider.enabled = true;
        }
    }
    private void HolecupExit(Collider other)
    {
        if (other.gameObject != _ball) { return; }
        
        Debug.Log("HolecupExit");
        _greenCollider.enabled = true;
        _holeBoxCollider.enabled = false;
    }

    private void HoleInTrigger(Collider other)
    {
        IVSoundHelper.PlayHoleIn();
        Debug.Log("HoleInTrigger!!");
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleIn, 1);
        _ball.transform.position = new Vector3(_holecupRoot.transform.position.x, _ball.transform.position.y, _holecupRoot.transform.position.z);
        Invoke("LazyPlayPerfect", 1.0f);
    }

    private void LazyPlayPerfect()
    {
        IVSoundHelper.PlayPerfect();
    }

    private void ConcedeInTrigger(Collider other)
    {
        if (other.gameObject != _ball) { return; }

        Debug.Log("ConcedeInTrigger");
        double dist = System.Math.Truncate(((_holecupRoot.transform.position - _ball.transform.position).magnitude) * 1000) / 1000;
        double target = System.Math.Truncate(_concedeDist * 1000) / 1000;
    }

    private IEnumerator CoTrySoundPlayForShotWaitTime()
    {
        yield return IVSoundHelper.CoTrySoundPlayForShotWaitTime(_ivShot);
    }
    private IEnumerator CoSoundPlayWhileBallFlight()
    {
        Camera puttCam = _puttCam.GetComponent<Camera>();
        Camera rollingCam = _rollingCam.GetComponent<Camera>();
        yield return IVSoundHelper.CoSoundPlayWhileBallFlight(_ivShot, new Camera[]{ puttCam, rollingCam}, _ball);
    }
}
