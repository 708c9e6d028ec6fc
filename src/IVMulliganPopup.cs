/*
 * A popup that confirms a mulligan. It shows the player's name, colour, profile sprite and
 * remaining count, reports the choice through the callback and closes. Set also registers a base
 * callback that sets Mqtt_Setup to 1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VELSALIO;

public class IVMulliganPopup : IVBasePopup
{
    public TMP_Text _titleText;

    public TMP_Text _nameText;

    public TMP_Text _countTitleText;
    public TMP_Text _countValueText;

    public Image _colorImage;
    public Image _emojiImage;

    public Button _useButton;
    public Button _cancelButton;

    private System.Action<bool> _onFinish;
    public void Set(IVPlayerInfoSO playerInfo, System.Action<bool> callback)
    {
        _nameText.text = playerInfo.nickName;
        _countValueText.text = playerInfo.mulligan.ToString();

        _colorImage.color = playerInfo.color;

        _emojiImage.sprite = playerInfo.profile;

        SetCallback(() => 
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
        });

        _onFinish = callback;

        // The use button is hidden when none are left or the player has already used one.
        if (playerInfo.mulligan <= 0||playerInfo.useMulligan)
        {
            _useButton.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        _useButton.onClick.AddListener(OnClickUseButton);
        _cancelButton.onClick.AddListener(OnClickCancelButton);
    }

    private void OnClickUseButton()
    {
        // Set must have run first, because _onFinish is invoked without a null check.
        _onFinish(true);
        Close();
    }

    private void OnClickCancelButton()
    {
        _onFinish(false);
        Close();
    }
}
