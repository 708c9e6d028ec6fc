/*
 * Runs a repeating practice round in which a ball is placed a chosen distance from a hole cup and
 * one shot is played from there. Start turns a text image list into shot, green and bound image
 * lists, whose file names carry coordinates. It then indexes which shot images can serve each
 * target distance and runs InitializeScene. InitializeScene picks the distance from settings,
 * places camera, ball and hole, and loads the cubemap, then sets _shotReady. A Shot game-data
 * event leads through GameDataEvent to Shot, which simulates and launches the ball. CheckShotDone
 * then tracks apex, carry and run, and three seconds after the ball stops it calls InitializeScene
 * again, while one shared cubemap controller serves the tee and bound image loads in turn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static IVGameSetting;
using static IVGameData;

public partial class IVNearPinSceneManager : IVSceneManager
{
    [SerializeField]
    GameObject _ball;
    [Space]
    [SerializeField]
    IVCubemapImageController _cubemapImageController;
    [SerializeField]
    Renderer[] _teeCubemapRenderers;
    [SerializeField]
    Renderer[] _boundCubemapRenderers;
    [SerializeField]
    GameObject _shotCube;
    [SerializeField]
    GameObject _boundCube;
    [Space]
    [SerializeField]
    Grid2 _grid;
    [SerializeField]
    Transform _gridProjector;
    [Space]
    [SerializeField]
    TMP_Text _concedeText;
    [SerializeField]
    HoleCup _holecupCol;
    [SerializeField]
    HoleCup _holeInCol;
    [SerializeField]
    HoleCup _concedeCol;
    /// <summary>
    /// Serialized, but UpdateConcedeDistance overwrites it with the collider on _holeBox before
    /// InitializeScene first uses it.
    /// </summary>
    [SerializeField]
    Collider _holeBoxCollider;
    [SerializeField]
    Collider _holeStickCollider;
    [SerializeField]
    GameObject _holecupRoot;
    [SerializeField]
    GameObject _holeBox;
    [SerializeField]
    GameObject _holeCup;
    [SerializeField]
    GameObject _flagProjector;
    [SerializeField]
    GameObject _flagGroup;
    [SerializeField]
    GameObject _directionalLight;
    [Space]
    [SerializeField]
    MeshCollider _mapCollider;
    [SerializeField]
    IVTreeManager _treeManager;
    [Space]
    [SerializeField]
    Canvas _UICanvas;
    [SerializeField]
    Camera _shotCam;
    [SerializeField]
    Camera _boundCam;
    [SerializeField]
    Camera _uiCam;

    [Space]
    [SerializeField]
    TextAsset _imageListTextAsset;

    /// <summary>
    /// Acts as the acceptance zone for hole positions: a shot image serves a distance only if a
    /// downward ray at that distance hits this collider, and FindShotPosition retries its aim until
    /// its ray hits it too.
    /// </summary>
    [SerializeField]
    Collider _holecupArea;
    [Space]
    [SerializeField]
    IVGreenEdgeInfo _greenEdgeInfo;
    [SerializeField]
    IVErrorEventChannelSO _loadingErrorChannel;

    /// <summary>
    /// Maps a target distance to the shot images that can serve it. Yard keys are 10, 15 … 200, and
    /// meter keys are the same numbers times 0.9144, such as 9.144 or 13.716. FindShotPosition
    /// looks up _targetDistance directly, so the value FindTargetDistance produces must equal one
    /// of these keys.
    /// </summary>
    private Dictionary<float, List<string>> _shotImageDic = new Dictionary<float, List<string>>();
    private int _targetCoursePosition = -1;
    /// <summary>
    /// Starts at -1 because FindTargetDistance increments before use, so the first sequential pick
    /// is step 0, the minimum position.
    /// </summary>
    private int _distance_step = -1;
    private int _previousGreenCamera = -1;
    private string _previousShotImage = string.Empty;
    private List<string> _listOfShotImageList = new List<string>();
    private List<string> _listOfGreenCameraImageList = new List<string>();
    private List<string> _listOfBoundImageList = new List<string>();
    private float _targetDistance;

    private Vector3 _holecupPosition;
    private Vector3 _ballStartPosition;
    private Vector3 _shotCameraPosition;
    private Vector3 _boundCameraPosition;
    private Vector3 _greenCameraPosition;
    private string _shotImagePath;
    private string _greenCameraImagePath;
    private string _boundImagePath;
    private Rigidbody _ballRb;
    private IVShot _ivShot;
    private float _carryTime;
    private float _apexTime;
    private Vector3 _carryPosition;
    private Vector3 _apexPosition;

    /// <summary>
    /// Counts landings on in-field ground since the last InitializeScene. The first such landing
    /// arms the carry measurement.
    /// </summary>
    private int _boundCount = 0;

    /// <summary>
    /// Both flags are true when idle. CheckShotDone sets both true at shot start, CalculateApex
    /// clears the apex flag once the peak passes, and BallHitTargetEvent clears the carry flag so
    /// that CalculateCarry records carry once.
    /// </summary>
    private bool _apexTriggerOnceCheck = true;
    private bool _carryTriggerOnceCheck = true;

    /// <summary>
    /// Only mode 1 makes Shot load a bound cubemap and run CameraWork. Other values leave the shot
    /// camera fixed.
    /// </summary>
    private int _currentCameraMode = 0;
    private bool _menuflag = false;
    private bool _needInitialize = false;
    private bool _club_menuflag = false;

    /// <summary>
    /// Seconds after the shot at which CameraWork may leave the shot view, as soon as the bound
    /// cubemap is also ready.
    /// </summary>
    private float _shotViewThreshold;
    private float _boundViewThreshold;

    /// <summary>
    /// Kept so that CheckShotDone can stop the camera sequence before the next InitializeScene.
    /// </summary>
    private Coroutine _cameraWorkCoroutine;

    /// <summary>
    /// These two handles let InitializeScene and Shot start each sound loop at most once, and let
    /// OnDestroy stop them.
    /// </summary>
    private Coroutine _coTrySoundPlayForShotWaitTime = null;
    private Coroutine _coSoundPlayWhileBallFlight = null;

    /// <summary>
    /// Each static or singleton subscription made here has a matching removal in OnDestroy, except
    /// the hole-cup trigger events, which belong to this scene's own objects.
    /// </summary>
    private void Awake()
    {
        IVUtil.SetCameraLetterBox(_shotCam);
        IVUtil.SetCameraLetterBox(_boundCam);
        IVUtil.SetCameraLetterBoxMenu(_uiCam);

        // Replaces the shared static club table with values read from the current settings.
        // UpdateAutoChangeClub later reads this table in InitializeScene.
        IVClubData._clubInfoList = new List<IVClubData.ClubInfo>() {
            new IVClubData.ClubInfo(IVClubData.ClubType.driver,  (int)IVUtil.GetGameSetting(GameSettingEnum.Driver)    , 6, 2, 2),
            new IVClubData.ClubInfo(IVClubData.ClubType.wood3,   (int)IVUtil.GetGameSetting(GameSettingEnum.Wood_3)    , 5, 1, 3),
            new IVClubData.ClubInfo(IVClubData.ClubType.wood5,   (int)IVUtil.GetGameSetting(GameSettingEnum.wood_4)    , 5, 1, 5),
            new IVClubData.ClubInfo(IVClubData.ClubType.wood7,   (int)IVUtil.GetGameSetting(GameSettingEnum.Wood_5)    , 5, 1, 7),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron4,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_4)    , 4, 0, 4),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron5,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_5)    , 4, 0, 5),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron6,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_6)    , 4, 0, 6),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron7,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_7)    , 4, 0, 7),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron8,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_8)    , 4, 0, 8),
            new IVClubData.ClubInfo(IVClubData.ClubType.iron9,   (int)IVUtil.GetGameSetting(GameSettingEnum.Iron_9)    , 4, 0, 9),
            new IVClubData.ClubInfo(IVClubData.ClubType.P_Wedge, (int)IVUtil.GetGameSetting(GameSettingEnum.Pw)         , 4, 0, 10),
            new IVClubData.ClubInfo(IVClubData.ClubType.A_Wedge, (int)IVUtil.GetGameSetting(GameSettingEnum.Gw)         , 4, 0, 11),
            new IVClubData.ClubInfo(IVClubData.ClubType.S_Wedge, (int)IVUtil.GetGameSetting(GameSettingEnum.Sw)         , 4, 0, 12),
            new IVClubData.ClubInfo(IVClubData.ClubType.putter,  (int)IVUtil.GetGameSetting(GameSettingEnum.Putter)     , 7, 3, 1)
        };
        // The rigidbody and shot components are cached once here, because Shot and the simulation
        // reads use them on every shot.
        _ballRb = _ball.GetComponent<Rigidbody>();
        _ivShot = _ball.GetComponent<IVShot>();
        _ball.GetComponent<IVBallController>().SetCameras(_shotCam, _boundCam);

        IVInputManager._EventDelegate += OnIMEventDelegate;
        SingletonMonoBehaviour<DRANOFENConnector>.Instance.SetBLEConnectionStateChangedHandler(OnBleConnectionStateChanged);

        IVUtil._ballLandedOnTargetEvent += BallHitTargetEvent;

        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameSetting._gameSettingDelegate += GameSettingEvent;

        _holecupCol.triggerEvent += HolecupEnter;
        _holecupCol.triggerExitEvent += HolecupExit;
        _holeInCol.triggerEvent += HoleInTrigger;
        _concedeCol.triggerEvent += ConcedeInTrigger;
    }

    /// <summary>
    /// Runs the one-time setup: grid units, flag shadow, concede radius, image lists and the
    /// distance index. Only after that does it start the first InitializeScene, which needs the
    /// index.
    /// </summary>
    void Start()
    {
        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded((int)IVUtil.GetGameSetting(GameSettingEnum.Handed));
        _currentCameraMode = (int)IVUtil.GetGameSetting(GameSettingEnum.Camera);

        // Setting 0 gives a 1-unit grid. Any other unit uses a yard in meters and shifts the
        // projector.
        if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit) == 0)
        {
            _grid.GridSpacing = 1;
        }
        else
        {
            _grid.GridSpacing = 0.9144003f;
            _gridProjector.position = new Vector3(0.042f, 0f, 0.42f);
        }

        _grid.projector.transform.Translate(0, 0, 0);

        //Flag Shadow projector Update
        if (_flagProjector != null && _directionalLight != null)
        {
            // The flag shadow projector copies the light's rotation, then sits 0.1 up and 4 units
            // back along its own forward, so the shadow falls away from the light.
            var projectorRot = _directionalLight.gameObject.transform.rotation.eulerAngles;
            _flagProjector.transform.rotation = Quaternion.identity;
            _flagProjector.transform.Rotate(projectorRot);
            _flagProjector.transform.localPosition = Vector3.up * 0.1f + _flagProjector.transform.forward * -4;
        }
        else
        {
            Debug.LogError("Missing Reference Error: missing reference for Flag shadow projector or Directional light");
        }

        // Must run before InitializeScene, since it also assigns _holeBoxCollider.
        UpdateConcedeDistance();

        try
        {
            if (_imageListTextAsset != null)
            {
                // The list is split on CRLF only, so a list saved with bare LF line endings yields
                // a single line.
                var textSplit = _imageListTextAsset.text.Split("\r\n", System.StringSplitOptions.None);

                int i = 0;
                // Index 0 is skipped as a header. The pre-increment means the loop stops on the
                // first line not starting with np, which is treated as a separator. If the text
                // ends before a separator, the index runs past the array, and the catch below
                // reports E205.
                while (textSplit[++i].StartsWith("np"))
                {
                    _listOfShotImageList.Add(textSplit[i]);
                }
                // The green camera section ends the same way. Every non-blank line after its
                // separator becomes a bound image.
                while (textSplit[++i].StartsWith("np"))
                {
                    _listOfGreenCameraImageList.Add(textSplit[i]);
                }

                // Whatever follows the second separator, apart from blank lines, counts as bound
                // images.
                while (++i < textSplit.Length)
                {
                    if (!string.IsNullOrWhiteSpace(textSplit[i]))
                        _listOfBoundImageList.Add(textSplit[i]);
                }
            }

            // The same fixed point serves as the aim reference in FindShotPosition, so each index
            // entry and the later placement agree on direction.
            var targetPosition = new Vector3(184.000f, 0, 186.000f);

            // Covers 39 distances. Each is tested both as yards and as meters, so one image may
            // appear under both keys.
            for (float targetDistance = 10; targetDistance <= 200; targetDistance += 5)
            {
                float meterDistance = targetDistance * 0.9144f;

                for (int index = 0; index < _listOfShotImageList.Count; index++)
                {
                    var ballPosition = ImagePathToVector3(_listOfShotImageList[index]);
                    ballPosition.y = 0f;

                    var direction = (targetPosition - ballPosition).normalized;

                    // Check Yard Distance
                    var startPosition = ballPosition + (direction * (targetDistance + 4.0f));
                    // Starting at height 11 with a ray length of 10 reaches down to height 1, so
                    // only the part of _holecupArea within that band can match.
                    startPosition.y = 11.0f;
                    if (_holecupArea.Raycast(new Ray(startPosition, Vector3.down), out RaycastHit hitResult, 10f))
                    {
                        if (_shotImageDic.ContainsKey(targetDistance) == false)
                        {
                            _shotImageDic.Add(targetDistance, new List<string>());
                        }
                        _shotImageDic[targetDistance].Add(_listOfShotImageList[index]);
                    }

                    // Check Meter Distance
                    startPosition = ballPosition + (direction * (meterDistance + 4.0f));
                    startPosition.y = 11.0f;
                    if (_holecupArea.Raycast(new Ray(startPosition, Vector3.down), out hitResult, 10f))
                    {
                        if (_shotImageDic.ContainsKey(meterDistance) == false)
                        {
                            _shotImageDic.Add(meterDistance, new List<string>());
                        }
                        _shotImageDic[meterDistance].Add(_listOfShotImageList[index]);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any parse or index failure aborts the whole indexing but still lets Start continue.
            // Later lookups in FindShotPosition then find no key.
            _loadingErrorChannel?.RaiseEvent(IVErrorCode.E205);
            Debug.LogException(e);
        }

        IVFieldChecker.SetHoleOneMesh(_mapCollider.gameObject);
        _treeManager.Init();

        // Init wind value
        IVUtil.SetGameSetting(GameSettingEnum.Wind_speed, 0.8f);
        IVUtil.SetGameSetting(GameSettingEnum.Wind_direction, -89.5f);
        // The delegate is invoked directly, so it must have at least one subscriber; Awake adds
        // GameDataEvent before this point.
        _gameDataDelegate(GameDataEnum.Ingame, 0);

        StartCoroutine(InitializeScene());
    }

    /// <summary>
    /// The concede radius in meters. A value of 0 turns the concede check off in practice, since
    /// the sphere radius becomes 0.
    /// </summary>
    private float _concedeDist;
    private void UpdateConcedeDistance()
    {
        List<string> list;
        IVUtil.GetGameSettingStringDataList(GameSettingEnum.Concede_Distance__pt, out list);
        // Only the first character of the chosen entry is parsed, so the distance is a single
        // digit in feet. An entry starting with 3 gives 3 ft, about 0.914 m, and a sphere radius
        // of about 1.014.
        _concedeDist = float.Parse(list[(int)IVUtil.GetGameSetting(GameSettingEnum.Concede_Distance__pt)].Substring(0, 1));
        _concedeDist = IVUtil.ConvertFeetToMeter(_concedeDist);

        _holeBoxCollider = _holeBox.GetComponent<Collider>();
        if (_concedeDist != 0f)
        {
            // The 0.1 margin lets the trigger fire slightly early. ConcedeInTrigger then applies
            // the exact distance.
            _concedeCol.GetComponent<SphereCollider>().radius = _concedeDist + 0.1f;
        }
        else
        {
            _concedeCol.GetComponent<SphereCollider>().radius = 0f;
        }
    }

    private void OnDestroy()
    {
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.UnsetBLEConnectionStateChangedHandler(OnBleConnectionStateChanged);
        IVInputManager._EventDelegate -= OnIMEventDelegate;
        IVUtil._ballLandedOnTargetEvent -= BallHitTargetEvent;

        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;

        // Each coroutine is stopped before its handle is cleared, so no sound loop outlives the
        // scene.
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
    }

    /// <summary>
    /// Resets the hole to its normal collider state and picks a new distance and shot. It loads the
    /// tee cubemap before moving anything, then places ball, hole, camera, UI and grid, and waits
    /// for the loading screen. It ends by setting _shotReady, which is what lets shots and input
    /// through.
    /// </summary>
    IEnumerator InitializeScene()
    {
        _boundCount = 0;
        // The map collider is on and the hole box off until HolecupEnter swaps them for a slow
        // ball, so every shot starts from that state.
        _mapCollider.enabled = true;
        _holeBoxCollider.enabled = false;
        _holeStickCollider.enabled = true;

        if (_coTrySoundPlayForShotWaitTime == null)
        {
            _coTrySoundPlayForShotWaitTime = StartCoroutine(CoTrySoundPlayForShotWaitTime());
        }

        if (_coSoundPlayWhileBallFlight == null)
        {
            _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());
        }

        // The concede trigger stays off until a shot has ended without a hole-in, so it cannot
        // fire while the ball is still moving.
        _concedeCol.gameObject.SetActive(false);

        FindTargetDistance();

        // The order matters: FindShotPosition needs _targetDistance from FindTargetDistance, and
        // the club update needs the positions that FindShotPosition sets.
        FindShotPosition();
        IVClubData.UpdateAutoChangeClub(Vector3.Distance(_ballStartPosition, _holecupPosition), IVClubData._clubInfoList);
        // Waits until the controller reports SetDone, so the tee image is showing before the ball
        // and camera move.
        yield return StartCoroutine(SetupShotCubemap(_shotImagePath));

        _ball.transform.position = _ballStartPosition;
        IVUtil.SetGameData(GameDataEnum.Field_Layer, IVFieldChecker.GetFieldMask(_ball.transform.position));
        _holecupRoot.transform.position = _holecupPosition;
        IVUtil.assignMat(_holeBox, 0f);
        IVUtil.adjustHoleCupCup(_holeCup, -1.25f * 0.001f);

        _shotCam.transform.parent.position = _shotCameraPosition;
        // The camera's parent carries the position. Zeroing the local offset, looking at the ball
        // and then forcing a 5-degree pitch with zero roll keeps the horizon level whatever LookAt
        // chose.
        _shotCam.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        _shotCam.transform.LookAt(_ball.transform.position);
        _shotCam.transform.localEulerAngles = new Vector3(5f, _shotCam.transform.localEulerAngles.y, 0f);
        _shotCube.transform.position = _shotCameraPosition;

        // Computed after the ball is moved, because it uses the ball's new position.
        float holecupHeight = IVUtil.GetHolecupHeight(_holecupPosition, _ball.transform.position);
        IVUtil.SetGameData(GameDataEnum.Holecup_height, holecupHeight);
        IVUtil.SetGameData(GameDataEnum.Distance_To_Hole, _targetDistance);
        IVUtil.SetGameData(GameDataEnum.MinimapUI, 2);
        _gameDataDelegate(GameDataEnum.HolecupInfoUI, 0);

        _treeManager.CollectTreeData(_shotCam.transform);
        _treeManager.SetupTree(0, _shotCam.transform);

        _ball.gameObject.SetActive(true);
        _shotCube.gameObject.SetActive(true);
        _shotCam.gameObject.SetActive(true);
        _boundCam.gameObject.SetActive(false);
        _boundCube.gameObject.SetActive(false);

        _UICanvas.worldCamera = _shotCam;
        _uiCam.gameObject.SetActive(false);

        SetGrid(_grid, _ballStartPosition, _holecupPosition, 0);

        // Loading progress and the loaded flag are touched only on the first pass. Later
        // InitializeScene calls skip the loading screen values.
        if (!_isSceneLoaded)
        {
            IVUtil._loadingProgressValue = 0.8f;
        }

        // Blocks until the loading utility reports done. On later rounds this presumably returns
        // at once, but the wait is kept on every pass.
        yield return new WaitUntil(IVUtil.HasDoneLoading);
        if (!_isSceneLoaded)
        {
            _isSceneLoaded = true;
        }

        // Shows the Bluetooth popup whenever no device is connected outside test mode. Its result
        // is ignored and the scene stays ready.
        if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !IVConfig.TEST_MODE)
        {
            IVUtil.ShowBluetoothPopup(res => { });
        }

        _greenEdgeInfo.Set(_ballStartPosition, _holecupPosition, 0);

        _gameDataDelegate(GameDataEnum.HoleCupMaker, true);
        _gameDataDelegate(GameDataEnum.Mqtt_Setup, 1);
        // From here GameDataEvent accepts a Shot and OnIMEventDelegate reacts to input. Shot
        // clears the flag again.
        _shotReady = true;
    }

    /// <summary>
    /// Turns the distance settings into a course position and a distance. Mode 0 gives 10 + 10 ×
    /// position, modes 1 and 2 give 10 + 5 × position over positions from min×2 to max×2, and any
    /// unit other than 0 converts the result from yards to meters.
    /// </summary>
    private void FindTargetDistance()
    {
        // fixed distance
        if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Mode__np) == 0)
        {
            _targetCoursePosition = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Fixed__np);

            if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit) == 0)
            {
                _targetDistance = 10 + 10 * _targetCoursePosition;
            }
            else
            {
                _targetDistance = 10 + 10 * _targetCoursePosition;
            }
        }
        // distance sequential
        else if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Mode__np) == 1)
        {
            // Sequential example with min 1 and max 2: the positions run 2, 3, 4, giving 20, 25
            // and 30. The next step makes 5, which is above 4, so the position wraps to 2 and the
            // step resets to 0.
            _distance_step++;
            _targetCoursePosition = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Min__np) * 2 + _distance_step;
            if (_targetCoursePosition > (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Max__np) * 2)
            {
                _targetCoursePosition = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Min__np) * 2;
                _distance_step = 0;
            }

            if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit) == 0)
            {
                _targetDistance = 10 + 10 * 0.5f * _targetCoursePosition;
            }
            else
            {
                _targetDistance = 10 + 5 * _targetCoursePosition;
            }
        }
        // distance random
        else if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Mode__np) == 2)
        {
            int min = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Min__np) * 2;
            int max = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Max__np) * 2;

            // Range is exclusive at the top for ints, hence max + 1, so max itself can be drawn.
            int randomValue = UnityEngine.Random.Range(min, max + 1);
            // The reroll runs only when at least two positions exist. With one position it would
            // never end.
            if ((max - min) >= 1) //prevent infinity loop
            {
                while (randomValue == _previousRandomValue)
                    randomValue = UnityEngine.Random.Range(min, max + 1);
            }
            _previousRandomValue = randomValue;

            _targetCoursePosition = randomValue;

            if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit) == 0)
            {
                _targetDistance = 10 + 10 * 0.5f * _targetCoursePosition;
            }
            else
            {
                _targetDistance = 10 + 5 * _targetCoursePosition;
            }
        }

        // Converts only here, after the mode branches, so all three modes share the same unit
        // handling.
        if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit) >= 1)
        {
            _targetDistance = IVUtil.ConvertYardToMeter(_targetDistance);
        }
    }

    public override Vector3 GetActiveBallPosition()
    {
        if (_ball == null)
        {
            throw new Exception("Ball has not been set. (ball == null)");
        }

        return _ball.transform.position;
    }

    /// <summary>
    /// Clears readiness and hides the grid, then stores the launch data. It runs the physics
    /// simulation first, to learn apex and carry positions and times, and only then launches the
    /// real ball with the same inputs. CheckShotDone and, in camera mode 1, the bound cubemap and
    /// CameraWork follow.
    /// </summary>
    public void Shot(float speed, float angle, float dir, float srate, float saxis, float backSpin, float sideSpin)
    {
        _shotReady = false;
        _grid.gameObject.SetActive(false);

        _gameDataDelegate(GameDataEnum.HolecupInfoUI, 1);
        _gameDataDelegate(GameDataEnum.HoleCupMaker, false);

        IVUtil.SetGameData(GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameData(GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameData(GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(GameDataEnum.Spin_rate, srate);
        IVUtil.SetGameData(GameDataEnum.Spin_axis, saxis);
        IVUtil.SetGameData(GameDataEnum.Back_spin, backSpin);
        IVUtil.SetGameData(GameDataEnum.Side_spin, sideSpin);

        IVSoundHelper.PlayShotEffectSound(speed);

        // The simulation must run before SetupBoundCubemap and CameraWork, which read its stop
        // index, path and timings.
        _ivShot._phy.sim_flight(_ballRb.transform.position, _holecupPosition, Time.fixedDeltaTime, speed, angle, dir, srate, saxis, 0, 0, 0, 0, true);
        _apexPosition = _ivShot._phy._sim_apex;
        // Simulation indices count fixed steps, so multiplying by fixedDeltaTime gives seconds. An
        // apex at step 75 with a 0.02 step is 1.5 s.
        _apexTime = _ivShot._phy._sim_apex_index * Time.fixedDeltaTime;
        _carryPosition = _ivShot._phy._sim_carry;
        _carryTime = _ivShot._phy._sim_carry_index * Time.fixedDeltaTime;

        _ivShot.Shot(_ballRb, _holecupPosition, speed, angle, dir, srate, saxis, 0f, 0f, 0f);

        StartCoroutine(CheckShotDone());

        if (_currentCameraMode == 1)
        {
            StartCoroutine(SetupBoundCubemap());
            _cameraWorkCoroutine = StartCoroutine(CameraWork());
        }

        // The flight-sound loop is started only if it is not already running.
        if (_coSoundPlayWhileBallFlight == null)
            _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());
        // The flight-sound loop is started only if it is not already running.
        _gameDataDelegate(GameDataEnum.After_Shot, 1);
    }

    /// <summary>
    /// Returns the list entry whose file-name coordinates lie nearest to spot in the horizontal
    /// plane, using squared distance. On a tie the first entry wins, and an empty list makes
    /// list[0] throw.
    /// </summary>
    private string FindNearstImageFromList(Vector3 spot, List<string> list)
    {
        float nearestDistance = float.PositiveInfinity;
        int nearestIndex = 0;
        spot.y = 0;

        for (int i = 0; i < list.Count; i++)
        {
            var position = ImagePathToVector3(list[i]);
            position.y = 0;

            if (nearestDistance > (position - spot).sqrMagnitude)
            {
                nearestDistance = (position - spot).sqrMagnitude;
                nearestIndex = i;
            }
        }

        return list[nearestIndex];
    }

    /// <summary>
    /// Picks a random shot image for the current distance and aims from its camera toward the fixed
    /// target point. It then places the hole targetDistance + 4 away, retrying small angle offsets
    /// until the hole lands inside _holecupArea. The ball goes 4 units in front of the camera on
    /// the same line, so ball-to-hole is about targetDistance.
    /// </summary>
    private void FindShotPosition()
    {
        RaycastHit hit;

        // Get random path from key
        var candidateList = _shotImageDic[_targetDistance];
        // Throws if _targetDistance is not a key, for example when indexing failed.
        _shotImagePath = candidateList[UnityEngine.Random.Range(0, candidateList.Count)];
        _shotCameraPosition = ImagePathToVector3(_shotImagePath);

        // Get targetPosition
        var targetPosition = new Vector3(184.000f, 0, 186.000f) - new Vector3(_shotCameraPosition.x, 0f, _shotCameraPosition.z);
        targetPosition.Normalize();

        // Make Tree Position
        var treePosition = Vector3.zero;
        // The first six tries use a random angle within ±15 degrees. From the seventh try on the
        // angle is 0, which is the straight direction used when the image was indexed.
        int count = 0;
        do
        {
            var angle = UnityEngine.Random.Range(-15.0f, 15.0f);
            if (count++ > 5)
                angle = 0;
            var direction = Quaternion.AngleAxis(angle, Vector3.up) * targetPosition;
            treePosition = _shotCameraPosition + direction * (_targetDistance + 4.0f);
        }
        while (!_holecupArea.Raycast(new Ray(treePosition + Vector3.up, Vector3.down), out hit, 10f));

        // Both positions are snapped onto the Onemesh layer. If a ray misses, the hole keeps its
        // earlier value and the ball stays at the unsnapped height.
        if (Physics.Raycast(treePosition, Vector3.down, out hit, 10.0f, IVUtil.FindLayerMask("Onemesh")))
        {
            _holecupPosition = hit.point;
        }

        // Make Ball Position
        targetPosition = (treePosition - _shotCameraPosition).normalized;
        // The ball direction is recomputed toward the final hole point, so it follows any angle
        // offset chosen above.
        _ballStartPosition = _shotCameraPosition + targetPosition * 4.0f;

        if (Physics.Raycast(_ballStartPosition, Vector3.down, out hit, 10.0f, IVUtil.FindLayerMask("Onemesh")))
        {
            // Raised by the ball radius so the ball rests on the surface instead of inside it.
            _ballStartPosition = hit.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
        }
    }

    /// <summary>
    /// Reads a position from a file name split on underscores. The fourth-, third- and
    /// second-to-last parts are x, y and z, and the last part is ignored, so a name ending
    /// _12.5_3.0_40.25_7 gives (12.5, 3.0, 40.25).
    /// </summary>
    private Vector3 ImagePathToVector3(string filePath)
    {
        var splitted = filePath.Split('_');
        int count = splitted.Length;
        // At least six parts are required. Fewer, or a part that is not a number, throws.
        if (splitted.Length < 6)
        {
            throw new Exception("Image file Name dose not fit in format");
        }

        var positionX = float.Parse(splitted[count - 4]);
        var positionY = float.Parse(splitted[count - 3]);
        var positionZ = float.Parse(splitted[count - 2]);

        return new Vector3(positionX, positionY, positionZ);
    }

    /// <summary>
    /// Finds an entry whose x and z exactly equal those of spot, ignoring height. Returns an empty
    /// string if none match.
    /// </summary>
    private string FindImageFromList(string spot, List<string> list)
    {
        var position = ImagePathToVector3(spot);

        for (int i = 0; i < list.Count; i++)
        {
            var targetPosition = ImagePathToVector3(list[i]);
            if (position.x == targetPosition.x &&  position.z == targetPosition.z)
            {
                return list[i];
            }
        }
        return string.Empty;
    }

    private void ShowBoundView()
    {
        _treeManager.CollectTreeData(_boundCam.transform);
        var direction = _ball.transform.position - _boundCam.transform.position;
        // Lerping with Time.deltaTime × 5 moves the view a fraction of the way each call, so the
        // camera eases toward the ball instead of snapping.
        _boundCam.transform.rotation = Quaternion.Lerp(_boundCam.transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * 5f);
    }

    /// <summary>
    /// Turns the shot camera to follow the ball, but only after the apex. It stays still on short
    /// low shots, with carry of 2 s or less and simulated distance of 5 or more.
    /// </summary>
    private void ShowShotView()
    {
        float angle = 30;

        if (_carryTime <= 2.0f && _ivShot._phy.GetSimDistance() >= 5.0f)
        {
            return;
        }

        // If the apex is above the camera, turning starts once the ball rises above camera height
        // or the apex passes, at 15 degrees per second. Otherwise it waits for the apex and turns
        // at 30.
        if (_apexPosition.y > _shotCam.transform.position.y)
        {
            if (_ball.transform.position.y <= _shotCam.transform.position.y && _apexTriggerOnceCheck)
            {
                return;
            }
            angle = 15.0f;
        }
        else if (_apexTriggerOnceCheck)
        {
            return;
        }

        var rot = Quaternion.LookRotation(_ball.transform.position - _shotCam.transform.position);
        _shotCam.transform.rotation = Quaternion.RotateTowards(_shotCam.transform.rotation, rot, angle * Time.deltaTime);
    }

    /// <summary>
    /// Finds the first simulated step whose horizontal distance to the hole is no more than the
    /// green camera's distance, and takes its time as the bound threshold, or 99 if there is none.
    /// It also sets the shot threshold and keeps the bound threshold at least 2.5 s after it.
    /// </summary>
    private void CalculateViewThreshold()
    {
        var boundViewThreshold = 99f;

        var distance = IVUtil.Get2DDistance(_greenCameraPosition, _holecupPosition);
        for(int i = 0; i < _ivShot._phy._sim_stop_index; i++)
        {
             if(IVUtil.Get2DDistance(_ivShot._phy._sim_pos[i], _holecupPosition) <= distance)
             {
                 boundViewThreshold = i * Time.fixedDeltaTime;
                 break;
             }
        }

        // A third of the way from apex to carry. With apex at 1.5 s and carry at 3.0 s this gives
        // 2.0 s.
        _shotViewThreshold = _apexTime + (_carryTime - _apexTime) / 3;
        _boundViewThreshold = boundViewThreshold;

        if(_boundViewThreshold < _shotViewThreshold + 2.5f)
        {
            _boundViewThreshold = _shotViewThreshold + 2.5f;
        }
    }

    /// <summary>
    /// Fires once after BallHitTargetEvent arms it at the first in-field landing. It records carry
    /// as the horizontal distance from the start, then disarms.
    /// </summary>
    private void CalculateCarry()
    {
        if (!_carryTriggerOnceCheck)
        {
            IVUtil.SetGameData(GameDataEnum.Carry, IVUtil.Get2DDistance(_ballStartPosition, _ball.transform.position));
            IVUtil.SetGameData(GameDataEnum.Carry_vector, _ball.transform.position);
            _carryTriggerOnceCheck = true;
        }
    }

    /// <summary>
    /// minBallPositionY holds the previous step's height. The first step where the ball is lower
    /// than before marks the apex, which is recorded once as the current position and its height
    /// above the start.
    /// </summary>
    private void CalculateApex(ref float minBallPositionY)
    {
        if (_apexTriggerOnceCheck && minBallPositionY > _ball.transform.position.y)
        {
            IVUtil.SetGameData(GameDataEnum.Apex_vector, _ball.transform.position);
            IVUtil.SetGameData(GameDataEnum.Apex, (_ball.transform.position.y - _ballStartPosition.y));
            minBallPositionY = 0;
            _apexTriggerOnceCheck = false;
        }
        minBallPositionY = _ball.transform.position.y;
    }

    /// <summary>
    /// Builds a shot from the stored launch values and publishes it as Shot game data. That call
    /// comes back through GameDataEvent, so menu and readiness checks still apply.
    /// </summary>
    public void ShootBallButtonEvent()
    {
        var speed = IVUtil.GetGameData(GameDataEnum.Ball_speed);
        var angle = IVUtil.GetGameData(GameDataEnum.Launch_angle);
        var direction = IVUtil.GetGameData(GameDataEnum.Launch_direction);
        var spinAxix = IVUtil.GetGameData(GameDataEnum.Spin_axis);

        var spin = IVUtil.GetGameData(GameDataEnum.Launch_spin);
        var sideSpin = IVUtil.GetGameData(GameDataEnum.Side_spin);
        var backSpin = IVUtil.GetGameData(GameDataEnum.Back_spin);

        // With no stored speed, this test shot uses 10 with direction 5 so that it still moves.
        // The angle and spin are left as stored.
        if (speed == 0)
        {
            speed = 10f;
            direction = 5f;
        }

        var data = new IVGameData.ShotData
        {
            speed = speed,
            angle = angle,
            dir = direction,
            srate = spin,
            saxis = spinAxix,
            backspin = backSpin,
            sidespin = sideSpin
        };

        IVUtil.SetGameData(GameDataEnum.Shot, data);
    }

    /// <summary>
    /// Gates both shots and input. It is true only from the end of InitializeScene until the next
    /// Shot.
    /// </summary>
    private bool _shotReady = false;
    private bool _isSceneLoaded = false;
    void GameDataEvent(GameDataEnum key, object value)
    {
        switch (key)
        {
            case GameDataEnum.Shot:
                {
                    // Shots that arrive while either popup is open, before readiness, or with zero
                    // speed are dropped, not queued.
                    if (_menuflag == true || _club_menuflag == true)
                    {
                        return;
                    }
                    if (!_shotReady)
                    {
                        return;
                    }

                    var shotData = (ShotData)value;

                    if (shotData.speed == 0f)
                    {
                        Debug.LogError("Ball speed = 0.");
                        return;
                    }
                    Shot(shotData.speed, shotData.angle, shotData.dir, shotData.srate, shotData.saxis, shotData.backspin, shotData.sidespin);
                    break;
                }
            case GameDataEnum.GameMenu:
                {
                    // Rebuilds the round only when the game menu closes, reported as value 0,
                    // after a club-distance setting changed. Sequential mode restarts from the
                    // minimum.
                    if ((int)value == 0 && _needInitialize == true)
                    {
                        if ((int)IVUtil.GetGameSetting(GameSettingEnum.Distance_Mode__np) == 1)
                        {
                            _distance_step = -1;
                        }
                        _needInitialize = false;
                        _greenEdgeInfo.Hide();
                        StartCoroutine(InitializeScene());
                    }
                    break;
                }
        }
    }

    void OnBleConnectionStateChanged(int state)
    {
        // Re-enables the Mqtt setup on state 2 unless the in-game menu is open. The menu's close
        // callback turns it back on itself.
        if (state == 2)
        {
            if(_menuflag == false)
                IVUtil.SetGameData(GameDataEnum.Mqtt_Setup, 1);
        }
    }

    void GameSettingEvent(GameSettingEnum key, object value)
    {
        switch (key)
        {
            case GameSettingEnum.Driver:
            case GameSettingEnum.Wood_3:
            case GameSettingEnum.wood_4:
            case GameSettingEnum.Wood_5:
                {
                    // Only these four club settings require a new round. Changing other clubs
                    // takes effect without reinitializing.
                    _needInitialize = true;
                    break;
                }
            case GameSettingEnum.Camera:
                {
                    _currentCameraMode = (int)value;
                    break;
                }
            case GameSettingEnum.Concede_Distance__pt:
                {
                    UpdateConcedeDistance();
                    break;
                }
        }
    }

    /// <summary>
    /// Unity Editor Test.
    /// </summary>
    void Update()
    {
        if (IVConfig.TEST_MODE)
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                ShootBallButtonEvent();
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                StartCoroutine(TestC());
            }
        }
    }

    /// <summary>
    /// Test sweep with sequential distances over positions 0 to 38, which is 10 to 200 in steps of
    /// 5, in each unit. The decrement after each InitializeScene cancels FindTargetDistance's
    /// increment, so each position loads ten times. Starting from step 0, the first batch is
    /// position 1, and the last batch wraps back to position 0.
    /// </summary>
    IEnumerator TestC()
    {
        IVUtil.SetGameSetting(GameSettingEnum.Distance_Mode__np, 1);
        IVUtil.SetGameSetting(GameSettingEnum.Distance_Min__np, 0);
        IVUtil.SetGameSetting(GameSettingEnum.Distance_Max__np, 19);
        IVUtil.SetGameSetting(GameSettingEnum.Distance_unit, 0);
        _distance_step = 0;
        for (int j = 0; j <= 38; j++)
        {
            for (int i = 0; i < 10; i++)
            {
                yield return StartCoroutine(InitializeScene());
                this._distance_step--;
                yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
            }
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
            this._distance_step++;
        }
        IVUtil.SetGameSetting(GameSettingEnum.Distance_unit, 1);
        _distance_step = 0;
        for (int j = 0; j <= 38; j++)
        {
            for (int i = 0; i < 10; i++)
            {
                yield return StartCoroutine(InitializeScene());
                this._distance_step--;
                yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
            }
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
            this._distance_step++;
        }
    }

    /// <summary>
    /// For a ball slower than 1.8 m/s, the ground mesh and flagstick colliders are turned off and
    /// the cup's box collider on, so the ball can drop into the cup. HolecupExit restores the
    /// normal state.
    /// </summary>
    void HolecupEnter(Collider other)
    {
        if (_ball.GetComponent<Rigidbody>().velocity.magnitude < 1.8f)
        {
            _mapCollider.enabled = false;
            _holeBoxCollider.enabled = true;
            _holeStickCollider.enabled = false;
        }
    }

    void HolecupExit(Collider other)
    {
        Debug.Log("HolecupExit");
        _mapCollider.enabled = true;
        _holeBoxCollider.enabled = false;
        _holeStickCollider.enabled = true;

    }

    bool _holeIn = false;
    void HoleInTrigger(Collider other)
    {
        IVSoundHelper.PlayHoleIn();
        _holeIn = true;
        // Invoke finds the method by its name, so renaming LazyPlayPerfect silently stops the
        // delayed sound. _holeIn stops CheckShotDone from enabling the concede trigger.
        Invoke("LazyPlayPerfect", 1f);
    }

    void LazyPlayPerfect()
    {
        IVSoundHelper.PlayPerfect();
    }

    void ConcedeInTrigger(Collider other)
    {
        if (other.gameObject != _ball)
            return;

        // Both distances are cut to three decimals, millimeters, before comparing, so tiny float
        // differences at the edge do not decide the result. 0.91449 becomes 0.914.
        var dist = Math.Truncate((_holecupRoot.transform.position - _ball.transform.position).magnitude * 1000d) / 1000d;
        var concedeDist = Math.Truncate(_concedeDist * 1000) / 1000;
        if (dist > concedeDist)
            return;

        StartCoroutine(ConcedeTextAnimation());
    }

    /// <summary>
    /// Maps device input to UI navigation and popups. It ignores everything while a shot is not
    /// ready, and ignores Select with parameter 1.
    /// </summary>
    public void OnIMEventDelegate(IVInputManager.Event EventID, object param)
    {
        if (_shotReady == false) return;

        if (EventID == IVInputManager.Event.Select && (int)param == 1) return;

        switch (EventID)
        {
            case IVInputManager.Event.Power:
                {
                    IVUtil.CameraCullingChange(true, _shotCam, _boundCam);
                    // Answer 0 restores the previous selection and camera culling. Any other
                    // answer quits the application.
                    IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", (ago, req) =>
                    {
                        var currenButton = EventSystem.current.currentSelectedGameObject;
                        //exit
                        if (req == 0)
                        {
                            IVSoundHelper.PlayMenuClick();
                            IVUtil.SetSelectedGameObject(currenButton);
                            IVUtil.CameraCullingChange(false, _shotCam, _boundCam);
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
                        ExecuteEvents.Execute<ISubmitHandler>(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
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
                    if (_menuflag == false && _club_menuflag == false)
                    {
                        // Swaps rendering to the UI camera and pauses the Mqtt setup while the
                        // settings popup is open. The close callback reverses each step and clears
                        // _menuflag.
                        _menuflag = true;
                        _uiCam.gameObject.SetActive(true);
                        _UICanvas.worldCamera = _uiCam;
                        _shotCam.gameObject.SetActive(false);
                        IVUtil.SetGameData(GameDataEnum.Mqtt_Setup, 0);
                        IVUtil.ShowSettingInGamePopup(() => {
                            _shotCam.gameObject.SetActive(true);
                            _UICanvas.worldCamera = _shotCam;
                            _uiCam.gameObject.SetActive(false);
                            _menuflag = false;
                            IVUtil.SetGameData(GameDataEnum.Mqtt_Setup, 1);
                        });
                    }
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
                    if (_menuflag == false && _club_menuflag == false)
                    {
                        // The club popup's close callback is the only place that clears
                        // _club_menuflag, and shots stay blocked until then.
                        _club_menuflag = true;
                        IVUtil.ShowClubChangePopup(()=> 
                        {
                            _club_menuflag = false;
                        }, false);
                    }
                    break;
                }
            case IVInputManager.Event.ClubUp:
            case IVInputManager.Event.ClubDown:
                {
                    if (_menuflag == false && _club_menuflag == false)
                    {
                        _club_menuflag = true;
                        IVUtil.ShowClubChangePopup(() =>
                        {
                            _club_menuflag = false;
                        }, false);
                    }
                    break;
                }
        }
    }

    int _previousRandomValue = -1;

    /// <summary>
    /// Counts only landings whose field mask is neither Out nor OB, and only for this scene's ball.
    /// The count reaching 1 marks the first in-field landing and arms the carry measurement.
    /// </summary>
    void BallHitTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        if (ball != _ball)
        {
            return;
        }

        var fieldMask = IVFieldChecker.GetMaskFromRaycastHit(otherHitResult);
        if (fieldMask != (int)IVFieldChecker.FieldMask.Out
            && fieldMask != (int)IVFieldChecker.FieldMask.OB)
        {
            _boundCount++;
        }

        if (_boundCount == 1)
        {
            _carryTriggerOnceCheck = false;
        }
    }

    /// <summary>
    /// Places the grid 5 units from the ball along the ball-to-target line, turned by localDir
    /// degrees, facing back at the ball. It is shown if the ball lies on Green or Rough, or if any
    /// of the next nine 1-unit steps along that line does; otherwise it is hidden.
    /// </summary>
    void SetGrid(Grid2 grid, Vector3 ballPos, Vector3 targetPos, int localDir)
    {
        var direction = (targetPos - ballPos).normalized;

        var transmittedDir = Quaternion.Euler(0f, localDir, 0f) * direction;
        grid.Transform.position = ballPos + transmittedDir * 5f;
        grid.Transform.LookAt(ballPos);

        var position = ballPos;
        var fieldMask = IVFieldChecker.GetFieldMask(position);

        if (fieldMask == (int)IVFieldChecker.FieldMask.Green || fieldMask == (int)IVFieldChecker.FieldMask.Rough)
        {
            grid.gameObject.SetActive(true);
            grid.Draw();
        }
        else
        {
            for (int i = 0; i < 9; i++)
            {
                position += transmittedDir.normalized;
                fieldMask = IVFieldChecker.GetFieldMask(position);

                if (fieldMask == (int)IVFieldChecker.FieldMask.Green || fieldMask == (int)IVFieldChecker.FieldMask.Rough)
                {
                    grid.gameObject.SetActive(true);
                    grid.Draw();
                    return;
                }
            }
            grid.gameObject.SetActive(false);
        }
    }

    public IEnumerator CameraWork()
    {
        // Recomputed here from the timings Shot just stored, using the same formula as
        // CalculateViewThreshold.
        _shotViewThreshold = _apexTime + (_carryTime - _apexTime) / 3;

        var timeSinceShot = 0f;

        // The shot view continues until the threshold time has passed and the bound cubemap
        // reports SetDone, but a stopped ball ends it at once, even if the image is not ready.
        while (!_ivShot.HasBallStopped() && (timeSinceShot <= _shotViewThreshold || _cubemapImageController.State != IVCubemapImageController.ImageState.SetDone))
        {
            ShowShotView();
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
            timeSinceShot += Time.fixedDeltaTime;
        }

        // Switches every camera, cube and UI reference to the bound view together.
        // _boundCameraPosition was set by SetupBoundCubemap.
        _shotCube.gameObject.SetActive(false);
        _shotCam.gameObject.SetActive(false);
        _boundCube.gameObject.SetActive(true);
        _boundCam.gameObject.SetActive(true);

        _boundCube.transform.position = _boundCameraPosition;
        _boundCube.transform.eulerAngles = new Vector3(0, 180f, 0);
        _boundCam.transform.position = _boundCameraPosition;
        _boundCam.transform.LookAt(_ball.transform.position);
        _UICanvas.worldCamera = _boundCam;

        _treeManager.CollectTreeData(_boundCam.transform);

        while (!_ivShot.HasBallStopped())
        {
            ShowBoundView();
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
            timeSinceShot += Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Chooses a bound camera image from where the simulated ball stops or lands, then loads and
    /// applies it to the bound renderers. CameraWork waits on the same controller's SetDone state
    /// before switching views.
    /// </summary>
    private IEnumerator SetupBoundCubemap()
    {
        // Reads the simulation that Shot ran, so this coroutine must start only after sim_flight.
        var stop = _ivShot._phy._sim_pos[_ivShot._phy._sim_stop_index];

        CalculateSideError(_holecupPosition, _ballStartPosition, stop);

        var cubemapName = string.Empty;
        var targetPosition = new Vector3(_ballStartPosition.x, 0f, _ballStartPosition.z) - new Vector3(_holecupPosition.x, 0f, _holecupPosition.z);
        targetPosition.Normalize();
        // The sign of the cross product tells which side of the start-to-hole line the stop point
        // lies on. Rotating the hole-to-start direction by 90 degrees then puts the camera on the
        // opposite side. With a shot toward +z that stops to the right, crossResult is positive
        // and the camera goes to the left.
        var crossResult = Vector3.Cross(-targetPosition, new Vector3(stop.x, 0f, stop.z) - new Vector3(_holecupPosition.x, 0f, _holecupPosition.z)).y;
        if (crossResult > 0)
        {
            targetPosition = Quaternion.AngleAxis(90.0f, Vector3.up) * targetPosition;
        }
        else
        {
            targetPosition = Quaternion.AngleAxis(-90.0f, Vector3.up) * targetPosition;
        }

        // A stop or landing on the green picks a green-camera image near a point 5 units beside
        // the hole. Otherwise the bound image nearest the carry point is used.
        if (IVFieldChecker.GetFieldMask(stop) == (int)IVFieldChecker.FieldMask.Green
            || IVFieldChecker.GetFieldMask(_carryPosition) == (int)IVFieldChecker.FieldMask.Green)
        {
            _boundCameraPosition = _holecupPosition + targetPosition * 5;
            cubemapName = FindNearstImageFromList(_boundCameraPosition, _listOfGreenCameraImageList);
        }
        else
        {
            cubemapName = FindNearstImageFromList(_carryPosition, _listOfBoundImageList);
        }

        // The final camera position comes from the chosen image's file name, not from the computed
        // side point, so camera and image match.
        _boundCameraPosition = ImagePathToVector3(cubemapName);

        var path = IVUtil.GetPath() + "/AssetData/maps/np/default/map_c/" + cubemapName + ".astc";
        _cubemapImageController.GetImage(path);

        // Loading runs in two stages on the shared controller: GetImage until GetDone, then
        // SetImage until SetDone.
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }

        _cubemapImageController.SetImage(_boundCubemapRenderers);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }
    }

    IEnumerator SetupGreenCubemap()
    {
        string path = IVUtil.GetPath() + "/AssetData/maps/np/default/map_c/" + _greenCameraImagePath + ".astc";
        _cubemapImageController.SetDGC(_boundCubemapRenderers);
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Loads the tee cubemap for the given image name and applies it to the tee renderers, in the
    /// same two stages as the bound load.
    /// </summary>
    IEnumerator SetupShotCubemap(string path)
    {
        path = IVUtil.GetPath() + "/AssetData/maps/np/default/map_c/" + path + ".astc";
        _cubemapImageController.GetImage(path);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            yield return null;
        }

        _cubemapImageController.SetImage(_teeCubemapRenderers);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Tracks one shot from launch to stop and publishes distance, distance to hole, apex, carry
    /// and field layer. Run is distance minus carry at the stop. It then waits 3 s before reporting
    /// Shot_Done and starting the next round.
    /// </summary>
    IEnumerator CheckShotDone()
    {
        float speed = IVUtil.GetGameData(GameDataEnum.Ball_speed);
        float minBallPositionY = _ball.transform.position.y;
        _apexTriggerOnceCheck = true;
        _carryTriggerOnceCheck = true;
        _holeIn = false;

        // The short delay lets the ball leave its rest state, so the stop check does not pass at
        // launch.
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.1f);
        float distanceWithoutY = 0f;
        while (true)
        {
            distanceWithoutY = Vector2.Distance(new Vector2(_ball.transform.position.x, _ball.transform.position.z), new Vector2(_holecupPosition.x, _holecupPosition.z));
            var distance = Vector3.Distance(_ballStartPosition, _ball.transform.position);
            IVUtil.SetGameData(GameDataEnum.Distance, Mathf.Abs(distance));
            IVUtil.SetGameData(GameDataEnum.Distance_To_Hole, Mathf.Abs(distanceWithoutY));
            CalculateApex(ref minBallPositionY);
            CalculateCarry();
            // Repeats what CalculateApex already stored, so the next step compares against this
            // step's height.
            minBallPositionY = _ball.transform.position.y;
            IVUtil.SetGameData(GameDataEnum.Field_Layer, IVFieldChecker.GetFieldMask(_ball.transform.position));
            if (_ivShot.HasBallStopped())
            {
                IVUtil.SetGameData(GameDataEnum.Run, (IVUtil.GetGameData(GameDataEnum.Distance) - IVUtil.GetGameData(GameDataEnum.Carry)));
                break;
            }
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }
        IVUtil.SetGameData(GameDataEnum.Distance_To_Hole, Mathf.Abs(distanceWithoutY));
        IVUtil.SetGameData(GameDataEnum.Etc_vector, _ball.transform.position);

        // Enables the concede trigger only for a missed hole, so a ball resting near the cup can
        // count as conceded.
        if (_holeIn == false)
        {
            _concedeCol.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(3f);

        _gameDataDelegate(GameDataEnum.Shot_Done, 1);

        // CameraWork must be stopped before InitializeScene moves the cameras, or it could keep
        // turning the bound camera.
        if (_cameraWorkCoroutine != null)
            StopCoroutine(_cameraWorkCoroutine);

        StartCoroutine(InitializeScene());
    }

    /// <summary>
    /// Fades the concede text in over 1 s, holds it 2.5 s, then hides it.
    /// </summary>
    IEnumerator ConcedeTextAnimation()
    {
        float duration = 1f;
        float elpased = 0f;

        IVSoundHelper.PlayGood();
        while (elpased <= duration)
        {
            this._concedeText.alpha =  Mathf.Lerp(0f, 1f, elpased / duration);
            elpased += Time.deltaTime;
            yield return null;
        }

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(2.5f);
        this._concedeText.alpha = 0f;
    }

    float CalculateSideError(Vector3 targetPosition, Vector3 startPosition, Vector3 landingPosition)
    {
        var aim = targetPosition - startPosition;
        var landing = landingPosition - startPosition;
        // The landing point is projected onto the aim line. This fraction is the position along
        // start-to-target. A target equal to the start gives division by zero. The side error is
        // positive right of the aim line and negative left of it.
        var padding = Vector3.Dot(landing, aim) / aim.sqrMagnitude;
        // Example: with start (0,0,0), target (0,0,10) and landing (2,0,5), padding is 50/100 =
        // 0.5, so the line point is (0,0,5). The side vector is (2,0,0), and Cross(up, aim) =
        // (10,0,0) gives a positive dot product, so the result is +2.
        var stepOnLine = startPosition + aim * padding;

        var sideError = landingPosition - stepOnLine;
        sideError.y = 0;

        return sideError.magnitude * Mathf.Sign(Vector3.Dot(Vector3.Cross(Vector3.up, aim), sideError));
    }

    IEnumerator CoTrySoundPlayForShotWaitTime()
    {
        yield return IVSoundHelper.CoTrySoundPlayForShotWaitTime(_ivShot);
    }

    /// <summary>
    /// Loops for the scene's lifetime, waiting one frame between passes of the flight-sound helper,
    /// so a new shot is covered without restarting the loop.
    /// </summary>
    IEnumerator CoSoundPlayWhileBallFlight()
    {
        while (true)
        {
            yield return null;
            yield return IVSoundHelper.CoSoundPlayWhileBallFlight(
                _ivShot,
                new Camera[] { _shotCam, _boundCam },
                _ball);
        }
    }
}
