/*
 * Runs a popup that changes the user's password after checking three fields: the current password,
 * the new password and its confirmation. Each end-edit handler validates its field, colours it and
 * sets a flag. The confirmation handler stores the new password, and the current-password handler
 * stores the current one. OnOkButton runs all three handlers on the fields' present text so the
 * flags match what is typed, then sends the update with the user's uuid while a waiting popup is
 * shown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VELSALIO.Model;
using static VELSALIO.Web.Api;

namespace VELSALIO
{
    public class IVChangePasswordPopup : IVBasePopup
    {
        [SerializeField] IVInputfieldTemplate _currentPWInput;
        [SerializeField] IVInputfieldTemplate _newPWInput;
        [SerializeField] IVInputfieldTemplate _newPWInput2;
        [SerializeField] Button _cancelButton;
        [SerializeField] Button _okButton;

        string _currentPW;
        string _newPW;
        /// <summary>
        /// OnOkButton reads these flags, and each handler clears its own flag before checking.
        /// </summary>
        bool _currentPWValid;
        bool _newPWValid;
        bool _newPWValid2;
        Action<bool> _onFinish;

        public void Set(Action<bool> callback)
        {
            _onFinish = callback;
        }
        void Start()
        {
            _cancelButton.onClick.AddListener(() => Close());
            _okButton.onClick.AddListener(() =>
            {
                IVSoundHelper.PlayMenuClick();
                OnOkButton();
            });

            _currentPWInput._inputField.onEndEdit.AddListener(OnCurrentPWEndEdit);
            _newPWInput._inputField.onEndEdit.AddListener(OnNewPWEndEdit);
            _newPWInput2._inputField.onEndEdit.AddListener(OnNewPWEndEdit2);
        }

        void OnCurrentPWEndEdit(string value)
        {
            _currentPWValid = false;
            // The space check runs before the length check, so "a b" shows the space message
            // rather than the short one. The minimum length is 8 characters.
            if (value.Contains(" "))
            {
                _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
                _currentPWInput._description.gameObject.SetActive(true);
                return;
            }
            if (value.Length < 8)
            {
                _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Shot");
                _currentPWInput._description.gameObject.SetActive(true);
                return;
            }
            // On success the message text is emptied rather than its object hidden, unlike the
            // other two handlers.
            _currentPWValid = true;
            _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
            _currentPW = value;
            _currentPWInput._description.text = "";
        }
        void OnNewPWEndEdit(string value)
        {
            _newPWValid = false;
            if (value.Contains(" "))
            {
                _newPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _newPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
                _newPWInput._description.gameObject.SetActive(true);
                return;
            }
            if (value.Length < 8)
            {
                _newPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _newPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Shot");
                _newPWInput._description.gameObject.SetActive(true);
                return;
            }
            // Only the flag is set here. _newPW is written by the confirmation handler, which is
            // why that handler runs after this one in OnOkButton.
            _newPWValid = true;
            _newPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
            _newPWInput._description.gameObject.SetActive(false);
        }
        void OnNewPWEndEdit2(string value)
        {
            _newPWValid2 = false;
            // Compares against the new-password field's live text, not a stored value, so a later
            // edit to the first field is caught when OnOkButton re-runs this check.
            if (!string.Equals(value, _newPWInput._inputField.text))
            {
                _newPWInput2._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _newPWInput2._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                _newPWInput2._description.gameObject.SetActive(true);
                return;
            }
            _newPWValid2 = true;
            _newPWInput2._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
            _newPWInput2._description.gameObject.SetActive(false);
            _newPW = value;
        }
        public void OnOkButton()
        {
            // The order matters because the confirmation check reads the new-password field.
            // Running all three handlers here also covers fields the user never left, so a stale
            // flag from an earlier edit cannot pass.
            OnCurrentPWEndEdit(_currentPWInput._inputField.text);
            OnNewPWEndEdit(_newPWInput._inputField.text);
            OnNewPWEndEdit2(_newPWInput2._inputField.text);
            if (!_currentPWValid || !_newPWValid || !_newPWValid2)
            {
                // These keys replace the space or length message the handlers just set, so on a
                // rejected OK every invalid field shows the CheckPW text.
                if (!_currentPWValid)
                {
                    _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                }
                if (!_newPWValid)
                {
                    _newPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                }
                if (!_newPWValid2)
                {
                    _newPWInput2._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _newPWInput2._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                }
                return;
            }
            IVUtil.ShowWaitingPopup();
            Web.Api.UpdateUserPassword(Model.Me.Instance.Uuid, _currentPW, _newPW, (res) =>
            {
                IVUtil.CloseWaitingPopup();
                // The waiting popup is closed first on every outcome. Success is decided by
                // whether the status code's decimal text contains "20" or "30".
                if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                {
                    Debug.Log($" @[Update PW] Success !!  : {res.statuscode}");
                    Close();
                }
                else if (res.statuscode.ToString() == "403")
                {
                    Debug.Log($" @[Update PW] Error code : {res.statuscode}");
                    _currentPWInput._description.gameObject.SetActive(true);
                    _currentPWInput._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
                    _currentPWInput._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                }
                else
                {
                    Debug.Log($" @[Update PW] Error code : {res.statuscode}");
                    _newPWInput2._description.gameObject.SetActive(true);
                    _newPWInput2._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                    _newPWInput2._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                }
            });
        }
    }
}
