/*
 * Runs a putting practice screen that measures each putt. It binds child objects, images and
 * TextMeshPro texts by enum member name, picks a target distance from game settings, and derives a
 * pixel-per-meter and pixel-per-foot scale from the target circle's size. Shots arrive through the
 * IVGameData delegate and are forwarded to IVDataModeShotSimulator, and live ball positions are
 * converted into canvas coordinates under the start point. When a shot finishes, the screen draws
 * guide lines, computes distance, distance to hole and side error, leaves a marker for the shot
 * and readies the next one. Awake binds first and runs InitBefore before InitScene, because every
 * later placement uses the scale InitBefore computes.
 */
#define IV_DEBUG_ON

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Vectrosity;
using static IVInputManager;
using static IVGameData;

#pragma warning disable 108, 114

public class IVPuttingDataModeSystem : MonoBehaviour
{
    private const float CircleRadius = 3f;

    /// <summary>
    /// Each member name must match a child object's name, because Bind looks children up by
    /// Enum.GetNames and GetObject indexes the bound array by the member's position.
    /// </summary>
    private enum GameObjects
    {
        Canvas,
        Ball, // 공이 쏘아질 위치
        Setting, // 세팅 버튼 
        RedPoint,
        StartPoint,
        TargetCircleCenter,
        GolfBall,
        CenterHole, // 타겟 서클의 가운데 빨간 점
        StartToBallLine, // 시작점에서 공까지의 라인, 노랑색
        CenterHoleToBallLine, //홀에서 공까지의 빨간색 라인. 짧을때에는 초록색으로 표시됨
        UpPointLine,
        DownPointLine,
        BallToCenterPointLine,
        SideError,
        InnerSideErrorInfo,
        OuterSideErrorInfo_1,
        OuterSideErrorInfo_2,
        OuterSideErrorInfo_3,
        OuterSideErrorInfo_4,
        DisToHoleInfo,
        Point,
        Units,
        MainCamera,
    }

    /// <summary>
    /// Bound as UnityEngine.UI.Image by name; its size sets the meter and foot pixel scale in
    /// InitBefore.
    /// </summary>
    private enum Images
    {
        TargetCircleCenter,
    }

    /// <summary>
    /// Bound as TextMeshProUGUI by name. Reordering members changes the index each GetText cast
    /// resolves to.
    /// </summary>
    protected enum Texts
    {
        BallSpeedValue,
        DirectionValue,
        TargetDistanceValue,
        InnerSideErrorValue, // side error count
        DistanceValue_M,
        DistanceValue_Ft,
        DistanceValue_In,
        DistanceToHoleValue_M,
        DistanceToHoleValue_Ft,
        DistanceToHoleValue_In,
        SideErrorValue_M,
        SideErrorValue_Ft,
        SideErrorValue_In,
        DisToHoleValue,
        SideErrorValue_1,
        SideErrorValue_2,
        SideErrorValue_3,
        SideErrorValue_4,
    }

    public TMP_Text _distanceToHoleTitle;
    /// <summary>
    /// One rest marker per shot. OriginPos is stored relative to the hole, so the marker can follow
    /// the hole when the target distance moves it.
    /// </summary>
    private class PointInfo
    {
        public GameObject Ball { get; set; }
        public Vector3 OriginPos { get; set; }
    }

    private GameObject _vectorCanvas;
    private Coroutine _coLookAtObjects;

    private int _bounceCount = 0;

    /// <summary>
    /// Read only by fields in this class and not otherwise used below.
    /// </summary>
    private readonly Color distanceLineOriginColor = new Color(1.0f, 0.63529414f, 0.0f, 1.0f);

    /// <summary>
    /// Canvas pixels for one meter and one foot, set in InitBefore from the target circle width.
    /// Both stay 0 until then, so any placement done earlier collapses to the origin.
    /// </summary>
    private float _pixelPerOneMeter = 0;
    private float _pixelPerOneFt = 0;
    private GameObject _startPoint;
    private Vector2 _targetCircleSize;
    private Vector2 _targetCirclePosition;
    private VectorLine _vectorLineBallToCenter;

    /// <summary>
    /// Keyed by the simulator's ShotCount. CalcStartPointByTargetDistance reads keys 1 to Count in
    /// order, so shot counts are expected to start at 1 with no gaps.
    /// </summary>
    readonly Dictionary<int, PointInfo> _points = new Dictionary<int, PointInfo>();
    readonly IVDataModeTraceLineColor _traceLineColor = new IVDataModeTraceLineColor();

    /// <summary>
    /// -1 matches no unit index, so the first UpdateDistanceUnitSettingValues call always writes
    /// the scale labels.
    /// </summary>
    private int _unit = -1;
    /// <summary>
    /// Holds the chosen target distance in the unit setting's unit (m or ft), until DrawInfoText
    /// converts a feet value to meters.
    /// </summary>
    private float _targetDistance = 5.0f;

    /// <summary>
    /// Filled in InitAfter. _offset is the ratio of canvas size to screen pixels; for example, a
    /// 1920-wide canvas on a 3840-pixel screen gives x = 0.5.
    /// </summary>
    protected Vector2 _canvasSizeDelta;
    protected Vector2 _offset;

    /// <summary>
    /// Step added to the minimum index in sequential distance mode. InitScene resets it to 0 and
    /// NextShotReady advances it by one.
    /// </summary>
    int _distance_step = 0;
    IVDataModeShotSimulator DataModeShotSimulator;
    int fontSize = 50;

    const bool ShowSideError = false;

    /// <summary>
    /// Shows or hides all three guide lines together. Shots, the settings popup and the simulator's
    /// start callback all toggle them through here.
    /// </summary>
    void DrawTraceLines(bool visible)
    {
        GetObject((int)GameObjects.StartToBallLine).SetActive(visible);
        GetObject((int)GameObjects.CenterHoleToBallLine).SetActive(visible);
        GetObject((int)GameObjects.BallToCenterPointLine).SetActive(visible);
    }

    /// <summary>
    /// Turns the line so its up axis points at the ball's local position and sets its height to
    /// that position's length. A line anchored at the shared local origin therefore ends at the
    /// ball; for a ball at (30, 40) the height is 50.
    /// </summary>
    void DrawYellowLineStartPointToBall()
    {
        var currentPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;

        var rt = GetObject((int)GameObjects.StartToBallLine).GetComponent<RectTransform>();
        rt.up = GetObject((int)GameObjects.GolfBall).transform.localPosition;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, currentPos.magnitude);
    }

    /// <summary>
    /// The angle is the z rotation that takes straight up onto the hole-to-ball vector. The height
    /// is the hole-to-ball distance, so a line placed at the hole reaches the ball.
    /// </summary>
    void DrawRedLineCenterHoleToBall()
    {
        var holePos = GetObject((int)GameObjects.CenterHole).transform.localPosition;
        var currentPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
        // FromToRotation of up to (ball - hole) gives the line's heading, for example 0 when the
        // ball lies straight above the hole.
        var angle = Quaternion.FromToRotation(Vector3.up, (currentPos - holePos)).eulerAngles.z;

        var rt = GetObject((int)GameObjects.CenterHoleToBallLine).GetComponent<RectTransform>();
        rt.up = GetObject((int)GameObjects.GolfBall).transform.localPosition;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, (holePos - currentPos).magnitude);
        // Setting localRotation replaces the orientation that rt.up gave above, so the angle from
        // the hole is what finally applies.
        rt.localRotation = Quaternion.Euler(new Vector3(rt.rotation.x, rt.rotation.y, angle));
    }

    void DrawRedLineCenterLineToBall()
    {
        //점선 세로선! 
        var currentPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
        // Projects the ball onto the vertical center axis (x = 0) at the same height, so the line
        // runs horizontally from the axis to the ball.
        var tempPos = new Vector3(0.0f, currentPos.y, currentPos.z);

        var rt = GetObject((int)GameObjects.BallToCenterPointLine).GetComponent<RectTransform>();
        rt.localPosition = tempPos;

        // For a ball at (40, 120), tempPos is (0, 120), the length is 40, and turning up onto +x
        // gives eulerAngles.z = 270.
        var angle = Quaternion.FromToRotation(Vector3.up, (currentPos - tempPos)).eulerAngles.z;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, (tempPos - currentPos).magnitude);
        rt.localRotation = Quaternion.Euler(new Vector3(rt.rotation.x, rt.rotation.y, angle));
    }

    /// <summary>
    /// Runs on Shot_Done before RemoveBallPositions clears the simulator, so ShotCount still names
    /// the shot just finished. Only the first call per shot count creates a marker; later calls
    /// just recolor.
    /// </summary>
    void DrawPoint()
    {
        _points.TryGetValue(DataModeShotSimulator.ShotCount, out var pointInfo);

        if (pointInfo == null)
        {
            var go = GetObject((int)GameObjects.Point);

            // The marker is a copy of the hidden Point template. OriginPos records the ball's
            // offset from the hole at the moment of creation.
            pointInfo = new PointInfo
            {
                Ball = Instantiate(go),
                OriginPos = GetObject((int)GameObjects.GolfBall).GetComponent<RectTransform>().localPosition - GetObject((int)GameObjects.CenterHole).transform.localPosition
            };
            // Parenting under StartPoint puts the marker in the same space as the GolfBall, so
            // copying the ball's localPosition places it where the ball rests.
            pointInfo.Ball.transform.SetParent(GetObject((int)GameObjects.StartPoint).GetComponent<RectTransform>());
            pointInfo.Ball.SetActive(true);
            pointInfo.Ball.transform.localPosition = GetObject((int)GameObjects.GolfBall).GetComponent<RectTransform>().localPosition;
            // Sibling index 0 draws the marker first, beneath later UI under the same parent.
            pointInfo.Ball.transform.SetSiblingIndex(0);
            _points[DataModeShotSimulator.ShotCount] = pointInfo;
        }

        ChangePointColorToGray();
    }

    /// <summary>
    /// Recolors markers whose keys run from Count-2 down to Count-6, handing out successive colors
    /// from IVDataModeTraceLineColor starting at index 0. With 7 markers, keys 5, 4, 3, 2 and 1
    /// receive colors 0 to 4, and key 7 keeps its prefab color.
    /// </summary>
    void ChangePointColorToGray()
    {
        var index = 0;
        for (var i = _points.Count - 2; i > _points.Count - 7; i--)
        {
            // A missing key (for example one below 1) is skipped without using a color index.
            _points.TryGetValue(i, out var pointInfo);
            if (pointInfo == null) continue;

            if (i == _points.Count - 1)
            {
                index = 0;
                continue;
            }

            var color = _traceLineColor.GetColor(index++);
            pointInfo.Ball.GetComponent<UnityEngine.UI.Image>().color = color;
        }
    }

    /// <summary>
    /// Walks keys Count-6 down to 1 and gives each marker the disabled color. Every key in that
    /// range must exist, because pointInfo is dereferenced without a null check.
    /// </summary>
    void DisableTraceLineColors()
    {
        for (var i = _points.Count - 7; i >= 0; i--)
        {
            _points.TryGetValue(i + 1, out var pointInfo);

            var color = _traceLineColor.GetDisableColor();
            pointInfo.Ball.GetComponent<UnityEngine.UI.Image>().color = color;
        }
    }

    /// <summary>
    /// Reads the launch and rest positions from the simulator, turns them into a flat frame with
    /// forward in z and sideways in x, and publishes the three measurements through SetGameData
    /// before placing the distance-to-hole label.
    /// </summary>
    void DrawInfoText()
    {
        var distance_unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        // Any unit other than index 0 is treated as feet. For example, a 10 ft target becomes
        // about 3.048 m, so all three measurements below come out in meters.
        if (0 != distance_unit)
        {
            // 미터 단위로 계산하기 위해서 targetDistance가 feet 단위인 경우 meter 단위로 변경한다.
            _targetDistance = IVUtil.ConvertFeetToMeter(_targetDistance);
        }

        var startBallPosition = DataModeShotSimulator.GetStartBallPosition(); //공이 쏘아지는 곳
        var lastPos = DataModeShotSimulator.GetLastPosition(); //공이 착지하는??? 곳
        var targetPos = new Vector3(0.0f, 0.0f, _targetDistance);

        // Swaps axes: the simulator's x becomes forward z and its negated z becomes sideways x. Y
        // is zeroed so the distances are measured on the ground only.
        startBallPosition.z = DataModeShotSimulator.GetStartBallPosition().x;
        startBallPosition.x = -DataModeShotSimulator.GetStartBallPosition().z;
        lastPos.z = DataModeShotSimulator.GetLastPosition().x;
        lastPos.x = -DataModeShotSimulator.GetLastPosition().z;
        startBallPosition.y = 0.0f;
        lastPos.y = 0.0f;

        //거리
        var distance = (lastPos - startBallPosition).magnitude;
        //거리1
        var distanceToHole = (targetPos - lastPos).magnitude;
        //거리2
        var sideError = lastPos.x;

        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, distance);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, distanceToHole);
        IVUtil.SetGameData(IVGameData.GameDataEnum.SideError, sideError);

        //거리1 텍스트 위치.
        var dir = (targetPos - lastPos) * _pixelPerOneMeter;
        dir.y = -dir.z; // 3D 에서 2D 계산 시.. y 값이 z 값이 된다...이건 머징..
        dir.z = 0;
        EnableDistanceToHoleInfo(dir, distanceToHole);

        var sideErrorTransform = GetObject((int)GameObjects.SideError).transform;

        // The text is set even though every side-error info object is hidden just below.
        GetText((int)Texts.InnerSideErrorValue).text = IVUtil.AttachUnitNameToValue(sideError, IVGameSetting.GameSettingEnum.ft);

        GetObject((int)GameObjects.InnerSideErrorInfo).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_1).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_2).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_3).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_4).SetActive(false);
    }

    /// <summary>
    /// Writes a zero value with the ft unit name into each of the three result texts.
    /// </summary>
    void InitPlayInfoValues()
    {
        GetText((int)Texts.DistanceValue_M).text = IVUtil.AttachUnitNameToValue(0.0f, IVGameSetting.GameSettingEnum.ft);

        GetText((int)Texts.DistanceToHoleValue_M).text = IVUtil.AttachUnitNameToValue(0.0f, IVGameSetting.GameSettingEnum.ft);

        GetText((int)Texts.SideErrorValue_M).text = IVUtil.AttachUnitNameToValue(0.0f, IVGameSetting.GameSettingEnum.ft);
    }

    /// <summary>
    /// A value that is approximately zero leaves its text unchanged, so a zero reading keeps
    /// whatever was shown before.
    /// </summary>
    void ChangePlayInfoValues(float distance, float distanceToHole, float sideError)
    {
        if (!Mathf.Approximately(0, distance))
        {
            GetText((int)Texts.DistanceValue_M).text = IVUtil.AttachUnitNameToValue(distance, IVGameSetting.GameSettingEnum.ft);
        }

        if (!Mathf.Approximately(0, distanceToHole))
        {
            GetText((int)Texts.DistanceToHoleValue_M).text = IVUtil.AttachUnitNameToValue(distanceToHole, IVGameSetting.GameSettingEnum.ft);
        }

        if (!Mathf.Approximately(0, sideError))
        {
            GetText((int)Texts.SideErrorValue_M).text = IVUtil.AttachUnitNameToValue(sideError, IVGameSetting.GameSettingEnum.ft);
        }
    }

    /// <summary>
    /// Hides all side-error labels, then shows the one whose quadrant matches the signs of dir. If
    /// either component is exactly 0, no branch matches and every label stays hidden.
    /// </summary>
    void EnableOuterSideErrorInfo(Vector3 dir, float value)
    {
        GetObject((int)GameObjects.InnerSideErrorInfo).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_1).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_2).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_3).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_4).SetActive(false);

        if (0 < dir.x && 0 < dir.y)
        {
            //우 상
            GetObject((int)GameObjects.OuterSideErrorInfo_1).SetActive(true);
            GetText((int)Texts.SideErrorValue_1).text = IVUtil.AttachUnitNameToValue(value, IVGameSetting.GameSettingEnum.ft);
        }
        else if (0 > dir.x && 0 < dir.y)
        {
            //좌 상
            GetObject((int)GameObjects.OuterSideErrorInfo_2).SetActive(true);
            GetText((int)Texts.SideErrorValue_2).text = IVUtil.AttachUnitNameToValue(value, IVGameSetting.GameSettingEnum.ft);
        }
        else if (0 > dir.x && 0 > dir.y)
        {
            //좌 하
            GetObject((int)GameObjects.OuterSideErrorInfo_3).SetActive(true);
            GetText((int)Texts.SideErrorValue_3).text = IVUtil.AttachUnitNameToValue(value, IVGameSetting.GameSettingEnum.ft);
        }
        else if (0 < dir.x && 0 > dir.y)
        {
            //우 하
            GetObject((int)GameObjects.OuterSideErrorInfo_4).SetActive(true);
            GetText((int)Texts.SideErrorValue_4).text = IVUtil.AttachUnitNameToValue(value, IVGameSetting.GameSettingEnum.ft);
        }
    }

    /// <summary>
    /// Shows the inner label and moves it beside the hole, on the side opposite the ball's sideways
    /// offset: 30 px right with pivot 0 when dir.x is negative, 30 px left with pivot 1 when it is
    /// positive. When dir.x is about zero the label keeps its last position and only its text
    /// changes.
    /// </summary>
    void EnableInnerSideErrorInfo(Vector3 dir, float value)
    {
        GetObject((int)GameObjects.InnerSideErrorInfo).SetActive(true);
        GetObject((int)GameObjects.OuterSideErrorInfo_1).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_2).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_3).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_4).SetActive(false);

        //ball 이 좌우에 치우쳤을 문구 방향
        var innerErrorRT = GetObject((int)GameObjects.InnerSideErrorInfo).GetComponent<RectTransform>();
        var ball = GetObject((int)GameObjects.GolfBall).transform;
        var holeRT = GetObject((int)GameObjects.CenterHole).GetComponent<RectTransform>();
        if (!Mathf.Approximately(dir.x, 0))
        {
            if (dir.x < 0)
            {
                var ballPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    // The label's height is the hole's y plus one hole height when the ball sits
                    // level with or below the origin, and minus one hole height when it sits
                    // above.
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(30.0f, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(0, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(30.0f, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(0, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(30.0f, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(0, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                }
            }
            else if (dir.x > 0)
            {
                var ballPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(-30.0f, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(1.0f, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(-30.0f, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(1.0f, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(-30.0f, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        innerErrorRT.pivot = new Vector2(1.0f, innerErrorRT.pivot.y);
                        innerErrorRT.localPosition = tempPos;
                    }
                }
            }
        }

        GetText((int)Texts.InnerSideErrorValue).text = IVUtil.AttachUnitNameToValue(value, IVGameSetting.GameSettingEnum.ft);
    }

    /// <summary>
    /// Places the distance-to-hole label one hole height above or below the hole, chosen by the
    /// signs of dir.y and the ball's y. A dir.x near zero or negative puts the label at x = -50
    /// with pivot 1 so it extends leftward; a positive dir.x puts it at x = 100 with pivot 0 so it
    /// extends rightward. If dir.y is exactly 0 the label keeps its previous position.
    /// </summary>
    void EnableDistanceToHoleInfo(Vector3 dir, float value)
    {
        GetObject((int)GameObjects.DisToHoleInfo).SetActive(true);
        //ball 이 좌우에 치우쳤을 문구 방향
        var holeRT = GetObject((int)GameObjects.CenterHole).GetComponent<RectTransform>();
        var rt = GetObject((int)GameObjects.DisToHoleInfo).GetComponent<RectTransform>();
        if (Mathf.Approximately(dir.x, 0))
        {
            var ballPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
            var offset = new Vector2(-50, 40);
            // With dir.y negative, a ball at or below the origin puts the label above the hole,
            // and a ball above the origin puts it below. The dir.y > 0 branch mirrors this.
            if (dir.y < 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
            else if (dir.y > 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
        }
        else if (dir.x < 0)
        {
            var ballPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;
            var offset = new Vector2(-50, 40);
            if (dir.y < 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
            else if (dir.y > 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(1.0f, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
        }
        else if (dir.x > 0)
        {
            var ballPos = GetObject((int)GameObjects.GolfBall).transform.localPosition;

            var offset = new Vector2(100, 40);
            if (dir.y < 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        // 중간만큼 
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
            else if (dir.y > 0)
            {
                if ((holeRT.localPosition.y - (holeRT.sizeDelta.y / 2.0f) < ballPos.y)
                    || (holeRT.localPosition.y + (holeRT.sizeDelta.y / 2.0f) > ballPos.y))
                {
                    if (Mathf.Approximately(ballPos.y, 0))
                    {
                        //중간만큼
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y < 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y - holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                    else if (ballPos.y > 0)
                    {
                        var tempPos = new Vector3(offset.x, holeRT.localPosition.y + holeRT.sizeDelta.y, ballPos.z);
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        rt.localPosition = tempPos;
                    }
                }
            }
        }

        // units[0] is taken to be the meter label of the unit list, since index 0 is the meter
        // branch.
        var units = IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);
        var unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);

        string strValue = string.Empty;

        // In feet mode, the meter value is converted to feet and then formatted by
        // ConvertFt2InchUnit. The yard and feet out values are not used.
        if (1 == unit)
        {
            strValue = IVUtil.ConvertFt2InchUnit(IVUtil.ConvertMeterToYardOrFeet(value, IVGameSetting.GameSettingEnum.ft), out int yard, out int feet);
            GetText((int)Texts.DisToHoleValue).text = strValue;
        }
        else
        {
            //m 
            GetText((int)Texts.DisToHoleValue).text = string.Format("{0:N1}{1}", value, units[0]);
        }
    }

    /// <summary>
    /// Sets placeholder texts and derives the pixel scale: half of the circle width less 250 covers
    /// 3 m or 10 ft, matching the outermost "3.0m" and "10ft" scale labels. For an 850-px circle,
    /// (850 - 250) / 2 = 300, giving 100 px per meter and 30 px per foot.
    /// </summary>
    void InitBefore()
    {
        var defaultValue = "-";
        GetText((int)Texts.DistanceValue_M).text = defaultValue;
        GetText((int)Texts.DistanceToHoleValue_M).text = defaultValue;
        GetText((int)Texts.SideErrorValue_M).text = defaultValue;

        _targetCirclePosition = GetImage((int)Images.TargetCircleCenter).transform.position;

        var targetCircleRectTransform = GetImage((int)Images.TargetCircleCenter).rectTransform;
        _targetCircleSize = targetCircleRectTransform.sizeDelta;

        var realOneMeterSize = (_targetCircleSize.x - 250f) / 2.0f;
        _pixelPerOneMeter = realOneMeterSize / 3f;

        var realOneFtSize = (_targetCircleSize.x - 250f) / 2.0f;
        _pixelPerOneFt = realOneFtSize / 10f;
    }

    /// <summary>
    /// Prepares the first shot: announces Mqtt_Setup 1, resets the sequential step to 0, refreshes
    /// the target distance and unit labels, puts the 3D ball back at the simulator's start and
    /// calls Ready. The GameMenu event with index 0 re-runs it.
    /// </summary>
    protected virtual void InitScene()
    {
        IVGameData._gameDataDelegate?.Invoke(GameDataEnum.Mqtt_Setup, 1);

        UpdateDistanceModeSettingValues(() => { _distance_step = 0; });
        UpdateDistanceUnitSettingValues();

        var startBallPosition = DataModeShotSimulator.GetStartBallPosition();

        GetObject((int)GameObjects.Ball).GetComponent<MeshRenderer>().enabled = true;
        GetObject((int)GameObjects.Ball).SetActive(true);
        GetObject((int)GameObjects.Ball).transform.position = startBallPosition;
        DataModeShotSimulator.Ready();
    }

    /// <summary>
    /// Same sequence as InitScene, except the sequential step advances by one, so sequential mode
    /// moves to the next distance for each shot.
    /// </summary>
    protected void NextShotReady()
    {
        IVGameData._gameDataDelegate?.Invoke(GameDataEnum.Mqtt_Setup, 1);

        UpdateDistanceModeSettingValues(() => { _distance_step++; });
        UpdateDistanceUnitSettingValues();

        var startBallPosition = DataModeShotSimulator.GetStartBallPosition();

        GetObject((int)GameObjects.Ball).GetComponent<MeshRenderer>().enabled = true;
        GetObject((int)GameObjects.Ball).SetActive(true);
        GetObject((int)GameObjects.Ball).transform.position = startBallPosition;
        DataModeShotSimulator.Ready();
    }

    /// <summary>
    /// Runs after InitScene. It pauses background music and switches the club to putter.
    /// </summary>
    protected virtual void InitAfter()
    {
        var canvas = GetObject((int)GameObjects.Canvas).GetComponent<Canvas>();
        _canvasSizeDelta = canvas.transform.GetComponent<RectTransform>().sizeDelta;
        _offset = new Vector2(_canvasSizeDelta.x / Screen.width, _canvasSizeDelta.y / Screen.height);

        IVManagers.Sound.PauseBgm();
        IVUtil.ChangeClub(IVClubData.ClubType.putter);
    }

    /// <summary>
    /// Picks the next target distance by the Distance_Mode__pt setting: 0 uses the fixed list
    /// entry, 1 walks from the minimum index by _distance_step, and 2 draws a random index. It then
    /// writes the distance with an m or ft suffix and stores it in _targetDistance. Any other mode,
    /// or an index outside the list in random mode, leaves result at -1 and throws.
    /// </summary>
    void UpdateDistanceModeSettingValues(Action callback)
    {
        int result = -1;

        switch ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt)) //거리 모드
        {
            case 0: // 고정
                {
                    var index = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt);
                    IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, out System.Collections.Generic.List<string> list);
                    // The setting value is an index into the list of strings, and each entry must
                    // parse as an integer or int.Parse throws.
                    result = int.Parse(list[index]);
                }
                break;

            case 1: // 순차
                {
                    // The callback runs before the index is computed, so a reset or increment from
                    // the caller applies to this shot's distance.
                    callback?.Invoke();

                    var index = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt) + _distance_step; // 클라이언트 순차로 값을 사용.
                    // Wraps around. With min 2 and max 4, steps 0, 1 and 2 pick indexes 2, 3 and
                    // 4, and step 3 gives 5, which resets the index to 2 and the step to 0.
                    if (index > (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt)) // 최대값을 초과하면.
                    {
                        index = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt); // 최소값부터 다시 시작
                        _distance_step = 0;
                    }
                    IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Min__pt, out System.Collections.Generic.List<string> list);
                    result = int.Parse(list[index]);
                }
                break;

            case 2: // 범위
                {
                    var min = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt);
                    var max = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt);
                    IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Min__pt, out System.Collections.Generic.List<string> list);

                    // Random.Range with int arguments includes min and excludes max, so indexes
                    // from min to max - 1 can be drawn.
                    int index = UnityEngine.Random.Range(min, max);
                    if (index >= 0 && index < list.Count)
                    {
                        result = int.Parse(list[index]);
                    }
                }
                break;
        }

        if (result >= 0)
        {
            var unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
            // 거리 단위가 ft(index:1) 이면, 단위 변경.
            if (1 == unit)
            {
                GetText((int)Texts.TargetDistanceValue).text = string.Format("{0}ft", result);
            }
            else
            {
                GetText((int)Texts.TargetDistanceValue).text = string.Format("{0}m", result);
            }

            _targetDistance = result;
        }
        else
        {
            throw new Exception(string.Format("Invalid Setting Values -----> result:{0}", result));
        }
    }

    /// <summary>
    /// Rewrites the scale labels only when the unit setting has changed since the last call. Each
    /// array has ten entries, so the Units object must have at most ten children, each with a
    /// TMP_Text.
    /// </summary>
    void UpdateDistanceUnitSettingValues()
    {
        var units = GetObject((int)GameObjects.Units);

        int newUnit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        if (_unit != newUnit)
        {
            _unit = newUnit;

            switch (newUnit)
            {
                case 0: // M
                    {
                        string[] km_values = { "3.0m", "2.4m", "1.8m", "1.2m", "0.6m", "0.6m", "1.2m", "1.8m", "2.4m", "3.0m" };
                        for (int i = 0; i < units.transform.childCount; ++i)
                        {
                            units.transform.GetChild(i).GetComponent<TMP_Text>().text = km_values[i];
                        }
                    }
                    break;

                case 1: // FT
                    {
                        string[] inch_values = { "10ft", "8ft", "6ft", "4ft", "2ft", "2ft", "4ft", "6ft", "8ft", "10ft" };
                        for (int i = 0; i < units.transform.childCount; ++i)
                        {
                            units.transform.GetChild(i).GetComponent<TMP_Text>().text = inch_values[i];
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Forwards a button press to the simulator with no shot parameters.
    /// </summary>
    public void ShootBallButtonEvent() => DataModeShotSimulator.ShootBallButtonEvent();

    /// <summary>
    /// Order matters: binding must come before any GetObject or GetText call, and InitBefore must
    /// set the pixel scale before InitScene and the simulator callback place anything.
    /// </summary>
    public void Awake()
    {
        IVManagers.Init();

        IVUtil._loadingProgressValue = 0.8f;
        // Removing before adding keeps a single subscription if Awake runs again while the static
        // delegate still holds the handler.
        IVInputManager._EventDelegate -= OnIMEventDelegate;
        IVInputManager._EventDelegate += OnIMEventDelegate;
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameData._gameDataDelegate += GameDataEvent;

        BindObject(typeof(GameObjects));
        BindImage(typeof(Images));
        BindText(typeof(Texts));

        // Passes the Handed setting to the IVShotManager singleton before any shot can arrive.
        SingletonMonoBehaviour<IVShotManager>.Instance.SetHanded((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed));

        // 버턴 이벤트 등록
        GetObject((int)GameObjects.Setting).gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickSettingButton);

        _startPoint = GetObject((int)GameObjects.StartPoint);

        // Only the _M texts are used for results, so the feet and inch variants are hidden here.
        GetText((int)Texts.DistanceValue_Ft).gameObject.SetActive(false);
        GetText((int)Texts.DistanceValue_In).gameObject.SetActive(false);

        GetText((int)Texts.DistanceToHoleValue_Ft).gameObject.SetActive(false);
        GetText((int)Texts.DistanceToHoleValue_In).gameObject.SetActive(false);

        GetText((int)Texts.SideErrorValue_Ft).gameObject.SetActive(false);
        GetText((int)Texts.SideErrorValue_In).gameObject.SetActive(false);

        GetObject((int)GameObjects.InnerSideErrorInfo).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_1).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_2).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_3).SetActive(false);
        GetObject((int)GameObjects.OuterSideErrorInfo_4).SetActive(false);
        GetObject((int)GameObjects.DisToHoleInfo).SetActive(false);

        GetObject((int)GameObjects.GolfBall).SetActive(false);
        GetObject((int)GameObjects.Point).SetActive(false);

        DrawTraceLines(false);

        // The lambda is invoked by the simulator and places the start point, hole and markers for
        // the current target distance, shows the 2D ball and hides the guide lines. The meaning of
        // the final true argument is defined by IVDataModeShotSimulator.
        DataModeShotSimulator = new IVDataModeShotSimulator(
                                    GetObject((int)GameObjects.Ball),
                                    d =>
                                    {
                                        CalcStartPointByTargetDistance();
                                        GetObject((int)GameObjects.GolfBall).SetActive(true);
                                        DrawTraceLines(false);
                                    },
                                    true
                                    );

        InitBefore();
        InitScene();
 
        InitAfter();
    }
    /// <summary>
    /// Puts the start point below the circle center by the target distance times the unit's pixel
    /// scale, moves the ball there, and mirrors the hole the same distance above the center plus 16
    /// px. With 100 px per meter and a 2 m target, the start is at y = -200 and the hole at y =
    /// 216.
    /// </summary>
    private void CalcStartPointByTargetDistance()
    {
        if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) == 1)
        {
            //if feet
            _startPoint.transform.localPosition = new Vector3(0.0f, -_pixelPerOneFt * _targetDistance);
        }
        else
        {
            //if meter
            _startPoint.transform.localPosition = new Vector3(0.0f, -_pixelPerOneMeter * _targetDistance);
        }

        GetObject((int)GameObjects.GolfBall).transform.localPosition = _startPoint.transform.localPosition;
        var targetCenterPos = GetObject((int)GameObjects.CenterHole).GetComponent<RectTransform>();

        targetCenterPos.localPosition = new Vector3(_startPoint.transform.localPosition.x,
                                                   -_startPoint.transform.localPosition.y + 16f,
                                                   _startPoint.transform.localPosition.z);
        // Moves the hole-to-ball line's origin to the hole's height so the line starts at the
        // hole.
        GetObject((int)GameObjects.CenterHoleToBallLine).transform.localPosition = new Vector3(0, (targetCenterPos.localPosition.y), 0);

        if (0 < _points.Count)
        {
            // Re-adds each marker's stored offset to the moved hole, so earlier rests keep their
            // position relative to the hole when the target distance changes.
            for (var i = 0; i < _points.Count; i++)
            {
                var castItem = _points[i + 1];
                castItem.Ball.transform.localPosition = castItem.OriginPos + GetObject((int)GameObjects.CenterHole).transform.localPosition;
            }
        }
    }

    /// <summary>
    /// Hides the object named VectorCanvas and the guide lines while the settings popup is open,
    /// and restores both when the popup's close callback runs.
    /// </summary>
    private void OnClickSettingButton()
    {
        IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_click_menu);

        var vectorCanvasObject = GameObject.Find("VectorCanvas");
        if (vectorCanvasObject != null) vectorCanvasObject.SetActive(false);

        DrawTraceLines(false);

        IVUtil.ShowSettingInGamePopup(() =>
        {
            DrawTraceLines(true);
            if (vectorCanvasObject != null) vectorCanvasObject.SetActive(true);
        });
    }

    /// <summary>
    /// Dispatches game-data events. Shot, GameMenu, Shot_Done and RealtimeBallPos are handled;
    /// other keys are ignored.
    /// </summary>
    private void GameDataEvent(GameDataEnum key, object value)
    {
        switch (key)
        {
            case GameDataEnum.Shot:
                {
                    // value must be a ShotData, or the cast throws. Its fields are passed to the
                    // simulator under the simulator's own parameter names.
                    var shotData = (ShotData)value;
                    DataModeShotSimulator.ShootBallButtonEvent(speed: shotData.speed,
                                                           angle: shotData.angle,
                                                           dir: shotData.dir,
                                                           srate: shotData.srate,
                                                           saxis: shotData.saxis,
                                                           sback: shotData.backspin,
                                                           sside: shotData.sidespin,
                                                           descending: shotData.club_attack_angle,
                                                           intoOut: shotData.club_path,
                                                           dynamicLoft: shotData.club_dynamic_loft,
                                                           faceAngle: shotData.club_face_angle);
                }
                break;

            case GameDataEnum.GameMenu:
                if ((int)value == 0) InitScene(); //menu index 0 입니다. 
                break;

            case GameDataEnum.Shot_Done:
                {
                    // The order matters. The lines and texts read the ball's final position,
                    // DrawInfoText uses the current target distance before NextShotReady may
                    // change it, and DrawPoint reads ShotCount before Clear resets the simulator.
                    DrawTraceLines(true);
                    DrawYellowLineStartPointToBall(); //start point->ball
                    DrawRedLineCenterHoleToBall(); //ball->hole
                    DrawRedLineCenterLineToBall(); //ball->center
                    DrawInfoText();
                    DrawPoint();
                    RemoveBallPositions();
                    NextShotReady();
                }
                break;

            case GameDataEnum.RealtimeBallPos:
                {
                    var pos = (Vector3)value;
                    // Re-parents the ball under the start point on each update, so the converted
                    // position is relative to the start point.
                    GetObject((int)GameObjects.GolfBall).transform.parent = _startPoint.transform;
                    GetObject((int)GameObjects.GolfBall).transform.localPosition = GetPosition(pos);
                }
                break;
        }
    }

    private void RemoveBallPositions()
    {
        DataModeShotSimulator.Clear();
    }

    //1. x 때리는 방향.
    //2. y 높이축.
    //3. z 거리.
    private Vector3 GetPosition(Vector3 pos)
    {
        // Maps simulator axes to the canvas: the negated z (sideways) becomes screen x, x
        // (forward) becomes screen y, and both are scaled to pixels. Height y is passed through
        // unscaled as z. A position of (1, 0, -0.5) at 100 px per meter becomes (50, 100, 0).
        return new Vector3(-pos.z * _pixelPerOneMeter,
                           pos.x * _pixelPerOneMeter,
                           pos.y);
    }

    /// <summary>
    /// Sends Mqtt_Setup 0 to match the 1 sent in InitScene, then unsubscribes both static handlers
    /// so they no longer reach a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        IVGameData._gameDataDelegate?.Invoke(GameDataEnum.Mqtt_Setup, 0);
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVInputManager._EventDelegate -= OnIMEventDelegate;
    }

    /// <summary>
    /// Only in TEST_MODE, keys A, B and C send Mqtt_Detect 0, Mqtt_ReadyZone 1 and Mqtt_ReadyZone
    /// 2, standing in for device messages.
    /// </summary>
    private void Update()
    {
        if (IVConfig.TEST_MODE)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                IVUtil.SetGameData(GameDataEnum.Mqtt_Detect, 0);
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                IVUtil.SetGameData(GameDataEnum.Mqtt_ReadyZone, 1);
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                IVUtil.SetGameData(GameDataEnum.Mqtt_ReadyZone, 2);
            }
        }
    }

    private void OnIMEventDelegate(IVInputManager.Event EventID, object param)
    {

        // A Select event whose param is 1 is ignored. Any other Select param submits the currently
        // selected UI object.
        if (EventID == IVInputManager.Event.Select && (int)param == 1)
        {
            return;
        }

        switch (EventID)
        {
            case IVInputManager.Event.Select:
                {
                    if (EventSystem.current.currentSelectedGameObject != null)
                    {
                        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
                    }
                }
                break;

            case IVInputManager.Event.Up:
                {
                    IVUtil.UIMove(MoveDirection.Up);
                }
                break;

            case IVInputManager.Event.Down:
                {
                    IVUtil.UIMove(MoveDirection.Down);
                }
                break;

            case IVInputManager.Event.Right:
                {
                    IVUtil.UIMove(MoveDirection.Right);
                }
                break;

            case IVInputManager.Event.Left:
                {
                    IVUtil.UIMove(MoveDirection.Left);
                }
                break;

            case IVInputManager.Event.Menu:
                {
                    // The popup is shown with an empty close callback, so unlike the settings
                    // button, nothing is hidden or restored around it.
                    IVUtil.ShowSettingInGamePopup(() => { });
                }
                break;
        }
    }

    #region IVBinder
    /// <summary>
    /// One array per bound component type. Bind adds with Dictionary.Add, so binding the same type
    /// twice throws ArgumentException.
    /// </summary>
    protected Dictionary<Type, UnityEngine.Object[]> _objects = new Dictionary<Type, UnityEngine.Object[]>();

    /// <summary>
    /// Looks up each enum member's name recursively under this object and stores the result at that
    /// member's position. A missing child is logged as a warning and left null, so its later getter
    /// returns null.
    /// </summary>
    protected void Bind<T>(Type type) where T : UnityEngine.Object
    {
        string[] names = Enum.GetNames(type);
        UnityEngine.Object[] objects = new UnityEngine.Object[names.Length];
        _objects.Add(typeof(T), objects);

        for (int i = 0; i < names.Length; i++)
        {
            if (typeof(T) == typeof(GameObject)) objects[i] = Utils.FindChild(gameObject, names[i], true);
            else objects[i] = Utils.FindChild<T>(gameObject, names[i], true);

            if (objects[i] == null) Debug.LogWarning("Failed to bind(" + names[i] + ")");
        }
    }

    protected void BindObject(Type type) { Bind<GameObject>(type); }
    protected void BindImage(Type type) { Bind<Image>(type); }
    protected void BindText(Type type) { Bind<TextMeshProUGUI>(type); }
    protected void BindButton(Type type) { Bind<Button>(type); }

    /// <summary>
    /// Returns null when type T was never bound. Otherwise it indexes the array by enum position,
    /// and an index past its end throws.
    /// </summary>
    protected T Get<T>(int idx) where T : UnityEngine.Object
    {
        UnityEngine.Object[] objects = null;
        if (_objects.TryGetValue(typeof(T), out objects) == false) return null;
        return objects[idx] as T;
    }

    protected GameObject GetObject(int idx) { return Get<GameObject>(idx); }
    protected TextMeshProUGUI GetText(int idx) { return Get<TextMeshProUGUI>(idx); }
    protected Button GetButton(int idx) { return Get<Button>(idx); }
    protected Image GetImage(int idx) { return Get<Image>(idx); }

    /// <summary>
    /// Gets or adds an IVUiEventHandler on the object and attaches the action to the handler
    /// matching type. Removing before adding stops repeated calls from firing the action more than
    /// once.
    /// </summary>
    public static void BindEvent(GameObject go, Action action, IVDefine.UIEvent type = IVDefine.UIEvent.Click)
    {
        IVUiEventHandler evt = Utils.GetOrAddComponent<IVUiEventHandler>(go);

        switch (type)
        {
            case IVDefine.UIEvent.Click:
                evt.OnClickHandler -= action;
                evt.OnClickHandler += action;
                break;
            case IVDefine.UIEvent.Pressed:
                evt.OnPressedHandler -= action;
                evt.OnPressedHandler += action;
                break;
            case IVDefine.UIEvent.PointerDown:
                evt.OnPointerDownHandler -= action;
                evt.OnPointerDownHandler += action;
                break;
            case IVDefine.UIEvent.PointerUp:
                evt.OnPointerUpHandler -= action;
                evt.OnPointerUpHandler += action;
                break;
        }
    }
    #endregion
}
