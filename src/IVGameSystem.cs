using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class IVGameSystem : IVSceneManager
{
    /// <summary>
    /// Per-player data assets, indexed by player id (Undo reads _playerInfo[_previousPlayer.id]).
    /// InitializePalyerInfo resets the entries in use and removes the rest, so the serialized list
    /// must hold at least as many entries as the configured number of players.
    /// </summary>
    [SerializeField]
    private List<IVPlayerInfoSO> _playerInfo = new List<IVPlayerInfoSO>();

    private List<Vector3> _ballPositionList = new List<Vector3>();

    #region BallSimulation value
    /// <summary>
    /// Both flags are set to true in InitializeScene and cleared by CalculateApex and
    /// CallculateCarry the first time each records a value, so apex and carry are reported once per
    /// shot. ShowShotView also reads the apex flag to hold the shot camera still until the apex has
    /// passed.
    /// </summary>
    private bool _apexTriggerOnceCheck = true;
    private bool _carryTriggerOnceCheck = true;

    /// <summary>
    /// Degrees the aim moves per step in 360 mode; ChangeBallDir adds it to or subtracts it from
    /// _dir and _localDir.
    /// </summary>
    private int _dir_range = 1;

    /// <summary>
    /// Index into _courseNum and _courseInfo. -1 means no hole has started; ChangeHole increments
    /// it before using it, so the first hole is index 0.
    /// </summary>
    [HideInInspector]
    public int _holenum = -1;


    /// <summary>
    /// Per-hole info object found by NewHoleSetup; it holds the "Tee" and "Hole" children used to
    /// place balls and the cup.
    /// </summary>
    GameObject[] _courseInfo = new GameObject[18];

    /// <summary>
    /// Course hole numbers for the 18 holes, filled in Start: the first nine come from course list
    /// 1 and the back nine from course list 2. For example, _courselistNum1 = 0 and _courselistNum2
    /// = 2 give 1..9 followed by 19..27.
    /// </summary>
    int[] _courseNum = new int[18];

    /// <summary>
    /// Green speed values chosen by the Green_speed setting index and passed to Green_hole_pos;
    /// index 0 gives 8 and index 6 gives 14, so the setting must stay within 0..6.
    /// </summary>
    float[] _stimp = { 8f, 9f, 10f, 11f, 12f, 13f, 14f };
    #endregion

    #region setting method
    /// <summary>
    /// True selects cubemap mode and false selects 360 sphere mode for the current view.
    /// NextShotReady sets it while working out the finished player's next spot, then overwrites it
    /// with the next player's stored mode. Cameras, grid, device and ball visibility all branch on
    /// it.
    /// </summary>
    public bool _loadCubeTexture = true;
    #endregion
    /// <summary>
    /// Course data for one round. par and distance are split from '/'-separated strings, so index
    /// holeNum - 1 is that hole's value. key names the hole assets and scene objects, and
    /// lightRotation sets the directional light.
    /// </summary>
    public struct CourseInfo
    {
        public string name;
        public int holeNum;
        public string[] par;
        public string[] distance;
        public string key;
        public Vector3 lightRotation;

        public CourseInfo(string course)
        {
            if (IVUtil._golfcourse_dic.TryGetValue(course, out IVUtil.GolfCourseInfo gcinfo))
            {
                // Shortens the display name, so a course named "X Golf Club" is shown as "X GC";
                // GetMapName applies the same rule.
                if (gcinfo.golfcourse.Contains("Golf Club"))
                {
                    string gcinfoString = gcinfo.golfcourse;
                    gcinfoString = gcinfoString.Replace("Golf Club", "GC");

                    name = gcinfoString;
                }
                else
                    name = gcinfo.golfcourse;
            }
            else
                name = gcinfo.golfcourse;

            // Placeholder start value; ChangeHole writes the course hole number into holeNum
            // before any par or asset lookup.
            holeNum = 1;
            // Example: parInfo "4/3/5" gives par[1] = "3". ChangeHole parses par[holeNum - 1] as
            // an integer, so every entry must be numeric.
            par = gcinfo.parInfo.Split('/');
            distance = gcinfo.distanceInfo.Split('/');
            key = gcinfo.key;
            lightRotation = gcinfo.lightRotation;
        }
    }

    #region Game System Object
    /// <summary>
    /// SetupBoundCubmap uses only this object's y position as the height of the search point for
    /// the landing-camera image.
    /// </summary>
    [Header("Game System")]
    [SerializeField] private GameObject _ballPrefab; // for buoy position

    /// <summary>
    /// Dotted aiming grid. SetGrid shows it only when the ball lies on or near the green or cart
    /// path, and Shot and ChangeHole hide it.
    /// </summary>
    [SerializeField] private Grid2 _grid;
    [SerializeField] Transform _gridProjector;

    /// <summary>
    /// GreenHoleSetting positions the cup root. The box collider is enabled only while a slow ball
    /// sits in the cup zone (HolecupEnter), so it can drop into the cup.
    /// </summary>
    [SerializeField] GameObject _holecupRoot;
    [SerializeField] GameObject _holeBox;
    [SerializeField] GameObject _holeCup;

    /// <summary>
    /// Trigger relays wired in Awake and unwired in OnDestroy. _holecupCol swaps colliders near the
    /// cup, _holeInCol ends the hole, and _concedeCol is a sphere sized from the concede setting.
    /// </summary>
    [SerializeField] HoleCup _holecupCol;
    [SerializeField] HoleCup _holeInCol;
    [SerializeField] HoleCup _concedeCol;

    [SerializeField] GameObject _flagGroup;
    [SerializeField] GameObject _flagProjector;
    /// <summary>
    /// Tray model placed at the ball. SetupDeviceObejct rotates it to the aim and handedness, it is
    /// shown only in cubemap mode, and Shot hides it.
    /// </summary>
    [SerializeField] GameObject _device; // 디바이스 트레이

    /// <summary>
    /// One ball per player slot, up to four. InitializePalyerInfo assigns the first ones to players
    /// and destroys the rest.
    /// </summary>
    [SerializeField] IVBallController[] _balls; // Ball list
    #endregion Game System

    #region Camera
    [Space]
    [Header("Rendering Component References")]
    [SerializeField] private Camera _shotCam;
    [SerializeField] private Camera _boundCam;
    [SerializeField] private Camera _uiCam;

    /// <summary>
    /// Cubemap meshes for the shot view and the landing view. Their renderers receive textures from
    /// _cubemapImageController through SetImage and SetDGC.
    /// </summary>
    [SerializeField] private GameObject _shotCube;
    [SerializeField] private GameObject _boundCube;

    [SerializeField] private Renderer[] _shotCubeRenderer;
    [SerializeField] private Renderer[] _boundCubeRenderer;

    /// <summary>
    /// Sphere that shows the panorama in 360 mode; it is hidden whenever a cubemap view is active.
    /// </summary>
    [SerializeField] private Renderer _360Renderer;
    [SerializeField] private IVCubemapImageController _cubemapImageController;
    [SerializeField] private IV360ImageController _360ImageController;
    #endregion Camera

    #region UI Object
    [Space]
    [Header("UI Component References")]
    [SerializeField] private Canvas _UICanvas;
    [SerializeField] private GameObject _vectorCanvas;

    [SerializeField] private IVScoreBoard _scoreBoard;

    /// <summary>
    /// Shows "OB" or "HAZARD" after a shot; NextShotReady and ReplayCoroutine hide it again.
    /// </summary>
    [SerializeField] private TMP_Text _obText;
    [SerializeField] private IVWinnerUI _winnerUI;

    [SerializeField] private TMP_Text[] _infoTexts;

    /// <summary>
    /// Hidden while SetCameraPos tilts the camera and shown again when the tilt ends.
    /// </summary>
    [SerializeField] private GameObject _mulliganBtn;

    [SerializeField] private IVMinimap _minimap;
    /// <summary>
    /// Start sizes both rotate buttons to a third of the canvas width.
    /// </summary>
    [SerializeField] private RectTransform _leftRotateButton;
    [SerializeField] private RectTransform _rightRotateButton;
    #endregion UI

    #region ETC
    [Space]
    [Header("Other Component References")]
    [SerializeField] GameObject _directionalLight;
    /// <summary>
    /// Looked up in the scene by Awake if it is not assigned; InitializeScene, ShowBoundView and
    /// ChangeBallDir update trees for the active camera.
    /// </summary>
    [SerializeField] private IVTreeManager _ivTreeManager;
    [SerializeField] private IVGreenEdgeInfo _greenEdgeInfo;
    #endregion ETC

    private Vector3 _apex_lerp;

    /// <summary>
    /// Apex and carry points from the flight simulation in Shot. The carry point drives
    /// DecisionCameraWork and the search point in SetupBoundCubmap.
    /// </summary>
    private Vector3 _apexPosition;
    private Vector3 _carryPosition;

    /// <summary>
    /// Image centres used as landing-camera positions: the bound one comes from SetupBoundCubmap
    /// and the green one from ReadyDGC. ShowBoundView and ReplayCoroutine choose between them by
    /// _showDGC.
    /// </summary>
    private Vector3 _bound_camera_position;
    private Vector3 _DGC_camera_position;
    /// <summary>
    /// Seconds to landing for a flight, or the whole simulated roll time for a putt.
    /// </summary>
    private float _rollDistance;
    private float _carryTime;
    private float _apexTime;

    /// <summary>
    /// Point at which the landing view takes over. For a flight it is seconds after the shot (65%
    /// of carry time); for a putt it is metres rolled (the smaller of 5 and half the roll).
    /// </summary>
    private float _threashold; //  set shotcam <-> boundcam thread hold
    /// <summary>
    /// True keeps the shot camera for the whole shot. It is set for short putts, for short flights
    /// that land nearer the start than the green camera, and when no landing image exists;
    /// ShowDGCCheckCoroutine can clear it if the ball reaches the green.
    /// </summary>
    private bool _skipBoundView;

    /// <summary>
    /// True only from the end of InitializeScene until Shot starts; it gates shooting, direction
    /// changes and every input event.
    /// </summary>
    public bool _shotReady;
    private bool _ballMadeFirstBound;
    /// <summary>
    /// Set by CheckShotDone once the ball has stopped; it ends the ShowDGCCheckCoroutine loop.
    /// </summary>
    private bool _ballHasStopMoving;    // ShotDone

    private int _carryType;
    private bool _obType;

    /// <summary>
    /// Set in BallHitTargetEvent when the ball first touches something other than a leaf or tree.
    /// Until then CallculateCarry records nothing, so clipping a tree does not count as the
    /// landing.
    /// </summary>
    private bool _canShowCarryText = false;

    /// <summary>
    /// Camera-work coroutine of the current shot; CheckShotDone stops it three seconds after the
    /// ball stops.
    /// </summary>
    private Coroutine _lookatObjCoroutin;

    /// <summary>
    /// The wait-time sound coroutine is started only while its handle is null. The flight sound
    /// coroutine is stopped and restarted at every shot.
    /// </summary>
    private Coroutine _coTrySoundPlayForShotWaitTime = null;
    private Coroutine _coSoundPlayWhileBallFlight = null;

    /// <summary>
    /// Centre of the image spot returned through ref by IVSpotFinder. It becomes the camera and
    /// cube position and the player's next ball position.
    /// </summary>
    private Vector3 _imageCenterPos;
    /// <summary>
    /// Hole position as moved by FindSpotAndMove for a putt, then dropped onto the course mesh; it
    /// is stored as the player's newholePos.
    /// </summary>
    private Vector3 _moveHolePos;

    /// <summary>
    /// Aim offset in degrees from the target line, wrapped to 0..359. It is reset to 0 at each view
    /// setup and passed to the simulation, the grid and the green edge display.
    /// </summary>
    public int _localDir; // 공이 방향
    [HideInInspector]
    public int _dir; // shotcam parent 방향 회전시 일치 시켜줌 ( 조준선에 검정단 나옴 )

    /// <summary>
    /// In 360 mode, degrees between the heading of the loaded image and the aim. Example: _dir 123
    /// rounds to 120, giving _rotY -3. ChangeBallDir fetches a new image when it moves past ±5.
    /// </summary>
    float _rotY;
    /// <summary>
    /// _rotate_wait blocks direction changes and hotkeys during setup or rotation. _camRotateFlag
    /// is true while SetCameraPos tilts. _camRotateReadyLock is set by cubemap setup and cleared
    /// two seconds after InitializeScene finishes, and it blocks input events and the ready tilt.
    /// </summary>
    bool _rotate_wait;
    bool _camRotateFlag;
    bool _camRotateReadyLock;

    /// <summary>
    /// Cup position on the ground after Green_hole_pos has moved it; it is the first target for
    /// every player on a new hole.
    /// </summary>
    [HideInInspector]
    public Vector3 _holecup_pos;
    [HideInInspector]
    public GameObject _mapCenterPoint;
    /// <summary>
    /// 2D centre-line points of the hole used for aiming. SetupTargetPosition cuts it down to the
    /// cup alone when the player is within range, and reloads it from the scene when it has one
    /// point or is null.
    /// </summary>
    [HideInInspector]
    public Vector2[] _mapCenterPointarr;

    CourseInfo _courseData;
    /// <summary>
    /// Cached "Hazard_Escape" poles; GetNearstEscapePosition refills it when it is null or its
    /// first entry is gone.
    /// </summary>
    GameObject[] _hazardEscape;

    #region Concede
    /// <summary>
    /// _concedeDist is in metres; the trigger sphere is _concedededOffset larger, and
    /// ConcedeInTrigger checks the exact distance.
    /// </summary>
    Collider _holeBoxCollider;
    float _concedeDist;
    float _concededOffset = 0;
    bool _nearHole;
    #endregion

    /// <summary>
    /// Scene root of the loaded hole assets; it is found after the first asset load and destroyed
    /// in OnDestroy.
    /// </summary>
    GameObject _holeAssetParent;
    int _curHolePar;

    /// <summary>
    /// Tee position. After the NewHoleSetup loop it holds the last player's tee; ReadyDGC and road
    /// relief use it.
    /// </summary>
    Vector3 _pos_tee;

    /// <summary>
    /// Mesh collider of the surface under the cup. HolecupEnter disables it while a slow ball is in
    /// the cup zone so the ball falls onto the cup box collider instead.
    /// </summary>
    GameObject _greenGO;
    MeshCollider _greenCollider;

    /// <summary>
    /// Ground contacts of the current ball during the current shot; CheckShotDone resets it to 0
    /// when the ball stops.
    /// </summary>
    int _bounceCount = 0;

    /// <summary>
    /// Point 3 m past the cup along the tee-to-cup line, used for the green camera image and for
    /// DecisionCameraWork.
    /// </summary>
    Vector3 _DGCPosition;

    int _number_of_holes = 18;
    /// <summary>
    /// False until the first InitializeScene has waited for loading; it picks the loading progress
    /// value shown.
    /// </summary>
    bool _isSceneLoaded;
    
    /// <summary>
    /// Separate instance created in InitializePalyerInfo that holds a copy of the shooter taken
    /// just before each shot; Undo and BallOB restore from it. isPlaying is set to false between
    /// holes, which disables mulligans.
    /// </summary>
    public IVPlayerInfoSO _previousPlayer;
    public IVPlayerInfoSO _currentPlayer;
    /// <summary>
    /// True while the settings popup or the club popup is open; they block shots, mulligans and
    /// duplicate popups.
    /// </summary>
    bool _menuflag = false;
    bool _club_menuflag = false;

    public float Yardage { get; private set; }

    int _currentCameraMode;

    /// <summary>
    /// _replay is set when a hole ends under par and makes CheckShotDone run ReplayCoroutine; hole
    /// and concede triggers ignore the ball meanwhile. _moveCam keeps the camera-work loops
    /// running, and OB and hazard handling clear it.
    /// </summary>
    bool _replay = false;
    bool _moveCam = false;

    Vector3 _directionalLightRotate;
    Vector3 _directinalLightLocalRotate;

    /// <summary>
    /// Chooses the green camera image (true) or the bound image (false) as the landing view.
    /// </summary>
    bool _showDGC = false;

    [SerializeField] GameObject _readyParticle;

    /// <summary>
    /// Ball model shown in cubemap mode before the shot, tinted with the player's colour;
    /// GameDataEvent changes its alpha to show ready-zone status.
    /// </summary>
    public GameObject _readyUIBall;

    /// <summary>
    /// Set by Undo and cleared at the end of InitializeScene; while it is set, ready-zone events
    /// are ignored.
    /// </summary>
    bool _mulligan_flag = false;

    /// <summary>
    /// True when the shot camera's child is in the level ready pose; SetCameraPos toggles it.
    /// </summary>
    public bool _isReadyToCamera;

    /// <summary>
    /// Set by NextShotReady when every player has finished the hole; the next ChangeHole spends
    /// credits for that hole and clears it.
    /// </summary>
    bool _spendCredit_flg;

    /// <summary>
    /// Once no unfinished player is off the green, the same player keeps putting until he holes out
    /// (see GetNextPlayerInfo).
    /// </summary>
    bool _puttRelay;

    [SerializeField] IVErrorEventChannelSO _loadingErrorChannel;

    /// <summary>
    /// True while a direction key is held; RepeatInput schedules itself again only while it stays
    /// true.
    /// </summary>
    bool _repeatInput;

    /// <summary>
    /// Set by the error-popup retry so that the repeated ChangeHole does not close the hole again
    /// and add its scores twice.
    /// </summary>
    bool _retryHoleSetup;

    #region Mono
    /// <summary>
    /// Sets up cameras, makes sure the tree manager exists, and registers every event handler that
    /// OnDestroy later removes.
    /// </summary>
    void Awake()
    {
        _shotCam.gameObject.SetActive(false);

        IVUtil.SetCameraLetterBox(_shotCam);
        IVUtil.SetCameraLetterBox(_boundCam);
        IVUtil.SetCameraLetterBoxMenu(_uiCam);

        if (!_ivTreeManager)
        {
            _ivTreeManager = FindObjectOfType<IVTreeManager>();
        }

        _ivTreeManager.Init();

        #region Register Delegate
        IVInputManager._EventDelegate += OnIMEventDelegate;

        IVUtil._ballLandedOnTargetEvent += BallHitTargetEvent;

        IVGameData._gameDataDelegate += GameDataEvent;

        _holecupCol.triggerEvent += HolecupEnter;
        _holecupCol.triggerExitEvent += HolecupExit;
        _holeInCol.triggerEvent += HoleInTrigger;
        _concedeCol.triggerEvent += ConcedeInTrigger;
        #endregion
        // Scales particle size by 16 / (16 - aspect setting); setting 0 keeps the size and setting
        // 4 enlarges it by 16/12, about 1.33.
        foreach (ParticleSystemRenderer psr in _readyParticle.GetComponentsInChildren<ParticleSystemRenderer>())
        {
            psr.maxParticleSize *= (16f / (16 - (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio)));
        }
    }
    /// <summary>
    /// The order matters: the hole list, concede radius, course data and player info must exist
    /// before ChangeHole starts the first hole.
    /// </summary>
    void Start()
    {
        _holenum = -1;
        _number_of_holes = 18;

        IVUtil.RayHeight = 0f;

        float _screen_width = _UICanvas.GetComponent<RectTransform>().rect.width;

        _leftRotateButton.sizeDelta = new Vector2(_screen_width / 3, 400);
        _rightRotateButton.sizeDelta = new Vector2(_screen_width / 3, 400);

        // Each course list holds nine holes. Example: list index 1 gives course holes 10..18.
        int firstCourseNum = IVUtil._courselistNum1 * 9 + 1;
        int secondCourseNum = IVUtil._courselistNum2 * 9 + 1;
        for (int i = 0; i < 18; i++)
        {
            if (i < 9)
                _courseNum[i] = firstCourseNum + i;
            else
                _courseNum[i] = secondCourseNum + i - 9;
        }

        // The first character of the selected option text is parsed as feet, so every option must
        // begin with one digit; an option starting with "2" gives 2 feet, which is then converted
        // to metres.
        IVUtil.GetGameSettingStringDataList(IVGameSetting.GameSettingEnum.Concede_Distance__pt, out List<string> concedeList);
        _concedeDist = float.Parse(concedeList[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Concede_Distance__pt)].Substring(0, 1));
        _concedeDist = IVUtil.ConvertFeetToMeter(_concedeDist);
        _holeBoxCollider = _holeBox.GetComponent<Collider>();

        // A non-zero distance makes the sphere 0.1 larger than the concede distance;
        // ConcedeInTrigger then checks the exact distance. A zero distance sets the radius to 0.
        if (_concedeDist != 0)
        {
            _concededOffset = .1f;
            _concedeCol.GetComponent<SphereCollider>().radius = _concedeDist + _concededOffset;
        }
        else
            _concedeCol.GetComponent<SphereCollider>().radius = 0f;

        _courseData = new CourseInfo(IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Course).ToString());
        _directionalLight.transform.rotation = Quaternion.Euler(_courseData.lightRotation);

        // Distance unit 0 keeps a grid spacing of 1; any other unit uses a different spacing and
        // moves the grid projector.
        if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) == 0)
            _grid.GridSpacing = 1f;
        else
        {
            _grid.GridSpacing = .9144003f;
            _gridProjector.position = new Vector3(0.042f, 0f, .42f);
        }

        _grid.projector.transform.Translate(0f, 0f, 0f);   //  점선 grid 설정 움직이면 이상한곳까지 선그어짐
        _currentCameraMode = 1;

        InitializePalyerInfo();

        // Tells listeners the game is in-game before the first hole is set up.
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Ingame, 0);
        ChangeHole();
    }

    /// <summary>
    /// Only test hotkeys: S shoots, G and H move the ball near the cup, N skips the hole, T puts
    /// the ball at a fixed spot, and V ends the game. Nothing runs until a current player exists.
    /// </summary>
    void Update()
    {
        if (_currentPlayer == null)
            return;

        if (IVConfig.TEST_MODE)
        {
            if (Input.GetKeyDown(KeyCode.S)){
                ShootBallButtonEvent();
            }
            if (Input.GetKeyDown(KeyCode.G) && _rotate_wait == false)
                GotoGreen();
            if (Input.GetKeyDown(KeyCode.H) && _rotate_wait == false)
            {
                GoToSameGreen();
                IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, 2.2f);
            }
            if (Input.GetKeyDown(KeyCode.N))
                ChangeHole();

            if (Input.GetKeyDown(KeyCode.T))
            {
                Vector3 ballPos = new Vector3(1430.419f, 45.31007f, 631.7224f);
                _currentPlayer.teeShot = false;
                _currentPlayer.ball.transform.position = ballPos;
                _currentPlayer.stopBallPos = ballPos;

                NextShotReady();
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                StartCoroutine(GameEnd());
            }
        }
    }

    /// <summary>
    /// Releases assets, stops sound, removes every handler added in Awake, and resets the player
    /// assets so the next game does not reuse this game's values.
    /// </summary>
    private void OnDestroy()
    {
        IVAddressableAssetsManager.Instance?.AddressableAssetsRelease();
        Destroy(_holeAssetParent);

        if (_coTrySoundPlayForShotWaitTime != null)
            StopCoroutine(_coTrySoundPlayForShotWaitTime);
        _coTrySoundPlayForShotWaitTime = null;

        if (_coSoundPlayWhileBallFlight != null)
            StopCoroutine(_coSoundPlayWhileBallFlight);
        _coSoundPlayWhileBallFlight = null;

        IVSoundHelper.StopAll();

        #region Unregister Delegate.
        IVInputManager._EventDelegate -= OnIMEventDelegate;

        IVUtil._ballLandedOnTargetEvent -= BallHitTargetEvent;

        IVGameData._gameDataDelegate -= GameDataEvent;

        _holecupCol.triggerEvent -= HolecupEnter;
        _holecupCol.triggerExitEvent -= HolecupExit;
        _holeInCol.triggerEvent -= HoleInTrigger;
        _concedeCol.triggerEvent -= ConcedeInTrigger;  //  버디존시 초기화 필요
        #endregion

        for (int i = 0; i < _playerInfo.Count; i++)
            _playerInfo[i].Reset();
    }
    #endregion

    #region Basic Game System Function
    /// <summary>
    /// Closes the finished hole (credits, scores, points), moves to the next index, randomises
    /// wind, loads image data and the hole assets, and in the load callback resets every player and
    /// starts the first turn.
    /// </summary>
    void ChangeHole()
    {
        _greenEdgeInfo.Hide();
        // Credits are spent for the hole just finished, only after a hole has been played and only
        // when NextShotReady flagged that every player was done.
        if (_spendCredit_flg && _holenum >= 0)
        {
            SpendCredit();
            _spendCredit_flg = false;
        }
        _concedeCol.gameObject.SetActive(false);
        _holeInCol.gameObject.SetActive(false);
        _puttRelay = false;
        // closeHole is false on the first call (_holenum -1) and on an error retry, so a hole's
        // scores are added only once.
        bool closeHole = _holenum >= 0 && !_retryHoleSetup;
        _retryHoleSetup = false;
        if (closeHole)
        {
            for (int i = 0; i < (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm); i++)
            {
                // The hole's score goes into scoreArray at its index; total score and total shots
                // build up for GameEnd.
                _playerInfo[i].scoreArray[_holenum] = _playerInfo[i].score;
                _playerInfo[i].totalScore += _playerInfo[i].score;
                _playerInfo[i].totalShot += _playerInfo[i].shot;
            }
            _currentPlayer = null;
            _previousPlayer.isPlaying = false;
            
            _360ImageController.UploadLogs();
            _cubemapImageController.UploadLogs();
            
            #region AddEarnPoints
            // A logged-in user earns one point per finished hole, credited to player 0.
            if (VELSALIO.Model.Me.Instance.IsLogin)
            {
                VELSALIO.Model.Me.Instance.EarnPoint("EnterHole", 1);
                _playerInfo[0].earnPoints += 1;
            }
            #endregion
        }

        _holenum = _holenum + 1;
        // After the last index the game ends and no hole is set up.
        if (_holenum >= _number_of_holes)
        {
            StartCoroutine(GameEnd());
            return;
        }
        _courseData.holeNum = _courseNum[_holenum];
        // holeNum is the 1-based course hole number, so course hole 12 reads par[11].
        _curHolePar = Int32.Parse(_courseData.par[_courseData.holeNum - 1]);

        _grid.gameObject.SetActive(false);

        // Wind is new for each hole: speed 1..5 and direction 0..360 degrees.
        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed, UnityEngine.Random.Range(1f, 5f));
        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction, UnityEngine.Random.Range(0f, 360f));
        // Image position data for the hole. If it fails, the retry in the error popup steps
        // _holenum back and sets _retryHoleSetup, so ChangeHole reopens the same hole without
        // closing it again.
        try
        {
            IVSpotFinder.Instance.GetJsonImagePositionData(_courseNum[_holenum]);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            _loadingErrorChannel.RaiseEvent(IVErrorCode.E304);
            IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", IVErrorCode.E304, delegate
            {
                _holenum--;
                _retryHoleSetup = true;
                ChangeHole();
                IVUtil.ShowWaitingPopup();
            });
            return;
        }
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.ChangeHole, _courseData);
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapUI, (int)Minimap_state.MAX_MAX);
        // Asset loading is asynchronous. The callback runs only after the hole is placed; it
        // resets every player and then starts the green camera image and the first turn.
        NewHoleSetup(delegate (bool callback)
        {
            for (int i = 0; i < (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm); i++)
            {
                _playerInfo[i].teeShot = true;
                _playerInfo[i].holeEnd = false;

                _playerInfo[i].ball.SetActive(false);
                _playerInfo[i].shot = 0;
                _playerInfo[i].ivShot.InitCountZero();
                _playerInfo[i].isPutt = false;
                _playerInfo[i].useMulligan = false;

                _playerInfo[i].ball.transform.eulerAngles = new Vector3(0, 0, 0);
                _playerInfo[i].ball.transform.Find("ShadowParent").gameObject.SetActive(true);
                _playerInfo[i].newholePos = _holecup_pos;
                _playerInfo[i].targetPos = _holecup_pos;
                // Tee-to-cup 2D distance; it orders tee shots in GetNextPlayerInfo and chooses the
                // club.
                _playerInfo[i].yardage = IVUtil.Get2DDistance(_playerInfo[i].ball.transform.position, _holecup_pos);
                _playerInfo[i].stopBallPos = _playerInfo[i].ball.transform.position;
                
                // Empty URL with cubemap mode means the first tee view is found in
                // SetupShotCubemap from stopBallPos.
                _playerInfo[i].nextShotLoadCubemap = true;
                _playerInfo[i].nextShotURL = string.Empty;

                IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.Ball, _playerInfo[i].ball);
                IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.HoleOut, false);
            }
            // _currentPlayer is null here after a closed hole, so NextShotReady skips its
            // previous-shot block and only picks a player.
            StartCoroutine(ReadyDGC());
            NextShotReady();
        });
    }

    /// <summary>
    /// Two phases. First it finds the image spot, mode and ball position for the player who just
    /// shot. Then it picks the next player and, unless every player is done, sets club and target
    /// and starts that player's view.
    /// </summary>
    void NextShotReady()
    {
        _obText.enabled = false;
        _greenCollider.enabled = true;

        if (_currentPlayer != null)
        {
            if (!_currentPlayer.holeEnd)
            {
                _currentPlayer.yardage = IVUtil.Get2DDistance(_currentPlayer.stopBallPos, _currentPlayer.newholePos);
                // On the green or cart path the view is a 360 image, and the spot finder may move
                // the hole position, which is then dropped onto the mesh.
                if (IVFieldChecker.GetFieldMask(_currentPlayer.stopBallPos) == (byte)IVFieldChecker.MaskType.MT_GREEN ||
                    IVFieldChecker.GetFieldMask(_currentPlayer.stopBallPos) == (byte)IVFieldChecker.MaskType.MT_CARTPATH)
                {
                    _loadCubeTexture = false;
                    _moveHolePos = _currentPlayer.newholePos;

                    // FindSpotAndMove is used for its ref outputs; the URL kept is the one
                    // FindSpot returns next.
                    _currentPlayer.nextShotURL = IVSpotFinder.Instance.FindSpotAndMove(_currentPlayer.stopBallPos, _holecup_pos, _courseNum[_holenum], ref _imageCenterPos, ref _moveHolePos);
                    _currentPlayer.nextShotURL = IVSpotFinder.Instance.FindSpot(_currentPlayer.stopBallPos, _loadCubeTexture, _courseNum[_holenum], ref _imageCenterPos, false);

                    _moveHolePos.y = IVUtil.RayHeight;

                    RaycastHit hitInfo;
                    if (Physics.Raycast(new Ray(_moveHolePos, Vector3.down), out hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
                        _moveHolePos = hitInfo.point;
                    else
                    {
                        _loadingErrorChannel?.RaiseEvent(IVErrorCode.E601);
                        Debug.LogError("에러나면 수정 요함.");
                    }
                    _currentPlayer.newholePos = _moveHolePos;
                }
                else
                {
                    // Off the green it tries the stop point and then eight neighbours one unit
                    // away on x and/or z. The first one with an image wins, and GetImageType
                    // chooses cubemap or 360 mode for each candidate.
                    int num = 0;
                    int[] dirX = { 0, 1, 1, 0, -1, -1, -1, 0, 1 };
                    int[] dirY = { 0, 0, 1, 1, 1, 0, -1, -1, -1 };

                    Vector3 addPos = Vector3.zero;
                    for (; num < dirX.Length; num++)
                    {
                        addPos = new Vector3(dirX[num], 0, dirY[num]);

                        _loadCubeTexture = IVSpotFinder.Instance.GetImageType(_currentPlayer.stopBallPos + addPos, _currentPlayer.newholePos);
                        _currentPlayer.nextShotURL = IVSpotFinder.Instance.FindSpot(_currentPlayer.stopBallPos + addPos, _loadCubeTexture, _courseNum[_holenum], ref _imageCenterPos, false);

                        if (_currentPlayer.nextShotURL != null)
                            break;
                    }
                    // No image at any of the nine points: Undo reverts the shot, and the mulligan
                    // count and useMulligan flag are put back so this does not count as a
                    // mulligan.
                    if (_currentPlayer.nextShotURL == null)
                    {
                        Undo();
                        _previousPlayer.mulligan++;
                        _previousPlayer.useMulligan = false;
                    }
                    else
                        _currentPlayer.stopBallPos += addPos;
                }
                // The mode and image centre are saved on the player because the view for that
                // player is built only on their next turn.
                _currentPlayer.nextShotLoadCubemap = _loadCubeTexture;
                _currentPlayer.newballPos = _imageCenterPos;

                // Whether the next shot is a putt depends on the field under the image centre, not
                // under the stop point.
                _currentPlayer.isPutt = (IVFieldChecker.GetFieldMask(_currentPlayer.newballPos) == (byte)IVFieldChecker.MaskType.MT_GREEN ||
                                            IVFieldChecker.GetFieldMask(_currentPlayer.newballPos) == (byte)IVFieldChecker.MaskType.MT_CARTPATH);

                if (_currentPlayer.isPutt) // 이 위치에 공이 안나타나게...
                    _currentPlayer.ball.SetActive(false);
            }
            else
            {
                _currentPlayer.ball.SetActive(false);
            }
        }

        // A finished player here means every player is done, which flags credits and opens the
        // next hole, or an unexpected state that is only logged and leaves the turn unset.
        _currentPlayer = GetNextPlayerInfo();

        if (_currentPlayer.holeEnd)
        {
            if (CheckAllPlayerHoleEnd())
            {
                _spendCredit_flg = true;
                ChangeHole();
            }
            else
            {
                Debug.LogError(string.Format("myInfo : {0}/hole_end : {1}/isGreen ; {2}/teeShot : {3}/shot : {4}/yardage : {5} ", _currentPlayer.id, _currentPlayer.holeEnd, _currentPlayer.isPutt, _currentPlayer.teeShot, _currentPlayer.shot, _currentPlayer.yardage));
                for (int i = 0; i < _playerInfo.Count; i++)
                {
                    Debug.LogError(string.Format("{0}/hole_end : {1}/isGreen ; {2}/teeShot : {3}/shot : {4}/yardage : {5} ", _playerInfo[i].id, _playerInfo[i].holeEnd, _playerInfo[i].isPutt, _playerInfo[i].teeShot, _playerInfo[i].shot, _playerInfo[i].yardage));
                }
            }
            return;
        }

        // The club comes first because SetupTargetPosition reads the club distance.
        SetupGolfClub();
        SetupTargetPosition();

        _readyUIBall.GetComponent<MeshRenderer>().material.color = _currentPlayer.color;
        // Player 0's trail uses the fixed green colour; every other player uses their own colour.
        _readyUIBall.GetComponent<TrailRenderer>().startColor = (_currentPlayer.id == 0) ? (Color)IVUtil.IV_COLOR_GREEN : _currentPlayer.color;

        if (_coTrySoundPlayForShotWaitTime == null)
            _coTrySoundPlayForShotWaitTime = StartCoroutine(CoTrySoundPlayForShotWaitTime());

        // 여기는 다음에 하게된 볼에 대한 정보를 가지고 처리하는 곳 입니다.
        _loadCubeTexture = _currentPlayer.nextShotLoadCubemap;
        // Reloaded from the player because the first phase may have computed values for a
        // different player.
        _imageCenterPos = _currentPlayer.newballPos;
        if (_loadCubeTexture)
            StartCoroutine(SetupShotCubemap());
        else
            StartCoroutine(Setup360Screen());
    }

    /// <summary>
    /// Fetches the cubemap for the next shot in two stages, GetDone and then SetDone, polling every
    /// frame. Either error shows a popup whose retry restarts the coroutine. After loading it
    /// points the shot camera from the image centre at the target and hands over to
    /// InitializeScene.
    /// </summary>
    IEnumerator SetupShotCubemap()
    {
        _camRotateReadyLock = true;
        _localDir = 0; // 공치는 방향 랜덤 제거

        String targetCubemap = _currentPlayer.nextShotURL;
        // 멀리건으로 인해 이미지가 변경되었음으로 다시 뽑는다
        if (string.IsNullOrEmpty(_currentPlayer.nextShotURL))
        {
            // 해당 시나리오를 삭제해도 되지만 만약을 위해 유지
            targetCubemap = IVSpotFinder.Instance.FindSpot(_currentPlayer.stopBallPos, true, _courseNum[_holenum], ref _imageCenterPos, false);
        }

        _cubemapImageController.GetImage(targetCubemap);

        float elapsed = 0f;
        bool showWaitingPopup = false;
        // elapsed carries across both waits, so the waiting popup appears after 5 s of total load
        // time, never in the loading scene.
        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            if (_cubemapImageController.State == IVCubemapImageController.ImageState.Error)
            {
                IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _cubemapImageController.ErrorCode, delegate
                {
                    StartCoroutine(SetupShotCubemap());
                    IVUtil.ShowWaitingPopup();
                    showWaitingPopup = true;
                });
                yield break;
            }

            if (!showWaitingPopup && elapsed >= 5f)
            {
                string scene = SceneManager.GetActiveScene().name;
                if (!scene.Equals("LoadingScene"))
                {
                    IVUtil.ShowWaitingPopup();
                    showWaitingPopup = true;
                }
            }

            elapsed += Time.deltaTime;
            yield return null;
        }
        _cubemapImageController.SetImage(_shotCubeRenderer);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.SetDone)
        {
            if (_cubemapImageController.State == IVCubemapImageController.ImageState.Error)
            {
                IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _cubemapImageController.ErrorCode, delegate
                {
                    StartCoroutine(SetupShotCubemap());
                    IVUtil.ShowWaitingPopup();
                    showWaitingPopup = true;
                });
                yield break;
            }

            if (!showWaitingPopup && elapsed >= 5f)
            {
                string scene = SceneManager.GetActiveScene().name;
                if (!scene.Equals("LoadingScene"))
                {
                    IVUtil.ShowWaitingPopup();
                    showWaitingPopup = true;
                }
            }

            elapsed += Time.deltaTime;
            yield return null;
        }
        if (showWaitingPopup)
            IVUtil.CloseWaitingPopup();
        _isReadyToCamera = true;

        _shotCube.transform.position = _imageCenterPos;

        // Rotate the camera to look at both the ball and the ground.
        _shotCam.transform.parent.position = _imageCenterPos;
        _shotCam.transform.localPosition = Vector3.zero;
        _shotCam.transform.parent.LookAt(_currentPlayer.targetPos);
        // The parent keeps only the yaw; _dir records it rounded, and the child is reset so
        // SetCameraPos tilts only its pitch.
        _shotCam.transform.parent.transform.localEulerAngles = new Vector3(0, _shotCam.transform.parent.transform.localEulerAngles.y, 0);
        _dir = Mathf.RoundToInt(_shotCam.transform.parent.localEulerAngles.y);  // 모캠 정보 저장
        _shotCam.transform.localEulerAngles = new Vector3(0, 0, 0);

        _shotCam.gameObject.SetActive(true);
        _shotCube.gameObject.SetActive(true);
        _360Renderer.gameObject.SetActive(false);

        _boundCam.gameObject.SetActive(false);
        _boundCube.gameObject.SetActive(false);

        // If the UI canvas was still on the landing camera from the last shot, it moves back to
        // the shot camera.
        if(_UICanvas.worldCamera == _boundCam)
            _UICanvas.worldCamera = _shotCam;

        StartCoroutine(InitializeScene());
    }

    /// <summary>
    /// Loads the 360 image for the aim heading rounded to 10 degrees, then sets shader globals for
    /// ball position, image centre and rotation remainder, places the camera at the ball and hands
    /// over to InitializeScene.
    /// </summary>
    IEnumerator Setup360Screen()
    {
        _localDir = 0; // 공치는 방향 랜덤 제거

        String target360Image = _currentPlayer.nextShotURL;
        // 멀리건으로 인해 이미지가 변경되었음으로 다시 뽑는다
        if (string.IsNullOrEmpty(_currentPlayer.nextShotURL))
        {
            // 해당 시나리오를 삭제해도 되지만 만약을 위해 유지
            target360Image = IVSpotFinder.Instance.FindSpot(_currentPlayer.stopBallPos, false, _courseNum[_holenum], ref _imageCenterPos, false);
        }

        // Heading from the new ball position to the target; only its yaw is used.
        Quaternion resultYDirQuaternion = Quaternion.LookRotation(_currentPlayer.targetPos - _currentPlayer.newballPos, Vector3.up);
        
        float resultYRegulatorDir = resultYDirQuaternion.eulerAngles.y;
        _dir = Mathf.RoundToInt(resultYRegulatorDir);

        // Integer rounding to the nearest 10 with ties upward: _dir 125 requests 130 with _rotY 5,
        // and _dir 357 requests 360 with _rotY 3.
        int _roundUpDir = (_dir + 5) / 10 * 10;
        _rotY = _roundUpDir - _dir;

        float elapsed = 0f;
        bool showWaitingPopup = false;

        _360ImageController.GetImage(target360Image, _roundUpDir);
        while (_360ImageController.State != IV360ImageController.ImageState.GetDone)
        {
            if (_360ImageController.State == IV360ImageController.ImageState.Error)
            {
                IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate
                {
                    StartCoroutine(Setup360Screen());
                    IVUtil.ShowWaitingPopup();
                });
                yield break;
            }

            if (!showWaitingPopup && elapsed >= 5f)
            {
                IVUtil.ShowWaitingPopup();
                showWaitingPopup = true;
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        _360ImageController.SetImage(_360Renderer);

        while (_360ImageController.State != IV360ImageController.ImageState.SetDone)
        {
            if (_360ImageController.State == IV360ImageController.ImageState.Error)
            {
                IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate
                {
                    StartCoroutine(Setup360Screen());
                    IVUtil.ShowWaitingPopup();
                });
                yield break;
            }

            if (!showWaitingPopup && elapsed >= 5f)
            {
                IVUtil.ShowWaitingPopup();
                showWaitingPopup = true;
            }

            elapsed += Time.deltaTime;
            yield return null;
        }
        if (showWaitingPopup)
            IVUtil.CloseWaitingPopup();

        // +0.0215f가 탄착점이니까 0.0215 이상 살짝 높여서 쏴야함
        Vector3 ballPosOffsetVector = _currentPlayer.newballPos + Vector3.up * IVUtil.IV_BALL_RADIUS;
        Vector4 newBaseVector = new Vector4(ballPosOffsetVector.x, ballPosOffsetVector.y, ballPosOffsetVector.z, 1.0f);
        // The w component 1 marks a point; the base vector packs the image centre with _rotY in w.
        Shader.SetGlobalVector("_IVBallPos", newBaseVector);

        Vector4 newBasePosNRotY = new Vector4(_imageCenterPos.x, _imageCenterPos.y, _imageCenterPos.z, _rotY);
        Shader.SetGlobalVector("_IVBasePosNRotY", newBasePosNRotY);

        // Rotate the camera to look at both the ball and the ground.
        _shotCam.transform.parent.eulerAngles = Vector3.zero;
        _shotCam.transform.parent.position = ballPosOffsetVector;
        _shotCam.transform.localPosition = Vector3.zero;
        // SetCameraPos3 orients the camera from _dir before the base matrix is sent to the shader,
        // so the sphere matches the camera.
        IVUtil.SetCameraPos3(_shotCam.transform, _dir);

        IVUtil.UpdateBaseMatrixToShader(_shotCam);

        _360Renderer.gameObject.SetActive(true);
        _shotCam.gameObject.SetActive(true);
        _shotCube.gameObject.SetActive(false);
        _boundCam.gameObject.SetActive(false);
        _boundCube.gameObject.SetActive(false);

        if (_UICanvas.worldCamera == _boundCam)
            _UICanvas.worldCamera = _shotCam;  // 360일때 캔버스 슛캠 적용

        StartCoroutine(InitializeScene());
    }

    /// <summary>
    /// Finds and loads the landing-camera cubemap for a full shot. The search point comes from the
    /// helper using the centre line and the carry point. When nothing is found there, the height is
    /// raised by 10 up to five times (10..50). No image sets _skipBoundView; a load error ends
    /// quietly, and the camera work then never switches.
    /// </summary>
    IEnumerator SetupBoundCubmap(bool isOb)
    {
        Vector3 imageCenterPos = new Vector3();

        // 3. 1단계에서 계산된  점과 직전샷 BallPosition을 (1)비율로 내분하는 점을 구합니다. 
        Vector2 breakingPoint = IVSceneManager.Helper.FindBoundCameraPosition(_mapCenterPointarr, new Vector2(_carryPosition.x, _carryPosition.z), isOb);
        Vector3 inerDividedVector = new Vector3(breakingPoint.x, _ballPrefab.transform.position.y, breakingPoint.y);

        // 4. 3단계에서 얻은 위치기를 중앙으로한 이미지 데이터를 검색합니다.
        String boundImageUrl = IVSpotFinder.Instance.FindSpot(inerDividedVector, true, _courseNum[_holenum], ref imageCenterPos, true);

        if (boundImageUrl == null)
        {
            for (int i = 0; i < 5; i++)
            {
                inerDividedVector.y += 10;
                boundImageUrl = IVSpotFinder.Instance.FindSpot(inerDividedVector, true, _courseNum[_holenum], ref imageCenterPos, true); // return filename
                if (boundImageUrl != null)
                {
                    _bound_camera_position = imageCenterPos;
                    break;
                }
            }
        }
        else
            _bound_camera_position = imageCenterPos;

        if (string.IsNullOrEmpty(boundImageUrl))
        {
            _skipBoundView = true;
            yield break;
        }

        Debug.Log("[##]::Request Second-Cam Image(" + System.DateTime.Now.ToString("hh-mm-ss-fff") + ")");
        _cubemapImageController.GetImage(boundImageUrl);

        while (_cubemapImageController.State != IVCubemapImageController.ImageState.GetDone)
        {
            if (_cubemapImageController.State == IVCubemapImageController.ImageState.Error)
            {
                yield break;
            }
            yield return null;
        }

        _cubemapImageController.SetImage(_boundCubeRenderer);
    }

    /// <summary>
    /// Prepares the shot view for the current player: resets per-shot flags, places the cup, grid
    /// and flag shadow, grounds the ball, publishes hole and ball data, sets up minimap, trees and
    /// device, then waits for loading and the scoreboard before setting _shotReady.
    /// </summary>
    IEnumerator InitializeScene()
    {
        IVUtil._loadingProgressValue = 0.7f;

        _shotReady = false;
        _rotate_wait = true;
        _readyParticle.SetActive(false);
        _holeBoxCollider.enabled = false;
        _apexTriggerOnceCheck = true;
        _carryTriggerOnceCheck = true;
        _canShowCarryText = false;
        _concedeCol.gameObject.SetActive(false);

        GreenHoleSetting(_holecupRoot.gameObject, _holeBox, _holeCup);

        SetGrid(_grid, _currentPlayer.newballPos, _currentPlayer.targetPos, _localDir);
        SetFlagProjector();

        // 공 y좌표 수정
        RaycastHit floorInfo;
        // The ray starts 100 above and reaches 200, so ground within 100 below or above is found;
        // the ball then sits one radius above the hit.
        if (Physics.Raycast(_currentPlayer.newballPos + Vector3.up * 100f, Vector3.down, out floorInfo, 200f, IVUtil.FindLayerMask("Onemesh")))
        {
            _currentPlayer.ball.transform.position = floorInfo.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
            _readyUIBall.transform.position = _currentPlayer.ball.transform.position;
        }

        // Cubemap mode shows the UI ball; 360 mode shows the real ball.
        _readyUIBall.SetActive(_loadCubeTexture);
        _currentPlayer.ball.SetActive(!_loadCubeTexture); // 이전에 멀리건에 의해 세팅되었던 트레일 렌더러 삭제

        // 홀등록 수정
        RaycastHit groundInfo;
        // Hole height is taken relative to the ball, from the ground under the cup when the ray
        // hits and otherwise from the cup root.
        if (Physics.Raycast(_holecupRoot.transform.position + Vector3.up, Vector3.down, out groundInfo, 3f,
            IVUtil.FindLayerMask("Onemesh")))
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, IVUtil.GetHolecupHeight(groundInfo.point, _currentPlayer.ball.transform.position));
        }
        else
            IVUtil.SetGameData(IVGameData.GameDataEnum.Holecup_height, IVUtil.GetHolecupHeight(_holecupRoot.transform.position, _currentPlayer.ball.transform.position));

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleCupMaker, true);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_Setup, _currentPlayer.ball);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, IVFieldChecker.GetFieldMask(_currentPlayer.newballPos));
        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, _currentPlayer.yardage);

        Vector2 holeVector2 = new Vector2(_holecupRoot.transform.position.x, _holecupRoot.transform.position.z);
        Vector2 playerVector2 = new Vector2(_currentPlayer.ball.transform.position.x, _currentPlayer.ball.transform.position.z);

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapUI, (int)Minimap_state.MAX_MAX);
        //80 일때 민맵으로 변경됨
        
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapUI, (Vector2.Distance(holeVector2, playerVector2) <= 80)? (int)Minimap_state.MIN_MAX : (int)Minimap_state.MAX_MIN);

        _minimap.UpdateWindInfo();

        _ivTreeManager.CollectTreeData(_shotCam.transform, false);
        _ivTreeManager.SetupTree(0, _shotCam.transform);

        SetupDeviceObejct();

        {
            if (_isSceneLoaded == false)
            {
                IVUtil._loadingProgressValue = .8f;
            }
            else
                IVUtil._loadingProgressValue = 1f;
        }

        IVUtil.CameraCullingChange(false, _shotCam, _boundCam);
        yield return new WaitUntil(IVUtil.HasDoneLoading);

        if (_isSceneLoaded == false)
        {
            _isSceneLoaded = true;

            _shotCam.gameObject.SetActive(true);
        }

        // Without a BLE link (outside test mode) a popup is shown; accepting it sets up MQTT.
        if ((!DRANOFENConnector.Instance.IsBLEConnected) && (!IVConfig.TEST_MODE))
        {
            IVUtil.ShowBluetoothPopup(delegate (bool res)
            {
                if (res)
                   IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
            });
        }
        IVUtil.CloseWaitingPopup();

        // Shots stay disabled while the scoreboard is open.
        yield return new WaitUntil(() => _scoreBoard.gameObject.activeInHierarchy == false);

        _greenEdgeInfo.Set(_currentPlayer.newballPos, _currentPlayer.targetPos, _localDir);
        _shotReady = true;
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);

        if (_loadCubeTexture == false)
        {
            // In 360 mode, rotation stays locked until the side images are ready.
            yield return new WaitUntil(() => _360ImageController.State == IV360ImageController.ImageState.GetSideDone);
        }

        _rotate_wait = false;

        _camRotateFlag = false;
        _mulligan_flag = false;

        // The camera tilt lock is released two seconds after the view is ready.
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(2.0f);
        _camRotateReadyLock = false;
    }

    /// <summary>
    /// Plays one shot for the current player: hides ready visuals, saves a snapshot for mulligan,
    /// publishes launch data, corrects for the lie, applies the level bonus, simulates to plan the
    /// camera, starts the real physics shot and then monitors it.
    /// </summary>
    private void Shot(int playerNetID, Vector3 targetPos, float speed, float angle, float dir, float srate, float saxis, float sback, float sside)
    {
        if (_readyParticle.activeSelf)
            _readyParticle.SetActive(false);
        if (_readyUIBall.activeSelf)
            _readyUIBall.SetActive(false);
        if (!_currentPlayer.ball.activeSelf)
            _currentPlayer.ball.gameObject.SetActive(true);

        _shotReady = false;
        // The copy is taken before the shot count rises, so Undo brings back the count before this
        // shot.
        _previousPlayer.Copy(_currentPlayer);
        _currentPlayer.prev_ballPos = _currentPlayer.ball.transform.position;
        _currentPlayer.prev_targetPos = _currentPlayer.targetPos;

        _currentPlayer.shot += 1;
        _holeInCol.gameObject.SetActive(true);
        _device.SetActive(false);
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HoleCupMaker, false);

        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_rate, srate);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, saxis);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, sback);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sside);
        IVSoundHelper.PlayShotEffectSound(speed);

        float wind_speed = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);
        float wind_dir = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction);

        #region ShotPhase Correction

        int ballFieldMask = IVFieldChecker.GetFieldMask(_currentPlayer.ball.transform.position);

        // The lie reduces speed by a factor that falls as speed rises. Example in rough at speed
        // 60: (-0.000832 × 60 + 0.965684) × 60 ≈ 54.95, and spin rate and axis are scaled by 0.9.
        // Trees use 0.8, and a bunker within 50 m of the cup uses the strongest factor, 0.6.
        if (ballFieldMask == (byte)IVFieldChecker.MaskType.MT_ROUGH) // Rough
        {
            speed = (-0.000832f * speed + 0.965684f) * speed;
            srate = srate * .9f;
            saxis = saxis * .9f;
        }
        else if (ballFieldMask == (byte)IVFieldChecker.MaskType.MT_TREE) // Tree
        {
            speed = (-0.001698f * speed + 0.928130f) * speed;
            srate = srate * .8f;
            saxis = saxis * .8f;
        }
        else if (ballFieldMask == (byte)IVFieldChecker.MaskType.MT_BUNKER) // Bunker
        {
            if (Vector3.Distance(_holecup_pos, _currentPlayer.ball.transform.position) < 50.0f)
            {
                speed = (-0.002637f * speed + 0.821085f) * speed;
                srate = srate * .6f;
                saxis = saxis * .6f;
            }
            else
            {
                speed = (-0.001698f * speed + 0.928130f) * speed;
                srate = srate * .8f;
                saxis = saxis * .8f;
            }
        }
        #endregion

        #region Log

        Debug.Log(string.Format("[##]::Shot({0})\n > BallPosition: ({1}, {2}, {3})\n > TargetPos:({4},{5},{6}) \n > BallSpeed:{7}\n > LaunchAngle:{8}\n > LauchDirection:{9}\n > SpinRate:{10}\n > SpinAxis:{11}\n > WindSpeed:{12}\n > WindDirection:{13}\n > LocalDirection:{14}\n > IsPutting:{15}\n"
            , System.DateTime.Now.ToString("hh-mm-ss-fff")
            , _currentPlayer.prev_ballPos.x.ToString("N6"), _currentPlayer.prev_ballPos.y.ToString("N6"), _currentPlayer.prev_ballPos.z.ToString("N6")
            , _currentPlayer.targetPos.x.ToString("N6"), _currentPlayer.targetPos.y.ToString("N6"), _currentPlayer.targetPos.z.ToString("N6")
            , speed.ToString("N6"), angle.ToString("N6"), dir.ToString("N6"), srate.ToString("N6"), saxis.ToString("N6"), wind_speed.ToString("N6"), wind_dir.ToString("N6"), _localDir.ToString("N6")
            , _currentPlayer.isPutt));
        #endregion

        // Per-shot camera state is reset before the simulation fills it again.
        _skipBoundView = false;

        // Simulate fly-mode or puting-mode before shot
        _carryTime = 0.0f;
        _threashold = 0.0f;
        _apex_lerp.y = 9999;
        _ballMadeFirstBound = false;
        _ballHasStopMoving = false;

        _ballPositionList.Clear();

        Debug.Log("[##] Player Level : " + ((_currentPlayer.level == 0) ? "Rookie" : ((_currentPlayer.level == 1) ? "Amature" : "Pro")));
        Debug.Log("[##] Before bonus : speed " + speed + ", angle " + angle + ", dir " + dir + ", srate " + srate + ", saxis " + saxis + ", wspd " + wind_speed);

        // LevelBonus may change values by ref; both the simulation and the real shot use the
        // changed values.
        _currentPlayer.ivShot.LevelBonus(_currentPlayer.ball.GetComponent<Rigidbody>(), _currentPlayer.targetPos,
            ref speed, ref angle, ref dir, ref srate, ref saxis, ref wind_speed, _currentPlayer.isPutt, _currentPlayer.level);

        Debug.Log("[##] After bonus : speed " + speed + ", angle " + angle + ", dir " + dir + ", srate " + srate + ", saxis " + saxis + ", wspd " + wind_speed);

        if (_currentPlayer.isPutt)
        {
            _currentPlayer.ivShot._phy.sim_putt(_currentPlayer.ball.transform.position, _currentPlayer.targetPos, Time.fixedDeltaTime, speed, 0, dir, 0, 0, 0, 0, 0, _localDir, true);
            Debug.Log("[##]::Simulated(" + System.DateTime.Now.ToString("hh-mm-ss-fff") + ")");


            _carryTime = _currentPlayer.ivShot._phy._sim_time;
            _rollDistance = _currentPlayer.ivShot._phy.GetSimDistance();

            // Example: a simulated roll of 8 m switches views after 4 m, a 12 m roll after 5 m,
            // and a 4 m roll keeps the shot camera.
            _threashold = Mathf.Min(5, _rollDistance * 0.5f);

            _skipBoundView = _rollDistance < 5;
            if (_skipBoundView)
            {
                Debug.Log("볼 굴러가는 거리(" + _rollDistance.ToString("N1") + "m) < 5m // 카메라워크 X");
                _showDGC = false;
            }
            else
            {
                Debug.Log("볼 굴러가는 거리(" + _rollDistance.ToString("N1") + "m) > 5m // (" + _threashold.ToString("N1") + "m)부터 DGC카메라 워크");
                _showDGC = true;
                _cubemapImageController.SetDGC(_boundCubeRenderer);
            }
            if (!_replay)
                _lookatObjCoroutin = StartCoroutine(PuttingCamerawork(true));
        }
        else
        {
            _currentPlayer.ivShot._phy.sim_flight(_currentPlayer.ball.transform.position, _currentPlayer.targetPos, Time.fixedDeltaTime,
                        speed, angle, dir, srate, saxis, wind_speed, wind_dir, _localDir, 0, true);
            _apexPosition = _currentPlayer.ivShot._phy._sim_apex;
            // Step indices times the fixed step give seconds. Example: carry index 200 at 0.02 s
            // is 4 s, so the view switches after 2.6 s.
            _apexTime = _currentPlayer.ivShot._phy._sim_apex_index * Time.fixedDeltaTime;

            _carryPosition = _currentPlayer.ivShot._phy._sim_carry;
            _carryTime = _currentPlayer.ivShot._phy._sim_carry_index * Time.fixedDeltaTime;
            _threashold = _carryTime * 0.65f;

            Debug.Log(string.Format("[##]::Simulated({0})\n > CarryTime: {1}\n > TransitionTime: {2}",
                        System.DateTime.Now.ToString("hh-mm-ss-fff")
                        , _carryTime, _threashold));

            // _carryType is the field under the landing point.
            _carryType = IVFieldChecker.GetFieldMask(_carryPosition);

            DecisionCameraWork();

            if (!_replay)
                _lookatObjCoroutin = StartCoroutine(FlightCamerawork(true));
        }

        #region setting method

        _grid.gameObject.SetActive(false);

        // The real shot uses the same arguments as the simulation, so the planned camera timing
        // matches the ball.
        _currentPlayer.ivShot.Shot(_currentPlayer.ball.GetComponent<Rigidbody>(), _currentPlayer.targetPos, speed, angle, dir, srate, saxis, wind_speed, wind_dir, _localDir, _currentPlayer.isPutt, _currentPlayer.level);

        StartCoroutine(CheckShotDone());

        if (_coSoundPlayWhileBallFlight != null)
        {
            StopCoroutine(_coSoundPlayWhileBallFlight);
            _coSoundPlayWhileBallFlight = null;
        }
        _coSoundPlayWhileBallFlight = StartCoroutine(CoSoundPlayWhileBallFlight());

        // After_Shot carries 2 for a putt and 1 for a full shot.
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, (_currentPlayer.isPutt) ? 2 : 1); // after shot done
        #endregion
    }

    /// <summary>
    /// Picks the landing view for a flight by comparing the distance from landing to the green
    /// camera point with the distance from start to landing. Flights under 3 s use the green camera
    /// when landing nearer it, and otherwise no landing view. Longer flights use the green camera
    /// on a green landing or within 20 m outside bunkers, and otherwise load a bound image.
    /// Example: a 4 s carry landing 15 m from it on fairway, 150 m from the start, uses the green
    /// camera.
    /// </summary>
    private void DecisionCameraWork()
    {
        float c2C_DGC;
        c2C_DGC = (_carryPosition - _DGCPosition).magnitude;
        float c2C_Curr;
        c2C_Curr = (_currentPlayer.newballPos - _carryPosition).magnitude;

        int carryType;
        carryType = IVFieldChecker.GetFieldMask(_carryPosition);

        // 랜딩 카메라워크 연출 결정되는 코드
        if (_carryTime < 3.0f)
        {
            if (c2C_DGC < c2C_Curr)
            {
                _cubemapImageController.SetDGC(_boundCubeRenderer);
                Debug.Log("볼 비행시간 < 3초 // L2D(" + Mathf.RoundToInt(c2C_DGC) + "m) < S2L(" + Mathf.RoundToInt(c2C_Curr) + "m) // DGC 랜딩 카메라워크");
                _showDGC = true;
            }
            else
            {
                _skipBoundView = true;
                Debug.Log("볼 비행시간 < 3초 // L2D(" + Mathf.RoundToInt(c2C_DGC) + "m) > S2L(" + Mathf.RoundToInt(c2C_Curr) + "m) // 랜딩 카메라워크 X");
            }
        }
        else
        {
            if (c2C_DGC < c2C_Curr)
            {
                if (carryType == (byte)IVFieldChecker.MaskType.MT_GREEN || (c2C_DGC < 20 && carryType != (byte)IVFieldChecker.MaskType.MT_BUNKER))
                {
                    _cubemapImageController.SetDGC(_boundCubeRenderer);
                    _showDGC = true;
                }
                else
                {
                    StartCoroutine(SetupBoundCubmap(_obType));
                    _showDGC = false;
                }
            }
            else
            {
                StartCoroutine(SetupBoundCubmap(_obType));
                _showDGC = false;
            }
        }
    }

    /// <summary>
    /// Runs every fixed step until _moveCam is cleared. Before the time threshold, or when the
    /// landing view is skipped, the shot camera follows the ball in cubemap mode. After it, the
    /// landing view takes over once its image has been set.
    /// </summary>
    private IEnumerator FlightCamerawork(bool moveCamera)
    {
        _moveCam = moveCamera;
        float time = Time.time;
        bool once = false;
        while (_moveCam)
        {
            if (Time.time - time > _threashold && !_skipBoundView)
            {
                if ((_showDGC && _cubemapImageController.DGCState == IVCubemapImageController.ImageState.SetDone) || (!_showDGC && _cubemapImageController.State == IVCubemapImageController.ImageState.SetDone))
                {
                    ShowBoundView(ref once);
                }
                else if (!_showDGC && _bounceCount > 0 && _showDGC && ((int)_cubemapImageController.State < (int)IVCubemapImageController.ImageState.SetDone))
                {
                    _cubemapImageController.Cancle();
                    break;
                }
            }
            else
            {
                if (_loadCubeTexture)
                    ShowShotView();
            }
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }

    }

    /// <summary>
    /// Same as the flight loop but the threshold is the distance rolled from the start, and only
    /// the green camera image is used.
    /// </summary>
    private IEnumerator PuttingCamerawork(bool moveCamera)
    {
        _moveCam = moveCamera;
        bool once = false;

        while (_moveCam)
        {
            Vector3 currPos = _currentPlayer.ball.transform.position;

            if (Vector3.Distance(_currentPlayer.newballPos, currPos) > _threashold && (!_skipBoundView))
            {
                if (_showDGC && _cubemapImageController.DGCState == IVCubemapImageController.ImageState.SetDone)
                {
                    ShowBoundView(ref once);
                }

            }
            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }
    }

    /// <summary>
    /// Eases the landing camera toward the ball while the replay runs.
    /// </summary>
    private IEnumerator ReplayCamerawork()
    {
        Vector3 offset;

        while (_replay)
        {
            offset = (_currentPlayer.ball.transform.position - _boundCam.transform.position);

            _boundCam.transform.rotation = Quaternion.Lerp(_boundCam.transform.rotation, Quaternion.LookRotation(offset), Time.deltaTime * 5);

            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }
    }

    /// <summary>
    /// Turns the shot camera toward the ball at decay degrees per second. It does nothing for
    /// flights of 2 s or less that travel 5 m or more. When the apex is above the camera it waits
    /// while the ball is still below the camera before the apex and turns at 15; otherwise it waits
    /// for the apex.
    /// </summary>
    private void ShowShotView()
    {
        float decay = 30f;

        if (_carryTime <= 2.0f && _currentPlayer.ivShot._phy.GetSimDistance() >= 5.0f)
        {
            return;
        }

        if (_apexPosition.y > _shotCam.transform.position.y)
        {
            if (_currentPlayer.ball.transform.position.y <= _shotCam.transform.position.y
                        && _apexTriggerOnceCheck == true)
            {
                return;
            }

            decay = 15;
        }
        else
        {
            if (_apexTriggerOnceCheck == true)
            {
                return;
            }
        }

        Quaternion lookDirQuaternion = Quaternion.LookRotation(_currentPlayer.ball.transform.position - _shotCam.transform.position);

        _shotCam.transform.rotation = Quaternion.RotateTowards(_shotCam.transform.rotation, lookDirQuaternion, decay * Time.deltaTime);
    }

    /// <summary>
    /// The first call switches to the landing camera, places it with its cube at the chosen image
    /// centre, points it at the ball and marks once. Later calls update trees and ease the camera
    /// toward the ball.
    /// </summary>
    private void ShowBoundView(ref bool once)
    {
        if (!once)
        {
            _boundCube.gameObject.SetActive(true);
            _shotCube.gameObject.SetActive(false);
            _boundCam.gameObject.SetActive(true);
            _shotCam.gameObject.SetActive(false);
            _360Renderer.gameObject.SetActive(false);

            if (!_menuflag)  // UI 카메라 움직이는 조건으로 변경
                _UICanvas.worldCamera = _boundCam;

            _boundCam.transform.position = _showDGC ? _DGC_camera_position : _bound_camera_position;
            _boundCube.transform.position = _showDGC ? _DGC_camera_position : _bound_camera_position;
            _boundCam.transform.LookAt(_currentPlayer.ball.transform.position);
            _boundCube.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            _ivTreeManager.CollectTreeData(_boundCam.transform, false);

            CurrentActiveCamera = CameraType.Bound;
            once = true;
            return;
        }
        else
        {
            _ivTreeManager.SetupTree(0, _boundCam.transform);
        }

        if (_currentPlayer.isPutt)
        {
            Vector3 vectorFormBall = (_currentPlayer.ball.transform.position - _boundCam.transform.position);
            _boundCam.transform.rotation = Quaternion.Lerp(_boundCam.transform.rotation, Quaternion.LookRotation(vectorFormBall), Time.deltaTime * 5);
        }
        else
        {
            Vector3 vectorFormBall = (_currentPlayer.ball.transform.position - _boundCam.transform.position);
            _boundCam.transform.rotation = Quaternion.Lerp(_boundCam.transform.rotation, Quaternion.LookRotation(vectorFormBall), Time.deltaTime * 5);
        }
    }

    /// <summary>
    /// Every fixed step it reads the field under the ball, publishes distances and records apex and
    /// carry, until the ball stops, 20 s pass or the ball falls far below. It then applies the
    /// hazard, OB, missing-image and road rules, waits 3 s and starts the next turn.
    /// </summary>
    IEnumerator CheckShotDone()
    {
        bool _onceOB_IN = false;
        Vector3 _outOBPos = Vector3.zero;

        // One fixed step lets physics launch the ball before the start height is taken.
        yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;

        float yPosBeforeShot = _currentPlayer.ball.transform.position.y;
        float timer = 0f;
        bool isHasHazard = false;
        Vector3 _OBPos = Vector3.zero;
        int maskValue = 0;
        float distanceToHole;

        while (true)
        {
            #region FindFieldType
            int beforeHazard = maskValue;

            if (IVFieldChecker.IsHazard(_currentPlayer.ball.transform.position))
                maskValue = (byte)IVFieldChecker.MaskType.MT_HAZARD;
            else if (IVFieldChecker.IsOB(_currentPlayer.ball.transform.position))
                maskValue = (byte)IVFieldChecker.MaskType.MT_OB;
            else
                maskValue = IVFieldChecker.GetFieldMask(_currentPlayer.ball.transform.position);

            // Once the ball has been in a hazard, an OB reading straight after it is kept as
            // hazard. _OBPos records the first hazard point, and isHasHazard survives later OB
            // readings.
            if (beforeHazard == (byte)IVFieldChecker.MaskType.MT_HAZARD
                && maskValue == (byte)IVFieldChecker.MaskType.MT_OB)
                maskValue = (byte)IVFieldChecker.MaskType.MT_HAZARD;

            if (maskValue == (byte)IVFieldChecker.MaskType.MT_HAZARD)
            {
                isHasHazard = true;
                if (_OBPos == Vector3.zero)
                    _OBPos = _currentPlayer.ball.transform.position;
            }
            else if (maskValue != (byte)IVFieldChecker.MaskType.MT_OB)
            {
                isHasHazard = false;
            }
            #endregion

            IVUtil.SetGameData(IVGameData.GameDataEnum.Field_Layer, maskValue);

            float distance = Vector3.Distance(_currentPlayer.prev_ballPos, _currentPlayer.ball.transform.position);
            distanceToHole = IVUtil.Get2DDistance(_currentPlayer.ball.transform.position, _holecupRoot.transform.position);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, distance);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, distanceToHole);

            CalculateApex(ref yPosBeforeShot, ref _apexTriggerOnceCheck);
            CallculateCarry(ref _carryTriggerOnceCheck);

            timer += Time.deltaTime;
            // The fall-out test sums ball and cup heights; below -100 the shot ends.
            if (_currentPlayer.ivShot.HasBallStopped() || (timer > 20.0f) || (_currentPlayer.ball.transform.position.y + _holecupRoot.transform.position.y < -100f))
            {
                _currentPlayer.ivShot.rb.constraints = RigidbodyConstraints.FreezeAll;
                break;
            }

            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }

        #region setup ball stop vector value
        Debug.Log(string.Format("[##]::ShotDone\n" +
            " >PlayerID : {0}\n" +
            " > BallPosition: ({1}, {2}, {3})\n" +
            " > Has Image? {4}"
            , _currentPlayer.name
            , _currentPlayer.ball.transform.position.x.ToString("N6"), _currentPlayer.ball.transform.position.y.ToString("N6"), _currentPlayer.ball.transform.position.z.ToString("N6"), IVSpotFinder.Instance.GetValidPostionData(_currentPlayer.ball.transform.position)
        ));

        _currentPlayer.stopBallPos = _currentPlayer.ball.transform.position;

        // Run equals total distance minus carry, for full shots only.
        if (!_currentPlayer.isPutt)
            IVUtil.SetGameData(IVGameData.GameDataEnum.Run, IVUtil.GetGameData(IVGameData.GameDataEnum.Distance) - IVUtil.GetGameData(IVGameData.GameDataEnum.Carry)); // 실제 공이 굴러간 길이

        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, Mathf.Abs(distanceToHole));

        IVUtil.SetGameData(IVGameData.GameDataEnum.Etc_vector, _currentPlayer.ball.transform.position);
        #endregion

        _ballHasStopMoving = true;
        _bounceCount = 0;

        if (!_replay)
            _concedeCol.gameObject.SetActive(true);

        // Check if ball has stopped in OB or hole in hazard
        if (maskValue == (byte)IVFieldChecker.MaskType.MT_HAZARD || (maskValue == (byte)IVFieldChecker.MaskType.MT_OB && isHasHazard))
        {//Hazard
            Debug.Log(" Hazard ================ !!");
            _obText.text = "HAZARD";
            _obText.enabled = true;
            _currentPlayer.shot += 1;
            _currentPlayer.teeShot = false;

            if (!DoubleParProcess())
            {
                _moveCam = false;

                Vector3 balltemp = _OBPos;

                Debug.Log(" balltemp transform pos : " + balltemp);

                Vector3 pos = GetNearstEscapePosition(balltemp);

                Vector3 temp = new Vector3(pos.x - balltemp.x, 0, pos.z - balltemp.z);

                Vector3 dirPos = temp.normalized;
                pos.y = IVUtil.RayHeight;
                pos += dirPos;
                for (int i = 0; i < 100; i++)
                {
                    pos += dirPos;
                    if (!IVFieldChecker.IsOB(pos) && !IVFieldChecker.IsHazard(pos))
                    {
                        int fieldMask = IVFieldChecker.GetFieldMask(pos);
                        if (fieldMask != (byte)IVFieldChecker.MaskType.MT_TEE &&
                            fieldMask != (byte)IVFieldChecker.MaskType.MT_ROAD)
                        {
                            RaycastHit _dirOBInfo;
                            if (!Physics.Raycast(pos, Vector3.down, out _dirOBInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
                                break;

                            _currentPlayer.stopBallPos = _dirOBInfo.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
                            _currentPlayer.ball.SetActive(false);
                            break;
                        }
                    }
                }
            }
        }
        else if (maskValue == (byte)IVFieldChecker.MaskType.MT_OB)
        {//OB
            Debug.Log(" OB ================ !!");
            _currentPlayer.ivShot.rb.Sleep();
            _obText.text = "OB";
            _obText.enabled = true;
            _currentPlayer.shot += 1;
            if (!DoubleParProcess())
                BallOB();

        }
        else if (!IVSpotFinder.Instance.GetValidPostionData(_currentPlayer.stopBallPos))
        {
            _currentPlayer.ivShot.rb.Sleep();

            if (!IVFieldChecker.IsOB(_currentPlayer.stopBallPos))
            {
                Vector3 dirVector = (_currentPlayer.stopBallPos - _currentPlayer.prev_ballPos);
                Vector3 dirPos = dirVector.normalized;

                Vector3 temp = _currentPlayer.stopBallPos;

                RaycastHit hit;
                LayerMask layerMask = LayerMask.GetMask("Onemesh"); // 이 레이어마스크와 충돌하는 객체만 히트

                for (int i = 0; i < 10; i++)
                {
                    temp.x -= dirPos.x;
                    temp.y = IVUtil.RayHeight;
                    temp.z -= dirPos.z;

                    if (Physics.Raycast(temp, Vector3.down, out hit, Mathf.Infinity, layerMask))
                    {
                        temp = hit.point;

                        if (IVSpotFinder.Instance.GetValidPostionData(temp))
                        {
                            _onceOB_IN = true;
                            _outOBPos = temp + Vector3.up * IVUtil.IV_BALL_RADIUS;
                            break;
                        }
                    }
                }
            }
            else
            {
                Debug.Log(" OB ================ !! : " + _currentPlayer.stopBallPos);
                _obText.text = "OB";
                _obText.enabled = true;
                _currentPlayer.shot += 1;
                if (!DoubleParProcess())
                    BallOB();
            }
        }
        else
        {
            if (maskValue == (byte)IVFieldChecker.MaskType.MT_ROAD)
            {
                // Road relief aims at the centre-line point nearest (2·stop + hole + tee) / 4,
                // then walks from the stop point in steps of 2 units, up to 100 steps, until it
                // leaves the road and ground is hit. Example: stop x 0, hole x 100, tee x -20 aims
                // near x 20.
                float closestDistanceToHole = 99999f;
                float dis;
                int closestHoleIndex = 0;
                Vector2 stopBallPosTemp = new Vector2(_currentPlayer.stopBallPos.x, _currentPlayer.stopBallPos.z);
                Vector3 calcHole = (_currentPlayer.stopBallPos + _holecupRoot.transform.position) / 2; //공이 멈춘곳 과 홀 사이의 중간지점
                Vector3 calcTee = (_currentPlayer.stopBallPos + _pos_tee) / 2; //공이 멈춘곳 과 티 사이 중간지점
                Vector3 calcCenter = (calcHole + calcTee) / 2; // 공이 멈춘곳 과 (홀 사이의 중간지점 , 공이 멈춘곳 과 티 사이 중간지점) 의 사이 지점 

                for (int i = 0; i < _mapCenterPointarr.Length; i++) // 가장 가까운 점으로 이동
                {
                    dis = Vector2.Distance(_mapCenterPointarr[i], new Vector2(calcCenter.x, calcCenter.z));
                    if (closestDistanceToHole > dis)
                    {
                        closestDistanceToHole = dis;
                        closestHoleIndex = i;
                    }
                }

                Vector2 dirVector = (_mapCenterPointarr[closestHoleIndex] - new Vector2(stopBallPosTemp.x, stopBallPosTemp.y)).normalized;
                for (int i = 0; i < 100; i++)
                {
                    stopBallPosTemp.x += dirVector.x * 2;
                    stopBallPosTemp.y += dirVector.y * 2;
                    RaycastHit hitBallGreenpos;
                    float temp = IVUtil.RayHeight;
                    Vector3 pos = new Vector3(stopBallPosTemp.x, temp, stopBallPosTemp.y);
                    if(IVFieldChecker.GetFieldMask(pos) != (byte)IVFieldChecker.MaskType.MT_ROAD)
                    {
                        if (Physics.Raycast(pos, Vector3.down, out hitBallGreenpos, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
                        {
                            Vector3 pos2 = hitBallGreenpos.point;
                            pos2.y += IVUtil.IV_BALL_RADIUS;
                            _currentPlayer.stopBallPos = pos2;
                            break;
                        }
                    }
                }
            }

            Debug.Log(" Normal Shot ================ !!");

            // teeShot is cleared unless double par has already ended the hole.
            if (!DoubleParProcess())
                _currentPlayer.teeShot = false;
        }

        // The field sound is skipped when the score equals the hole's par, which is the value
        // DoubleParProcess sets.
        if (_currentPlayer.score != _curHolePar)
            StartCoroutine(FieldSoundPlay(maskValue));

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(3.0f); // 볼이 멈춘후 기다리는 시간

        if (_lookatObjCoroutin != null)
            StopCoroutine(_lookatObjCoroutin);

        // A point found by the missing-image search replaces the stop position only now, after the
        // wait.
        if (_onceOB_IN)
            _currentPlayer.stopBallPos = _outOBPos;

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);

        // A replay runs to the end before the next turn is prepared.
        if (_replay)
            yield return StartCoroutine(ReplayCoroutine());

        NextShotReady();
    }

    /// <summary>
    /// Plays the sound for the final lie after one second; mask values not listed play nothing.
    /// </summary>
    private IEnumerator FieldSoundPlay(int maskType)
    {
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(1.0f);

        switch (maskType)
        {
            case (byte)IVFieldChecker.MaskType.MT_FAIRWAY: //FairWay
                IVSoundHelper.PlayFairway();
                break;
            case (byte)IVFieldChecker.MaskType.MT_BUNKER: //Bunker
                IVSoundHelper.PlayBunker();
                break;
            case (byte)IVFieldChecker.MaskType.MT_ROUGH:
            case (byte)IVFieldChecker.MaskType.MT_TREE: // Rough
                IVSoundHelper.PlayRough();
                break;
            case (byte)IVFieldChecker.MaskType.MT_OB: // OB
                IVSoundHelper.PlayOb(2.0f);
                break;
            case (byte)IVFieldChecker.MaskType.MT_HAZARD: //Hazard
                IVSoundHelper.PlayHazard();
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Returns the escape pole nearest in 2D, or the input position when the tag search returns
    /// null.
    /// </summary>
    private Vector3 GetNearstEscapePosition(Vector3 position)
    {
        if (_hazardEscape == null || _hazardEscape[0] == null)
            _hazardEscape = GameObject.FindGameObjectsWithTag("Hazard_Escape");

        if (_hazardEscape == null)
        {
            Debug.LogError("Hazard Escape Poles are not Exist");
            return position;
        }

        float nearstDist = IVUtil.Get2DDistance(position, _hazardEscape[0].transform.position);
        Vector3 nearstPos = _hazardEscape[0].transform.position;

        for (int i = 1; i < _hazardEscape.Length; i++)
        {
            float dist = IVUtil.Get2DDistance(position, _hazardEscape[i].transform.position);

            if (nearstDist > dist)
            {
                nearstDist = dist;
                nearstPos = _hazardEscape[i].transform.position;
            }
        }

        return nearstPos;
    }

    /// <summary>
    /// Records carry once per shot after the first contact that is not a tree, as the straight 3D
    /// distance from the shot start. Putts record only the vector.
    /// </summary>
    private void CallculateCarry(ref bool carryTriggerOnceCheck)
    {
        if (_canShowCarryText && carryTriggerOnceCheck)
        {
            if(!_currentPlayer.isPutt)
                IVUtil.SetGameData(IVGameData.GameDataEnum.Carry, Vector3.Distance(_currentPlayer.prev_ballPos, _currentPlayer.ball.transform.position));

            IVUtil.SetGameData(IVGameData.GameDataEnum.Carry_vector, _currentPlayer.ball.transform.position);

            carryTriggerOnceCheck = false;
        }
    }

    /// <summary>
    /// Records the apex at the first step where the height drops below the previous step's height,
    /// so the first position after the peak is used. Example: heights 10, 12 and 11 record 11 minus
    /// the start height. The value is a height above the start, and full shots only.
    /// </summary>
    private void CalculateApex(ref float minBallPositionY, ref bool apexTriggerOnceCheck)
    {
        // if Before position y > current Pos y
        if (apexTriggerOnceCheck && minBallPositionY > _currentPlayer.ball.transform.position.y)
        {
            if(!_currentPlayer.isPutt)
                IVUtil.SetGameData(IVGameData.GameDataEnum.Apex, _currentPlayer.ball.transform.position.y - _currentPlayer.prev_ballPos.y);

            IVUtil.SetGameData(IVGameData.GameDataEnum.Apex_vector, _currentPlayer.ball.transform.position);
            minBallPositionY = 0;
            apexTriggerOnceCheck = false;
        }
        minBallPositionY = _currentPlayer.ball.transform.position.y;
    }

    /// <summary>
    /// When the shot count reaches 2 × par − 1 (7 on a par 4) the hole ends: the UI shows 2 × par
    /// shots, the score becomes par, and it returns true so callers skip their own handling.
    /// </summary>
    private bool DoubleParProcess()
    {
        // 더블파 일때 처리
        if (_currentPlayer.shot >= _curHolePar * 2 - 1 && !_currentPlayer.holeEnd)
        {
            _currentPlayer.holeEnd = true;
            _currentPlayer.teeShot = false;
            _currentPlayer.shot = _curHolePar * 2 - 1;
            IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.shot, _currentPlayer.shot + 1);

            _currentPlayer.score = _curHolePar;
            _currentPlayer.shot = _curHolePar * 2;
            IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.HoleOut, true);

            IVHoleInNoticeUI._holeInNoticeDelegate(_currentPlayer.score, false, true, false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Players still to tee off come first, nearest to the cup first; ties go to fewer shots, then
    /// lower score, then ComparePreviousHoleShot. After the tee shots, GetFarthestPlayer decides
    /// unless the putt relay keeps the current player.
    /// </summary>
    IVPlayerInfoSO GetNextPlayerInfo()
    {
        IVPlayerInfoSO nextPlayer;
        List<IVPlayerInfoSO> list = new List<IVPlayerInfoSO>();
        for (int i = 0; i < _playerInfo.Count; i++)
        {
            if (_playerInfo[i].teeShot == true)
                list.Add(_playerInfo[i]);
        }
        if (list.Count > 0)
        {
            list.Sort((x, y) =>
            {
                if (x.yardage > y.yardage)
                    return 1;
                else if (x.yardage < y.yardage)
                    return -1;
                else
                {
                    if (x.shot >= y.shot)
                    {
                        if (x.shot > y.shot)
                        {
                            return 1;
                        }
                        else
                        {
                            if (x.score >= y.score)
                            {
                                if (x.score > y.score)
                                    return 1;
                                else
                                    return ComparePreviousHoleShot(x, y) ? -1 : 1;
                            }
                            else
                                return -1;
                        }
                    }
                    else
                        return -1;
                }
            });
            nextPlayer = list[0];
        }
        else
        {
            // The relay starts once every unfinished player is on the green (isPutt). From then on
            // the current player putts until he holes out, then the farthest one continues.
            if (_puttRelay)
            {
                if (_currentPlayer.holeEnd == false)
                    nextPlayer = _currentPlayer;
                else
                    nextPlayer = GetFarthestPlayer();
            }
            else
            {
                _puttRelay = true;
                for (int i = 0; i < _playerInfo.Count; i++)
                {
                    if (_playerInfo[i].isPutt == false && _playerInfo[i].holeEnd == false)
                    {
                        _puttRelay = false;
                        break;
                    }
                }
                nextPlayer = GetFarthestPlayer();
            }
        }

        // The UI and the swing handedness switch to the chosen player.
        IVGameUI._gameUIDelegate(nextPlayer.id, IVGameUI.GameUIEnum.ChangePlayer, nextPlayer);
        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded(nextPlayer.hander);

        Debug.Log(string.Format("[##] NextPlayer is {0} / putt relay : {1}", nextPlayer.name, _puttRelay));
        return nextPlayer;
    }

    /// <summary>
    /// Orders unfinished players first, then those not yet on the green, then farthest first; ties
    /// go to lower score and then previous holes. It returns the first entry.
    /// </summary>
    IVPlayerInfoSO GetFarthestPlayer()
    {
        List<IVPlayerInfoSO> list = _playerInfo.ToList();
        list.Sort((x, y) =>
        {
            if (x.holeEnd == false && y.holeEnd == true)
                return -1;
            if (x.holeEnd == true && y.holeEnd == false)
                return 1;

            if (x.isPutt == false && y.isPutt == true)
                return -1;
            if (x.isPutt == true && y.isPutt == false)
                return 1;

            if (x.yardage > y.yardage)
                return -1;
            else if (x.yardage < y.yardage)
                return 1;
            else
            {
                if (x.score >= y.score)
                {
                    if (x.score > y.score)
                        return 1;
                    else
                        return ComparePreviousHoleShot(x, y) ? -1 : 1;
                }
                else
                    return -1;
            }
        });

        return list[0];
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    bool CheckAllPlayerHoleEnd()
    {
        for (int i = 0; i < _playerInfo.Count; i++)
        {
            if (!_playerInfo[i].holeEnd)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Aims the tray beside the ball: handedness 0 adds -90 degrees and any other value adds 90.
    /// The swing-stick setting 1 puts the child 1.8 to the side and other values 0.05, mirrored
    /// when handedness is 1.
    /// </summary>
    void SetupDeviceObejct()
    {
        float dir = _currentPlayer.hander == 0 ? -90f : 90f;
        _device.transform.eulerAngles = new Vector3(0, _dir + dir, 0);

        int dirVec = (_currentPlayer.hander == 1) ? -1 : 1;
        if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir) == 1)
            _device.transform.GetChild(0).localPosition = new Vector3(1.8f * dirVec, 0, -2.7f);
        else
            _device.transform.GetChild(0).localPosition = new Vector3(0.05f * dirVec, 0, -2.7f);

        _device.SetActive(_loadCubeTexture);
        _device.transform.position = _currentPlayer.ball.transform.position;
    }

    /// <summary>
    /// Walks back from the latest finished hole; the first hole where scores differ decides, lower
    /// wins. If all are equal, or on the first hole, the lower id wins.
    /// </summary>
    bool ComparePreviousHoleShot(IVPlayerInfoSO x, IVPlayerInfoSO y)
    {
        for (int i = _holenum - 1; i >= 0; i--)
        {
            if (x.scoreArray[i] < y.scoreArray[i])
                return true;
            else if (x.scoreArray[i] > y.scoreArray[i])
                return false;
        }
        return x.id < y.id;
    }

    /// <summary>
    /// Restores stop position, yardage and target from the snapshot taken before the shot, so the
    /// next shot is played again from there.
    /// </summary>
    private void BallOB()
    {
        StartCoroutine(FieldSoundPlay(15));
        _moveCam = false;
        _currentPlayer.stopBallPos = _previousPlayer.stopBallPos;
        _currentPlayer.yardage = _previousPlayer.yardage;
        _currentPlayer.targetPos = _previousPlayer.targetPos;

        _currentPlayer.ball.SetActive(false);
    }

    /// <summary>
    /// Within club distance plus 10, or when putting, it aims at the cup and keeps only the cup as
    /// centre line. Otherwise it loads the centre-line points and takes the point along that line
    /// at club distance. Errors are logged, E602 is raised and the old target is kept.
    /// </summary>
    private void SetupTargetPosition()
    {
        try
        {
            if (_currentPlayer.yardage <= _currentPlayer.GetClubDistance() + 10f || _currentPlayer.isPutt)
            {
                _currentPlayer.targetPos = _currentPlayer.newholePos;
                _mapCenterPointarr = new Vector2[1];
                _mapCenterPointarr[0] = new Vector2(_holecupRoot.transform.position.x, _holecupRoot.transform.position.z);
            }
            else
            {
                if (_mapCenterPoint == null || _mapCenterPointarr.Length == 1)// 코스가 바뀌었을 때 값 갱신 해주기, 맵 센터 값(_mapCenterPointarr)에 1개의 좌표만 들어가 있을 경우도 다시 값 넣어주게끔
                {
                    string key = _courseData.key;
                    // Example: key "AB" and course hole 7 give
                    // "/HoleAssetParent/AB07_centerpoint".
                    string targetPath = "/HoleAssetParent/" + key + _courseNum[_holenum].ToString("00") + "_centerpoint";
                    _mapCenterPoint = GameObject.Find(targetPath);
                    _mapCenterPointarr = new Vector2[_mapCenterPoint.transform.childCount];
                    for (int i = 0; i < _mapCenterPoint.transform.childCount; i++)
                    {
                        _mapCenterPointarr[i] = new Vector2(_mapCenterPoint.transform.GetChild(i).transform.position.x, _mapCenterPoint.transform.GetChild(i).transform.position.z);
                    }
                }

                if (_currentPlayer.newballPos == Vector3.zero)
                    _currentPlayer.newballPos = _currentPlayer.ball.transform.position;
                Vector2 pos_final = IVUtil.find_pos_from_line(new Vector2(_currentPlayer.newballPos.x, _currentPlayer.newballPos.z), _currentPlayer.GetClubDistance(IVClubData.currentClub), _mapCenterPointarr, _mapCenterPointarr.Length);
                // The target's height is 0; only x and z are used for aiming.
                _currentPlayer.targetPos = new Vector3(pos_final.x, 0, pos_final.y);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            _loadingErrorChannel?.RaiseEvent(IVErrorCode.E602);
        }
    }

    /// <summary>
    /// On the tee and beyond the first club's target distance the driver is used; putts get the
    /// putter; otherwise the club is chosen by yardage.
    /// </summary>
    private void SetupGolfClub()
    {
        if (_currentPlayer.teeShot && _currentPlayer.yardage > _currentPlayer.clubInfoList[0].targetDistance)
            IVClubData.currentClub = IVClubData.ClubType.driver;
        else if (_currentPlayer.isPutt)
            IVUtil.ChangeClub(IVClubData.ClubType.putter);
        else
            IVClubData.UpdateAutoChangeClub(_currentPlayer.yardage, _currentPlayer.clubInfoList);
    }
    #region grid
    /// <summary>
    /// Places the grid 5 m ahead along the aim (target direction turned by localDir), facing the
    /// ball. It is shown when the ball, or one of nine points at one-unit steps along that line,
    /// lies on green or cart path.
    /// </summary>
    void SetGrid(Grid2 grid, Vector3 ballPos, Vector3 targetPos, int localDir)
    {
        Vector3 boolPos;
        Vector3 vectorValue = (targetPos - ballPos).normalized;

        Vector3 dirVector = Quaternion.Euler(0, localDir, 0) * vectorValue;

        grid.Transform.position = ballPos + dirVector * 5.0f;
        grid.Transform.LookAt(ballPos);

        boolPos = ballPos;
        if (IVFieldChecker.GetFieldMask(boolPos) == (byte)IVFieldChecker.MaskType.MT_GREEN ||
           IVFieldChecker.GetFieldMask(boolPos) == (byte)IVFieldChecker.MaskType.MT_CARTPATH)
        {
            grid.gameObject.SetActive(true);
            grid.Draw();
            return;
        }
        for (int i = 0; i < 9; i++)
        {
            boolPos = boolPos + dirVector.normalized;

            if (IVFieldChecker.GetFieldMask(boolPos) == (byte)IVFieldChecker.MaskType.MT_GREEN || IVFieldChecker.GetFieldMask(boolPos) == (byte)IVFieldChecker.MaskType.MT_CARTPATH)
            {
                grid.gameObject.SetActive(true);
                grid.Draw();
                return;
            }
        }

        grid.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Allowed only after a shot in the current hole with no popup open; the popup's confirm calls
    /// Undo.
    /// </summary>
    public void UseMulligan()
    {
        if (_previousPlayer == null || _previousPlayer.isPlaying == false || _menuflag || _club_menuflag)
            return;

        _menuflag = true;
        IVUtil.ShowMulliganPopup(_previousPlayer, delegate (bool res)
        {
            if (res)
                Undo();
            _menuflag = false;
        });
    }
    #endregion Basic Game System Function

    #region Game End
    /// <summary>
    /// Stops MQTT, logs download totals, shows the winners for seven seconds, then hands over to
    /// the scoreboard.
    /// </summary>
    IEnumerator GameEnd()
    {
        IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);

        List<IVPlayerInfoSO> winners = new List<IVPlayerInfoSO>();

        GetWinners(ref winners);

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Game_End, true);

        SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogGameEnd(SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance.totalDownloadSize,
            _cubemapImageController.downloadSize, _cubemapImageController.downloadCount,
            _360ImageController.downloadSize, _360ImageController.downloadCount);

        _winnerUI.ShowWinnerUI(winners.ToArray());
        yield return new WaitForSeconds(7.0f);

        _winnerUI.HideWinnerUI();

        _scoreBoard.GameEnd();
    }

    /// <summary>
    /// Sorts by total shots ascending and returns every player tied with the first.
    /// </summary>
    private void GetWinners(ref List<IVPlayerInfoSO> winnerPlayers)
    {
        if (winnerPlayers == null)
            winnerPlayers = new List<IVPlayerInfoSO>();

        List<IVPlayerInfoSO> temp = _playerInfo.ToList();

        temp.Sort((x, y) =>
        {
            if (x.totalShot > y.totalShot)
            {
                return 1;
            }
            else
                return -1;
        });

        winnerPlayers.Add(temp[0]);
        for (int i = 1; i < temp.Count; i++)
        {
            if (winnerPlayers[0].totalShot == temp[i].totalShot)
                winnerPlayers.Add(temp[i]);
        }
    }
    #endregion

    #region Hole Setting
    /// <summary>
    /// Loads the hole assets named by the lowercase key and two-digit hole (key "AB", hole 7 gives
    /// "ab07"). When loading is done it grounds the cup, places each player on their tee and image
    /// spot, moves the cup by the green-speed rule, and calls back. The callback runs only if the
    /// hole info object is found.
    /// </summary>
    private void NewHoleSetup(Action<bool> onFinishedCallback)
    {
        char alphabet = IVGameSetting._course.Last();
        string key = _courseData.key;
        string asset;
        asset = key.ToLower() + _courseData.holeNum.ToString("00");

        StartCoroutine(IVAddressableAssetsManager.Instance.AddressableAssetsLoad(asset, delegate (bool callback)
        {
            if (null == _holeAssetParent)
            {
                _holeAssetParent = GameObject.Find("HoleAssetParent");
            }

            _mapCenterPoint = null;
            _mapCenterPointarr = null;

            _courseInfo[_holenum] = IVUtil.FindHoleStuff(_holeAssetParent, _courseData.holeNum, key, "_info");

            if (_courseInfo[_holenum])
            {
                _pos_tee = _courseInfo[_holenum].transform.Find("Tee").transform.Find("1").transform.position;
                _holecup_pos = _courseInfo[_holenum].transform.Find("Hole").transform.position;

                _ivTreeManager.DataReset();

                RaycastHit hitInfo;
                Ray downRay = new Ray(new Vector3() { x = _holecup_pos.x, y = IVUtil.RayHeight, z = _holecup_pos.z }, Vector3.down);
                if (Physics.Raycast(downRay, out hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
                    _holecup_pos = hitInfo.point;

                for (int i = 0; i < (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm); i++)
                {
                    // Each player's tee child is named by their tee setting plus 1, so setting 0
                    // uses tee "1".
                    _pos_tee = _courseInfo[_holenum].transform.Find("Tee").transform.Find(((int)IVUtil.GetGameSetting((IVGameSetting.GameSettingEnum)(65 + i)) + 1).ToString()).transform.position;
                    _pos_tee.y += IVUtil.RayHeight;

                    if (Physics.Raycast(new Ray(_pos_tee, Vector3.down), out hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
                    {
                        _pos_tee = hitInfo.point;
                        _pos_tee.y += IVUtil.IV_BALL_RADIUS;
                        _playerInfo[i].ball.transform.position = _pos_tee;

                        IVSpotFinder.Instance.FindSpot(_pos_tee, true, _courseNum[_holenum], ref _imageCenterPos, false);

                        _playerInfo[i].newballPos = _imageCenterPos;
                    }
                }

                float stimp = _stimp[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed)];
                // Failure raises E601 but setup continues with the cup as it is.
                if (!IVUtil.Green_hole_pos(_holecup_pos, 20, 20, stimp, ref _holecup_pos))
                    _loadingErrorChannel.RaiseEvent(IVErrorCode.E601);

                _moveHolePos = _holecup_pos;
                GreenHoleSetting(_holecupRoot.gameObject, _holeBox, _holeCup);

                onFinishedCallback(true);
            }
        }));
    }

    /// <summary>
    /// Moves the cup root to the hole, or to the current player's moved hole, drops it onto the
    /// mesh and remembers that surface's collider for the cup triggers.
    /// </summary>
    void GreenHoleSetting(GameObject holecupRoot, GameObject holeBox, GameObject holeCup)
    {
        holecupRoot.transform.position = _holecup_pos; //minimap용

        if (_currentPlayer != null &&  _currentPlayer.newholePos != _holecup_pos)
            holecupRoot.transform.position = _currentPlayer.newholePos;

        RaycastHit hitInfo;
        float rayHeight = IVUtil.RayHeight;

        if (Physics.Raycast(holecupRoot.transform.position + Vector3.up * rayHeight, Vector3.down, out hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
        {
            _greenGO = hitInfo.transform.gameObject;
            _greenCollider = _greenGO.GetComponent<MeshCollider>();
            holecupRoot.transform.position = hitInfo.point;
        }

        IVUtil.assignMat(holeBox, 0);
        IVUtil.adjustHoleCupCup(holeCup, -0.00125f);
    }
    #endregion

    #region Flag Projector 
    void SetFlagProjector()
    {
        if (_flagProjector != null && _directionalLight != null)
        {
            _directionalLightRotate = _directionalLight.gameObject.transform.rotation.eulerAngles;
            // Uses the light's yaw with the pitch fixed at 30, then puts the projector 0.1 up and
            // 4 back along its forward axis from the cup.
            _directionalLightRotate.x = 30;

            _flagProjector.transform.rotation = Quaternion.identity;
            _flagProjector.transform.Rotate(_directionalLightRotate, Space.World);
            _flagProjector.transform.Rotate(_directinalLightLocalRotate, Space.Self);
            _flagProjector.transform.position = _holecup_pos;
            _flagProjector.transform.localPosition = Vector3.up * 0.1f + _flagProjector.transform.forward * (-4);
            return;

        }
        Debug.LogError("Missing Reference Error: missing reference for Flag shadow projector or Directional light");
    }
    #endregion

    /// <summary>
    /// Display name of the selected course with "Golf Club" shortened to "GC", or "Map Name" when
    /// the course is not listed.
    /// </summary>
    public string GetMapName()
    {
        string ret = string.Empty;

        if (IVUtil._golfcourse_dic.TryGetValue(IVGameSetting._course, out IVUtil.GolfCourseInfo gcInfo))
        {
            if (gcInfo.golfcourse.Contains("Golf Club"))
            {
                ret = gcInfo.golfcourse.Replace("Golf Club" , "GC");
            }
            else
            {
                ret = gcInfo.golfcourse;
            }
        }
        else
        {
            ret = "Map Name";
        }

        return ret;
    }
    public void BallDirectionalButtonEvent(bool right)
    {
        // Right maps to step 1 and left to step 0; it is ignored while the view is not ready or is
        // rotating.
        if (_rotate_wait == false && _shotReady == true)
            StartCoroutine(ChangeBallDir((right == true) ? 1 : 0, delegate (int res) { }));
    }

    // Button Event Method
    public void ShootBallButtonEvent()
    {
        if (_menuflag || _club_menuflag)
            return;
        if (_shotReady == false)
            return;
        float speed = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        float angle = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        float srate = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        float dir = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);
        float saxis = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
        float sback = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin);
        float sside = (float)IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin);

        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }
        Shot(_currentPlayer.id, _currentPlayer.targetPos, speed, angle, dir, srate, saxis, sback, sside);
    }

    /// <summary>
    /// Same checks as the button for shots arriving as Shot game data.
    /// </summary>
    private void ShootBall(float speed, float angle, float dir, float srate, float saxis, float sback, float sside)
    {
        if (_menuflag || _club_menuflag)
            return;
        if (_shotReady == false)
            return;
        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }
        Shot(_currentPlayer.id, _currentPlayer.targetPos, speed, angle, dir, srate, saxis, sback, sside);
    }

    // change button event ( next player )
    public void ChangeButtonEvent()
    {
        ChangeHole();
    }

    public void ShowFieldMeshColor()
    {
        IVFieldChecker.FieldTest();
    }

    /// <summary>
    /// Takes the shooting player back to the snapshot from before their last shot: copies it into
    /// their list entry by id, puts the ball back, uses one mulligan, and rebuilds the view for the
    /// stored mode.
    /// </summary>
    public void Undo()
    {
        if (_previousPlayer == null || _previousPlayer.isPlaying == false)
            return;

        if (_currentPlayer.isPutt)
        {
            _currentPlayer.ball.SetActive(false);
        }

        _mulligan_flag = true;
        if (_camRotateFlag == true)
            _camRotateFlag = false;

        _previousPlayer.mulligan -= 1;
        _previousPlayer.useMulligan = true;

        _currentPlayer = _playerInfo[_previousPlayer.id];

        _currentPlayer.Copy(_previousPlayer);
        _currentPlayer.ball.transform.position = _currentPlayer.prev_ballPos;

        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.ChangePlayer, _currentPlayer);
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.HoleOut, _currentPlayer.holeEnd);
        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded(_currentPlayer.hander);
        SetupGolfClub();

        _greenEdgeInfo.Hide();

        if (_coTrySoundPlayForShotWaitTime == null)
            _coTrySoundPlayForShotWaitTime = StartCoroutine(CoTrySoundPlayForShotWaitTime());

        _loadCubeTexture = _currentPlayer.nextShotLoadCubemap;
        _imageCenterPos = _currentPlayer.newballPos;
        if (_loadCubeTexture)
            StartCoroutine(SetupShotCubemap());
        else
            StartCoroutine(Setup360Screen());
    }

    /// <summary>
    /// Counts contacts of the current ball. The first contact marks the first bound, and if the
    /// landing view was skipped it starts watching for the ball reaching the green.
    /// </summary>
    void BallHitTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        if (_currentPlayer.ball != ball)
            return;

        _bounceCount += 1;

        IVFieldChecker.MaskType mt = (IVFieldChecker.MaskType)IVFieldChecker.GetMaskFromRaycastHit(otherHitResult);

        if (mt != IVFieldChecker.MaskType.MT_LEAF && mt != IVFieldChecker.MaskType.MT_TREE)
            _canShowCarryText = true;

        if (_bounceCount == 1)
        {
            _ballMadeFirstBound = true;

            if (_skipBoundView)
                StartCoroutine(ShowDGCCheckCoroutine());
        }
    }

    /// <summary>
    /// Shot data starts a shot. Ready-zone status 0 dims the ready ball to alpha 0.3 and tilts the
    /// camera to ready; any other status restores alpha 1 and tilts back. Both are ignored while a
    /// popup or mulligan is active.
    /// </summary>
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Shot:
                IVGameData.ShotData shotData = (IVGameData.ShotData)value;
                ShootBall(shotData.speed, shotData.angle, shotData.dir, shotData.srate, shotData.saxis, shotData.backspin, shotData.sidespin);
                break;

            case IVGameData.GameDataEnum.Mqtt_ReadyZone:
                ReadyZoneData rzData = (ReadyZoneData)value;

                if(_menuflag == false && _club_menuflag == false && _mulligan_flag == false)
                {
                    Renderer tempReadyBallRender = _readyUIBall.GetComponent<Renderer>();
                    if (rzData.status == 0) // Stabblize ready position
                    {
                        Color readyUIBallAlpha = tempReadyBallRender.material.color;   // material.color를 사용하면 원본이 직접 수정됨
                        readyUIBallAlpha.a = 0.3f;          
                        tempReadyBallRender.material.color = readyUIBallAlpha;        // opacity값 변경시 변경된색상을 새로 injection해줌
                    
                        if (_loadCubeTexture == true && _camRotateFlag == false && _isReadyToCamera && !_camRotateReadyLock)
                        {
                            StartCoroutine(SetCameraPos(_shotCam.transform, false));
                        }
                    }
                    else // Not stable ready position
                    {
                        Color readyUIBallAlpha = tempReadyBallRender.material.color;   // material.color를 사용하면 원본이 직접 수정됨
                        readyUIBallAlpha.a = 1.0f;                                        
                        tempReadyBallRender.material.color = readyUIBallAlpha;        // opacity값 변경시 변경된색상을 새로 injection해줌

                        if ((_loadCubeTexture == true && _camRotateFlag == false && _isReadyToCamera == false && !_camRotateReadyLock))
                        {
                            StartCoroutine(SetCameraPos(_shotCam.transform, true));
                        }
                    }
                }
                break;

            case IVGameData.GameDataEnum.Mqtt_Ready:
                break;
        }
    }

    /// <summary>
    /// Below 1.8 speed the ball may fall in: the green collider is turned off and the cup box
    /// collider turned on.
    /// </summary>
    void HolecupEnter(Collider other)
    {
        if(other.gameObject == _currentPlayer.ball)
        {
            if(_currentPlayer.ball.GetComponent<Rigidbody>().velocity.magnitude < 1.8f)
            {
                _nearHole = true;
                _greenCollider.enabled = false;
                _holeBoxCollider.enabled = true;
            }
        }
    }

    void HolecupExit(Collider other)
    {
        if (other.gameObject == _currentPlayer.ball)
        {
            _greenCollider.enabled = true;
            _holeBoxCollider.enabled = false;
            _nearHole = false;
        }
    }

    /// <summary>
    /// Ends the current player's hole with score = shots − par (3 on a par 4 gives −1). A score
    /// under par starts a replay. The sound plays even during a replay, but nothing else does.
    /// </summary>
    void HoleInTrigger(Collider other)
    {
        IVSoundHelper.PlayHoleIn();

        if (_replay)
            return;

        _currentPlayer.holeEnd = true;
        _currentPlayer.score = _currentPlayer.shot - _curHolePar;
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.HoleOut, true);

        _replay = (_currentPlayer.score < 0 && !_replay);

        _concedeCol.gameObject.SetActive(false);

        #region AddEarnPoints
        // Only player 0 with a logged-in user earns: +1 gives 3, 0 gives 7, −1 gives 20, −2 or
        // better gives 50, and worse scores give nothing.
        if (VELSALIO.Model.Me.Instance.IsLogin && _currentPlayer.id == 0)
        {
            int earnPoint = 0;
            string eventName = string.Empty;
            if (_currentPlayer.score == 1)
            {
                earnPoint = 3;
                eventName = "Boggy";
            }
            else if (_currentPlayer.score == 0)
            {
                earnPoint = 7;
                eventName = "Par";
            }
            else if (_currentPlayer.score == -1)
            {
                earnPoint = 20;
                eventName = "Birdie";
            }
            else if (_currentPlayer.score <= -2)
            {
                earnPoint = 50;
                eventName = "Eagle";
            }

            if (earnPoint != 0)
            {
                VELSALIO.Model.Me.Instance.EarnPoint(eventName, earnPoint);
                _currentPlayer.earnPoints += earnPoint;
            }
        }

        #endregion

        IVHoleInNoticeUI._holeInNoticeDelegate(_currentPlayer.score, false, false, false);
    }

    /// <summary>
    /// Concedes a putt once the ball is within the concede distance, both values cut to
    /// millimetres. The conceded putt counts as a shot: par 4 after 3 shots becomes 4 shots, score
    /// 0. Reaching 2 × par sets the score to par.
    /// </summary>
    void ConcedeInTrigger(Collider other)
    {
        if (other.gameObject != _currentPlayer.ball)
            return;

        if (_replay) // holein으로 거꾸로 재생 되고있을 때, 버디존 진입시 return
            return;

        if (_currentPlayer.holeEnd)
            return;

        System.Double curDist = System.Math.Truncate((_holecupRoot.transform.position - _currentPlayer.ball.transform.position).magnitude * 1000) / 1000;
        System.Double concededist = System.Math.Truncate(_concedeDist * 1000) / 1000;
        if (curDist > concededist)
            return;

        bool dbParCheck = false;

        _currentPlayer.shot++;

        if (_currentPlayer.shot >= _curHolePar * 2)
        {
            dbParCheck = true;
            _currentPlayer.score = _curHolePar;
        }
        else { _currentPlayer.score = _currentPlayer.shot - _curHolePar; }

        _currentPlayer.holeEnd = true;
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.shot, _currentPlayer.shot);
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.HoleOut, true);
        IVHoleInNoticeUI._holeInNoticeDelegate(_currentPlayer.score, true, dbParCheck, false);

        _replay = (_currentPlayer.score < 0 && !_replay);
    }

    /// <summary>
    /// Ignored until the shot is ready and the tilt lock is released; a Select key-up is also
    /// ignored. Left and right step the aim once, or repeat while held (param 1). In a menu they
    /// move the UI selection instead.
    /// </summary>
    void OnIMEventDelegate(IVInputManager.Event EventID, System.Object param)
    {
        if (_shotReady == false)
            return;
        if (_camRotateReadyLock == true)
            return;
        if (EventID == IVInputManager.Event.Select)
        {
            if ((int)param == 1)    // KeyUP
                return;
        }

        switch (EventID)
        {
            case IVInputManager.Event.Power:    // QUIT
                IVUtil.CameraCullingChange(true, _shotCam, _boundCam);
                IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", delegate (GameObject ago, int req)
                {
                    // The selected UI object is read first so that choosing "No" can restore
                    // focus.
                    GameObject lastObj = EventSystem.current.currentSelectedGameObject;

                    if (req == 0)
                    {
                        IVSoundHelper.PlayMenuClick();
                        
                        IVUtil.SetSelectedGameObject(lastObj);
                        IVUtil.CameraCullingChange(false, _shotCam, _boundCam);
                        return;
                    }

                    IVSoundHelper.PlayMenuClick();
                    Application.Quit();
                });
                break;

            case IVInputManager.Event.Select:   // 입력키용  // clicked on a UI element
                if (EventSystem.current.currentSelectedGameObject != null)
                    ExecuteEvents.Execute<ISubmitHandler>(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
                break;

            case IVInputManager.Event.Up:
                IVUtil.UIMove(MoveDirection.Up);
                break;

            case IVInputManager.Event.Down:
                IVUtil.UIMove(MoveDirection.Down);
                break;

            case IVInputManager.Event.Right:
                if (_menuflag)
                {
                    IVUtil.UIMove(MoveDirection.Right);
                    break;
                }
                if ((int)param == 1)
                {
                    if (!_repeatInput)
                    {
                        _repeatInput = true;
                        StartCoroutine(RepeatInput(1));
                    }
                }
                else
                {
                    _repeatInput = false;
                    StartCoroutine(ChangeBallDir(1, delegate (int res) { }));
                }
                break;

            case IVInputManager.Event.Left:
                if (_menuflag)
                {
                    IVUtil.UIMove(MoveDirection.Left);
                    break;
                }
                if ((int)param == 1)
                {
                    if (!_repeatInput)
                    {
                        _repeatInput = true;
                        StartCoroutine(RepeatInput(0));
                    }
                }
                else
                {
                    _repeatInput = false;
                    StartCoroutine(ChangeBallDir(0, delegate (int res) { }));
                }
                break;

            case IVInputManager.Event.Menu:
                if (_menuflag || _club_menuflag)    // 메뉴중에는 패스
                    break;
                _menuflag = true;
                _uiCam.gameObject.SetActive(true);
                _UICanvas.worldCamera = _uiCam;
                if (_shotReady)
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
                IVUtil.ShowSettingInGamePopup(delegate () {
                    _uiCam.gameObject.SetActive(false);
                    _UICanvas.worldCamera = Camera.main;
                    _menuflag = false;
                    if (_shotReady)
                        IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                });
                break;

            case IVInputManager.Event.Back:
                if (_menuflag || _club_menuflag)    // 이미  메뉴 중일 때에만 불림
                    IVSoundHelper.PlayMenuClick();
                break;

            case IVInputManager.Event.Stat:     // 입력키용

                if (_menuflag || _club_menuflag) // 중복 입력 무시
                    break;
                _club_menuflag = true;
                IVUtil.ShowClubChangePopup(delegate () {
                    _currentPlayer.isPutt = (IVClubData.currentClub == IVClubData.ClubType.putter);
                    _club_menuflag = false; }, !_currentPlayer.teeShot);

                break;
            case IVInputManager.Event.ClubUp:
            case IVInputManager.Event.ClubDown:
                if (_menuflag || _club_menuflag) // 중복 입력 무시
                    break;
                _club_menuflag = true;
                IVUtil.ShowClubChangePopup(delegate () {
                    _currentPlayer.isPutt = (IVClubData.currentClub == IVClubData.ClubType.putter);
                    _club_menuflag = false; }, !_currentPlayer.teeShot);
                break;

            case IVInputManager.Event.Mulligan:
                UseMulligan();
                break;

            // 입력키여서 패스
            case IVInputManager.Event.Hint:
                break;

            // 입력키여서 패스
            case IVInputManager.Event.Mute:
                break;

            // 패스
            case IVInputManager.Event.Mobile:
                break;

            default:
                break;
        }
    }
    #region Replay
    /// <summary>
    /// Replays the hole-out shot from the landing camera: waits for the green camera image,
    /// switches views, then after one second moves the ball along the simulated path one fixed step
    /// at a time, waits three seconds and clears _replay.
    /// </summary>
    IEnumerator ReplayCoroutine()
    {
        _greenCollider.enabled = true;
        _holeBoxCollider.enabled = false;

        _obText.enabled = false;
        _currentPlayer.ball.transform.position = _currentPlayer.prev_ballPos;
        _currentPlayer.targetPos = _currentPlayer.prev_targetPos;
        _currentPlayer.ball.SetActive(false);

        _cubemapImageController.SetDGC(_boundCubeRenderer);
        _showDGC = true;

        while (_cubemapImageController.DGCState != IVCubemapImageController.ImageState.SetDone)
        {
            yield return null;
        }

        _boundCube.gameObject.SetActive(true);
        _shotCube.gameObject.SetActive(false);
        _boundCam.gameObject.SetActive(true);
        _shotCam.gameObject.SetActive(false);
        _360Renderer.gameObject.SetActive(false);

        _currentPlayer.ball.SetActive(true);

        if (!_menuflag)
            _UICanvas.worldCamera = _boundCam;


        _boundCam.transform.position = _showDGC ? _DGC_camera_position : _bound_camera_position;
        _boundCube.transform.position = _showDGC ? _DGC_camera_position : _bound_camera_position;
        _boundCam.transform.LookAt(_currentPlayer.ball.transform.position);
        _boundCube.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        _ivTreeManager.CollectTreeData(_boundCam.transform, false);

        StartCoroutine(ReplayCamerawork());

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);

        IVSoundHelper.PlayShotEffectSound((float)IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed));
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.Replay, (_currentPlayer.isPutt) ? 2 : 1);

        IV_Ball_Physics phy = _currentPlayer.ivShot._phy;

        int len = phy.get_ball_pos_length();
        for (int idx = 0; idx < len; idx++)
        {
            _currentPlayer.ball.transform.position = phy.get_ball_pos(idx * Time.fixedDeltaTime);

            yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;
        }

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(3f);
        _replay = false;
        IVGameUI._gameUIDelegate(_currentPlayer.id, IVGameUI.GameUIEnum.Replay, 0);
    }
    #endregion

    /// <summary>
    /// Steps the aim every 0.1 s plus the rotation time, for as long as the key is held.
    /// </summary>
    private IEnumerator RepeatInput(int num)
    {
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(ChangeBallDir(num, delegate (int res)
        {
            if (_repeatInput == true)
            {
                StartCoroutine(RepeatInput(num));
            }
        }));
    }

    /// <summary>
    /// In cubemap mode it turns the camera parent by one degree. In 360 mode it moves the aim by
    /// _dir_range and _rotY the other way; when _rotY reaches ±5 or ±6 it is reset to the other
    /// side and a new image is fetched, and an error popup undoes the step and retries. It then
    /// refreshes the grid, edge display, trees and wind.
    /// </summary>
    private IEnumerator ChangeBallDir(int num, System.Action<int> callback)
    {
        IVSoundHelper.PlayGameModeChangeDir();

        _rotate_wait = true;
        _device.transform.parent = _shotCam.transform;

        if (_loadCubeTexture) // Cubemap Mode
        {
            if (num == 0) // left mouse button ( dec ) -> view <-
            {
                _dir--;
                _localDir--;
                if (_dir < 0)
                    _dir = 359;
                if (_localDir < 0)
                    _localDir = 359;

                _shotCam.transform.parent.eulerAngles = new Vector3(_shotCam.transform.parent.eulerAngles.x,
                                                                    _shotCam.transform.parent.eulerAngles.y - 1,
                                                                    _shotCam.transform.parent.eulerAngles.z);
            }
            else // right mouse button ( inc ) -> view ->
            {
                _dir++;
                _localDir++;
                if (_dir > 359)
                    _dir = 0;
                if (_localDir > 359)
                    _localDir = 0;

                _shotCam.transform.parent.eulerAngles = new Vector3(_shotCam.transform.parent.eulerAngles.x,
                                                                    _shotCam.transform.parent.eulerAngles.y + 1,
                                                                    _shotCam.transform.parent.eulerAngles.z);
            }

            // Within club distance plus 10 the minimap draws no aim line.
            if (_currentPlayer.yardage <= _currentPlayer.GetClubDistance() + 10f)
            {
                IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapLineDraw, (int)LineDrawMode.OFF_LINE);
            }
            else
            {
                IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapLineDraw, (int)LineDrawMode.NORMAL_LINE);
            }
        }
        else // Sphere Mode
        {
            if (num == 0) // left mouse button ( dec ) -> view <-
            {
                _rotY = _rotY + 1;
                _dir = _dir - _dir_range;

                _localDir = _localDir - _dir_range;
                if (_dir < 0)
                    _dir = 359;
                if (_localDir < 0)
                    _localDir = 359;

                IVUtil.SetCameraPos3(_shotCam.transform, _dir);

                if (_rotY == 6)
                {
                    _rotY = -4;
                    _360ImageController.Rotate(false, _currentPlayer.ball.transform.position, _courseNum[_holenum], _dir, _rotY, _shotCam, _360Renderer);
                    while (_360ImageController.State != IV360ImageController.ImageState.SetDone)
                    {
                        if (_360ImageController.State == IV360ImageController.ImageState.Error)
                        {
                            IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate {
                                _rotate_wait = false;
                                _rotY = 5;
                                _dir = _dir + _dir_range;
                                _localDir = _localDir + _dir_range;
                                BallDirectionalButtonEvent(num == 1);
                                IVUtil.ShowWaitingPopup();
                            });
                            yield break;
                        }
                        yield return null;
                    }
                }
                else if (_rotY == 5)
                {
                    _rotY = -5;
                    _360ImageController.Rotate(false, _currentPlayer.ball.transform.position, _courseNum[_holenum], _dir, _rotY, _shotCam, _360Renderer);
                    while (_360ImageController.State != IV360ImageController.ImageState.SetDone)
                    {
                        if (_360ImageController.State == IV360ImageController.ImageState.Error)
                        {
                            IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate {
                                _rotY = 4;
                                _dir = _dir + _dir_range;
                                _localDir = _localDir + _dir_range;
                                _rotate_wait = false;
                                BallDirectionalButtonEvent(num == 1);
                                IVUtil.ShowWaitingPopup();
                            });
                            yield break;
                        }
                        yield return null;
                    }
                }
                else
                {
                    Debug.Log(" dir : " + _dir.ToString() + " // localdir : " + _localDir.ToString() + " // rotY : " + _rotY.ToString());

                    Vector3 ballPosVector = _currentPlayer.ball.transform.position;
                    Vector4 ballPosVector4 = new Vector4(ballPosVector.x, ballPosVector.y, ballPosVector.z, 1.0f);
                    Shader.SetGlobalVector("_IVBallPos", ballPosVector4);

                    Vector4 newBasePosNRotY = new Vector4(_imageCenterPos.x, _imageCenterPos.y, _imageCenterPos.z, _rotY);
                    Shader.SetGlobalVector("_IVBasePosNRotY", newBasePosNRotY);
                }
            }
            else // right mouse button ( inc ) -> view ->
            {
                _rotY = _rotY - 1;
                _dir = _dir + _dir_range;

                _localDir = _localDir + _dir_range;
                if (_dir > 359)
                    _dir = 0;
                if (_localDir > 359)
                    _localDir = 0;

                IVUtil.SetCameraPos3(_shotCam.transform, _dir);

                if (_rotY == -6)
                {
                    _rotY = 4;
                    _360ImageController.Rotate(true, _currentPlayer.ball.transform.position, _courseNum[_holenum], _dir, _rotY, _shotCam, _360Renderer);
                    while (_360ImageController.State != IV360ImageController.ImageState.SetDone)
                    {
                        if (_360ImageController.State == IV360ImageController.ImageState.Error)
                        {
                            IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate {
                                _rotY = -5;
                                _dir = _dir - _dir_range;
                                _localDir = _localDir - _dir_range;
                                _rotate_wait = false;
                                BallDirectionalButtonEvent(num == 1);
                                IVUtil.ShowWaitingPopup();
                            });
                            yield break;
                        }
                        yield return null;
                    }
                }
                else if (_rotY == -5)
                {
                    _rotY = 5;
                    _360ImageController.Rotate(true, _currentPlayer.ball.transform.position, _courseNum[_holenum], _dir, _rotY, _shotCam, _360Renderer);
                    while (_360ImageController.State != IV360ImageController.ImageState.SetDone)
                    {
                        if (_360ImageController.State == IV360ImageController.ImageState.Error)
                        {
                            IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _360ImageController.ErrorCode, delegate {
                                _rotY = -4;
                                _dir = _dir - _dir_range;
                                _localDir = _localDir - _dir_range;
                                _rotate_wait = false;
                                BallDirectionalButtonEvent(num == 1);
                                IVUtil.ShowWaitingPopup();
                            });
                            yield break;
                        }
                        yield return null;
                    }
                }
                else
                {
                    Vector3 ballPosVector = _currentPlayer.ball.transform.position;
                    Vector4 ballPosVector4 = new Vector4(ballPosVector.x, ballPosVector.y, ballPosVector.z, 1.0f);
                    Shader.SetGlobalVector("_IVBallPos", ballPosVector4);

                    Vector4 newBasePosNRotY = new Vector4(_imageCenterPos.x, _imageCenterPos.y, _imageCenterPos.z, _rotY);
                    Shader.SetGlobalVector("_IVBasePosNRotY", newBasePosNRotY);
                }
                Debug.Log(" dir : " + _dir.ToString() + " // localdir : " + _localDir.ToString() + " // rotY : " + _rotY.ToString());
            }

            float distanceToHole = IVUtil.Get2DDistance(_holecupRoot.transform.position, _currentPlayer.ball.transform.position);

            //80 일때 민맵으로 변경됨
            if (distanceToHole > 80)
            {
                IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapUI, (int)Minimap_state.MAX_MIN);
            }
            else
            {
                IVGameData._gameDataDelegate(IVGameData.GameDataEnum.MinimapUI, (int)Minimap_state.MIN_MAX);
            }
        }
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 0);

        if (_shotReady)
            SetGrid(_grid, _currentPlayer.ball.transform.position, _currentPlayer.targetPos, _localDir);

        _greenEdgeInfo.Set(_currentPlayer.ball.transform.position, _currentPlayer.targetPos, _localDir);

        IVUtil.CloseWaitingPopup();

        _rotate_wait = false;

        // The tray is attached back to this object's parent so it stays put when the camera turns.
        _device.transform.parent = this.transform.parent;

        _ivTreeManager.SetupTree(0, _shotCam.transform);

        _minimap.UpdateWindInfo();
        callback(0);

        yield return null;
    }

    /// <summary>
    /// Tilts the shot camera's child between 80 and 0 degrees in 15 steps of 80/15 ≈ 5.33 degrees,
    /// about 0.01 s apart. Going ready waits 1.5 s after the ready UI and hides the particle; going
    /// back shows it. It returns early if the camera is already in the requested pose.
    /// </summary>
    public IEnumerator SetCameraPos(Transform camTrans, bool ready)
    {
        _camRotateFlag = true;
        _mulliganBtn.SetActive(false);
        _greenEdgeInfo.Hide();

        float timer = 15f;
        float _rotEachOver = 80f / timer;

        if (ready && _camRotateFlag == true)    // not ready -> ready
        {
            if (_isReadyToCamera == true)
            {
                _camRotateFlag = false;
                yield break;
            }
            IVUtil.SetGameData(IVGameData.GameDataEnum.SetReadyUI, 0);
            yield return new WaitForSeconds(1.5f);
            _readyParticle.SetActive(false);
            for (int i = 0; i < timer; i++)
            {
                if (camTrans.localEulerAngles.x <= 0f)
                    camTrans.localEulerAngles = new Vector3(0f, 0f, 0f);
                else
                    camTrans.localEulerAngles = new Vector3((camTrans.localEulerAngles.x - _rotEachOver), 0f, 0f);
                yield return new WaitForSeconds(0.01f);
            }
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 0);
            _isReadyToCamera = true;

            // ball의 회전값을 0으로 초기화한다.
            _currentPlayer.ball.transform.eulerAngles = Vector3.zero;
        }
        else if (ready == false && _camRotateFlag == true)  // ready -> not ready
        {
            if (_isReadyToCamera == false)
            {
                _camRotateFlag = false;
                yield break;
            }
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 1);
            for (int i = 0; i < timer; i++)
            {
                if (camTrans.localEulerAngles.x >= 80f)
                    camTrans.localEulerAngles = new Vector3(80f, 0f, 0f);
                else
                    camTrans.localEulerAngles = new Vector3((camTrans.localEulerAngles.x + _rotEachOver), 0f, 0f);
                yield return new WaitForSeconds(0.01f);
            }
            _readyParticle.SetActive(true);
            _isReadyToCamera = false;
            camTrans.localEulerAngles = new Vector3(80f, 0f, 0f);
        }
        _camRotateFlag = false;

        _mulliganBtn.SetActive(true);
        _greenEdgeInfo.Set(_currentPlayer.newballPos, _currentPlayer.targetPos, _localDir);
    }

    /// <summary>
    /// Requests the green camera image at a spot 3 m past the cup along the tee-to-cup line,
    /// keeping its centre as the camera position; an error popup retries it.
    /// </summary>
    IEnumerator ReadyDGC()
    {
        Vector3 dirVector = (_holecupRoot.transform.position - _pos_tee).normalized;
        _DGCPosition = _holecup_pos + (dirVector * 3);      // 사진찍을 위치
        Vector3 setCenterPos = new Vector3();
        String DGCUrl = IVSpotFinder.Instance.FindSpot(_DGCPosition, true, _courseNum[_holenum], ref setCenterPos, false);

        if (!string.IsNullOrEmpty(DGCUrl))
            _DGC_camera_position = setCenterPos;
        else
            Debug.LogError("DGC URL ERROR : " + DGCUrl);

        _cubemapImageController.GetDGC(DGCUrl);
        while (_cubemapImageController.DGCState != IVCubemapImageController.ImageState.GetDone)
        {
            if (_cubemapImageController.DGCState == IVCubemapImageController.ImageState.Error)
            {
                IVUtil.ShowErrorPopup("Error.Server.Response.Title", "Error.Server.Response.Content", _cubemapImageController.ErrorCode, delegate
                {
                    StartCoroutine(ReadyDGC());
                    IVUtil.ShowWaitingPopup();
                });

                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each frame until the ball stops, the green camera view is enabled as soon as the ball is on
    /// the green.
    /// </summary>
    IEnumerator ShowDGCCheckCoroutine()
    {
        while (!_ballHasStopMoving)
        {
            if (IVFieldChecker.GetFieldMask(_currentPlayer.ball.transform.position) == (byte)IVFieldChecker.MaskType.MT_GREEN)
            {
                _skipBoundView = false;
                _showDGC = true;
                _cubemapImageController.SetDGC(_boundCubeRenderer);
                yield break;
            }
            yield return IVUtil.YieldInstructionCache.WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Throws when the current ball is missing instead of returning a position.
    /// </summary>
    public override Vector3 GetActiveBallPosition()
    {
        if (_currentPlayer.ball == null)
            throw new Exception("_myInfo.ball has not been set. (_myInfo.ball == null)");
        return _currentPlayer.ball.transform.position;
    }

    /// <summary>
    /// Sets up the entries for the configured number of players, destroys the unused balls up to
    /// four and removes their entries. Two players destroy balls 2 and 3 and remove two entries,
    /// then a fresh snapshot instance is created.
    /// </summary>
    private void InitializePalyerInfo()
    {
        for (int i = 0; i < (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm); i++)
        {
            _playerInfo[i].Reset();
            _playerInfo[i].ball = _balls[i].gameObject;
            _balls[i].SetCameras(_shotCam, _boundCam);
            _playerInfo[i].ball.GetComponent<MeshRenderer>().material.color = _playerInfo[i].color;
            _playerInfo[i].ball.transform.parent = null;
            _playerInfo[i].ball.name = "Ball_" + _playerInfo[i].nickName;
            _playerInfo[i].ball.tag = "Ball";
            _playerInfo[i].ball.layer = IVUtil.FindLayerIndex("Ball");
            _balls[i].SetTrailRendererColor(_playerInfo[i].color);
            _playerInfo[i].ivShot = _playerInfo[i].ball.GetComponent<IVShot>();
            _playerInfo[i].isPlaying = true;
            _playerInfo[i].scoreArray = new int[_number_of_holes];

            IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.name, _playerInfo[i].nickName);
            IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.shot, _playerInfo[i].shot + 1);
            IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.HoleOut, false);
            IVGameUI._gameUIDelegate(_playerInfo[i].id, IVGameUI.GameUIEnum.Ball, _playerInfo[i].ball);

            _playerInfo[i].ball.SetActive(false);
        }
        for (int i = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm); i < 4; i++)
            Destroy(_balls[i].gameObject);
        _playerInfo.RemoveRange((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm), 4 - (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm));

        _previousPlayer = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
    }

    /// <summary>
    /// Test helper: puts the ball 2 units off the cup in x and z and plays on from there.
    /// </summary>
    private void GoToSameGreen()
    {
        Vector3 randomPosition = new Vector3(_holecup_pos.x + 2, _holecup_pos.y, _holecup_pos.z + 2);

        _currentPlayer.stopBallPos = randomPosition;
        _currentPlayer.targetPos = _holecup_pos;
        _currentPlayer.teeShot = false;
        _currentPlayer.isPlaying = true;
        _greenEdgeInfo.Hide();

        NextShotReady();
    }
    /// <summary>
    /// Test helper: picks random points within ±10 of the cup until one lies on green or cart path,
    /// grounds it from above, and plays on from there.
    /// </summary>
    private void GotoGreen()
    {
        Vector3 randomPosition;
        RaycastHit hitInfo;

        do
        {
            float x = UnityEngine.Random.Range(-10f, 10f);
            float z = UnityEngine.Random.Range(-10f, 10f);
            
            randomPosition = new Vector3(_holecup_pos.x + x, _holecup_pos.y, _holecup_pos.z + z);
        }
        while (IVFieldChecker.GetFieldMask(randomPosition) != (byte)IVFieldChecker.MaskType.MT_GREEN &&
                IVFieldChecker.GetFieldMask(randomPosition) != (byte)IVFieldChecker.MaskType.MT_CARTPATH);

        randomPosition.y = 10000f;
        if (Physics.Raycast(randomPosition, Vector3.down, out hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
        {
            randomPosition.y = hitInfo.point.y + 0.0215f;
        }


        _currentPlayer.stopBallPos = randomPosition;
        _currentPlayer.targetPos = _holecup_pos;
        _currentPlayer.teeShot = false;
        _currentPlayer.isPlaying = true;
        _greenEdgeInfo.Hide();

        NextShotReady();
    }

    /// <summary>
    /// Guests pay nothing. Device credits cover every player when there are enough. A smaller
    /// non-zero balance is used up and the rest comes from the user, so 3 players with 1 device
    /// credit use 1 device credit and 2 user credits. A zero device balance charges the user for
    /// all. Balances change only in the API callbacks.
    /// </summary>
    private void SpendCredit()
    {
        if (!VELSALIO.Model.Me.Instance.Guest)
        {
            if (VELSALIO.Model.Me.Instance.Device_CreditBalance >= _playerInfo.Count)
            {
                VELSALIO.Web.Api.UseCredit("PlayGame", "Device", _playerInfo.Count.ToString(), VELSALIO.Model.Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER, ((VELSALIO.Web.Api.Response res) => {
                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogCreditChanged(VELSALIO.Model.Me.Instance.Device_CreditBalance, VELSALIO.Model.Me.Instance.Device_CreditBalance - _playerInfo.Count, string.Format("Play a hole in {0} player", _playerInfo.Count), true);
                    VELSALIO.Model.Me.Instance.Device_CreditBalance = VELSALIO.Model.Me.Instance.Device_CreditBalance - _playerInfo.Count;
                }));
            }
            else if (VELSALIO.Model.Me.Instance.Device_CreditBalance < _playerInfo.Count && VELSALIO.Model.Me.Instance.Device_CreditBalance != 0)
            {
                int temp = _playerInfo.Count - VELSALIO.Model.Me.Instance.Device_CreditBalance;
                VELSALIO.Web.Api.UseCredit("PlayGame", "Device", VELSALIO.Model.Me.Instance.Device_CreditBalance.ToString(), VELSALIO.Model.Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER, ((VELSALIO.Web.Api.Response res) => {
                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogCreditChanged(VELSALIO.Model.Me.Instance.Device_CreditBalance, 0, string.Format("Play a hole in {0} player", _playerInfo.Count), true);
                    VELSALIO.Model.Me.Instance.Device_CreditBalance = 0;

                    VELSALIO.Web.Api.UseCredit("PlayGame", "User", temp.ToString(), VELSALIO.Model.Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER, ((VELSALIO.Web.Api.Response a) =>
                    {
                        SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogCreditChanged(VELSALIO.Model.Me.Instance.CreditBalance, VELSALIO.Model.Me.Instance.CreditBalance - temp, string.Format("Play a hole in {0} player", _playerInfo.Count), false);
                        VELSALIO.Model.Me.Instance.CreditBalance = VELSALIO.Model.Me.Instance.CreditBalance - temp;
                    }));
                }));
            }
            else
            {
                VELSALIO.Web.Api.UseCredit("PlayGame", "User", _playerInfo.Count.ToString(), VELSALIO.Model.Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER, ((VELSALIO.Web.Api.Response res) => {
                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogCreditChanged(VELSALIO.Model.Me.Instance.CreditBalance, VELSALIO.Model.Me.Instance.CreditBalance - _playerInfo.Count, string.Format("Play a hole in {0} player", _playerInfo.Count), false);
                    VELSALIO.Model.Me.Instance.CreditBalance = VELSALIO.Model.Me.Instance.CreditBalance - _playerInfo.Count;
                }));
            }
        }
    }

    private IEnumerator CoTrySoundPlayForShotWaitTime()
    {
        yield return IVSoundHelper.CoTrySoundPlayForShotWaitTime(_currentPlayer.ivShot);
    }

    /// <summary>
    /// Loops for the life of the object; each frame it skips when there is no valid player,
    /// otherwise it waits on the flight sound routine with both cameras.
    /// </summary>
    private IEnumerator CoSoundPlayWhileBallFlight()
    {
        Camera ballCam = _shotCam.GetComponent<Camera>();
        Camera boundCam = _boundCam.GetComponent<Camera>();

        while (true)
        {
            yield return null;
            if (_currentPlayer == null)
                continue;
            if (_currentPlayer.id < 0)
                continue;
            yield return IVSoundHelper.CoSoundPlayWhileBallFlight(_currentPlayer.ivShot, new Camera[] { ballCam, boundCam }, _currentPlayer.ball);
        }
    }
}
