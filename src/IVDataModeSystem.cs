/*
 * Runs a golf data-mode screen. It binds UI children by enum name, listens to the shared
 * IVGameData and IVInputManager delegates, and turns shot, club and live ball data into gauges and
 * flight traces. Start binds the UI, derives the letterbox scale Offset, builds an
 * IVDataModeShotSimulator and the arc centres, then runs InitBefore, the InitScene coroutine and
 * InitAfter in that order. Each RealtimeBallPos sample is scaled into top- and side-view screen
 * points and appended to Vectrosity lines kept per shot in dictionaries. A SetClubData event after
 * a Shot draws each angle as a rotated line, a filled sector and a red arc, then raises Shot_Done,
 * which draws the side-error line. Binding must finish before any GetObject or GetText call.
 */
#define IV_DEBUG_ON
using System;
using System.Collections;
using System.Collections.Generic;
using ClubData = IVGameData.ClubData;
using ShotData = IVGameData.ShotData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using Vectrosity;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// All screen state lives in this class. Subclasses can change behaviour through the virtual hooks:
/// InitBefore, InitScene, InitUI, SelectClub, the Rotate* methods, DrawTopViewSideError,
/// DrawSideViewTargetDistanceRedFocus and ClearViewObjects.
/// </summary>
public class IVDataModeSystem : MonoBehaviour
{
	#region UI Variables

	private GameObject _topViewGolfBall; 
	private GameObject _sideViewGolfBall; 
	private GameObject _sideSpinArrow; 
	private GameObject _backSpinArrow;
	
	public TMP_Text _angleTitle;
	public TMP_Text _directionTitle;
	public TMP_Text _sideSpinTitle;
	public TMP_Text _backSpinTitle;
	public TMP_Text _sideErrorTitle;

	public TMP_Text _menuText;

	private LineRenderer _topViewLineRenderer;
	private LineRenderer _sideViewLineRenderer;

	private GameObject _point;

	private int _bounceCount = 0;

	/// <summary>
	/// Canvas size in reference units, read once in Start. DrawTopLine and DrawSideLine use half of
	/// it, scaled by Offset, as the screen-space centre.
	/// </summary>
	protected Vector2 _canvasSizeDelta;

	/// <summary>
	/// Filled by Bind with one array per bound component type. Each slot's index equals the enum
	/// value whose name was looked up. A type can be bound only once, because Dictionary.Add throws
	/// on a repeated key.
	/// </summary>
	protected Dictionary<Type, UnityEngine.Object[]> _objects = new Dictionary<Type, UnityEngine.Object[]>();

	/// <summary>
	/// Per-axis scale from canvas units to screen pixels, computed once in Start. Screen-space
	/// trace points, arc centres, arc radii and the line width are multiplied by it.
	/// </summary>
	public Vector2 Offset { get; private set; }

	protected IVDataModeShotSimulator DataModeShotSimulator;
	/// <summary>
	/// Together with the meter-per-line values, these set the vertical scale of each view. The top
	/// view uses 350/(12*5) ≈ 5.83 per unit of ball z, and the side view uses 300/(9.3*5) ≈ 6.45
	/// per unit of ball height.
	/// </summary>
	protected int TopViewHeightDivideByCount = 12;
	protected float TopViewMeterPerOneLine = 5;
	protected float SideViewHeightDivideByCount = 9.3f;
	protected float SideViewMeterPerOneLine = 5f;

	private GameObject _arcVectorCanvas;
	private Vector3 _topViewOriginArrowPos;
	/// <summary>
	/// Set to (150,0,0) in Start. DrawDirectionLine and DrawAngleLine rotate these by the shot
	/// angle to slide the golf ball graphics sideways.
	/// </summary>
	private Vector3 _topViewOriginGolfBallPos = Vector3.zero;
	private Vector3 _sideViewOriginGolfBallPos = Vector3.zero;
	private Vector3 _sideViewOriginArrowPos;
	private float _lineWidth = 2;

	#endregion

	/// <summary>
	/// Indexes clubValueInvalid; that array's length is the member count.
	/// </summary>
	private enum EClubAngleKind
	{
		Direction = 0,
		IntoOut = 1,
		FaceOpened = 2,
		Angle = 3,
		DynamicLoft = 4,
		Descending = 5,
	}

	/// <summary>
	/// Each name must match a child object name that Bind can find. Each value is the slot index,
	/// so members must stay numbered 0..n-1 in order.
	/// </summary>
	protected enum GameObjects
	{
		Canvas = 0,
		Bg = 1,
		DrivingRangeDataModeSystem = 2,
		Ball = 3,
		Setting = 4,
		Point = 5,
		TopViewBaseXLine = 6,
		SideViewBaseXLine = 7,
		TopViewDistanceFrame = 8,
		SideViewDriverFrame = 9,
		SideViewDistanceFrame = 10,
		DirectionCircularSector = 11,
		DirectionLine = 12,
		DirectionInfo = 13,
		AngleCircularSector = 14,
		AngleLine = 15,
		AngleInfo = 16,
		SideSpinInfo = 17,
		SideSpinRedArrow = 18,
		BackSpinInfo = 19,
		BackSpinRedArrow = 20,
		DirectionTitle = 21,
		DirectionValue = 22,
		IntoOutCircularSector = 23,
		InToOutLine = 24,
		InToOutInfo = 25,
		InToOutValue = 26,
		FaceOpenedCircularSector = 27,
		FaceOpenedLine = 28,
		FaceOpenedInfo = 29,
		FaceOpenedValue = 30,
		FaceOpenedTitle = 31,
		DescendingCircularSector = 32,
		DescendingLine = 33,
		DescendingInfo = 34,
		DescendingValue = 35,
		DynamicLoftCircularSector = 36,
		DynamicLoftLine = 37,
		DynamicLoftInfo = 38,
		DynamicLoftValue = 39,
		MainPanels = 40,
		PlayInfoDataMode = 41,
		PlayInfoDataMode_Data = 42,
		ReadyZoneUI = 43,
		TestModeUI = 44,
		ModalWindows = 45,
		EndIndicator = 46,
		SideError = 47,
		TopViewTargetDistanceRedFocus = 48,
		SideViewTargetDistanceRedFocus = 49,
		TopViewDriver = 50,
		Renderer = 51,
		MainCamera = 52,
		TopViewGolfBall = 53,
		SideViewGolfBall = 54,
	}

	/// <summary>
	/// Same rule as GameObjects: names match Image children and values are array slots.
	/// </summary>
	private enum Images
	{
		TopViewDriver = 0,
		SideViewDriver = 1,
		DirectionCircularSector = 2,
		AngleCircularSector = 3,
		IntoOutCircularSector = 4,
		DescendingCircularSector = 5,
		FaceOpenedCircularSector = 6,
		DynamicLoftCircularSector = 7,
	}

	/// <summary>
	/// Same rule: names match TextMeshProUGUI children and values are array slots.
	/// </summary>
	protected enum Texts
	{
		DirectionValue = 0,
		SideSpinTitle = 1,
		SideSpinValue = 2,
		AngleValue = 3,
		BackSpinTitle = 4,
		BackSpinValue = 5,
		FaceOpenedTitle = 6,
		FaceOpenedValue = 7,
		InToOutTitle = 8,
		InToOutValue = 9,
		DescendingValue = 10,
		DescendingTitle = 11,
		DynamicLoftTitle = 12,
		DynamicLoftValue = 13,
		Total = 14,
		SideErrorValue = 15,
		TargetDistanceValue = 16,
		PlayBallSpeedValue = 17,
		PlayDirectionValue = 18,
		PlayAngleValue = 19,
		PlayBackSpinValue = 20,
		PlaySideSpinValue = 21,
		PlayApexValue = 22,
		PlayCarryValue = 23,
		PlayRunValue = 24,
		PlayTotalValue = 25,
	}

	/// <summary>
	/// Label strings for the gauges. The Draw methods write the same words as literals.
	/// </summary>
	private static class Keyword
	{
		public const string Ascending = "Ascending";
		public const string Descending = "Descending";
		public const string InToOut = "in to out";
		public const string OutToIn = "out to in";
		public const string BackSpin = "Back spin";
		public const string TopSpin = "Top spin";
		public const string Rpm = "rpm";
		public const string R = "R";
		public const string L = "L";
		public const string FaceOpened = "Face opened";
		public const string FaceClosed = "Face closed";
		public const string ZeroString = "";
	}

	protected DataModeKind _kind;
	protected bool _isSceneLoaded = false;
	/// <summary>
	/// Set while the settings popup (_menuflag) or the club popup (_club_menuflag) is open, and
	/// cleared by the popup's close callback. While either is set, the menu, stat and club inputs
	/// are ignored.
	/// </summary>
	private bool _menuflag = false;
	private bool _club_menuflag = false;
	/// <summary>
	/// Set by every Shot event and cleared once the first SetClubData has been drawn, so only the
	/// first club packet after a shot is rendered. It starts true, so a club packet that arrives
	/// before any shot is drawn too.
	/// </summary>
	private bool _isFirstRecievedClubData = true;

	/// <summary>
	/// Tilt of the spin arrows. The mirrored arrow (x scale -2) uses +58, and the normal arrow uses
	/// the same 58 written as the literal -58.
	/// </summary>
	private const float ArrowAngle = 58f;

	private ShotData _shotdata;

	private const float TopViewTargetWidth_960 = 960f;
	private const float TopViewTargetHeight = 350f;
	private const float SideViewTargetHeight = 300f;

	private GameObject _vectorCanvas;

	private const float ZeroPoint = 0f;
	private const float Angle90 = 90f;
	private const float Angle180 = 180f;
	private const float Angle270 = 270f;
	private const float Angle360 = 360f;
	private const float DirectionInfoPosPercentOnLine = 0.815f;
	private const float IntoOutInfoPosPercentOnLine = 0.84f;
	private const float FaceInfoPosPercentOnLine = 0.76f;
	private const float AngleInfoPosPercentOnLine = 0.82f;
	private const float DynamicLoftInfoPosPercentOnLine = 0.77f;
	private const float DescendingInfoPosPercentOnLine = 0.83f;
	private const int DataModeFontSize = 24;
	private const int SpinFontSize = 41;

	private GameObject bottomXAxis;
	/// <summary>
	/// Rebuilt on every DrawSwingData call. True marks a value equal to the -9999 sentinel, whose
	/// info panel is then hidden.
	/// </summary>
	private bool[] clubValueInvalid;
	/// <summary>
	/// Width of the DirectionLine rect, read at the start of DrawSwingData. The direction,
	/// in-to-out, descending and both spin boxes are placed relative to it, so it must be read
	/// before they run.
	/// </summary>
	private float lineLength;

	protected const int SegmentCount = 200;
	/// <summary>
	/// Extra arc length that GetArcAngle adds past the measured angle, so a red arc runs a little
	/// beyond the reading.
	/// </summary>
	private const float RedIndicatorRemainLength = 20f;
	private const float AdditionalLength = 10f;
	private const int DirectionRadius = 0;
	private const int AngleRadius = 0;
	private const int IntoOutRadius = 1;
	private const int DescendingRadius = 1;
	private const int FaceOpenedRadius = 4;
	private const int DynamicLoftRadius = 3;
	private const float TopViewDeltaX = -460f;
	private const float TopViewDeltaY = 151f;
	private const float SideViewDeltaX = -460f;
	private const float SideViewDeltaY = -345f;
	private const float MinimumDistance25 = 25f;
	private const int SideErrorFontSize = 28;

	private int _limitXDistance;
	private GameObject totalDistance;
	private GameObject targetPos;
	private VectorLine sideErrorLine;
	private VectorLine targetLine;
	private const int dotCounts = 500;
	private LineRenderer lr;
	private GameObject XCenter;

	private const int TopYFromCenter = 193;
	private const string VectorLineName = "Line";
	
	private readonly IVDataModeTraceLineColor _traceLineColor = new IVDataModeTraceLineColor(); // 맥주깔때기 라인 색깔

	/// <summary>
	/// With N trace lines, i runs from N-1 down to N-5 and the lookup key is i+1, so keys N down to
	/// N-4 are visited. Key N, the newest, keeps its colour and resets the counter; the next four
	/// get palette colours 0 to 3 in order. Example N=7: key 7 is unchanged, 6 gets colour 0, 5
	/// colour 1, 4 colour 2, 3 colour 3. A key is recoloured only when both its top and side lines
	/// exist. The mapping matches shots when keys run 1..N.
	/// </summary>
	private void ChangeTraceLineColors()
	{
		int lineCalcColor = 0;

		// shotcount-1 의 배열 처리
		for (int i = _topDistanceVectorLines.Count - 1; i > _topDistanceVectorLines.Count - 6; i--)
		{
			// 운체 5개까지만 라인 표시
			_topDistanceVectorLines.TryGetValue(i + 1, out VectorLine topLine);
			_sideDistanceVectorLines.TryGetValue(i + 1, out VectorLine sideLine);

			if (topLine != null && sideLine != null)
			{
				if (i == _topDistanceVectorLines.Count - 1)
				{
					lineCalcColor = 0;
				}
				else
				{
					Color tlcolor = _traceLineColor.GetColor(lineCalcColor++);
					topLine?.SetColor(tlcolor); // 맥주깔때기 컬러 변경
					sideLine?.SetColor(tlcolor);
				}
			}
		}
	}


	/// <summary>
	/// Covers keys N-5 down to 1 (i from N-6 to 0, key i+1), the range just below what
	/// ChangeTraceLineColors colours, and gives them the disabled colour. With N=7 that is keys 2
	/// and 1; with N of 5 or less the loop does not run. A line stored under key 0 is touched by
	/// neither method.
	/// </summary>
	private void DisableTraceLineColors()
	{
		for (int i = _topDistanceVectorLines.Count - 6; i >= 0; i--)
		{
			// 운체 5개까지만 라인 표시
			_topDistanceVectorLines.TryGetValue(i + 1, out VectorLine topLine);
			_sideDistanceVectorLines.TryGetValue(i + 1, out VectorLine sideLine);

			Color tlDisColor = _traceLineColor.GetDisableColor();
			topLine?.SetColor(tlDisColor);
			sideLine?.SetColor(tlDisColor);
		}
	}

	#region vectrosty globals

	/// <summary>
	/// Trace lines are keyed by ShotCount, while their point lists (the two DrawPositions maps) are
	/// keyed by TotalShotCount. DrawTopLine and DrawSideLine tie the two together.
	/// </summary>
	private readonly Dictionary<int, VectorLine> _topDistanceVectorLines = new Dictionary<int, VectorLine>();
	private readonly Dictionary<int, VectorLine> _sideDistanceVectorLines = new Dictionary<int, VectorLine>();
	/// <summary>
	/// Unscaled samples keyed by ShotCount. Each Vector3 is implicitly narrowed to a Vector2 on
	/// Add, so depth is not kept.
	/// </summary>
	private readonly Dictionary<int, List<Vector2>> _topDistanceObjects = new Dictionary<int, List<Vector2>>();
	private readonly Dictionary<int, List<Vector2>> _sideDistanceObjects = new Dictionary<int, List<Vector2>>();

	private readonly Dictionary<int, List<Vector2>> _topDistanceDrawPositions = new Dictionary<int, List<Vector2>>();
	private readonly Dictionary<int, List<Vector2>> _sideDistanceDrawPositions = new Dictionary<int, List<Vector2>>();
	protected int SideYFromCenter = -277;

	private readonly Color distanceLineOriginColor = new Color32(255, 162, 0, 255);

	/// <summary>
	/// Scale that DrawSwingData applies to the arc canvas children, based on canvas width versus
	/// screen width.
	/// </summary>
	private Vector3 _vectorLineScale = Vector3.one;

	#endregion

	#region vectrosty for driver progress circular indicator

	/// <summary>
	/// Index into _vectorLines; each red arc lives in the slot of its kind.
	/// </summary>
	private enum VectorKind
	{
		Dir = 0,
		IntoOut,
		Angle,
		Desc,
		FaceOpened,
		DynamicLoft,
	}

	/// <summary>
	/// Arc radii in canvas units, multiplied by Offset.x when drawn. Slot 0 serves direction and
	/// launch angle, slot 1 in-to-out and descending, slot 3 dynamic loft, and slot 4 face.
	/// </summary>
	private readonly float[] _redIndicatorRadiusX = { 255, 255, 150, 155, 120 };
	private readonly float[] _redIndicatorRadiusY = { 255, 255, 150, 155, 120 };

	/// <summary>
	/// Arc centres in pixels: index 0 is the top-view pivot and index 1 the side-view pivot.
	/// CalcClubViewBasePosition fills them.
	/// </summary>
	private readonly List<Vector2> _screenCenterPositionsForDrivers = new List<Vector2>();
	private readonly VectorLine[] _vectorLines = new VectorLine[6];
	private readonly Color _indicatorColor = Color.red;

	#endregion

	/// <summary>
	/// Removes the two handlers added in Start. Without this, the static delegates would keep
	/// references to this destroyed component and keep calling it.
	/// </summary>
	protected virtual void OnDestroy()
	{
		IVGameData._gameDataDelegate -= GameDataEvent;
		IVInputManager._EventDelegate -= OnIMEventDelegate;
	}

	/// <summary>
	/// The order matters here. Binding comes before the delegate subscriptions and every GetObject
	/// call. Offset is computed before _lineWidth is scaled and before CalcClubViewBasePosition
	/// reads it. The simulator exists before InitScene calls Ready on it.
	/// </summary>
	public virtual void Start()
	{
		// 기존 위치값
		_topViewOriginGolfBallPos = new Vector3(150f, 0, 0);
		_sideViewOriginGolfBallPos = new Vector3(150f, 0, 0);

		// Read only by DrawRedStick, which needs a LineRenderer on this same GameObject.
		lr = gameObject.GetComponent<LineRenderer>();

		// get ui components
		BindObject(typeof(GameObjects));
		BindText(typeof(Texts));
		BindImage(typeof(Images));

		// Both handlers read bound UI, so they are attached only after binding. OnDestroy removes
		// the same two.
		IVInputManager._EventDelegate += OnIMEventDelegate;
		IVGameData._gameDataDelegate += GameDataEvent;

		IVUtil.SetCameraLetterBoxMenu(GetObject((int)GameObjects.MainCamera).GetComponent<Camera>());

		GetObject((int)GameObjects.MainPanels).SetActive(true);
		GetObject((int)GameObjects.Setting).GetComponent<Button>().onClick.AddListener(OnClickSettingButton);

		// 테스트용 포인터 복제 및 표시
		var point_parent = GetObject((int)GameObjects.Bg);
		// Cloned under Bg, keeping its world position; the template and the clone both start
		// hidden.
		_point = Instantiate(GetObject((int)GameObjects.Point), point_parent.transform, true);
		GetObject((int)GameObjects.Point).gameObject.SetActive(false);
		_point.SetActive(false);

		var canvas = GetObject((int)GameObjects.Canvas).GetComponent<Canvas>();
		// Offset is screen/canvas per axis when the canvas ratio is at least the screen ratio, and
		// canvas/screen otherwise. Example: a 1920x1080 canvas on a 1280x720 screen gives (0.667,
		// 0.667). On a 2560x1080 screen the canvas ratio is smaller, giving (1920/2560, 1080/1080)
		// = (0.75, 1).
		_canvasSizeDelta = canvas.transform.GetComponent<RectTransform>().sizeDelta;
		// letter box offset적용			
		Offset = _canvasSizeDelta.x / _canvasSizeDelta.y >= (float)Screen.width / Screen.height
			? new Vector2((float)Screen.width / _canvasSizeDelta.x, (float)Screen.height / _canvasSizeDelta.y)
			: new Vector2(_canvasSizeDelta.x / Screen.width, _canvasSizeDelta.y / Screen.height);

		// Scaled once here; the arcs and trace lines are created with the result. Example: 2 *
		// 0.667 ≈ 1.33 pixels for the 1280x720 case.
		_lineWidth = _lineWidth * Offset.y;

		// 객체 핸들 타입을 GameSetting에서 불러와서 진행 한다. Setting>Ball>Handed(L/R)에 따라 어미자 위치 변경됨.
		SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed));

		// The simulator's callback clears the end indicator and arc canvas and keeps the ShotData
		// it hands over. DrawSwingData later reads that stored _shotdata for direction, launch
		// angle and spins.
		DataModeShotSimulator = new IVDataModeShotSimulator(GetObject((int)GameObjects.Ball), (d) =>
		{
			ClearViewObjects();
			_shotdata = d;
		});

		// Needs Offset, so it must follow the Offset calculation above.
		CalcClubViewBasePosition();

		// StartCoroutine runs InitScene synchronously up to its first yield. The panel visibility
		// it sets is therefore in place before InitAfter resets the UI, and the loading waits
		// finish later.
		InitBefore();
		StartCoroutine(InitScene());
		InitAfter();
	}

	protected virtual void InitBefore() { }
	/// <summary>
	/// Picks the club, then clears every gauge. InitUI also hides the trace lines and resets the
	/// simulator's ShotCount to 0.
	/// </summary>
	protected virtual void InitAfter()
	{
		SelectClub();
		InitUI();
	}

	/// <summary>
	/// Defaults to the driver; subclasses can select another club.
	/// </summary>
	protected virtual void SelectClub() => IVUtil.ChangeClub(IVClubData.ClubType.driver);

	/// <summary>
	/// Runs on startup, when the game menu closes and after every Shot_Done, so each pass reapplies
	/// display-mode visibility and re-enables pairing and the simulator. Display mode 0 hides both
	/// distance frames and a trace line, and shows the data-only panel. Any other mode shows the
	/// frames and the play-info panel instead.
	/// </summary>
	protected virtual IEnumerator InitScene()
	{
		// 운체 모드별 오브젝트 비활성화
		if (IVGameSetting._displayMode == 0)
		{ // display ball-mode(0) OFF
			GetObject((int)GameObjects.TopViewDistanceFrame).SetActive(false);
			GetObject((int)GameObjects.SideViewDistanceFrame).SetActive(false);
			GetObject((int)GameObjects.PlayInfoDataMode).SetActive(false);
			GetObject((int)GameObjects.PlayInfoDataMode_Data).SetActive(true);
			// Every trace line is named "Line"; transform.Find returns only the first child with
			// that name.
			if (_arcVectorCanvas == null) _arcVectorCanvas = GameObject.Find("VectorCanvas");
			_arcVectorCanvas?.transform.Find(VectorLineName)?.gameObject.SetActive(false);
		}
		else
		{
			GetObject((int)GameObjects.TopViewDistanceFrame).SetActive(true);
			GetObject((int)GameObjects.SideViewDistanceFrame).SetActive(true);
			GetObject((int)GameObjects.PlayInfoDataMode).SetActive(true);
			GetObject((int)GameObjects.PlayInfoDataMode_Data).SetActive(false);
		}

		GetObject((int)GameObjects.ReadyZoneUI).SetActive(true);
		GetObject((int)GameObjects.ModalWindows).SetActive(true);

		// On the first load the progress value is bumped to 0.8 once it passes 0.6, and the
		// coroutine then waits for loading to finish. Later passes skip the bump because
		// _isSceneLoaded is already true.
		yield return new WaitUntil(() => IVUtil._loadingProgressValue >= 0.6f);
		if (!_isSceneLoaded) IVUtil._loadingProgressValue = 0.8f;
		yield return new WaitUntil(IVUtil.HasDoneLoading);
		if (!_isSceneLoaded) _isSceneLoaded = true;

		// Without a BLE link, and outside test mode, a Bluetooth popup is shown. A positive answer
		// sends Mqtt_Setup 1 again.
		if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !IVConfig.TEST_MODE)
		{
			IVUtil.ShowBluetoothPopup((res) => { if (res) IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1); });
		}
		// Sent on every pass, whatever the popup result.
		IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1); // 페어링 활성

		// Runs last, after loading has finished. The simulator's _ready flag also gates the
		// Mqtt_Setup toggling in the menu handler.
		DataModeShotSimulator.Ready();
	}

	/// <summary>
	/// Restores every angle text, sector, rotation, pivot and position to its idle layout, so a new
	/// club or shot starts from a known state. The spin arrows return to x scale 2 and -58°, and
	/// DrawSideSpinInfo and DrawBackSpinInfo choose their rotation from that scale.
	/// </summary>
	protected virtual void InitUI() // 운동장, 연습장 공용 ui 초기화, 값 클리어, 비활성
	{
		// direction
		GetText((int)Texts.DirectionValue).text = string.Empty;
		// side spin
		GetText((int)Texts.SideSpinValue).text = string.Empty;

		// inOut
		GetText((int)Texts.InToOutValue).text = string.Empty;
		// top view
		GetText((int)Texts.FaceOpenedValue).text = string.Empty;

		// view
		GetText((int)Texts.AngleValue).text = string.Empty;
		// back
		GetText((int)Texts.BackSpinValue).text = string.Empty;
		// descending
		GetText((int)Texts.DescendingValue).text = string.Empty;
		// dynamic loft
		GetText((int)Texts.DynamicLoftValue).text = string.Empty;

		// direction
		GetObject((int)GameObjects.DirectionCircularSector).GetComponent<Image>().fillAmount = 0f;
		GetObject((int)GameObjects.SideSpinInfo).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.SideSpinInfo).transform.localPosition = new Vector3(190f, 100f, 0f);
		GetObject((int)GameObjects.SideSpinRedArrow).transform.localScale = new Vector3(2f, 2f, 0f);
		GetObject((int)GameObjects.SideSpinRedArrow).transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -58f));

		// FaceOpened
		GetObject((int)GameObjects.FaceOpenedLine).transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		GetObject((int)GameObjects.FaceOpenedInfo).GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
		GetObject((int)GameObjects.FaceOpenedInfo).transform.localPosition = new Vector3(240f, -140f, 0f);
		GetObject((int)GameObjects.FaceOpenedCircularSector).GetComponent<Image>().fillAmount = 0f;
		GetText((int)Texts.FaceOpenedTitle).alignment = TextAlignmentOptions.Right;
		GetText((int)Texts.FaceOpenedValue).alignment = TextAlignmentOptions.Right;

		// InToOut 
		GetObject((int)GameObjects.InToOutLine).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.InToOutInfo).GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
		GetObject((int)GameObjects.InToOutInfo).transform.localPosition = new Vector3(-360f, 0f, 0f);
		GetObject((int)GameObjects.IntoOutCircularSector).GetComponent<Image>().fillAmount = 0f;

		// angle
		GetObject((int)GameObjects.AngleLine).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.AngleInfo).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.AngleCircularSector).GetComponent<Image>().fillAmount = 0f;
		GetObject((int)GameObjects.BackSpinInfo).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.BackSpinInfo).transform.localPosition = new Vector3(200f, 90f, 0f);
		GetObject((int)GameObjects.BackSpinRedArrow).transform.localScale = new Vector3(2f, 2f, 0f);
		GetObject((int)GameObjects.BackSpinRedArrow).transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -58f));

		// dynamic loft
		GetObject((int)GameObjects.DynamicLoftLine).transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
		GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>().anchoredPosition = new Vector3(15f, 190f, 0f);
		GetObject((int)GameObjects.DynamicLoftCircularSector).GetComponent<Image>().fillAmount = 0f;
		GetText((int)Texts.DynamicLoftTitle).alignment = TextAlignmentOptions.Right;
		GetText((int)Texts.DynamicLoftValue).alignment = TextAlignmentOptions.Right;

		// descending
		GetObject((int)GameObjects.DescendingLine).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.DescendingInfo).GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
		GetObject((int)GameObjects.DescendingInfo).transform.localRotation = Quaternion.Euler(Vector3.zero);
		GetObject((int)GameObjects.DescendingInfo).transform.localPosition = new Vector3(-360f, 0f, 0f);
		GetObject((int)GameObjects.DescendingCircularSector).GetComponent<Image>().fillAmount = 0f;

		// total
		GetText((int)Texts.Total).text = "0.0m";

		// Also hides the arc canvas and trace lines and sets ShotCount to 0, so the next trace
		// reuses low dictionary keys.
		InvisibleVectorLine();
		SideError(false);

		// Start Display "-" instead of 0 for the play info
		string initialValue = "-";
		GetText((int)Texts.PlayBallSpeedValue).text = initialValue;
		GetText((int)Texts.PlayBackSpinValue).text = initialValue;
		GetText((int)Texts.PlayDirectionValue).text = initialValue;
		GetText((int)Texts.PlayAngleValue).text = initialValue;
		GetText((int)Texts.PlaySideSpinValue).text = initialValue;
		GetText((int)Texts.PlayRunValue).text = initialValue;
		GetText((int)Texts.PlayCarryValue).text = initialValue;
		GetText((int)Texts.PlayApexValue).text = initialValue;
		GetText((int)Texts.PlayTotalValue).text = initialValue;
		// End Display "-" instead of 0 for the play info
	}

	private void SideError(bool value) { GetObject((int)GameObjects.EndIndicator).SetActive(value); }

	/// <summary>
	/// Handles the shared game-data delegate. DrawSwingData raises Shot_Done through the same
	/// delegate, so that case runs synchronously inside the DrawSwingData call.
	/// </summary>
	private void GameDataEvent(IVGameData.GameDataEnum key, object value)
	{
		switch (key)
		{
			case IVGameData.GameDataEnum.Shot:
				var sdata = ((ShotData)value);
				DataModeShotSimulator.ShootBallButtonEvent(sdata.speed, sdata.angle, sdata.dir, sdata.srate, sdata.saxis, sdata.backspin, sdata.sidespin
						, sdata.club_attack_angle, sdata.club_path, sdata.club_dynamic_loft, sdata.club_face_angle);
				// Set right after forwarding, so the next SetClubData packet is drawn for this
				// shot.
				_isFirstRecievedClubData = true;
				break;
			case IVGameData.GameDataEnum.GameMenu:
				// A value of 0 means the menu closed: the scene setup reruns and the traces
				// reappear. Any other value hides arcs and traces and resets ShotCount through
				// InvisibleVectorLine.
				if ((int)value == 0)
				{ // 게임 메뉴 닫기
					StartCoroutine(InitScene());
					VisibleVectorLine();
				}
				else
				{
					InvisibleVectorLine();
				}
				break;
			case IVGameData.GameDataEnum.Shot_Done:
				Debug.Log("***** Shot Done *****");
				// The side-error drawing below uses lastBallPos and lastBallPosCanvas from the
				// final RealtimeBallPos sample. It also uses the Total text written by the last
				// Distance event.
				GetObject((int)GameObjects.PlayInfoDataMode_Data).GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

				// 운체상 벡터 라인 그리기
				DrawTopViewSideError();
				DrawSideViewTargetDistanceRedFocus();

				StartCoroutine(InitScene()); // 스윙 경로 완료시만 내부 라인 그리기 비활성 처리
				// Clears the simulator's stored positions only after the end-point drawing above
				// has run.
				RemoveBallPositions();
				break;
			case IVGameData.GameDataEnum.RealtimeBallPos:
				var pos = (Vector3)value;
				// Each live sample is plotted twice, once per view, each scaled by that view's
				// base X line width.
				DrawTopViewDistanceGraph(GetObject((int)GameObjects.TopViewBaseXLine).transform, pos);
				DrawSideViewDistanceGraph(GetObject((int)GameObjects.SideViewBaseXLine).transform, pos);
				break;
			case IVGameData.GameDataEnum.Distance:
				// DrawTopViewSideError later splits this text on a space and parses its first
				// part.
				GetText((int)Texts.Total).text =
					$"{IVUtil.AttachUnitNameToValue((float)value, IVGameSetting.GameSettingEnum.yd)}";
				break;
			case IVGameData.GameDataEnum.Mqtt_Club:
				// A club change resets the whole UI, then swaps the club sprites for both views
				// and moves them to the returned anchors.
				InitUI();
				var (sprite_normal, sprite_flip, pos_normal, pos_flip) = IVUtil.GetClubSpriteForDataMode();
				GetImage((int)Images.TopViewDriver).sprite = sprite_normal;
				GetImage((int)Images.SideViewDriver).sprite = sprite_flip;
				GetImage((int)Images.TopViewDriver).SetNativeSize();
				GetImage((int)Images.SideViewDriver).SetNativeSize();
				GetImage((int)Images.TopViewDriver).rectTransform.anchoredPosition = pos_normal.Value;
				GetImage((int)Images.SideViewDriver).rectTransform.anchoredPosition = pos_flip.Value;
				break;
			case IVGameData.GameDataEnum.SetClubData:
				// Later packets for the same shot are ignored until the next Shot event sets the
				// flag again.
				if (_isFirstRecievedClubData == true)
				{
					DrawSwingData(_shotdata, (ClubData)value);
					_isFirstRecievedClubData = false;
				}

				break;
		}
	}


	// 게임 설정창 열기
	private void OnClickSettingButton()
	{
		// Ignored while either popup is open. Otherwise the click is queued as a Menu input event,
		// so it takes the same path as the hardware menu button.
		if (_menuflag || _club_menuflag) return;
		SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(IVInputManager.Event.Menu);
	}

	/// <summary>
	/// Hides the target, side-error and red arc lines without destroying them, so they can be
	/// reused with new points.
	/// </summary>
	private void EraserVectorLine()
	{
		// 다시 제거가 아니라 active를 바꿔준다.
		if (targetLine != null) targetLine.active = false;
		if (sideErrorLine != null) sideErrorLine.active = false;

		for (var i = 0; i < _vectorLines.Length; i++)
		{
			if (_vectorLines[i] != null) _vectorLines[i].active = false;
		}
	}

	/// <summary>
	/// Hides the arc canvas and every trace line and resets the simulator's ShotCount to 0; the
	/// dictionary entries are kept.
	/// </summary>
	private void InvisibleVectorLine()
	{
		if (_arcVectorCanvas == null) _arcVectorCanvas = GameObject.Find("VectorCanvas");
		_arcVectorCanvas?.SetActive(false);
		foreach (var line in _topDistanceVectorLines) { line.Value.active = false; }
		foreach (var line in _sideDistanceVectorLines) { line.Value.active = false; }
		DataModeShotSimulator.ShotCount = 0;
	}
	/// <summary>
	/// Shows the arc canvas and every stored trace line again; ShotCount is left as is.
	/// </summary>
	private void VisibleVectorLine()
	{
		if (_arcVectorCanvas == null) _arcVectorCanvas = GameObject.Find("VectorCanvas");
		_arcVectorCanvas?.SetActive(true);
		foreach (var line in _sideDistanceVectorLines) { line.Value.active = true; }
		foreach (var line in _topDistanceVectorLines) { line.Value.active = true; }
	}

	private void RemoveBallPositions() => DataModeShotSimulator.Clear();

	/// <summary>
	/// Trace colours are reassigned every frame. The two methods cover disjoint key ranges, so
	/// their order does not matter.
	/// </summary>
	private void Update()
	{
		ChangeTraceLineColors();
		DisableTraceLineColors();

		// In test mode, the S key fires a simulated shot through ShootBallButtonEvent.
		if (IVConfig.TEST_MODE && Input.GetKeyDown(KeyCode.S))
		{
			ShootBallButtonEvent();
		}
	}

	private void OnDisable()
	{
	}

	protected virtual void BeforeDestroy() { }


	/// <summary>
	/// Routes controller input. Select submits the currently selected UI element, and the four
	/// arrows move UI focus.
	/// </summary>
	private void OnIMEventDelegate(IVInputManager.Event EventID, object param)
	{
		// 트리거(방아쇠) 빼고 무시
		if (EventID == IVInputManager.Event.Select && (int)param == 1) return;

		switch (EventID)
		{
			case IVInputManager.Event.Select:
				if (EventSystem.current.currentSelectedGameObject != null)
					ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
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

				if (_menuflag || _club_menuflag) return;

				// While the settings popup is open, pairing is switched off (Mqtt_Setup 0) if the
				// simulator is ready, and the close callback switches it back on. The flag blocks
				// a second popup in between.
				if (DataModeShotSimulator._ready) IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
				_menuflag = true;
				IVSoundHelper.PlayMenuClick();
				IVUtil.ShowSettingInGamePopup(() =>
				{
					_menuflag = false;
					if (DataModeShotSimulator._ready) IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
				});
				break;


			case IVInputManager.Event.Back:
				// Back only plays the click sound, and only while a popup is open.
				if (!_menuflag && !_club_menuflag) return;
				IVSoundHelper.PlayMenuClick();
				break;
			case IVInputManager.Event.Stat:
				// Stat and ClubUp/ClubDown open the same club popup under the same guard; its
				// close callback clears the flag.
				if (_menuflag || _club_menuflag) return;
				_club_menuflag = true;
				IVUtil.ShowClubChangePopup(() =>
				{
					_club_menuflag = false;
				});
				break;

			case IVInputManager.Event.ClubUp:
			case IVInputManager.Event.ClubDown:
				if (!_menuflag && !_club_menuflag)
				{
					_club_menuflag = true;
					IVUtil.ShowClubChangePopup(() =>
					{
						_club_menuflag = false;
					});
				}
				break;
		}
	}

	/// <summary>
	/// Looks up one child per enum name under this GameObject. GameObjects use the untyped
	/// FindChild, and other types use the component-typed overload. Slot indexes equal the enum
	/// values when those run 0..n-1, as all three enums here do. A name that is not found logs a
	/// warning and leaves a null slot, so the matching getter later returns null.
	/// </summary>
	protected void Bind<T>(Type type) where T : UnityEngine.Object
	{
		string[] names = Enum.GetNames(type);
		UnityEngine.Object[] objects = new UnityEngine.Object[names.Length];
		// Registered before the loop. Binding the same component type twice throws from
		// Dictionary.Add.
		_objects.Add(typeof(T), objects);

		for (int i = 0; i < names.Length; i++)
		{
			if (typeof(T) == typeof(GameObject))
				objects[i] = Utils.FindChild(gameObject, names[i]);
			else
				objects[i] = Utils.FindChild<T>(gameObject, names[i]);

			if (objects[i] == null)
				Debug.LogWarning($"Failed to bind({names[i]})");
		}
	}

	protected void BindObject(Type type) { Bind<GameObject>(type); }
	protected void BindImage(Type type) { Bind<Image>(type); }
	protected void BindText(Type type) { Bind<TextMeshProUGUI>(type); }
	protected void BindButton(Type type) { Bind<Button>(type); }

	/// <summary>
	/// Returns null when the type was never bound. The slot is cast with as, so a wrong type also
	/// yields null. An index past the enum length throws.
	/// </summary>
	protected T Get<T>(int idx) where T : UnityEngine.Object
	{
		UnityEngine.Object[] objects = null;
		if (_objects.TryGetValue(typeof(T), out objects) == false)
			return null;

		return objects[idx] as T;
	}

	protected GameObject GetObject(int idx) { return Get<GameObject>(idx); }
	protected TextMeshProUGUI GetText(int idx) { return Get<TextMeshProUGUI>(idx); }
	protected Button GetButton(int idx) { return Get<Button>(idx); }
	protected Image GetImage(int idx) { return Get<Image>(idx); }

	/// <summary>
	/// Attaches action to one event of the IVUiEventHandler on go, adding the component if it is
	/// missing. Each branch removes the action before adding it, so binding the same delegate twice
	/// leaves a single subscription.
	/// </summary>
	public static void BindEvent(GameObject go, Action action, IVDefine.UIEvent type = IVDefine.UIEvent.Click)
	{
		var handler = Utils.GetOrAddComponent<IVUiEventHandler>(go);

		switch (type)
		{
			case IVDefine.UIEvent.Click:
				handler.OnClickHandler -= action;
				handler.OnClickHandler += action;
				break;
			case IVDefine.UIEvent.Pressed:
				handler.OnPressedHandler -= action;
				handler.OnPressedHandler += action;
				break;
			case IVDefine.UIEvent.PointerDown:
				handler.OnPointerDownHandler -= action;
				handler.OnPointerDownHandler += action;
				break;
			case IVDefine.UIEvent.PointerUp:
				handler.OnPointerUpHandler -= action;
				handler.OnPointerUpHandler += action;
				break;
		}
	}

	/// <summary>
	/// Fill is |value|/360 of a circle. A positive value keeps the rotation at 90°, and a negative
	/// one moves it to 90+|value|. Example: value -10 gives rotation 100° and fill ≈ 0.028.
	/// </summary>
	private void DrawDirectionCircularSector(float value)
	{
		float fillAmount = CalcFillAmount(value);
		var direction_circular = GetImage((int)Images.DirectionCircularSector);
		direction_circular.transform.rotation =
			Quaternion.Euler(value > 0 ? new Vector3(0f, 0f, 90f) : new Vector3(0, 0f, 90 + Mathf.Abs(value)));
		direction_circular.fillAmount = fillAmount;
	}

	private void DrawFaceOpenedCircularSector(float value)
	{
		float fillAmount = CalcFillAmount(value);
		// Handed 0 keeps 0 on X and Y; other settings rotate the sector 180° about both X and Y.
		float initial = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 0 ? 0 : 180;
		var faceopened_circular = GetImage((int)Images.FaceOpenedCircularSector);
		faceopened_circular.transform.rotation = Quaternion.Euler(value > 0 ? new Vector3(initial, initial, 0) :
			new Vector3(initial, initial, Mathf.Abs(value)));
		faceopened_circular.fillAmount = fillAmount;
	}

	/// <summary>
	/// Same scheme around -90°: a positive value keeps -90, and a negative one moves to
	/// -90+|value|.
	/// </summary>
	private void DrawIntoOutCircularSector(float value)
	{
		float fillAmount = CalcFillAmount(value);
		var inout_circular = GetImage((int)Images.IntoOutCircularSector);
		inout_circular.transform.rotation =
			Quaternion.Euler(value > 0 ? new Vector3(0f, 0f, -90f) : new Vector3(0, 0f, -90 + Mathf.Abs(value)));
		inout_circular.fillAmount = fillAmount;
	}

	/// <summary>
	/// The sign mapping is reversed from the direction sector: a positive value turns the rotation
	/// to 90+value, while zero and negative values stay at 90.
	/// </summary>
	private void DrawAngleCircularSector(float value)
	{
		float fillAmount = CalcFillAmount(value);
		var angle_circular = GetImage((int)Images.AngleCircularSector);
		angle_circular.transform.rotation =
			Quaternion.Euler(value > 0 ? new Vector3(0f, 0f, 90 + Mathf.Abs(value)) : new Vector3(0, 0f, 90));
		angle_circular.fillAmount = fillAmount;
	}

	/// <summary>
	/// Rests at 180°, turned by value only when it is positive.
	/// </summary>
	private void DrawDynamicLoftCircularSector(float value)
	{
		float fillAmount = CalcFillAmount(value);
		var dynamic_circular = GetImage((int)Images.DynamicLoftCircularSector);
		dynamic_circular.transform.rotation =
			Quaternion.Euler(value > 0 ? new Vector3(0f, 0f, 180 + value) : new Vector3(0f, 0f, 180));
		dynamic_circular.fillAmount = fillAmount;
	}

	/// <summary>
	/// Same scheme as the in-to-out sector, around -90°.
	/// </summary>
	private void DrawDescendingCircularSector(float value)
	{
		var fillAmount = CalcFillAmount(value);
		var descending_circular = GetImage((int)Images.DescendingCircularSector);
		descending_circular.transform.rotation =
			Quaternion.Euler(value > 0 ? new Vector3(0f, 0f, -90f) : new Vector3(0, 0, -90f + Mathf.Abs(value)));
		descending_circular.fillAmount = fillAmount;
	}

	/// <summary>
	/// The factor is 1/360 and the sign is dropped, so 45° or -45° both give 0.125 and a full fill
	/// needs 360°.
	/// </summary>
	private float CalcFillAmount(float value) => 0.0027777778f * Mathf.Abs(value);

	/// <summary>
	/// Converts one simulator sample into the top view. Ball x scales by the base line width over
	/// TargetWidth, ball z scales by ≈ 5.83 and becomes the vertical axis, and height becomes
	/// depth. The values go through IVUtil's meter conversion, are logged under the current
	/// ShotCount and are passed to DrawTopLine. Example: pos.z = 3 gives 17.5 before conversion.
	/// </summary>
	private void DrawTopViewDistanceGraph(Transform p, Vector3 pos)
	{
		RectTransform rt = p.GetComponent<RectTransform>();
		float distance = GetDistance(rt.sizeDelta.x);
		float yDistance = 350f / (TopViewHeightDivideByCount * TopViewMeterPerOneLine);

		// The first sample of a ShotCount creates its list.
		_topDistanceObjects.TryGetValue(DataModeShotSimulator.ShotCount, out var rightValueObjects);
		if (rightValueObjects == null)
		{
			rightValueObjects = new List<Vector2>();
			_topDistanceObjects[DataModeShotSimulator.ShotCount] = rightValueObjects;
		}

		// * distance : 미터 단위 or 야드 단위
		float xValue = IVUtil.ConvertMeterToYardOrFeet(pos.x * distance, IVGameSetting.GameSettingEnum.yd);
		float yValue = IVUtil.ConvertMeterToYardOrFeet(pos.z * yDistance, IVGameSetting.GameSettingEnum.yd);
		float depth = IVUtil.ConvertMeterToYardOrFeet(pos.y, IVGameSetting.GameSettingEnum.yd);

		var pos1 = new Vector3(xValue, yValue, depth);
		// The Vector3 is narrowed to a Vector2 here, so depth is dropped from this list.
		rightValueObjects.Add(pos1);

		DrawTopLine(pos1);
	}

	// Setting>Display>Media(on일때)에 따라 인물,레드라인 보일 떄는 텍스트 그림자 제거
	protected virtual void DrawSideViewTargetDistanceRedFocus() { }

	/// <summary>
	/// The simulator's last stored position. Shot_Done clears those positions through
	/// RemoveBallPositions.
	/// </summary>
	protected Vector3 GetEndPos() { return DataModeShotSimulator.GetLastPosition(); }

	protected float GetDistance(float width) => width / TargetWidth;

	/// <summary>
	/// GetDistance divides by this; it is not assigned in this class.
	/// </summary>
	protected float TargetWidth;

	/// <summary>
	/// Side-view counterpart. Ball height is scaled by ≈ 6.45 for the vertical axis and ball z
	/// becomes depth. The points are logged in _sideDistanceObjects and passed to DrawSideLine.
	/// </summary>
	private void DrawSideViewDistanceGraph(Transform p, Vector3 pos)
	{
		RectTransform rt = p.GetComponent<RectTransform>();
		RectTransform parent = p.parent.GetComponent<RectTransform>();
		float distance = GetDistance(rt.sizeDelta.x);
		float yDistance = 300f / (SideViewHeightDivideByCount * SideViewMeterPerOneLine);

		_sideDistanceObjects.TryGetValue(DataModeShotSimulator.ShotCount, out var rightValueObjects);
		if (rightValueObjects == null)
		{
			rightValueObjects = new List<Vector2>();
			_sideDistanceObjects[DataModeShotSimulator.ShotCount] = rightValueObjects;
		}

		// * distance : 미터 단위 or 야드 단위
		float xValue = IVUtil.ConvertMeterToYardOrFeet(pos.x * distance, IVGameSetting.GameSettingEnum.yd); //0~20
		float yValue = IVUtil.ConvertMeterToYardOrFeet(pos.y * yDistance, IVGameSetting.GameSettingEnum.yd); // 0~0.5
		float depth = IVUtil.ConvertMeterToYardOrFeet(pos.z, IVGameSetting.GameSettingEnum.yd);

		var pos1 = new Vector3(xValue, yValue, depth);
		rightValueObjects.Add(pos1);

		DrawSideLine(pos1);
	}

	/// <summary>
	/// Hides the end indicator and, once it has been found, the arc canvas. It runs from the
	/// simulator callback, so each new shot starts without the previous end marker.
	/// </summary>
	protected virtual void ClearViewObjects()
	{
		GetObject((int)GameObjects.EndIndicator).SetActive(false);
		if (_vectorCanvas != null) _vectorCanvas.SetActive(false);
	}

	/// <summary>
	/// Renders the six club and launch gauges for one shot. Direction and launch angle come from
	/// the stored ShotData, and the rest come from the club packet. Each gauge is either hidden
	/// because its value is the sentinel, or drawn as text plus rotated line, red arc and sector.
	/// Afterwards the arc canvas is switched to camera space and rescaled, the result sound plays,
	/// and Shot_Done is raised.
	/// </summary>
	private void DrawSwingData(IVGameData.ShotData shotData, ClubData clubdata)
	{
		clubValueInvalid = new bool[Enum.GetNames(typeof(EClubAngleKind)).Length];

		Transform line_parent = GetObject((int)GameObjects.DirectionLine).transform;
		// Read before any gauge is drawn, because several info boxes are offset from this width.
		lineLength = line_parent.GetComponent<RectTransform>().sizeDelta.x;

		// values from sensor (direction, faceOpened, inOut, angle, descending)
		float dir = shotData.dir;
		float intoOut = clubdata.club_path;
		float faceOpen = clubdata.club_face_angle;
		float angle = shotData.angle;
		// The sign is flipped, so a positive attack angle arrives at DrawDescendingLine as
		// negative and is labelled Ascending there.
		float descendingAngle = -clubdata.club_attack_angle;
		float dynamicLoft = clubdata.club_dynamic_loft;

		Debug.Log($"[DataMode:Club] dir:{dir}, intoOut:{intoOut}, faceOpen:{faceOpen}, angle:{angle}, desc:{descendingAngle}, dynamic:{dynamicLoft}");

		// 값 체크를 한다. -9999 default 값이 아니면, 활성 비활성 시키고 그린다.
		clubValueInvalid[(int)EClubAngleKind.Direction] = CheckValid(shotData.dir);
		// Validity is tested on the raw fields, so the descending check uses club_attack_angle
		// before its sign flip.
		clubValueInvalid[(int)EClubAngleKind.IntoOut] = CheckValid(clubdata.club_path);
		clubValueInvalid[(int)EClubAngleKind.FaceOpened] = CheckValid(clubdata.club_face_angle);
		clubValueInvalid[(int)EClubAngleKind.Angle] = CheckValid(shotData.angle);
		clubValueInvalid[(int)EClubAngleKind.Descending] = CheckValid(clubdata.club_attack_angle);
		clubValueInvalid[(int)EClubAngleKind.DynamicLoft] = CheckValid(clubdata.club_dynamic_loft);

		// direction
		if (clubValueInvalid[(int)EClubAngleKind.Direction])
		{
			// A hidden gauge keeps the line, arc and sector from the previous drawing; only its
			// info panel is turned off.
			GetObject((int)GameObjects.DirectionInfo).SetActive(false);
		}
		else
		{
			DrawDirectionLine(dir);
			DrawDirectionRedIndicator(dir);
			DrawDirectionCircularSector(dir);
			// The side-spin box is placed from the direction angle, so it follows the line's tilt.
			DrawSideSpinInfo(dir, shotData.sidespin);
			GetObject((int)GameObjects.DirectionInfo).SetActive(true);
		}

		// inOut
		if (clubValueInvalid[(int)EClubAngleKind.IntoOut])
		{
			GetObject((int)GameObjects.InToOutInfo).SetActive(false);
		}
		else
		{
			DrawInToOutInLine(intoOut);
			DrawIntoOutRedIndicator(intoOut);
			DrawIntoOutCircularSector(intoOut);
			GetObject((int)GameObjects.InToOutInfo).SetActive(true);
		}

		// FaceOpened
		if (clubValueInvalid[(int)EClubAngleKind.FaceOpened])
		{
			GetObject((int)GameObjects.FaceOpenedInfo).SetActive(false);
		}
		else
		{
			DrawFaceOpenedLine(faceOpen);
			DrawFaceOpenedRedIndicator(faceOpen);
			DrawFaceOpenedCircularSector(faceOpen);
			GetObject((int)GameObjects.FaceOpenedInfo).SetActive(true);
		}

		// angle
		if (clubValueInvalid[(int)EClubAngleKind.Angle])
		{
			GetObject((int)GameObjects.AngleInfo).SetActive(false);
		}
		else
		{
			DrawAngleLine(angle);
			DrawAngleRedIndicator(angle);
			DrawAngleCircularSector(angle);
			// The back-spin box is placed from the launch angle in the same way.
			DrawBackSpinInfo(angle, shotData.backspin);
			GetObject((int)GameObjects.AngleInfo).SetActive(true);
		}

		// descending
		if (clubValueInvalid[(int)EClubAngleKind.Descending])
		{
			GetObject((int)GameObjects.DescendingInfo).SetActive(false);
		}
		else
		{
			DrawDescendingLine(descendingAngle);
			DrawDescendingRedIndicator(descendingAngle);
			DrawDescendingCircularSector(descendingAngle);
			GetObject((int)GameObjects.DescendingInfo).SetActive(true);
		}

		// dynamic loft
		if (clubValueInvalid[(int)EClubAngleKind.DynamicLoft])
		{
			GetObject((int)GameObjects.DynamicLoftInfo).SetActive(false);
		}
		else
		{
			DrawDynamicLoft(dynamicLoft);
			DrawDynamicLoftRedIndicator(dynamicLoft);
			DrawDynamicLoftCircularSector(dynamicLoft);
			GetObject((int)GameObjects.DynamicLoftInfo).SetActive(true);
		}

		// *UI 겹침 안 생기는지 확인
		var dynamicLoftInfo = GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>();
		var descendingInfo = GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>();
		AreRectOverlapping(dynamicLoftInfo, descendingInfo);

		//BEGIN########for Vectrosity #############
		if (_vectorCanvas == null) _vectorCanvas = GameObject.Find("VectorCanvas");
		_vectorCanvas?.SetActive(true);
		var canvas = _vectorCanvas.GetComponent<Canvas>();
		// Arcs render in screen-space-camera mode through the main camera. The scale compares the
		// canvas width with a 1920 reference adjusted to the screen height when the ratio test
		// passes, and with the raw screen width otherwise.
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = Camera.main;
		var width = _vectorCanvas.GetComponent<RectTransform>().rect.width;
		var height = _vectorCanvas.GetComponent<RectTransform>().rect.height;
		if (Screen.width / Screen.height >= 1.7777777777777777f)
		{
			// Example: a screen 1080 high gives aaWidth 1920, so a canvas 2560 wide gets a scale
			// of about 1.333.
			var aaWidth = 1920f * ((float)Screen.height / 1080);
			_vectorLineScale = Vector3.one * (width / aaWidth);
		}
		else
		{
			_vectorLineScale = Vector3.one * (width / Screen.width);
		}

		foreach (Transform childTr in _vectorCanvas.transform) childTr.localScale = _vectorLineScale;
		//END ########### for Vectrosity #############

		IVSoundHelper.PlayDatamodeResult();
		// Raised last, after every gauge is drawn; GameDataEvent handles it immediately through
		// the same delegate.
		IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);
	}

	/// <summary>
	/// Returns true when the value approximately equals the -9999 sentinel; the caller stores the
	/// result as "invalid".
	/// </summary>
	private bool CheckValid(float value)
	{
		if (Mathf.Approximately(-9999f, value))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	#region draw info UIs

	/// <summary>
	/// Writes the direction with R for positive and L for negative, one decimal, plus the angle
	/// symbol. Example: 3.2 gives R3.2, and exactly 0 gives 0.0 with no letter. It then rotates the
	/// line and info box, picks the info pivot, and slides the top-view golf ball sideways by an
	/// amount that grows with |value|.
	/// </summary>
	private void DrawDirectionLine(float value)
	{
		if (Mathf.Approximately(0, value))
		{
			GetText((int)Texts.DirectionValue).text = $"<size={23}>{0f:F1}{IVUtil.GetAngleSymbol()}</size>";
		}
		else
		{
			GetText((int)Texts.DirectionValue).text =
				$"<size={23}>{(value > 0 ? "R" : "L")}{Mathf.Abs(value):F1}{IVUtil.GetAngleSymbol()}</size>";
		}


		Transform line_parent = GetObject((int)GameObjects.DirectionLine).transform;
		RectTransform trInfo = GetObject((int)GameObjects.DirectionInfo).GetComponent<RectTransform>();
		Vector2 parent_sizeDelta = line_parent.GetComponent<RectTransform>().sizeDelta;
		Vector3 desiredPosition = line_parent.position + new Vector3(lineLength, 0f, 0f);

		RotateDirectionLine(line_parent, trInfo, value);
		GetLengthOfBetweenArcAndInfoText();

		// Positive values pin the info box at its top-left corner; zero and negative values pin it
		// at its bottom-left.
		if (Mathf.Approximately(0, value))
		{
			trInfo.pivot = new Vector2(0f, 0f);
		}
		else if (value > 0f)
		{
			trInfo.pivot = new Vector2(0f, 1f);
		}
		else if (value < 0f)
		{
			trInfo.pivot = new Vector2(0f, 0f);
		}


		float targetAngle = Mathf.Abs(value);
		Vector2 newPos = RepositionSpinInfo(_topViewOriginGolfBallPos, targetAngle);

		// The ball x becomes 150 + (150 − 150·cos θ)·1.414, with θ = |value|. Example θ = 10°:
		// 150·cos 10° ≈ 147.7, and the gap of 2.3 × 1.414 ≈ 3.2 gives x ≈ 153.2. At 0° x stays at
		// 150, and only x changes.
		RectTransform trLineInfo = GetObject((int)GameObjects.TopViewGolfBall).GetComponent<RectTransform>();

		// 피타고라스 정리 이용한 어미자 옆으로 이동하기
		trLineInfo.localPosition = new Vector3(_topViewOriginGolfBallPos.x + (_topViewOriginGolfBallPos.x - newPos.x) * 1.414f, trLineInfo.localPosition.y, trLineInfo.localPosition.z);

		// 방향타 온 화살표랑 같은 로직임. 어미자 포인터 훨씬 멀어서 별 차이 없음
		newPos = RepositionSpinInfo(_topViewOriginArrowPos, targetAngle);
	}

	// 피타고라스 정리 이용
	private Vector2 RepositionSpinInfo(Vector3 originPos, float targetAngle)
	{
		var degrees = targetAngle;

		double x1d = originPos.x;
		double y1d = originPos.y;
		double radians = degrees * (Math.PI / 180);

		// Counterclockwise rotation of originPos about (0,0) by targetAngle degrees. Example:
		// (150, 0) by 10° gives (147.7, 26.0). The callers read only the x result.
		double x2d = (x1d * Math.Cos(radians)) - (y1d * Math.Sin(radians));
		double y2d = (x1d * Math.Sin(radians)) + (y1d * Math.Cos(radians));

		var newPosition = new Vector2((float)x2d, (float)y2d);

		return newPosition;
	}

	/// <summary>
	/// The line turns by -value and the info box gets the opposite local rotation, +value.
	/// </summary>
	protected virtual void RotateDirectionLine(Transform trLine, Transform trInfo, float value)
	{
		trLine.rotation = Quaternion.Euler(new Vector3(0f, 0f, -value));
		trInfo.localRotation = Quaternion.Euler(new Vector3(0, 0f, value));
	}

	/// <summary>
	/// Labels a positive spin L and a negative one R, with the number at size 41 and no decimals:
	/// 350 gives "L350 rpm", and zero gives "0 rpm" with no letter. The arrow is mirrored through
	/// its x scale (2 or -2) and tilted against the direction angle. The box is then placed
	/// lineLength to the right and moved vertically by half the rise of the tilted line.
	/// </summary>
	private void DrawSideSpinInfo(float parentAngle, float value)
	{
		Vector2 goldBallPos = GetObject((int)GameObjects.TopViewGolfBall).GetComponent<RectTransform>().anchoredPosition;
		RectTransform arrowRT = GetObject((int)GameObjects.SideSpinRedArrow).GetComponent<RectTransform>();

		// Zero leaves the arrow's x scale as the previous shot or InitUI set it.
		if (Mathf.Approximately(0, value))
		{
			GetText((int)Texts.SideSpinValue).text = $"<size={41}>{Mathf.Abs(value):F0}</size> rpm";
		}
		else if (value > 0f)
		{
			GetText((int)Texts.SideSpinValue).text = $"<size={41}>L{Mathf.Abs(value):F0}</size> rpm";
			arrowRT.localScale = new Vector3(2f, arrowRT.localScale.y, arrowRT.localScale.z);
		}
		else if (value < 0f)
		{
			GetText((int)Texts.SideSpinValue).text = $"<size={41}>R{Mathf.Abs(value):F0}</size> rpm";
			arrowRT.localScale = new Vector3(-2f, arrowRT.localScale.y, arrowRT.localScale.z);
		}

		arrowRT.anchoredPosition = new Vector2(0f, 0f);

		// 방향 스핀에서 아랫줄만
		if (arrowRT.localScale.x == 2)
		{
			// The rotation is set only when the x scale is exactly 2 or -2, which the branches
			// above and InitUI provide. The normal arrow gets -58 − angle and the mirrored one 58
			// − angle. Example angle 5: -63° or 53°.
			arrowRT.rotation = Quaternion.Euler(0f, 0f, -58f - parentAngle);
		}
		else if (arrowRT.localScale.x == -2)
		{
			arrowRT.rotation = Quaternion.Euler(0f, 0f, ArrowAngle - parentAngle);
		}

		// 방향 스핀값에서 y축(상하)
		var gap = -parentAngle; // 방향 어미자 각도
		var radian = gap * Mathf.PI / 180; // 각도를 호도로 변환
		// y = ball y + lineLength·sin(−angle)/2 + 105. Example: lineLength 400 and angle 10° give
		// sin(−10°) ≈ −0.174, so y = ball y − 34.7 + 105 = ball y + 70.3.
		GetObject((int)GameObjects.SideSpinInfo).GetComponent<RectTransform>().anchoredPosition = new Vector2(lineLength, goldBallPos.y + lineLength * Mathf.Sin(radian) / 2 + 105f);
	}

	/// <summary>
	/// The title depends on handedness. With Handed 0, a positive path reads "in to out" and a
	/// negative one "out to in"; other settings swap them, and zero clears the title. The value is
	/// always shown unsigned with one decimal. The box sits 1.5 line lengths to the left, with y
	/// equal to the raw angle: lineLength 400 and value 5 give (-600, 5).
	/// </summary>
	private void DrawInToOutInLine(float value)
	{
		if (Mathf.Approximately(0, value))
		{
			GetText((int)Texts.InToOutTitle).text = "";
		}
		else if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 0)
		{
			GetText((int)Texts.InToOutTitle).text = value > 0 ? "in to out" : "out to in";
		}
		else
		{
			GetText((int)Texts.InToOutTitle).text = value > 0 ? "out to in" : "in to out";
		}
		GetText((int)Texts.InToOutValue).text = $"<size={24}>{Mathf.Abs(value):F1}{IVUtil.GetAngleSymbol()}</size>";

		Transform line_parent = GetObject((int)GameObjects.InToOutLine).transform;
		RectTransform trInfo = GetObject((int)GameObjects.InToOutInfo).GetComponent<RectTransform>();
		Vector2 parent_sizeDelta = line_parent.GetComponent<RectTransform>().sizeDelta;

		RotateInToOutLine(line_parent, trInfo, value);
		GetLengthOfBetweenArcAndInfoText();

		// Every branch centres both texts; only the pivot differs, with negative values pinned at
		// the top.
		if (Mathf.Approximately(0, value))
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.InToOutValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.InToOutTitle).alignment = TextAlignmentOptions.Center;
		}
		else if (value > 0f)
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.InToOutValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.InToOutTitle).alignment = TextAlignmentOptions.Center;
		}
		else if (value < 0f)
		{
			trInfo.pivot = new Vector2(0f, 1f);
			GetText((int)Texts.InToOutValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.InToOutTitle).alignment = TextAlignmentOptions.Center;
		}

		trInfo.anchoredPosition = new Vector2(-lineLength * 1.5f, value);
	}

	/// <summary>
	/// Turns the path line by -value; the info transform is not changed here.
	/// </summary>
	protected virtual void RotateInToOutLine(Transform trLine, Transform trInfo, float value)
	{
		trLine.rotation = Quaternion.Euler(new Vector3(0, 0f, -value));
	}

	/// <summary>
	/// With Handed 0, a positive face angle reads "Face opened" and a negative one "Face closed";
	/// other settings swap them. The value text has a space before the symbol. The box goes to (80
	/// − value, −140) for Handed 0 and to (−160 − value, 140) otherwise, so it shifts left as the
	/// value grows. Example: Handed 0 and value 4 give (76, −140).
	/// </summary>
	private void DrawFaceOpenedLine(float value)
	{
		if (Mathf.Approximately(0, value))
		{
			GetText((int)Texts.FaceOpenedTitle).text = "";
		}
		else if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 0)
		{
			GetText((int)Texts.FaceOpenedTitle).text = value > 0 ? "Face opened" : "Face closed";
		}
		else
		{
			GetText((int)Texts.FaceOpenedTitle).text = value > 0 ? "Face closed" : "Face opened";
		}
		GetText((int)Texts.FaceOpenedValue).text = $"<size={24}>{Mathf.Abs(value):F1} {IVUtil.GetAngleSymbol()}</size>";

		RectTransform line_parent = GetObject((int)GameObjects.FaceOpenedLine).GetComponent<RectTransform>();
		RectTransform trInfo = GetObject((int)GameObjects.FaceOpenedInfo).GetComponent<RectTransform>();
		Vector2 parent_sizeDelta = line_parent.GetComponent<RectTransform>().sizeDelta;

		RotateFaceOpenedLine(line_parent, trInfo, value);

		var handed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed);

		// The pivot is bottom-left in all three branches. At zero only the value text is
		// recentred, and the title keeps its earlier alignment.
		if (Mathf.Approximately(0, value))
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.FaceOpenedValue).alignment = TextAlignmentOptions.Center;
		}
		else if (value > 0f)
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.FaceOpenedTitle).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.FaceOpenedValue).alignment = TextAlignmentOptions.Center;
		}
		else if (value < 0f)
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.FaceOpenedTitle).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.FaceOpenedValue).alignment = TextAlignmentOptions.Center;
		}

		if (handed == 0)
		{
			trInfo.anchoredPosition = new Vector2(80f - value, -140f);
		}
		else
		{
			trInfo.anchoredPosition = new Vector2(-160f - value, 140f);
		}
	}

	/// <summary>
	/// The line's z rotation is 90 − value; handed settings other than 0 add 180° on X and Y.
	/// </summary>
	protected virtual void RotateFaceOpenedLine(Transform trLine, Transform trInfo, float value)
	{
		var initial = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 0 ? 0 : 180;

		trLine.rotation = Quaternion.Euler(new Vector3(initial, initial, 90f - value));
	}

	/// <summary>
	/// The launch angle text is unsigned with one decimal. After the rotation, the side-view golf
	/// ball slides by the same formula as in DrawDirectionLine. The back-spin box gets a
	/// localPosition from the arrow origin rotated the same way.
	/// </summary>
	private void DrawAngleLine(float value)
	{
		GetText((int)Texts.AngleValue).text = $"<size= {23} > {Mathf.Abs(value):F1} {IVUtil.GetAngleSymbol()} </size>";

		Transform line_parent = GetObject((int)GameObjects.AngleLine).transform;
		RectTransform trInfo = GetObject((int)GameObjects.AngleInfo).GetComponent<RectTransform>();
		Vector2 parent_sizeDelta = GetObject((int)GameObjects.BackSpinRedArrow).GetComponent<RectTransform>().sizeDelta;

		RotateAngleLine(line_parent, trInfo, value);

		// sideview 골프공을 옆으로 이동하기 위해
		float targetAngle = Mathf.Abs(value);
		Vector2 newPos = RepositionSpinInfo(_sideViewOriginGolfBallPos, targetAngle);

		RectTransform trLineInfo = GetObject((int)GameObjects.SideViewGolfBall).GetComponent<RectTransform>();

		// 피타고라스 정리 이용한 어미자 옆으로 이동하기
		trLineInfo.localPosition = new Vector3(_sideViewOriginGolfBallPos.x + (_sideViewOriginGolfBallPos.x - newPos.x) * 1.414f, trLineInfo.localPosition.y, trLineInfo.localPosition.z);

		// 어미자 위치 설정 위해서
		newPos = RepositionSpinInfo(_sideViewOriginArrowPos, targetAngle);

		// DrawBackSpinInfo, which runs right after this in DrawSwingData, sets this object's
		// anchoredPosition again.
		RectTransform trLineArrow = GetObject((int)GameObjects.BackSpinInfo).GetComponent<RectTransform>();
		trLineArrow.localPosition = new Vector3(_sideViewOriginGolfBallPos.x + (_sideViewOriginGolfBallPos.x - newPos.x) * 1.414f, trLineArrow.localPosition.y, trLineArrow.localPosition.z);
	}

	/// <summary>
	/// The reverse sign of the direction line: the line turns by +value and the info box by −value.
	/// </summary>
	protected virtual void RotateAngleLine(Transform trLine, Transform trInfo, float value)
	{
		trLine.rotation = Quaternion.Euler(new Vector3(0, 0f, value));
		trInfo.localRotation = Quaternion.Euler(new Vector3(0, 0f, -value));
	}

	/// <summary>
	/// A positive spin is labelled "Back spin" with the arrow at x scale 2. Zero and negative spins
	/// are labelled "Top spin" and mirrored to −2. The number is unsigned with no decimals.
	/// </summary>
	private void DrawBackSpinInfo(float parentAngle, float value)
	{
		Vector2 goldBallPos = GetObject((int)GameObjects.SideViewGolfBall).GetComponent<RectTransform>().anchoredPosition;
		RectTransform arrowRT = GetObject((int)GameObjects.BackSpinRedArrow).GetComponent<RectTransform>();

		if (value > 0f)
		{
			GetText((int)Texts.BackSpinTitle).text = "Back spin";
			arrowRT.localScale = new Vector3(2f, arrowRT.localScale.y, arrowRT.localScale.z);
		}
		else
		{
			GetText((int)Texts.BackSpinTitle).text = "Top spin";
			arrowRT.localScale = new Vector3(-2f, arrowRT.localScale.y, arrowRT.localScale.z);
		}

		GetText((int)Texts.BackSpinValue).text = $"<size={41}>{Mathf.Abs(value):F0}</size> rpm";

		arrowRT.anchoredPosition = new Vector2(0f, 0f);

		// 백스핀
		if (arrowRT.localScale.x == 2)
		{
			// The tilt follows the launch angle: −58 + angle for back spin and 58 + angle for top
			// spin. Example angle 12: −46° or 70°.
			arrowRT.rotation = Quaternion.Euler(0f, 0f, -58f + parentAngle);
		}
		else if (arrowRT.localScale.x == -2)
		{
			arrowRT.rotation = Quaternion.Euler(0f, 0f, ArrowAngle + parentAngle);
		}


		float gap = parentAngle; //어미자 각도이니까 그정도 옆으로 벌여줌

		float omega = gap * Mathf.PI / 180; // 각도를 호도로 변환
		// y = ball y + lineLength·sin(angle)/2 + 100, using +angle where the side-spin box uses
		// −angle.
		GetObject((int)GameObjects.BackSpinInfo).GetComponent<RectTransform>().anchoredPosition = new Vector2(lineLength, goldBallPos.y + lineLength * Mathf.Sin(omega) / 2 + 100f);
	}

	/// <summary>
	/// Receives the negated attack angle, so a negative value (−value &gt; 0) is labelled
	/// "Ascending" and a positive one "Descending". Example: attack angle 3 arrives as −3, giving
	/// "Ascending" and "3.0". The box is placed at (−1.5·lineLength, value), like the in-to-out
	/// box.
	/// </summary>
	private void DrawDescendingLine(float value)
	{
		if (Mathf.Approximately(0, value))
		{
			GetText((int)Texts.DescendingTitle).text = "";
		}
		else
		{
			GetText((int)Texts.DescendingTitle).text = -value > 0 ? "Ascending" : "Descending";
		}
		GetText((int)Texts.DescendingValue).text = $"<size={23}>{Mathf.Abs(value):F1}{IVUtil.GetAngleSymbol()}</size>";

		Transform line_parent = GetObject((int)GameObjects.DescendingLine).transform;
		RectTransform trInfo = GetObject((int)GameObjects.DescendingInfo).GetComponent<RectTransform>();

		RotateDescendingLine(line_parent, trInfo, value);

		if (Mathf.Approximately(0, value))
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.DescendingValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.DescendingTitle).alignment = TextAlignmentOptions.Center;
		}
		else if (value > 0f)
		{
			trInfo.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.DescendingValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.DescendingTitle).alignment = TextAlignmentOptions.Left;
		}
		else if (value < 0f)
		{
			trInfo.pivot = new Vector2(0f, 1f);
			GetText((int)Texts.DescendingValue).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.DescendingTitle).alignment = TextAlignmentOptions.Right;
		}

		trInfo.anchoredPosition = new Vector2(-lineLength * 1.5f, value);
	}

	/// <summary>
	/// Turns the line by −value; the info transform is not changed.
	/// </summary>
	protected virtual void RotateDescendingLine(Transform trLine, Transform trInfo, float value)
	{
		trLine.rotation = Quaternion.Euler(new Vector3(0, 0f, -value));
	}

	/// <summary>
	/// The text is unsigned with one decimal. Zero forces the box to (−135, 150) and a negative
	/// value to (−130, 195). A positive value changes only pivot and alignment, so the box keeps
	/// its previous anchored position, which InitUI sets to (15, 190).
	/// </summary>
	private void DrawDynamicLoft(float value)
	{
		GetText((int)Texts.DynamicLoftValue).text = $"<size={23}>{Mathf.Abs(value):F1}{IVUtil.GetAngleSymbol()}</size>";

		Transform line_parent = GetObject((int)GameObjects.DynamicLoftLine).transform;

		RectTransform infoRT = GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>();

		RotateDynamicLoftLine(line_parent, infoRT, value);


		Vector2 parent_sizeDelta = line_parent.GetComponent<RectTransform>().sizeDelta;
		// Angle의 밸류값(rotate)를 무시하고  dynamicLoft angle값만 체크해서 아랫줄만 up, down 위치 매번 변경. Angle값 무시한 이유는 Angle이 변화마다 dynamicloft 위치 바뀜.
		if (Mathf.Approximately(0, value))
		{
			infoRT.pivot = new Vector2(0f, 0f);
			GetText((int)Texts.DynamicLoftTitle).alignment = TextAlignmentOptions.Center;
			GetText((int)Texts.DynamicLoftValue).alignment = TextAlignmentOptions.Center;
			infoRT.anchoredPosition = new Vector2(-135f, 150f); // 겹침에 의한 레이아웃 움직임이 들어가서 강제로 위치 지정
		}
		else if (value > 0f)
		{
			infoRT.pivot = new Vector2(1f, 1f);
			GetText((int)Texts.DynamicLoftTitle).alignment = TextAlignmentOptions.Right;
			GetText((int)Texts.DynamicLoftValue).alignment = TextAlignmentOptions.Center;
		}
		else if (value < 0f)
		{
			infoRT.pivot = new Vector2(0f, 1f);
			GetText((int)Texts.DynamicLoftTitle).alignment = TextAlignmentOptions.Left;
			GetText((int)Texts.DynamicLoftValue).alignment = TextAlignmentOptions.Center;
			infoRT.anchoredPosition = new Vector2(-130f, 195f);
		}
	}

	/// <summary>
	/// Starts from −90°, the same rest pose InitUI sets, and turns by value.
	/// </summary>
	protected virtual void RotateDynamicLoftLine(Transform trLine, Transform trInfo, float value)
	{
		trLine.rotation = Quaternion.Euler(new Vector3(0, 0f, -90 + value));
	}

	/// <summary>
	/// Returns a fixed 30.
	/// </summary>
	private float GetLengthOfBetweenArcAndInfoText() => 30;

	/// <summary>
	/// Compares the two rects in their own local spaces, with no conversion to a shared space, and
	/// returns true if they intersect.
	/// </summary>
	private bool AreRectOverlapping(RectTransform t1, RectTransform t2)
	{
		Rect rect1 = t1.rect;
		Rect rect2 = t2.rect;

		return rect1.Overlaps(rect2);
	}

	/// <summary>
	/// Moves the dynamic loft box 100 units left and 100 up, each scaled by Offset on its own axis.
	/// </summary>
	private void MoveDynamicLoft()
	{
		RectTransform trInfo = GetObject((int)GameObjects.DynamicLoftInfo).GetComponent<RectTransform>();
		trInfo.anchoredPosition = new Vector2(trInfo.anchoredPosition.x - 100f * Offset.x, trInfo.anchoredPosition.y + 100 * Offset.y);
	}

	/// <summary>드라이버 초기 포인터 위치 계산</summary>
	private void CalcClubViewBasePosition()
	{
		// defY is half of 1920·Offset.x (horizontal) and defX is half of 1080·Offset.y (vertical).
		// Index 0 adds (−460, 151)·Offset and index 1 adds (−460, −345)·Offset. Example with
		// Offset (1,1): (500, 691) and (500, 195).
		float defY = 1920 * Offset.x / 2;
		float defX = 1080 * Offset.y / 2;
		float deltaX = TopViewDeltaX * Offset.x;
		float deltaY = TopViewDeltaY * Offset.y;
		_screenCenterPositionsForDrivers.Add(new Vector2(defY + deltaX, defX + deltaY));
		float deltaX2 = SideViewDeltaX * Offset.x;
		float deltaY2 = SideViewDeltaY * Offset.y;
		// Runs once from Start. A second call would append further entries, while the arcs keep
		// reading indices 0 and 1.
		_screenCenterPositionsForDrivers.Add(new Vector2(defY + deltaX2, defX + deltaY2));
	}

	/// <summary>방향각 얼만큼 왼쪽으로 실패했는지, 오른쪽으로 굽어 갔는지 판별해서 방향 어미자 빨간 인디케이터 : Circular Arc</summary>
	private void DrawDirectionRedIndicator(float sensorAngle)
	{
		// Draws an arc of radius 255·Offset.x about the top-view pivot: 90 to 90+angle for
		// positive readings and 90−angle to 90 for negative ones. A reading of exactly 0 returns
		// before drawing, so the previous arc stays on screen.
		CheckVectorLine(VectorKind.Dir);
		float radiusX = _redIndicatorRadiusX[0];
		// Example: a 10° reading gives an arc of 10 + 20·180/(255π) ≈ 14.5°.
		float angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		if (Equal(0, sensorAngle))
		{
			return;
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[0].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[0] * Offset.x, _redIndicatorRadiusY[0] * Offset.x, 90, 90 + angle);
		}
		else
		{
			_vectorLines[0].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[0] * Offset.x, _redIndicatorRadiusY[0] * Offset.x, 90 - angle, 90);
		}

		_vectorLines[0].Draw();
	}

	/// <summary>페이스각 완전히 오픈했을 때는 우를 향하고 클로즈했을 때는 좌를 향한다. 참고로 초반이 좌를 향하니 각도에따라 더해줌. 오른손, 왼손 주의 </summary>
	private void DrawFaceOpenedRedIndicator(float sensorAngle)
	{
		// Radius 120 about the top-view pivot. The base angle is 180 for Handed 0 and 0 otherwise.
		// Zero and positive readings draw from base+1 to base+1+angle, and negative ones from
		// base−angle to base. A 0 reading still draws a margin stub of 20·180/(120π) ≈ 9.5°.
		CheckVectorLine(VectorKind.FaceOpened);
		var radiusX = _redIndicatorRadiusX[4];
		var angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		var initial = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 0 ? 180 : 0;
		if (Equal(0, sensorAngle))
		{
			_vectorLines[4].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[4] * Offset.x, _redIndicatorRadiusY[4] * Offset.x, initial + 1f, initial + 1f + angle);
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[4].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[4] * Offset.x, _redIndicatorRadiusY[4] * Offset.x, initial + 1f, initial + 1f + angle);
			float a = Mathf.Sign(angle * Mathf.Deg2Rad);
			float b = Mathf.Cos(angle * Mathf.Deg2Rad);
			Debug.Log($"FaceOpened -----> x:{_screenCenterPositionsForDrivers[0].x}, y:{_screenCenterPositionsForDrivers[0].y}");
		}
		else
		{
			_vectorLines[4].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[4] * Offset.x, _redIndicatorRadiusY[4] * Offset.x, initial - angle, initial);
		}

		_vectorLines[4].Draw();
	}

	private void DrawIntoOutRedIndicator(float sensorAngle)
	{
		// Radius 255 about the top-view pivot, based at 270°. Zero and positive readings draw 270
		// to 270+angle, and negative ones 270−angle to 270. A 0 reading still draws the ≈ 4.5°
		// margin.
		CheckVectorLine(VectorKind.IntoOut);
		float radiusX = _redIndicatorRadiusX[1];
		float angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		if (Equal(0, sensorAngle))
		{
			_vectorLines[1].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270, 270 + angle);
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[1].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270, 270 + angle);
		}
		else
		{
			_vectorLines[1].MakeArc(_screenCenterPositionsForDrivers[0], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270 - angle, 270);
		}

		_vectorLines[1].Draw();
	}

	private void DrawAngleRedIndicator(float sensorAngle)
	{
		// Uses radius 255 from slot 0, but about the side-view pivot. Zero and positive readings
		// draw 90−angle to 90 and negative ones 90 to 90+angle, the reverse of the direction arc.
		CheckVectorLine(VectorKind.Angle);
		float radiusX = _redIndicatorRadiusX[0];
		float angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		if (Equal(0, sensorAngle))
		{
			_vectorLines[2].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[0] * Offset.x, _redIndicatorRadiusY[0] * Offset.x, 90 - angle, 90);
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[2].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[0] * Offset.x, _redIndicatorRadiusY[0] * Offset.x, 90 - angle, 90);
		}
		else
		{
			_vectorLines[2].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[0] * Offset.x, _redIndicatorRadiusY[0] * Offset.x, 90, 90 + angle);
		}

		_vectorLines[2].Draw();
	}

	private void DrawDynamicLoftRedIndicator(float sensorAngle)
	{
		// Radius 155 about the side-view pivot, based at 360°. Zero and positive readings draw
		// 360−angle to 360, and negative ones 360 to 360+angle. A 0 reading draws a margin of
		// 20·180/(155π) ≈ 7.4°.
		CheckVectorLine(VectorKind.DynamicLoft);
		float radiusX = _redIndicatorRadiusX[3];
		float angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		if (Equal(0, sensorAngle))
		{
			_vectorLines[5].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[3] * Offset.x, _redIndicatorRadiusY[3] * Offset.x, 360f - angle, 360f);
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[5].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[3] * Offset.x, _redIndicatorRadiusY[3] * Offset.x, 360f - angle, 360f);
		}
		else
		{
			_vectorLines[5].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[3] * Offset.x, _redIndicatorRadiusY[3] * Offset.x, 360f, 360f + angle);
		}

		_vectorLines[5].Draw();
	}

	private void DrawDescendingRedIndicator(float sensorAngle)
	{
		// Same radius and 270° base as the in-to-out arc, but about the side-view pivot.
		CheckVectorLine(VectorKind.Desc);
		float radiusX = _redIndicatorRadiusX[1];
		float angle = GetArcAngle(radiusX, Mathf.Abs(sensorAngle), RedIndicatorRemainLength);
		if (Equal(0, sensorAngle))
		{
			_vectorLines[3].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270, 270 + angle);
		}
		else if (sensorAngle > 0f)
		{
			_vectorLines[3].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270, 270 + angle);
		}
		else
		{
			_vectorLines[3].MakeArc(_screenCenterPositionsForDrivers[1], _redIndicatorRadiusX[1] * Offset.x, _redIndicatorRadiusY[1] * Offset.x, 270 - angle, 270);
		}

		_vectorLines[3].Draw();
	}

	/// <summary>
	/// Creates the arc for kind in its _vectorLines slot only if that slot is empty. The line gets
	/// room for 201 points, the Offset-scaled _lineWidth, continuous welded segments and red
	/// colour. An existing line is reused as is.
	/// </summary>
	private void CheckVectorLine(VectorKind kind)
	{
		switch (kind)
		{
			case VectorKind.Dir:
				if (_vectorLines[(int)VectorKind.Dir] == null)
				{
					_vectorLines[(int)VectorKind.Dir] = new VectorLine("Dir_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.Dir].color = _indicatorColor;
				}

				break;
			case VectorKind.FaceOpened:
				if (_vectorLines[(int)VectorKind.FaceOpened] == null)
				{
					_vectorLines[(int)VectorKind.FaceOpened] = new VectorLine("FaceOpend_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.FaceOpened].color = _indicatorColor;
				}

				break;
			case VectorKind.IntoOut:
				if (_vectorLines[(int)VectorKind.IntoOut] == null)
				{
					_vectorLines[(int)VectorKind.IntoOut] = new VectorLine("IntoOut_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.IntoOut].color = _indicatorColor;
				}

				break;
			case VectorKind.Angle:
				if (_vectorLines[(int)VectorKind.Angle] == null)
				{
					_vectorLines[(int)VectorKind.Angle] = new VectorLine("Angle_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.Angle].color = _indicatorColor;
				}

				break;
			case VectorKind.DynamicLoft:
				if (_vectorLines[(int)VectorKind.DynamicLoft] == null)
				{
					_vectorLines[(int)VectorKind.DynamicLoft] = new VectorLine("DynamicLoft_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.DynamicLoft].color = _indicatorColor;
				}

				break;
			case VectorKind.Desc:
				if (_vectorLines[(int)VectorKind.Desc] == null)
				{
					_vectorLines[(int)VectorKind.Desc] = new VectorLine("Desc_LineArc", new List<Vector2>(201), null, _lineWidth, LineType.Continuous, Joins.Weld);
					_vectorLines[(int)VectorKind.Desc].color = _indicatorColor;
				}

				break;
		}
	}

	/// <summary>
	/// Float comparison with Unity's tolerance.
	/// </summary>
	private bool Equal(float a, float b) => Mathf.Approximately(a, b);

	// r*theta 호의 길이 함수, 여유값을 더해 준다.
	private float GetArcAngle(float radius, float degree, float addLength)
	{
		// Converts degrees to arc length r·θ, adds addLength, then converts back, so the result is
		// degree + addLength·180/(r·π). Example r=255, 10°, add 20: the arc is 44.5 + 20 = 64.5,
		// which converts back to ≈ 14.5°.
		addLength = radius * degree * Mathf.Deg2Rad + addLength; // 시계 반대 방향으로 라인 굴려 짐.
		return addLength * 180 / (radius * Mathf.PI);
	}

	/// <summary>
	/// The same arc length as GetArcAngle's intermediate value, returned without converting back to
	/// degrees.
	/// </summary>
	private float GetArcLength(float radius, float degree, float addLength)
	{
		return radius * (degree * Mathf.Deg2Rad) + addLength;
	}

	#endregion

	#region draw end point

	/// <summary>
	/// Finds the centre X line and total label by name on each call. In display mode 1 it draws a
	/// red vertical line from the last screen-space ball point to the centre line's height. In the
	/// NearPinDataMode scene it adds a second line from the ball to the target's x. It then shows
	/// the end indicator and writes the side error: the parsed total scaled by the last canvas
	/// point's y/x ratio.
	/// </summary>
	protected virtual void DrawTopViewSideError()
	{
		XCenter = GameObject.Find("XLine_Center");
		totalDistance = GameObject.Find("PlayTotalValue");
		RectTransform rt = GetObject((int)GameObjects.TopViewBaseXLine).transform.GetComponent<RectTransform>();
		var distance = GetDistance(rt.sizeDelta.x);
		float yDistance = 350f / (TopViewHeightDivideByCount * TopViewMeterPerOneLine);
		// Written by DrawTopLine on every live sample, so this is the newest top-view point.
		var pos_last = lastBallPos; // 마지막 볼 좌표

		// 운체일 때만 x축 타겟라인 생성
		if (IVGameSetting._displayMode == 1)
		{

			// Created once with width 5. Later shots move its two points and redraw it at width 2.
			if (sideErrorLine == null)
			{
				sideErrorLine = VectorLine.SetLine(Color.red, new Vector2(pos_last.x, pos_last.y), new Vector2(pos_last.x, XCenter.transform.position.y));
				sideErrorLine.lineWidth = 5f;
				sideErrorLine.collider = false;
				sideErrorLine.active = true;
			}
			else
			{
				sideErrorLine.points2[0] = new Vector2(pos_last.x, pos_last.y);
				sideErrorLine.points2[1] = new Vector2(pos_last.x, XCenter.transform.position.y);
				sideErrorLine.lineWidth = 2f;
				sideErrorLine.Draw();
			}

			// The target line is rebuilt on every shot; the previous instance is only deactivated.
			if (SceneManager.GetActiveScene().name == "NearPinDataMode")
			{
				targetPos = GetObject((int)GameObjects.TopViewTargetDistanceRedFocus);
				if (targetLine == null)
				{
					targetLine = VectorLine.SetLine(Color.red, new Vector2(pos_last.x, pos_last.y), new Vector2(targetPos.transform.position.x, XCenter.transform.position.y));
					targetLine.lineWidth = 5f;
					targetLine.collider = true;
					targetLine.active = true;
				}
				else
				{
					targetLine.active = false;
					targetLine = VectorLine.SetLine(Color.red, new Vector2(pos_last.x, pos_last.y), new Vector2(targetPos.transform.position.x, XCenter.transform.position.y));
					targetLine.lineWidth = 5f;
					targetLine.collider = true;
					targetLine.active = true;
				}
			}
		}

		GetObject((int)GameObjects.EndIndicator).GetComponent<RectTransform>().gameObject.SetActive(true);
		var yValue = pos_last.y / yDistance;

		// The total text must start with a number followed by a space, for example "150.0 yd".
		// Anything else is read as 0.
		string[] playTotalValues = GetText((int)Texts.Total).text.Split(' ');
		float.TryParse(playTotalValues[0], out float playTotalValue);
		// Example: a last canvas point of (200, 20) with a total of "150.0" gives 20/200·150 =
		// 15.0.
		float TotalDistanceOutValue = (lastBallPosCanvas.y / lastBallPosCanvas.x) * playTotalValue;
		// Distance_unit 0 prints metres directly; other settings go through the ft unit formatter.
		if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) == 0)
		{
			GetText((int)Texts.SideErrorValue).text = $"{Mathf.Abs(TotalDistanceOutValue):F1}m";
		}
		else
		{
			var sideValue = IVUtil.AttachUnitNameToValue(Mathf.Abs(TotalDistanceOutValue), IVGameSetting.GameSettingEnum.ft);
			GetText((int)Texts.SideErrorValue).text = sideValue;

		}
	}

	/// <summary>
	/// Empty hook for subclasses.
	/// </summary>
	protected virtual void CheckMinimumDistance(float x, float dx, RectTransform tr)
	{
	}

	/// <summary>
	/// Maps a canvas-space point to screen pixels: half the canvas size plus the point, all scaled
	/// by Offset, with the top view raised by 193 units. Example with Offset (1,1) on a 1920x1080
	/// canvas: (100, 20) becomes (1060, 753). The point becomes the last ball position, is appended
	/// to the TotalShotCount list, and the line stored under ShotCount is drawn.
	/// </summary>
	private void DrawTopLine(Vector3 pos)
	{
		Vector3 realpos = new Vector3(_canvasSizeDelta.x * Offset.x * 0.5f + pos.x * Offset.x,
			(_canvasSizeDelta.y * Offset.y * 0.5f) + (pos.y * Offset.y) + (193f * Offset.y), pos.z);

		lastBallPos = realpos;
		lastBallPosCanvas = pos;

		// topView 라인들의 좌표를 shotcount(그린 횟수)별로 관리
		_topDistanceDrawPositions.TryGetValue(DataModeShotSimulator.TotalShotCount, out var points);
		// The list is stored back even when it already existed, so the dictionary entry always
		// holds the list just used.
		if (points == null) points = new List<Vector2>();
		_topDistanceDrawPositions[DataModeShotSimulator.TotalShotCount] = points;
		points.Add(realpos);

		// shotCount별 백라인 select or create
		_topDistanceVectorLines.TryGetValue(DataModeShotSimulator.ShotCount, out var line);
		// A line whose point list is not this shot's list is destroyed and rebuilt. This happens,
		// for example, after ShotCount was reset to 0 while TotalShotCount moved on, so the slot
		// takes the new shot.
		if (line != null && line.points2 != points) VectorLine.Destroy(ref line);
		if (line == null)
		{
			// New lines are masked to the view frame and start in distanceLineOriginColor; Update
			// recolours them afterwards.
			line = new VectorLine(VectorLineName, _topDistanceDrawPositions[DataModeShotSimulator.TotalShotCount], null, _lineWidth, LineType.Continuous, Joins.Fill);
			line.SetMask(GetObject((int)GameObjects.TopViewDistanceFrame));
			line.color = distanceLineOriginColor;
			Debug.Log($"originColor:{distanceLineOriginColor}");
			_topDistanceVectorLines[DataModeShotSimulator.ShotCount] = line;
		}

		line.Draw();
	}

	/// <summary>
	/// Same mapping as DrawTopLine, but offset by SideYFromCenter (−277 by default), so (100, 20)
	/// becomes (1060, 283) on a 1920x1080 canvas with Offset 1. It does not update lastBallPos.
	/// </summary>
	private void DrawSideLine(Vector3 pos)
	{
		Vector3 realpos = new Vector3(_canvasSizeDelta.x * Offset.x * 0.5f + pos.x * Offset.x,
			_canvasSizeDelta.y * Offset.y * 0.5f + pos.y * Offset.y + SideYFromCenter * Offset.y, pos.z);

		// sideView 라인들의 좌표를 shotcount(그린 횟수)별로 관리
		_sideDistanceDrawPositions.TryGetValue(DataModeShotSimulator.TotalShotCount, out var points);
		if (points == null)
		{
			points = new List<Vector2>();
			_sideDistanceDrawPositions[DataModeShotSimulator.TotalShotCount] = points;
		}
		points.Add(realpos);

		// shotCount별 백라인 select or create
		_sideDistanceVectorLines.TryGetValue(DataModeShotSimulator.ShotCount, out var line);
		// Same rebuild rule as the top-view line.
		if (line != null && line.points2 != points) VectorLine.Destroy(ref line);
		if (line == null)
		{
			line = new VectorLine(VectorLineName, _sideDistanceDrawPositions[DataModeShotSimulator.TotalShotCount], null, _lineWidth, LineType.Continuous, Joins.Fill);
			line.SetMask(GetObject((int)GameObjects.SideViewDistanceFrame));
			line.color = distanceLineOriginColor;
			_sideDistanceVectorLines[DataModeShotSimulator.ShotCount] = line;
		}

		line.Draw();
	}
	#endregion

	#region private draw red graph
	private void InitRedGraph()
	{
	}

	/// <summary>
	/// Sets a two-point LineRenderer from goal to the same x and z at the centre X line's height.
	/// </summary>
	private void DrawRedStick(Vector3 goal)
	{
		XCenter = GameObject.Find("XLine_Center");
		lr.positionCount = 2;
		lr.SetPosition(0, goal);
		lr.SetPosition(1, new Vector3(goal.x, XCenter.transform.position.y, goal.z));
	}
	#endregion

	/// <summary>
	/// Screen-space and canvas-space forms of the newest top-view sample. DrawTopLine writes them
	/// and DrawTopViewSideError reads them.
	/// </summary>
	public Vector3 lastBallPos;
	public Vector3 lastBallPosCanvas;
	/// <summary>
	/// Fires a simulated shot with no arguments and shows the traces again; Update calls this for
	/// the S key in test mode.
	/// </summary>
	public void ShootBallButtonEvent()
	{
		DataModeShotSimulator.ShootBallButtonEvent();
		VisibleVectorLine();
	}
}
