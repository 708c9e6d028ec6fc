/*
 * A login screen that authenticates against the server, stores or clears remembered credentials,
 * loads the user profile and hands off to the main panels. Start wires the fields and buttons and
 * pre-fills the remembered ID and password. The Login button starts a coroutine that calls
 * IVUtil.Login and waits for its callback through a shared counter. It retries after one second
 * until three replies have arrived or one succeeds. The sign-up, guest, find-ID, find-password and
 * quit buttons open their own popups or flows, and closing by any route reports true to the
 * callback from Set.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VELSALIO.Model;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace VELSALIO
{
  public class IVLoginPopup : IVBasePopup
  {
    #region PrefabElements
    public TMP_Text _title;

    /// <summary>
    /// Holds the status message. It is hidden while the user edits and shown again when a login run
    /// ends.
    /// </summary>
    public GameObject _bodyContainer;
    public TMP_Text _bodyText;

    public IVInputfieldTemplate _idInputTPL;
    public IVInputfieldTemplate _pwInputTPL;
    public Button _loginButton;
    public TMP_Text _loginButtonText;
    public TMP_Text _accountStatusText;
    public Button _createButton;
    public Button _guestButton;
    public TMP_Text _loginIssueText;

    public Button _findIDButton;
    public Button _findPWButton;

    public Button _quitButton;

    public GameObject _progress;

    public Toggle _rememberMe;

    #endregion

    private Action<GameObject, bool> _onFinish;
    /// <summary>
    /// Captured when Login is pressed, so edits made to the fields during the retries do not change
    /// what is sent or remembered.
    /// </summary>
    private string _loginID;
    private string _loginPW;
    public void Set(Action<GameObject, bool> callback = null)
    {
      _onFinish = callback;
    }

    private void Start()
    {
      // Focuses the ID field so that keyboard or controller input starts there.
      IVUtil.SetSelectedGameObject(_idInputTPL._inputField.gameObject);

      _idInputTPL._inputField.onSelect.AddListener((string btext) =>
      {
        IVSoundHelper.PlayMenuClick();
        // Editing either field hides the previous result message.
        _bodyContainer.SetActive(false);
        _idInputTPL._filed.color = IVUtil.IV_COLOR_NULL;
      });

      _pwInputTPL._inputField.onSelect.AddListener((string btext) =>
      {
        IVSoundHelper.PlayMenuClick();
        _bodyContainer.SetActive(false);
        _pwInputTPL._filed.color = IVUtil.IV_COLOR_NULL;
      });

      _loginButton.onClick.AddListener(() =>
      {
        _bodyContainer.SetActive(false);
        IVSoundHelper.PlayMenuClick();
        _bodyText.text = "";
        _progress.SetActive(true);
        // Login runs as a coroutine so that it can wait for asynchronous replies between retries.
        StartCoroutine(OnClickLoginButton());
      });

      _quitButton.onClick.AddListener(() =>
      {
        // No is the left button (index 0) and Yes is the right button (index 1). Only Yes quits
        // the application.
        IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", (GameObject ago, int req) =>
        {
          var lastSelectObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
          if (req == 0)
          {
            IVSoundHelper.PlayMenuClick();
            IVUtil.SetSelectedGameObject(lastSelectObj);
          }
          else
          {
            IVSoundHelper.PlayMenuClick();
            Application.Quit();
          }
        });
      });

      _createButton.onClick.AddListener(() =>
      {
        IVSoundHelper.PlayMenuClick();
        // A successful sign-up copies the new ID into the ID field and leaves the password for the
        // user to enter.
        IVUtil.ShowSignupPopup((id, res) =>
        {
          if (res == true)
          {
            _idInputTPL._inputField.text = id;
          }
        });
      });

      _guestButton.onClick.AddListener(() =>
      {
        IVSoundHelper.PlayMenuClick();
        // Guest mode hides the credit button and the main menu buttons that a full login turns on.
        IVUtil.GetIVMain()._creditButton.gameObject.SetActive(false);
        IVUtil.GetIVMain().SetMainmenuButton(false);
        Me.Instance.GuestLogin();
        Close();
      });

      _findIDButton.onClick.AddListener(() =>
      {
        IVSoundHelper.PlayMenuClick();
        IVUtil.ShowFindIDPopup();
      });

      _findPWButton.onClick.AddListener(() =>
      {
        IVSoundHelper.PlayMenuClick();
        IVUtil.ShowFindPWPopup();
      });

      // The default of 1 means the toggle starts on for a first run, with empty fields because
      // nothing is stored yet.
      if (PlayerPrefs.GetInt("rememberMe", 1) == 1)
      {
        _rememberMe.isOn = true;
        _idInputTPL._inputField.text = PlayerPrefs.GetString("userID", "");
        _pwInputTPL._inputField.text = PlayerPrefs.GetString("userPW", "");
      }
      else
      {
        _rememberMe.isOn = false;
      }
    }

    private IEnumerator OnClickLoginButton()
    {
      // retry_flg counts finished replies and retry_attempt counts requests sent. The coroutine
      // waits until the two match, so only one request is in flight at a time. For example, after
      // the second failure both are 2; after a one-second pause the third request goes out, and
      // once it is answered the loop ends.
      int retry_flg = 0;
      int retry_attempt = 0;

      // Set only by a successful profile fetch, and it is the only way the loop ends early.
      bool success = false;

      _loginID = _idInputTPL._inputField.text;
      _loginPW = _pwInputTPL._inputField.text;
      // The inputs stay locked for the whole run of attempts.
      _loginButton.interactable = false;
      _idInputTPL._inputField.enabled = false;
      _pwInputTPL._inputField.enabled = false;

      while (retry_flg < 3)
      {
        retry_attempt++;
        IVUtil.Login(_loginID, _loginPW, (res) =>
        {
          if (res != null)
          {
            // Any status whose text contains "20" or "30", such as 200 or 302, counts as accepted.
            if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
            {

              // Remembered values are written only after the server accepts the login. Leaving the
              // toggle off blanks them.
              if (_rememberMe.isOn)
              {
                PlayerPrefs.SetInt("rememberMe", 1);
                PlayerPrefs.SetString("userID", _loginID);
                PlayerPrefs.SetString("userPW", _loginPW);
              }
              else
              {
                PlayerPrefs.SetInt("rememberMe", 0);
                PlayerPrefs.SetString("userID", "");
                PlayerPrefs.SetString("userPW", "");
              }

              // The uuid from the reply fetches the profile. retry_flg advances inside this nested
              // callback, so the coroutine waits for the profile reply, not just the login reply.
              Web.Api.GetUserProfile(res.data["uuid"].ToString(), (r) =>
                  {
                    if (r.statuscode.ToString().Contains("20") || r.statuscode.ToString().Contains("30"))
                    {
                      Me.Instance.Login(r.data.ToString());
                      // The login history: a new account goes first, a known one moves to the front.
                      IVUtil.AddMeList(Me.Instance.UserName, Me.Instance.Nickname, Me.Instance.Emoji, _rememberMe.isOn.ToString(), added =>
                      {
                        // When the add callback reports false, the same four values go through the
                        // update path instead.
                        if (!added) IVUtil.UpdateMeList(Me.Instance.UserName, Me.Instance.Nickname, Me.Instance.Emoji, _rememberMe.isOn.ToString());
                      });
                      SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
                      IVUtil.GetIVMain()._creditButton.gameObject.SetActive(true);
                      IVUtil.GetIVMain().SetMainmenuButton(true);
                      IVUtil.SetUserCreditUI();
                      retry_flg++;
                      success = true;
                    }
                    else
                    {
                      Debug.Log(string.Format(" @[Login, GetUserProfile] Server error code {0}", r.statuscode));

                      retry_flg++;
                      // A failed profile fetch still uses up one attempt, and the login is sent
                      // again after a second.
                      SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
                    }
                  });

              // This runs right after the profile request is sent, without waiting for its reply,
              // so ApiConfig and Close happen before the profile is loaded.
              IVMain ivmain = GameObject.Find("Main Panels").GetComponent<IVMain>();

              if (ivmain != null)
              {
                ivmain.ApiConfig();
              }

              Close();
            }
            else if (res.statuscode.ToString() == "428")
            {
              Debug.Log(string.Format(" @[Login] Server error code {0}", res.statuscode));
              // A 428 status is shown as an unconfirmed email, with the server's data code
              // appended in parentheses.
              _bodyText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.Login.Not.Email.Confirm");
              _bodyText.text += string.Format(" ({0})", res.data["code"]);
              SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
              retry_flg++;
            }
            else if (res.statuscode.ToString() == "401" && (res.data["code"].ToString() == "611" || res.data["code"].ToString() == "601"))
            {
              // A 401 status with data code 611 or 601 is shown as a wrong ID or password.
              Debug.Log(string.Format(" @[Login] Server error code {0}", res.statuscode));
              _bodyText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Login.Login.Wrong.fail");
              _bodyText.text += string.Format(" ({0})", res.data["code"]);
              SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
              retry_flg++;
            }
            else if (res.response != null && res.response.DataAsText.StartsWith("Already"))
            {
              // A response body starting with "Already" logs this ID out without showing a
              // message. The next attempt then tries again after the one-second pause.
              VELSALIO.Web.Api.Logout(_loginID, (e) => { });
              retry_flg++;
            }
            else
            {
              // Any other status shows a connection error with the status code appended.
              Debug.Log(string.Format(" @[Login] Server error code {0}", res.statuscode));
              _bodyText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Server.Error.NotConnected");
              _bodyText.text += string.Format(" ({0})", res.statuscode);
              SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
              retry_flg++;
            }
          }
          else
          {
            // A null reply marks both fields red as well as showing the failure text.
            _bodyText.text = IVUtil.Localize("Login.Login.Wrong.fail");
            _idInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
            _pwInputTPL._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
            SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(true);
            retry_flg++;
          }
        });
        // Resumes only once the reply to the request just sent has been counted.
        yield return new WaitUntil(() => { return retry_flg == retry_attempt; });
        if (success)
          break;

        // The pause between attempts, which is skipped after success.
        yield return new WaitForSeconds(1.0f);
      }
      _progress.SetActive(false);
      // The last message is saved before the container is reactivated and written back afterwards,
      // so the container shows the result of the final attempt.
      var temp = _bodyText.text;
      _bodyContainer.SetActive(true);
      _loginButton.interactable = true;
      _idInputTPL._inputField.enabled = true;
      _pwInputTPL._inputField.enabled = true;
      _bodyText.text = temp;
      
    }

    /// <summary>
    /// Guest login, a successful login and any other close all report true.
    /// </summary>
    public override void Close()
    {
      base.Close();

      if (_onFinish != null)
      {
        _onFinish(base.gameObject, true);
      }
    }
  }
}
