/*
 * Runs the near-pin data mode. It picks a target distance from the game settings, shows it with a
 * unit label, places red focus markers in the top and side views at that distance times a pixel
 * scale, and draws a line in the top view. The line runs from the marker to the point returned by
 * GetEndPos. Start looks up the markers and hides them. InitScene then reads the settings. The
 * draw overrides show the markers, and ClearViewObjects hides the markers and the line again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using TMPro;
using UnityEngine;

public class IVNearPinDataModeSystem : IVDataModeSystem
{
    /// <summary>
    /// Starts at 120 until UpdateSettingValues replaces it with a parsed setting value, and is
    /// multiplied by the pixel scale to place both markers.
    /// </summary>
    private float _targetDistance = 120;
    private Color _color = Color.red;
    private int _targetCoursePosition = -1;
    private VectorLine _vectorLine;
    /// <summary>
    /// Offset added to the minimum index in sequential mode; starting at -1 makes the first
    /// increment give offset 0.
    /// </summary>
    private int _distance_step = -1;

    private GameObject _topViewTargetDistanceRedFocus;
    private GameObject _sideViewTargetDistanceRedFocus;

    /// <summary>
    /// CheckMinimumDistance moves the label when the ratio x / dx falls below this value.
    /// </summary>
    const float MinimumDistance25 = 25.0f;

    protected override void DrawTopViewSideError()
    {
        var localTopviewBallingR =
            this.GetObject((int)IVDataModeModel.Part.TopviewBallingR).transform.GetComponent<RectTransform>();
        // The scale comes from the top-view width, so a distance of 120 at a scale of 2 puts the
        // marker at local x = 240.
        var pixelMeter = GetDistance(localTopviewBallingR.sizeDelta.x);
        _topViewTargetDistanceRedFocus.SetActive(true);
        _topViewTargetDistanceRedFocus.transform.localPosition =
            new Vector3(_targetDistance * pixelMeter, 0, 0);

        // The marker is placed before the base call, and its localPosition is read again below as
        // the line's start point.
        base.DrawTopViewSideError();

        var endPos = GetEndPos();
        var linePoints = new List<Vector2>();

        // Both branches build a new masked line from the still-empty list; the second one also
        // sets it active, because ClearViewObjects deactivates the line.
        if (_vectorLine == null)
        {
            _vectorLine = new VectorLine("Line", linePoints, 2.0f, LineType.Continuous);
            _vectorLine.SetMask(this.GetObject((int)IVDataModeModel.Part.TopviewMask));
            _vectorLine.color = _color;
        }
        else
        {
            _vectorLine = new VectorLine("Line", linePoints, 2.0f, LineType.Continuous);
            _vectorLine.SetMask(this.GetObject((int)IVDataModeModel.Part.TopviewMask));
            _vectorLine.color = _color;
            _vectorLine.active = true;
        }

        // Start point: half the Offset-scaled canvas size, raised by 192 Offset-scaled units, plus
        // the marker's local position.
        linePoints.Add(new Vector2((this._canvasSizeDelta.x * Offset.x) / 2, 
                          (this._canvasSizeDelta.y * Offset.y) / 2 + 192 * Offset.y) + new Vector2(_topViewTargetDistanceRedFocus.transform.localPosition.x, _topViewTargetDistanceRedFocus.transform.localPosition.y));
       
        // End point: the same base position plus GetEndPos, so both points share one origin.
        linePoints.Add(new Vector2((this._canvasSizeDelta.x * Offset.x) / 2, 
                          (this._canvasSizeDelta.y * Offset.y) / 2 + 192 * Offset.y) + new Vector2(endPos.x, endPos.y));
        _vectorLine.Draw();
    }

    public override void Start()
    {
        base.Start();
        
        IVManagers.Init();
        
        _kind = DataModeKind.NearPin;
        TopViewHeightDivideByCount = 12;
        TopViewMeterPerOneLine = 5;
        SideViewHeightDivideByCount = 9.3f;
        SideViewMeterPerOneLine = 5;
        TargetWidth = 150f;

        IVUtil.SetCameraLetterBox(this.GetObject((int) IVDataModeModel.Part.BaseCamera).GetComponent<Camera>());
        _topViewTargetDistanceRedFocus = GetObject((int)IVDataModeModel.Part.TopviewTargetDistanceRedFocus);
        _sideViewTargetDistanceRedFocus = GetObject((int)IVDataModeModel.Part.SideviewTargetDistanceRedFocus);
        // The markers stay hidden until a draw override activates them.
        _topViewTargetDistanceRedFocus.SetActive(false);
        _sideViewTargetDistanceRedFocus.SetActive(false);

        SideYFromCenter = -330;

    }

    protected override IEnumerator InitScene()
    {
        // The base coroutine is started, not yielded, so UpdateSettingValues runs after it reaches
        // its first yield, not after it ends.
        StartCoroutine(base.InitScene());
        UpdateSettingValues();
        yield return null;
    }

    protected override void SelectClub()
    {
        // This mode always uses the 4-iron.
        IVUtil.ChangeClub(IVClubData.ClubType.iron4);
    }
    
    protected override void InitUI()
    {
        base.InitUI();
        // Hides the markers and the line after the base UI setup.
        ClearViewObjects();
    }
    
    protected override void DrawSideViewTargetDistanceRedFocus()
    {
        var localTopviewBallingR =
            this.GetObject((int)IVDataModeModel.Part.SideviewMask).transform.GetComponent<RectTransform>();
        // Uses the side-view mask width for the scale, in the same way as the top-view marker.
        var pixelMeter = GetDistance(localTopviewBallingR.sizeDelta.x);
        _sideViewTargetDistanceRedFocus.SetActive(true);
        _sideViewTargetDistanceRedFocus.transform.localPosition =
            new Vector3(_targetDistance * pixelMeter, 0, 0);
    }

    protected override void ClearViewObjects()
    {
        base.ClearViewObjects();
        // The null-conditional calls let this run before Start has looked up the markers.
        _topViewTargetDistanceRedFocus?.SetActive(false);
        _sideViewTargetDistanceRedFocus?.SetActive(false);
        if (_vectorLine != null)
        {
            _vectorLine.active = false;
        }
    }

    /// <summary>
    /// Mode 0 uses the fixed entry, mode 1 steps one index per call from min to max, and mode 2
    /// picks at random. The chosen list entry is parsed, labelled and stored.
    /// </summary>
    private void UpdateSettingValues() {
        int distance = -1;
        switch ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__np)) {
            case 0: {
                var distance_fixed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__np);
                IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Fixed__np, out var distance_list);
                distance = Int32.Parse (distance_list[distance_fixed]);
                break;
            }
            case 1: {
                // With min index 3 and max 5, successive calls give 3, 4 and 5. The next call
                // gives 6, which exceeds the max, so it resets to 3 and the step to 0.
                _distance_step ++;
                var distance_min = (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_Min__np) + _distance_step;
                if (distance_min >  (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_Max__np)) {
                    distance_min = (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_Min__np);
                    _distance_step = 0;
                }
                // Both the min and the max setting index into the Distance_Min list.
                IVUtil.GetGameSettingUpdownDataList (IVGameSetting.GameSettingEnum.Distance_Min__np, out var distance_list);
                distance = Int32.Parse (distance_list [distance_min]);
                break;
            }
            case 2:{
                var distance_min = (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_Min__np);
                var distance_max = (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_Max__np);
                IVUtil.GetGameSettingUpdownDataList (IVGameSetting.GameSettingEnum.Distance_Min__np, out var distance_list);
                // Integer Random.Range returns values from distance_min up to distance_max - 1.
                var random = UnityEngine.Random.Range(distance_min, distance_max);
                if (random >= 0 && random < distance_list.Count) {
                    distance = Int32.Parse (distance_list [random]);
                }
                break;
            }
        }
        // distance stays -1 when the mode is not 0 to 2 or the random index is outside the list,
        // and that case throws below.
        if (distance >= 0) {
            var unit = (int) IVUtil.GetGameSetting (IVGameSetting.GameSettingEnum.Distance_unit);
            var unit_list = IVUtil.GetGameSettingUnitList (IVGameSetting.GameSettingEnum.Distance_unit);
            // A nonzero unit setting shows the yard label, zero shows the metre label.
            if (unit != 0) {
                this.GetText((int) IVDataModeModel.Part.BottomRunningResultYard).text =
                    $"{distance.ToString()}{unit_list[1]}";
            } else {
                this.GetText((int) IVDataModeModel.Part.BottomRunningResultYard).text =
                    $"{distance.ToString()}{unit_list[0]}";
            }
            _targetDistance = distance;
            // The value is also written to game data as Distance_To_Hole.
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance_To_Hole, _targetDistance);
        } else {
            throw new Exception ($"Invalid Setting Values -----> result:{distance}");
        }
    }

    protected override void CheckMinimumDistance(float x, float dx, RectTransform tr)
    {
        // With x = 400 and dx = 20 the ratio is 20, under 25, so the pivot moves to bottom centre
        // and the label moves to x = 60.
        if (x / dx < MinimumDistance25)
        {
            tr.pivot = new Vector2(0.5f, 0f);
            tr.localPosition = new Vector3(60, tr.localPosition.y, tr.localPosition.z);
        }
    }
}
