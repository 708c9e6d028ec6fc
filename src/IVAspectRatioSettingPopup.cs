/*
 * Lets the player pick one of eight aspect-ratio steps with a slider and previews it as a guide
 * rectangle whose width is the canvas height times the ratio for that step. Start loads the saved
 * setting into the slider and focuses the confirm button. The button saves the slider value and
 * closes, while a Back input event closes without saving. The popup registers itself in Awake, and
 * Close removes it and restores the selection.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class IVAspectRatioSettingPopup : MonoBehaviour
{
    [Header("AspectRatio Container")]
    public RectTransform _canvasRT;
    public RectTransform _guidLineRectTransfrom;
    public Slider _aspectRatioSlider;
    public Button _aspectRatioButton;
    public TMP_Text _aspectRatioText;

    private readonly int stepCount = 8;

    private void Awake()
    {
        IVUtil.GetGameSettingStringDataList(IVGameSetting.GameSettingEnum.AspectRatio, out _);
        // With maxValue 7 the slider yields steps 0 to 7, which index the text and ratio tables.
        _aspectRatioSlider.maxValue = stepCount - 1;
        _aspectRatioSlider.onValueChanged.AddListener(UpdateAspectRatioContainer);
        _aspectRatioButton.onClick.AddListener(() =>
        {
            // The float slider value is truncated to an int step before saving.
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio, (int)_aspectRatioSlider.value);
            Close();
        });

        // Paired with the removal in OnDestroy so the static input event does not reach a
        // destroyed popup.
        IVInputManager._EventDelegate += OnIMEventDelegate;
        IVUtil.AddPopup(gameObject);


    }
    private void OnDestroy()
    {
        IVInputManager._EventDelegate -= OnIMEventDelegate;
    }
    private void OnIMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {
        if (eventID == IVInputManager.Event.Back)
            Close();
    }
    private void Start()
    {
        int aspectRatio = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio);

        UpdateAspectRatioContainer(aspectRatio);

        IVUtil.SetSelectedGameObject(_aspectRatioButton.gameObject);
    }

    /// <summary>
    /// _aspectRatioSlider OnChanged값을 Container에 적용
    /// </summary>
    /// <param name="sliderValue"></param>
    private void UpdateAspectRatioContainer(float sliderValue)
    {
        // Setting the slider here moves it to the saved step when called from Start; when called
        // from the slider's own listener the value is unchanged, so Unity does not fire
        // onValueChanged again.
        _aspectRatioSlider.value = sliderValue;
        _aspectRatioText.text = IVUtil.aspectRatioTexts[(int)sliderValue];

        // Width follows the height: a 1080-high canvas with a ratio entry of 1.5 gives a 1620-wide
        // guide line.
        var width = _canvasRT.rect.height * IVUtil.ratioX[(int)sliderValue];

        _guidLineRectTransfrom.sizeDelta = new Vector2(width, _canvasRT.rect.height);
    }

    private void Close()
    {
        IVSoundHelper.PlayMenuClick();
        IVUtil.RemovePopup(gameObject);
        Destroy(gameObject);
        IVUtil.SetLastSelectedGameObject();
    }
}
