/*
 * Runs a popup that validates a new nickname and sends it to the server. Start wires the buttons,
 * registers OnEndEdit and loads the banned-word list from a text asset. OnEndEdit checks
 * characters, then length, then banned words, and records the accepted name and a validity flag.
 * When that flag is not set, OnOkButton repeats the same checks on the field's current text. It
 * then shows a waiting popup, sends the request and, on success, updates the shared user model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VELSALIO.Model;
using static VELSALIO.Web.Api;

namespace VELSALIO
{

    public class IVChangeNicknamePopup : IVBasePopup
    {
        [SerializeField] IVInputfieldTemplate _input;
        [SerializeField] TextAsset _badwords;
        [SerializeField] Button _cancelButton;
        [SerializeField] Button _okButton;

        /// <summary>
        /// Filled once in Start with one entry per CRLF-separated line, with blank lines dropped.
        /// It stays empty when no asset is assigned, which lets every name past the banned-word
        /// check.
        /// </summary>
        List<string> badwordList = new List<string>();
        Action<bool> _onFinish;
        private bool _isValid;
        private string _newNickname;

        public void Set(Action<bool> callback)
        {
            _onFinish = callback;
        }

        // Start is called before the first frame update
        void Start()
        {
            _cancelButton.onClick.AddListener(Close);
            _okButton.onClick.AddListener(() =>
            {
                IVSoundHelper.PlayMenuClick();
                OnOkButton();
            });

            _input._inputField.onEndEdit.AddListener(OnEndEdit);

            if (_badwords != null)
            {
                // Splitting only on "\r\n" means a file with bare "\n" line ends becomes one long
                // entry.
                var tempList = _badwords.text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                foreach (var badwrods in tempList)
                {
                    badwordList.Add(badwrods);
                }
            }
        }

        private void OnEndEdit(string value)
        {
            _isValid = false;
            _newNickname = "";
            // The pattern is anchored and allows only ASCII letters and digits, at least one. An
            // empty string or "ab_c" therefore stops here, before the length check.
            if (!Regex.IsMatch(value, @"^[0-9a-zA-Z]+$"))
            {
                _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.Symbol");
                _input._description.gameObject.SetActive(true);
                return;
            }
            // Length must be 4 to 12 inclusive: "abc" fails, while "abcd" and any 12-character
            // name pass.
            if (value.Length < 4 || value.Length > 12)
            {
                _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.Lengh");
                _input._description.gameObject.SetActive(true);
                return;
            }
            // Only the input is lower-cased, and each entry is matched as a substring of the
            // lowered name. "xBADx" is caught by an entry "bad", but an entry written with
            // capitals never matches.
            if (badwordList.Any(word => value.ToLower().Contains(word)))
            {
                _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.BadWord");
                _input._description.gameObject.SetActive(true);
                return;
            }

            _newNickname = value;
            _input._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
            _input._description.gameObject.SetActive(false);
            _isValid = true;
        }

        public void OnOkButton()
        {
            // Covers OK pressed before end-edit fired or after a rejected edit. The same three
            // checks run on the live text, and on success the name is taken without setting
            // _isValid.
            if (!_isValid)
            {
                if (!Regex.IsMatch(_input._inputField.text, @"^[0-9a-zA-Z]+$"))
                {
                    _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.Symbol");
                    _input._description.gameObject.SetActive(true);
                    return;
                }
                if (_input._inputField.text.Length < 4 || _input._inputField.text.Length > 12)
                {
                    _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.Lengh");
                    _input._description.gameObject.SetActive(true);
                    return;
                }
                if (badwordList.Any(word => _input._inputField.text.ToLower().Contains(word)))
                {
                    _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("NicknameChange.Description.BadWord");
                    _input._description.gameObject.SetActive(true);
                    return;
                }
                _newNickname = _input._inputField.text;
            }

            IVUtil.ShowWaitingPopup();
            Web.Api.UpdateUserNickname(_newNickname, (res) =>
            {
                IVUtil.CloseWaitingPopup();

                // Success means the status code's decimal text contains "20" or "30". The model
                // then takes the field's current text rather than _newNickname.
                if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                {
                    Model.Me.Instance.Nickname = _input._inputField.text;
                    Close();
                }
                else
                {
                    _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                    _input._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                    _input._description.gameObject.SetActive(true);
                }
            });
        }
    }
}
