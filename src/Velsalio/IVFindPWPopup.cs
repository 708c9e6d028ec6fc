/*
 * Asks the server to send password help for an ID and email pair. Each field is validated when
 * editing ends: the ID must contain no spaces and have at least four characters, and the email
 * must match a regular expression. Valid values are copied into _id and _email. The Find button
 * shows a spinner, requires a non-empty _email, locks both fields and calls IVUtil.FindPW. The
 * returned status decides between a confirmation popup that closes this one and an error line with
 * the button re-enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using VELSALIO.Model;

namespace VELSALIO
{
  /// <summary>
  /// 비밀번호 찾기
  /// </summary>
  public class IVFindPWPopup : IVBasePopup
  {
    public IVInputfieldTemplate _idInputTPL;
    public IVInputfieldTemplate _emailInputTPL;
    public Button _findButton;
    public Button _backButton;
    public TMP_Text _description;
    public GameObject _progress;

    private string _id;
    private string _email;
    private bool _done;
    /// <summary>
    /// Called with this popup and true only after a successful request.
    /// </summary>
    private Action<GameObject, bool> _onFinish;

    public void Set(Action<GameObject, bool> callback = null)
    {
      _onFinish = callback;
    }

    void Start()
    {
      // Selecting either field clears its validation tint.
      _idInputTPL._inputField.onSelect.AddListener((string btext) =>
      {
        // There is no need to use.
        _idInputTPL._filed.color = IVUtil.IV_COLOR_NULL;
      });

      _emailInputTPL._inputField.onSelect.AddListener((string btext) =>
      {
        // There is no need to use.
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_NULL;
      });

      // Both fields validate when editing ends, not on each keystroke.
      _idInputTPL._inputField.onEndEdit.AddListener((string btext) =>
      {
        // There is no need to use.
        OnIDInput(_idInputTPL._inputField.text);
      });

      _emailInputTPL._inputField.onEndEdit.AddListener((string btext) =>
      {
        // There is no need to use.
        OnEmailInput(_emailInputTPL._inputField.text);
      });

      _findButton.onClick.AddListener(() =>
      {
        _description.text = "";
        _progress.SetActive(true);
        OnFindButton();
      });

      _backButton.onClick.AddListener(() =>
      {
        Close();
      });
    }

    /// <summary>
    /// 아이디 입력 시 유효성 체크
    /// </summary>
    /// <param name="inputText">아이디 입력 시 마다의 값</param>
    public void OnIDInput(string inputText)
    {
      // Cleared first so that an invalid entry leaves _id empty. The space rule is checked before
      // the length rule: "ab cd" gets the space message, while "abc" gets the too-short message.
      _id = "";
      if (inputText.Contains(" "))
      {
        _idInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
        _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.ID.WrongID.Space");
      }
      else if (inputText.Length < 4)
      {
        _idInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
        _idInputTPL._description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.ID.WrongID.Shot");
      }
      else
      {
        _id = inputText;
        _idInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
        _idInputTPL._description.text = "";
      }
    }

    /// <summary>
    /// 이메일 입력 시 유효성 체크
    /// </summary>
    /// <param name="inputText">이메일 입력 시 마다의 값</param>
    public void OnEmailInput(string inputText)
    {
      // Reset so that a failed match leaves _email empty, which blocks the request.
      _email = "";
      // Use RegEx
      if (Regex.IsMatch(inputText, @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?"))
      {
        _email = inputText;
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_GREEN;
        _emailInputTPL._description.text = "";
      }
      else
      {
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
        _emailInputTPL._description.text = IVUtil.Localize("Login.CreateProfile.Email.Wrong.Format");
      }
    }

    /// <summary>
    /// On Find Button
    /// </summary>
    public void OnFindButton()
    {
      _done = true;
      // Only _email gates the request. _id is passed as it stands, which is an empty string if the
      // ID never validated.
      if (string.IsNullOrWhiteSpace(_email))
      {
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
        _done = false;
      }

      if (!_done)
      {
        // Hides the spinner that the Find click showed before calling this method.
        _progress.SetActive(false);
        return;
      }

      // Both fields and the button stay locked until the reply arrives.
      _findButton.interactable = false;
      _idInputTPL._inputField.enabled = false;
      _emailInputTPL._inputField.enabled = false;

      // FindPW hands back the numeric status separately from the response, so the status is
      // compared as a number further down.
      IVUtil.FindPW(_id, _email, (status, res) =>
      {
        // Success is judged by the status text containing "20", for example 200.
        bool value = status.ToString().Contains("20");
        if (value)
        {
          if (_onFinish != null)
          {
            _onFinish(base.gameObject, true);
          }

          // Any answer from the confirmation closes this popup, because req is not inspected.
          IVUtil.ShowConfirmAndDescriptionPopup("Login.FindPW", "Login.FindPassword.Sent.Email", "Common.OK", _email, (GameObject ago, int req) =>
          {
            Close();
          });
        }
        else
        {
          // A 406 status with data code 612 or 601 is reported as a nonexistent account. Any other
          // failure is reported as a connection error, and res.data is read only when the status
          // is 406.
          if (status == 406 && (res.data["code"].ToString() == "612" || res.data["code"].ToString() == "601"))
          {
            _progress.SetActive(false);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.CreateProfile.Notexist.Account");
            _findButton.interactable = true;
          }
          else
          {
            _progress.SetActive(false);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
            _findButton.interactable = true;
          }
        }
        // The fields are unlocked on every reply, success included.
        _idInputTPL._inputField.enabled = true;
        _emailInputTPL._inputField.enabled = true;
      });
    }
  }
}
