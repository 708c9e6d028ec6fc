using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Shows the selected course thumbnail at start and again on CourseThumbnail UI events.
/// </summary>
public class IVCourseThumbnail : MonoBehaviour
{
    [SerializeField] Image _thumbnail;
    [SerializeField] TMP_Text _courseNameText;
    [SerializeField] TMP_Text _parText;
    [SerializeField] TMP_Text _ratingText;
    void Awake()
    {
        IVGameUI._gameUIDelegate += GameUIEvent;
    }

    void OnDestroy()
    {
        IVGameUI._gameUIDelegate -= GameUIEvent;
    }

    void Start()
    {
        // If the setting is not a string, name is null and TryGetValue on a Dictionary throws.
        string name = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Course) as string;

        IVUtil.GolfCourseInfo courseInfo;
        if (IVUtil._golfcourse_dic.TryGetValue(name, out courseInfo))
        {
            UpdateThumbnail(courseInfo);
        }
    }

    private void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        if (key == IVGameUI.GameUIEnum.CourseThumbnail)
        {
            // The value must be a GolfCourseInfo; any other type becomes null, and UpdateThumbnail
            // then throws.
            UpdateThumbnail(value as IVUtil.GolfCourseInfo);
        }
    }

    void UpdateThumbnail(IVUtil.GolfCourseInfo courseInfo)
    {
        _thumbnail.sprite = IVUtil.GetThumbnailImage(courseInfo.thumbnailPath);
        _courseNameText.text = courseInfo.golfcourse;
        _parText.text = courseInfo.totalPar;
        _ratingText.text = courseInfo.rating;
    }
}
