/*
 * Course list entry that shows a sprite, name and place, and on click sets the shared putting
 * course type from the displayed name.
 */
using UnityEngine.UI;

using UnityEngine.Events;
using TMPro;
using Velsalio;

public class IVCourseItem : UnityEngine.MonoBehaviour
{
    public Image _image;
    public TMP_Text _nameText;
    public TMP_Text _placeText;

    void Start()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() => CallbackFunc());
        }
    }
    public void SetCourse(UnityEngine.Sprite sprite, string name, string place)
    {
        _image.sprite = sprite;
        _nameText.text = name;
        _placeText.text = place;
    }

    void CallbackFunc()
    {
        // Matches the label text exactly and case-sensitively; any name other than FRONT or BACK
        // leaves the course type unchanged.
        switch (_nameText.text)
        {
            case "FRONT":
                IVPuttingSettings.CourseType = CourseType.FRONT;
                break;
            case "BACK":
                {
                    IVPuttingSettings.CourseType = CourseType.BACK;
                }
                break;
        }
    }
}
