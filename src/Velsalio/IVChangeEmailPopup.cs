/*
 * Runs a popup that lets the signed-in user replace their email address. Start wires the buttons
 * and end-edit listeners and shows the stored email and its verification state. Each field's
 * end-edit handler validates its input, colours the field red or green, and records a validity
 * flag plus the accepted value. The new-address handler also asks the server whether the address
 * already exists, so its flag is set only when that reply arrives. OnOkButton reads the three
 * flags and, only when all are set, sends the update; on success it writes the new email into the
 * shared user model.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VELSALIO.Model;
using static VELSALIO.Web.Api;

namespace VELSALIO
{
    public class IVChangeEmailPopup : IVBasePopup
    {
        [SerializeField] TMP_Text _currentEmailText;
        [SerializeField] TMP_Text _verifiedText;
        Color verifitedColor = new Color(116, 255, 125, 153);
        Color unverifitedColor = Color.red;
        [SerializeField] IVInputfieldTemplate _currentPWInput;
        [SerializeField] IVInputfieldTemplate _currentEmailInput;
        [SerializeField] IVInputfieldTemplate _newEmailInput;
        [SerializeField] Button _cancelButton;
        [SerializeField] Button _okButton;

        /// <summary>
        /// Each flag is set by the matching end-edit handler and read by OnOkButton. A handler
        /// clears its flag first, so a later bad edit withdraws an earlier approval.
        /// </summary>
        bool _currentPWValid;
        bool _currentEmailValid;
        bool _newEmailValid;
        Action<bool> _onFinish;
        /// <summary>
        /// These hold the accepted values for the request. _currentEmail is recorded but is not
        /// passed to UpdateUserEmail.
        /// </summary>
        string _currentPW;
        string _currentEmail;
        string _newEmail;

        public void Set(Action<bool> callback)
        {
            _onFinish = callback;
        }

        void Start()
        {
            _cancelButton.onClick.AddListener(() => Close());
            _okButton.onClick.AddListener(() => OnOkButton());

            _currentPWInput._inputField.onEndEdit.AddListener(OnCurrentPWEndEdit);
            _currentEmailInput._inputField.onEndEdit.AddListener(OnCurrentEmailEndEdit);
            _newEmailInput._inputField.onEndEdit.AddListener(OnNewEmailEndEdit);
            _currentEmailText.text = Model.Me.Instance.Email;

            // Picks the verified or unverified label from Authenticated. Only the unverified case
            // recolours the text red, so the verified case keeps the colour set on the component.
            _verifiedText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(Model.Me.Instance.Authenticated ? "EmailChange.Verification.Verified" : "EmailChange.Verification.Unverified");
            if (!Model.Me.Instance.Authenticated)
                _verifiedText.color = Color.red;
        }

        void OnCurrentPWEndEdit(string value)
        {
            // Clears the stored password before checking, so a rejected edit cannot leave an older
            // accepted value behind. A space anywhere fails first, then any length under 8; for
            // example, "pass word" gets the space message even though it is 9 characters long.
            _currentPWValid = false;
            _currentPW = "";

            if (value.Contains(" "))
            {
                _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
                _currentPWInput._description.gameObject.SetActive(true);
            }
            else if (value.Length < 8)
            {
                _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Shot");
                _currentPWInput._description.gameObject.SetActive(true);
            }
            else
            {
                _currentPWValid = true;
                _currentPW = value;
                _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
                _currentPWInput._description.gameObject.SetActive(false);
            }
        }
        void OnCurrentEmailEndEdit(string value)
        {
            _currentEmailValid = false;
            if (!Regex.IsMatch(value, @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?"))
            {
                _currentEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _currentEmailInput._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
                return;
            }
            _currentEmailValid = true;
            _currentEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
            _currentEmailInput._description.text = "";
            _currentEmail = value;
        }
        void OnNewEmailEndEdit(string value)
        {
            _newEmailValid = false;
            if (!Regex.IsMatch(value, @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?"))
            {
                _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _newEmailInput._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
                return;
            }
            // The flag stays false until this callback runs, so pressing OK before the reply
            // arrives counts as invalid. A null response is shown as no connection and status 406
            // as an address already taken; any other response accepts the value.
            Web.Api.ExistEmail(value, (Action<Web.Api.Response>)((res) =>
            {
                if (res == null)
                {
                    _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newEmailInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                    return;
                }
                if (res.statuscode == 406)
                {
                    _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newEmailInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Email.Wrong.Exist");
                    return;
                }
                _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
                _newEmailInput._description.text = "";
                _newEmail = value;
                _newEmailValid = true;
            }));
        }
        public void OnOkButton()
        {
            // Any unset flag marks its field red and returns without a request. Fields whose
            // handler never ran also count as invalid, because the flags start false.
            if (!_currentPWValid || !_currentEmailValid || !_newEmailValid)
            {
                if (!_currentPWValid)
                {
                    _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                }
                if (!_currentEmailValid)
                {
                    _currentEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _currentEmailInput._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
                }
                if (!_newEmailValid)
                {
                    _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newEmailInput._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
                }
                return;
            }

            // Sends the uuid, current password and new address. Success is judged by whether the
            // status code's decimal text contains "20" or "30", as 200 or 302 do; the model then
            // takes the new email and the popup closes. Every other code is shown under the
            // new-address field as a connection error.
            Web.Api.UpdateUserEmail(Model.Me.Instance.Uuid, _currentPW, _newEmail, (res) =>
            {
                if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                {
                    Model.Me.Instance.Email = _newEmail;
                    Close();
                }
                else
                {
                    _newEmailInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newEmailInput._description.text = IVUtil.Localize("Network.Server.Error.NotConnected");
                }
            });
        }
    }
}
