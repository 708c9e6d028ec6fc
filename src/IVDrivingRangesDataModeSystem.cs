/*
 * Sets up the shared data-mode view for the driving range. After the base Start it localizes the
 * total title, initializes the managers, and sets the mode kind and the view scales (10 m per grid
 * line). The club is forced to driver, and the minimum-distance check does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static IVClubData;

/// <summary>
/// IVDrivingRangesDataModeSystem
/// </summary>
public class IVDrivingRangesDataModeSystem : IVDataModeSystem
{
    GameObject xLineCenter;

    public TMP_Text _totalTitle;

    const float MinimumDistance50 = 50f;

    public override void Start()
    {
        base.Start();

        _totalTitle.text = IVUtil.Localize("Common.PlayInfo.Total");

        IVManagers.Init();

        _kind = DataModeKind.DrivingRange;

        TopViewHeightDivideByCount = 10;
        TopViewMeterPerOneLine = 10f;

        SideViewHeightDivideByCount = 10f;
        SideViewMeterPerOneLine = 10f;

        TargetWidth = 300f;

        SideYFromCenter = -277;
    }

    protected override void SelectClub()
    {
        IVUtil.ChangeClub(ClubType.driver);
    }

    protected override void CheckMinimumDistance(float x, float dx, RectTransform tr)
    {
    }
}
