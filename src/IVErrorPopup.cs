/*
 * An error dialog with localized title and content and two buttons. Start makes both buttons play
 * a click and close the dialog. Set adds the caller's retry and quit callbacks after that. Open
 * registers the popup, and Close unregisters and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IVErrorPopup : MonoBehaviour
{
    [SerializeField]
    private IVLocalizedText _titleText;
    [SerializeField]
    private IVLocalizedText _contentText;

    [SerializeField]
    private Button _retryButton;

    [SerializeField]
    private Button _quitButton;

    void Start()
    {
        // Runtime listeners run in the order they were added. If Set runs before Start, the
        // caller's callbacks run before the click sound and Close.
        _retryButton.onClick.AddListener(IVSoundHelper.PlayMenuClick);
        _retryButton.onClick.AddListener(Close);

        _quitButton.onClick.AddListener(IVSoundHelper.PlayMenuClick);
        _quitButton.onClick.AddListener(Close);
    }

    public void Set(string titleLocalizationKey, string contentLocalizationKey, IVErrorCode errorCode, UnityAction retryCallback, UnityAction _quitCallback)
    {
        _titleText.UpdateLocalizeKey(titleLocalizationKey);
        _contentText.UpdateLocalizeKey(contentLocalizationKey);
        // The error code is appended in square brackets after the localized content.
        _contentText.text+=string.Format(" [{0}]", errorCode);

        _retryButton.onClick.AddListener(retryCallback);

        _quitButton.onClick.AddListener(_quitCallback);
    }
    public void Set(string titleLocalizationKey, string contentLocalizationKey, string contentValue, UnityAction retryCallback, UnityAction _quitCallback)
    {
        _titleText.UpdateLocalizeKey(titleLocalizationKey);
        _contentText.UpdateLocalizeKey(contentLocalizationKey);
        // This overload fills the localized text with a value instead of appending an error code.
        _contentText.UpdateValue(contentValue);

        _retryButton.onClick.AddListener(retryCallback);

        _quitButton.onClick.AddListener(_quitCallback);
    }

    public void Open()
    {
        IVUtil.AddPopup(this.gameObject);
    }
    
    public void Close()
    {
        IVUtil.RemovePopup(this.gameObject);
        Destroy(this.gameObject);
    }

}
