/*
 * Asks the server to send a user's ID to an email address. The address is checked against a
 * regular expression when editing ends, and it is kept in _email only if it matches. The Find
 * button then shows a spinner, refuses an empty _email, locks the input and calls Web.Api.FindID.
 * The reply either opens a confirmation popup that closes this one, or shows an error and
 * re-enables the button.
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
  /// 아이디 찾기
  /// </summary>
  public class IVFindIDPopup : IVBasePopup
  {
    public IVInputfieldTemplate _emailInputTPL;
    public Button _findButton;
    public Button _backButton;
    public TMP_Text _description;
    public GameObject _progress;

    private string _email;
    private bool _done;
    /// <summary>
    /// Called with this popup and true only after a successful request. Failures do not call it.
    /// </summary>
    private Action<GameObject, bool> _onFinish;

    public void Set(Action<GameObject, bool> callback = null)
    {
      _onFinish = callback;
    }

    void Start()
    {
      // Selecting the field clears the red or green validation tint.
      _emailInputTPL._inputField.onSelect.AddListener((string btext) =>
      {
        // There is no need to use.
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_NULL;
      });

      // Validation runs when editing ends, not on each keystroke, so _email reflects the last
      // completed edit.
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
    /// 이메일 입력 시 유효성 체크
    /// </summary>
    /// <param name="inputText">이메일 입력 시 마다의 값</param>
    public void OnEmailInput(string inputText)
    {
      // Reset first so that a failed match leaves _email empty, which OnFindButton treats as not
      // ready.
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
      if (string.IsNullOrWhiteSpace(_email))
      {
        _emailInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
        _done = false;
      }

      if (!_done)
      {
        // Hides the spinner that the Find click showed just before calling this method.
        _progress.SetActive(false);
        return;
      }
      // The button and the field stay locked until the server reply arrives.
      _findButton.interactable = false;
      _emailInputTPL._inputField.enabled = false;

      Web.Api.FindID(_email, (res) =>
      {
        // Success is judged by the status code text containing "20", for example 200 or 201.
        bool value = res.statuscode.ToString().Contains("20");
        if (value)
        {
          if (_onFinish != null)
          {
            _onFinish(base.gameObject, true);
          }

          // Open a confirm popup window
          IVUtil.ShowConfirmAndDescriptionPopup("Login.FindID", "Login.FindID.Sent.Email", "Common.OK", _email, (GameObject ago, int req) =>
          {
            // The confirmation closes this popup whatever index it reports.
            Close();
          });
        }
        else if (res.statuscode.ToString().Contains("406") && res.data["code"].ToString() == "602")
        {
          // A 406 status with data code 602 is shown as a wrong-email message. Every other failure
          // is shown as a connection error.
          _progress.SetActive(false);
          _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.FindID.Email.Wrong");
          _findButton.interactable = true;
        }
        else
        {
          _progress.SetActive(false);
          _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
          _findButton.interactable = true;
        }

        // The field is unlocked on every reply, success included.
        _emailInputTPL._inputField.enabled = true;
      });
    }
  }
}
