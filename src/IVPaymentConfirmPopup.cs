/*
 * Confirms a credit purchase. On success it shows a progress indicator, refreshes the user profile
 * from the server, updates the stored user, the credit UI and the credit-change log, then shows a
 * success message. A failed purchase shows the failure message at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using System;
using VELSALIO;

public class IVPaymentConfirmPopup : IVBasePopup
{
    public TMP_Text _title;
    public TMP_Text _description;
    public Button _okButton;
    public GameObject _progress;


    private System.Action<bool> _onFinish;

    public void Set(bool success, Action<bool> callback)
    {
        if(success)
        {
            _progress.SetActive(true);
            // Captured before the refresh so the log can record the old and new balances.
            int previousCredit = VELSALIO.Model.Me.Instance.CreditBalance;
            VELSALIO.Web.Api.GetUserProfile(VELSALIO.Model.Me.Instance.Uuid, (VELSALIO.Web.Api.Response res) =>
            {
                // Success is judged by the status code's text containing "20" or "30", so 200 and
                // 302 both pass.
                if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                {
                    VELSALIO.Model.User user = JsonConvert.DeserializeObject<VELSALIO.Model.User>(res.data.ToString());
                    // The deserialized server user replaces the local balances before the UI and
                    // log read them.
                    VELSALIO.Model.Me.Instance.Update(user);

                    IVUtil.SetUserCreditUI();
                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogCreditChanged(previousCredit, VELSALIO.Model.Me.Instance.CreditBalance, "Charge credits", isDeviceCredit: false);

                    _progress.SetActive(false);

                    _description.gameObject.SetActive(true);
                    _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Credit.Purchase.Success");
                }
                else
                {
                    // The progress indicator is hidden on both outcomes before a message is shown.
                    _progress.SetActive(false);

                    _description.gameObject.SetActive(true);
                    _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");

                    Debug.Log(string.Format(" @[{0}] Server error code {1}", "GetUserProfile",
                                                                                res.statuscode));
                }
            });
        }
        else
        {
            _description.gameObject.SetActive(true);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Credit.Purchase.Fail");
        }



        // Stored even though the OK button only closes the popup.
        _onFinish = callback;
    }

    void Start()
    {
        _okButton.onClick.AddListener(() =>
        {
            Close();
        });
    }
}
