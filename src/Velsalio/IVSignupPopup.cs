/*
 * Drives the account signup form. Each input field is checked when editing ends, and the field
 * turns red, yellow (checking) or green. Only accepted values are stored in _signID, _signPW and
 * _signEmail. For ID and email, the value is stored only after the server's duplicate check
 * replies with 200 or 201. OnClickSignup requires all three stored values, locks the form, and
 * calls IVUtil.Register. On failure it unlocks the form and revalidates. Start wires up the
 * fields, the toggle that gates the signup button, and the language-specific terms buttons. The
 * ScrollMove coroutine scrolls to the focused field using uiCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using VELSALIO.Model;
using UnityEngine.EventSystems;
using VELSALIO.Web;

namespace VELSALIO
{
    public class IVSignupPopup : IVBasePopup
    {
        public TMP_Text _createAccountTitle;
        public TMP_Text _alreadyAccountText;

        public IVInputfieldTemplate _idInputTPL;
        public IVInputfieldTemplate _pwInputTPL;
        public IVInputfieldTemplate _pwconfirmInputTPL;
        public IVInputfieldTemplate _emailInputTPL;

        public GameObject _warning, _progress;

        public Button _signupButton, _loginButton, _backButton;

        /// <summary>
        /// Set assigns this. It is called with the registered ID and true only after registration
        /// succeeds.
        /// </summary>
        Action<string, bool> _onFinish;

        public RectTransform _scrollRect;

        public void Set(Action<string, bool> callback = null)
        {
            _onFinish = callback;
        }

        /// <summary>
        /// Each value is cleared when its field is checked again, so an empty value means the field
        /// has not passed validation.
        /// </summary>
        string _signID;
        string _signPW;
        string _signNick;
        string _signEmail;



        private void Start()
        {
            StartCoroutine(ScrollMove());

            // The current language enum is cast to an index into the per-language arrays, so each
            // array needs an entry for every language value.
            _togglebtn1 = _termsButtons1[(int)SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage];
            _togglebtn2 = _termsButtons2[(int)SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage];
            _termsToggleUI[(int)SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage].SetActive(true);
            // Forces the newly activated terms UI to lay out now, so its size is correct before
            // the first frame draws.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_termsToggleUI[(int)SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage].GetComponent<RectTransform>());

            // Selecting a field clears its error colour and records its position (0 to 3) for
            // ScrollMove.
            _idInputTPL._inputField.onSelect.AddListener(btext =>
            {
                _idInputTPL._filed.color = (IVUtil.IV_COLOR_NULL);
                uiCount = 0;
            });
            _pwInputTPL._inputField.onSelect.AddListener(btext =>
            {
                _pwInputTPL._filed.color = (IVUtil.IV_COLOR_NULL);
                uiCount = 1;
            });

            _pwconfirmInputTPL._inputField.onSelect.AddListener(btext => {
                _pwconfirmInputTPL._filed.color = (IVUtil.IV_COLOR_NULL);
                uiCount = 2;
            });
            _emailInputTPL._inputField.onSelect.AddListener(btext =>
            {
                _emailInputTPL._filed.color = (IVUtil.IV_COLOR_NULL);
                uiCount = 3;
            });
            // Each handler reads the field's current text and ignores the event argument.
            _idInputTPL._inputField.onEndEdit.AddListener(btext => OnIDInput(_idInputTPL._inputField.text));
            _pwInputTPL._inputField.onEndEdit.AddListener(btext => OnPWInput(_pwInputTPL._inputField.text));
            _pwconfirmInputTPL._inputField.onEndEdit.AddListener(btext => OnPWConfirm(_pwconfirmInputTPL._inputField.text));
            _emailInputTPL._inputField.onEndEdit.AddListener(btext => OnEmailInput(_emailInputTPL._inputField.text));


            _loginButton.onClick.AddListener(Close);
            _signupButton.onClick.AddListener(() => OnClickSignup());
            _backButton.onClick.AddListener(() => Close());

            // Only a change of the toggle updates the button. Until then the button keeps the
            // state it had in the scene.
            _toggle1.onValueChanged.AddListener((res) =>
            {
                if (_toggle1.isOn)
                {
                    _signupButton.GetComponent<CanvasGroup>().interactable = true;
                    _signupButton.GetComponent<CanvasGroup>().alpha = 1f;
                }
                else
                {
                    _signupButton.GetComponent<CanvasGroup>().interactable = false;
                    _signupButton.GetComponent<CanvasGroup>().alpha = 0.8f;

                }
            });

            // The flag stays set while the terms popup is open and is cleared in its callback. The
            // selected object is saved and restored so focus returns to this form.
            _togglebtn1.onClick.AddListener(() =>
            {
                IVSoundHelper.PlayMenuClick();
                IVMain._remoteflag_Terms = true;
                GameObject go = EventSystem.current.currentSelectedGameObject;
                // Passing false shows the terms of use; the second button passes true for the
                // privacy policy, as IVTermsPopup.Set reads it.
                IVUtil.ShowTermsPopup(false, (res) =>
                {
                    IVMain._remoteflag_Terms = false;
                    EventSystem.current.SetSelectedGameObject(go);
                });
            });
            _togglebtn2.onClick.AddListener(() =>
            {
                IVSoundHelper.PlayMenuClick();
                IVMain._remoteflag_Terms = true;
                GameObject go = EventSystem.current.currentSelectedGameObject;
                IVUtil.ShowTermsPopup(true, (res) =>
                {
                    IVMain._remoteflag_Terms = false;
                    EventSystem.current.SetSelectedGameObject(go);
                });

            });
        }

        /// <summary>
        /// Checks are ordered so that a space is reported before the format rule. For example,
        /// "ab12" passes the local check, while "ab_1" and "abc" fail it.
        /// </summary>
        public void OnIDInput(string inputText)
        {
            string socialTag = IVUtil.GetSharedData().GetPlayerPrefsString("social_tag");

            // Cleared first so that a failed or still-pending check leaves no earlier ID behind.
            _signID = "";

            if (inputText.Contains(" "))
            {
                _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
            }
            else if (!Regex.IsMatch(inputText, @"^[0-9a-zA-Z]+$") || inputText.Length < 4 || inputText.Length > 20)
            {
                _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.ID.WrongID.Shot");
            }
            else
            {
                _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Checking.Duplication");
                _idInputTPL._filed.color = (IVUtil.IV_COLOR_YELLO);

                // The callback captures inputText, so the value stored on success is the text that
                // was checked.
                Api.ExistID(inputText, res => {
                    // A null response is treated as no connection.
                    if (res == null)
                    {
                        _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                        _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                        return;
                    }

                    // Status 406 means the ID is taken and 506 is shown as no connection. Any
                    // other non-2xx code returns with the field still yellow and no ID stored.
                    if (res.statuscode != 200 && res.statuscode != 201 )
                    {
                        if(res.statuscode ==406)
                        {
                            _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                            _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.ID.WrongID.Exist");
                            return;
                        }
                        else if(res.statuscode == 506)
                        {
                            _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                            _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                            return;
                        }

                        return;
                    }

                    _idInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_GREEN);
                    _idInputTPL._description.text = "";
                    _signID = inputText;
                });
            }
        }

        public void OnPWInput(string inputText)
        {
            // Only OnPWConfirm stores _signPW. Here it is kept only when the new text equals the
            // stored one, so a changed password drops it.
            if (inputText != _signPW) _signPW = "";

            if (inputText.Contains(" "))
            {
                _pwInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _pwInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
            }
            else if (inputText.Length < 8)
            {
                _pwInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _pwInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Shot");
            }
            else
            {
                _pwInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_GREEN);
                _pwInputTPL._description.text = "";
            }
        }

        public void OnPWConfirm(string inputText)
        {
            // The mismatch check runs first, so a short confirmation that matches the password is
            // reported as too short rather than as a mismatch.
            _signPW = "";

            // A confirmation entered before the password is changed is not checked again. Changing
            // the first field clears the stored password until the confirmation is entered again.
            if (inputText != _pwInputTPL._inputField.text)
            {
                _pwconfirmInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _pwconfirmInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.CheckPW");
            }
            else if (inputText.Contains(" "))
            {
                _pwconfirmInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _pwconfirmInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Space");
            }
            else if (inputText.Length < 8)
            {
                _pwconfirmInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _pwconfirmInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Password.Wrong.Shot");
            }
            else
            {
                _signPW = inputText;
                _pwconfirmInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_GREEN);
                _pwconfirmInputTPL._description.text = "";
            }
        }

        public void OnEmailInput(string inputText)
        {
            // Cleared first, as in OnIDInput, so only a server-confirmed address is stored.
            _signEmail = "";

            // The pattern has no ^ or $ anchors, so a match anywhere in the text satisfies
            // IsMatch.
            Regex regex = new Regex(@"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?");
            if (!regex.IsMatch(inputText))
            {
                _emailInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                _emailInputTPL._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
            }
            else
            {
                _emailInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Checking.Duplication");
                _emailInputTPL._filed.color = (IVUtil.IV_COLOR_YELLO);

                // Status handling is the same as in the ID check: null or 506 means no connection,
                // 406 means the address is taken, other non-2xx codes leave the field yellow, and
                // only 200 or 201 store the address.
                Api.ExistEmail(inputText, res => {
                    if (res == null)
                    {
                        _emailInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                        _emailInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                        return;
                    }

                    if (res.statuscode != 200 && res.statuscode != 201)
                    {
                        if (res.statuscode == 406)
                        {
                            _emailInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                            _emailInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Email.Wrong.Exist");
                            return;
                        }
                        else if (res.statuscode == 506)
                        {
                            _emailInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_RED);
                            _emailInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
                            return;
                        }
                        return;
                    }

                    _emailInputTPL._filed.color = (IVUtil.IV_COLOR_ACCENT_GREEN);
                    _emailInputTPL._description.text = "";
                    _signEmail = inputText;
                });
            }
        }

        /// <summary>
        /// Index of the last selected field: 0 ID, 1 password, 2 confirmation, 3 email. ScrollMove
        /// reads it.
        /// </summary>
        int uiCount;

        /// <summary>
        /// Checks the stored values, not the field colours. There is no separate check for the
        /// confirmation field because _signPW is set only after a matching confirmation.
        /// </summary>
        public void OnClickSignup()
        {
            bool enableSignup = true;
            if (string.IsNullOrWhiteSpace(_signID)) { _idInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED; enableSignup = false; }
            if (string.IsNullOrWhiteSpace(_signPW)) { _pwInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED; enableSignup = false; }
            if (string.IsNullOrWhiteSpace(_signEmail)) { _emailInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED; enableSignup = false; }
            if (!enableSignup) return;
            _warning.SetActive(false);
            _progress.SetActive(true);
            // Inputs, the toggle and the button are locked while the request is pending so the
            // stored values cannot change mid-request.
            _idInputTPL._inputField.enabled = false;
            _pwInputTPL._inputField.enabled = false;
            _pwconfirmInputTPL._inputField.enabled = false;
            _emailInputTPL._inputField.enabled = false;
            _toggle1.enabled = false;
            _signupButton.interactable = false;

            // On success, the caller is told first, then a popup is shown whose OK closes this
            // form. On failure, the form is unlocked and the warning appears if revalidation finds
            // any field that is not green.
            IVUtil.Register(_signID, _signPW, _signEmail, (res) =>
            {
                if (res)
                {
                    _onFinish?.Invoke(_signID, true);
                    IVUtil.ShowConfirmAndDescriptionPopup("Alert.Signup.Title", "Alert.Signup.Description", "Common.OK", (ago, req) => Close());
                }
                else
                {
                    _idInputTPL._inputField.enabled = true;
                    _pwInputTPL._inputField.enabled = true;
                    _pwconfirmInputTPL._inputField.enabled = true;
                    _emailInputTPL._inputField.enabled = true;
                    _toggle1.enabled = true;
                    _signupButton.interactable = true;
                    
                    if (!CheckInput()) _warning.SetActive(true);
                }
                // Runs on both outcomes, after the popup or warning has been set up.
                _progress.SetActive(false);

            });
        }
        /// <summary>
        /// Runs all four validators on the current text, then returns true only if every field is
        /// green at that moment.
        /// </summary>
        bool CheckInput()
        {
            int _inputPassedCount = 1;

            OnIDInput(_idInputTPL._inputField.text);
            OnPWInput(_pwInputTPL._inputField.text);
            OnPWConfirm(_pwconfirmInputTPL._inputField.text);
            OnEmailInput(_emailInputTPL._inputField.text);

            return ((_idInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_GREEN && _pwInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_GREEN &&
                _pwconfirmInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_GREEN && _emailInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_GREEN) ? true : false);
        }


        public Toggle _toggle1;
        private Button _togglebtn1, _togglebtn2;


        /// <summary>
        /// Indexed by the current language in Start. Only the button for that language gets a
        /// listener.
        /// </summary>
        public Button[] _termsButtons1;
        public Button[] _termsButtons2;
        public GameObject[] _termsToggleUI;

        /// <summary>
        /// Runs for the life of the popup. Each frame that an input field is focused, it moves the
        /// content toward y = uiCount * 225 + 150, by at most 20 units per frame. For example, with
        /// uiCount 2 the target is 600, so starting from 150 takes 23 frames.
        /// </summary>
        IEnumerator ScrollMove()
        {
            while (true)
            {
                if (EventSystem.current.currentSelectedGameObject?.GetComponent<TMP_InputField>() != null)
                {
                    _scrollRect.anchoredPosition = Vector2.MoveTowards(_scrollRect.anchoredPosition, new Vector2(0, uiCount * 225 + 150), 20);
                }
                yield return null;
            }
        }
    }
}
