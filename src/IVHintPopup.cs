/*
 * A popup that confirms using a hint. It shows the player's name and remaining mulligan count,
 * reports the choice through the callback and closes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VELSALIO;

public class IVHintPopup : IVBasePopup
{
    public TMP_Text _titleText;

    public TMP_Text _nameText;

    public TMP_Text _countTitleText;
    public TMP_Text _countValueText;

    public Button _useButton;
    public Button _cancelButton;

    private System.Action<bool> _onFinish;
    public void Set(IVPlayerInfoSO playerInfo, System.Action<bool> callback)
    {
        _nameText.text = playerInfo.nickName;
        _countValueText.text = playerInfo.mulligan.ToString();
        _onFinish = callback;

        // With no mulligans left, only cancel remains.
        if (playerInfo.mulligan <= 0)
        {
            _useButton.gameObject.SetActive(false);
        }

        // Labels are localized once, when Set runs.
        _titleText.text = IVUtil.Localize("Common.Hint.Title");
        _countTitleText.text = IVUtil.Localize("Mulligan.Remaining");
        _useButton.GetComponentInChildren<TMP_Text>().text = IVUtil.Localize("Mulligan.Use");
        _cancelButton.GetComponentInChildren<TMP_Text>().text = IVUtil.Localize("Common.Cancel");
    }

    private void Start()
    {
        _useButton.onClick.AddListener(OnClickUseButton);
        _cancelButton.onClick.AddListener(OnClickCancelButton);
    }

    private void OnClickUseButton()
    {
        // Set must have supplied a non-null callback before either button is pressed.
        _onFinish(true);
        Close();
    }

    private void OnClickCancelButton()
    {
        _onFinish(false);
        Close();
    }
}
