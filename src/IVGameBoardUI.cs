/*
 * Hole information board. Each ChangeHole event advances a local hole counter and shows the course
 * name, hole number, par and distance for that hole. Mqtt_Setup shows or hides the board, and
 * After_Shot hides it.
 */
using UnityEngine;
using TMPro;

public class IVGameBoardUI : MonoBehaviour
{
    public GameObject _parentUI;
    public TMP_Text _title;
    public TMP_Text _holeNum;
    public TMP_Text _parNum;
    public TMP_Text _totalDistance;

    private int holeNum = 0;

    void Awake()
    {
        holeNum = 0;
        IVGameData._gameDataDelegate += GameDataDelegateEvnet;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataDelegateEvnet;
    }

    void GameDataDelegateEvnet(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Mqtt_Setup:
                _parentUI.SetActive((int)value == 1);
                break;
            case IVGameData.GameDataEnum.After_Shot:
                _parentUI.SetActive(false);
                break;
            case IVGameData.GameDataEnum.ChangeHole:

                // This counter only counts ChangeHole events, starting from 0, and is separate
                // from course.holeNum. The first event shows "HOLE 01".
                ++holeNum;

                var course = (IVGameSystem.CourseInfo)value;
                _title.text = course.name;
                _holeNum.text = "HOLE " + holeNum.ToString("00");
                // course.holeNum is 1-based, so 1 is subtracted to index the par and distance
                // arrays.
                _parNum.text = "PAR" + course.par[course.holeNum - 1];

                string valueName = "m";
                // The distance is stored as a string in metres and parsed here. Any unit setting
                // other than 0 converts it to yards.
                float dist = float.Parse(course.distance[course.holeNum - 1]);
                if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) != 0)
                {
                    dist = IVUtil.ConvertMeterToYardOrFeet(dist , IVGameSetting.GameSettingEnum.yd);
                    valueName = "yd";
                }

                // N0 rounds to a whole number with group separators. For example, 352.6 shows as
                // 353.
                _totalDistance.text = dist.ToString("N0") + valueName;
                break;
        }
    }
}
