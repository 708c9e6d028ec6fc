/*
 * A pre-game popup that shows the user's combined credit and reports play or cancel through a
 * callback. Play is disabled when the credit is below 18 per player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VELSALIO;
using System;

public class IVGameSceneEntrancePopup : IVBasePopup
{
    public TMP_Text _yourCreditsText;
    public TMP_Text _needMoreCreditsText;
    public Button _cancelButton;
    public Button _playButton;

    public Action<bool> _onFinish;

    public GameObject _creditAlert;

    public void Set(Action<bool> callback = null)
    {
        _onFinish = callback;

        // Zero or negative totals show "0". The "#,###" format would render 0 as an empty string.
        if(VELSALIO.Model.Me.Instance.CreditBalance + VELSALIO.Model.Me.Instance.Device_CreditBalance <= 0)
        {
            _yourCreditsText.text = 0.ToString();
        }
        else
        {
            _yourCreditsText.text = string.Format("{0:#,###}", (VELSALIO.Model.Me.Instance.CreditBalance + VELSALIO.Model.Me.Instance.Device_CreditBalance));
        }

        _cancelButton.onClick.AddListener(() =>
        {
            // Cancel reports false and closes. Play reports true and leaves closing to the caller.
            callback?.Invoke(false);
            Close();
        });
        _playButton.onClick.AddListener(() =>
        {
            callback?.Invoke(true);
        });

        // With 4 players the threshold is 72, so a total of 60 shows the alert and makes play
        // dimmed and non-interactive.
        if((VELSALIO.Model.Me.Instance.CreditBalance + VELSALIO.Model.Me.Instance.Device_CreditBalance) < (18 * (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm)))
        {
            _creditAlert.SetActive(true);
            _playButton.GetComponent<CanvasGroup>().alpha = 0.3f;
            _playButton.interactable = false;
        }

    }

    void Start()
    {
        
    }

    IEnumerator BlickNeedMoreCreditsTextCoroutine()
    {
        // Flips the text's visibility every second until the coroutine is stopped.
        float blinkTime = 1.0f;
        while (true)
        {
            _needMoreCreditsText.enabled = !_needMoreCreditsText.enabled;
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(blinkTime);
        }
    }
}
