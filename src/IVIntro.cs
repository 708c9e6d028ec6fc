/*
 * Starts the app from the intro scene. Awake sets the culture, HTTP timeouts, frame pacing and the
 * ASTC decoder flag, and makes sure one Database object exists. Start then runs InitializeScene, a
 * chain of gates that share one local waitflag: each step sets it, then either shows a popup or
 * clears it, and the next WaitUntil holds until a callback clears it. Only a successful asset
 * validation reaches GoToMainMenu, which switches the landing page to HOME_SCENE.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using BestHTTP;
using TMPro;
using UnityEngine.SceneManagement;
using static IVConfig;
using static IVUtil;


public class IVIntro : MonoBehaviour
{
    [SerializeField] private TMP_Text _progressText;
    [SerializeField] private TMP_Text _messageText;
    [SerializeField] private IVAssetDataValidator _validator;
    [SerializeField] private IVErrorEventChannelSO _validatorErrorChannel;
    [SerializeField] private GameObject Database;

    private int needupdate;

    #region Unity Event Functions
    void Awake()
    {
        // A fixed en-US culture makes number formatting and parsing use the same separators on
        // every device, e.g. 1.5 rather than 1,5.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");

         HTTPManager.UseAlternateSSLDefaultValue = false;
        HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(IVConfig.IV_TIMEOUT_BESTHTTP);
        HTTPManager.RequestTimeout = TimeSpan.FromSeconds(IVConfig.IV_TIMEOUT_BESTHTTP);


        Application.runInBackground = true;
        Screen.fullScreen = true;


        // vSyncCount is how many vertical blanks pass per frame, so these bands aim near 30 fps:
        // 60 Hz gives 2 (60 / 2 = 30), 90 Hz gives 3, 120 Hz and above gives 4, and below 30 Hz
        // vsync is off.
        double refreshRate = Screen.currentResolution.refreshRateRatio.value;
        if (refreshRate < 30)
            QualitySettings.vSyncCount = 0;
        else if (refreshRate < 59)
            QualitySettings.vSyncCount = 1;
        else if (refreshRate < 89)
            QualitySettings.vSyncCount = 2;
        else if (refreshRate < 119)
            QualitySettings.vSyncCount = 3;
        else
            QualitySettings.vSyncCount = 4;

        IVUtil.SetCameraLetterBoxMenu(null);

        IVConfig._landingPage = LANDINGPAGE.INTRO_SCENE;

         // The prefab is instantiated only when no object named Database exists. It is renamed
         // from its "(Clone)" name so this same lookup finds it the next time the scene wakes, and
         // no second copy is made.
         if (GameObject.Find("Database")==null)
        {
            GameObject database = Instantiate(Database);
            database.name="Database";
        }

        DebugSupprotFormat();
    }

    private void Start()
    {
        IVManagers.Init();
        IVGameSetting.Init();
        _progressText.text = string.Empty;

        StartCoroutine(InitializeScene());
    }

    #endregion

    #region Methods

    private IEnumerator InitializeScene()
    {
        bool waitflag = true;
        // On an OS build below 19041 the popup's only action quits the app and waitflag stays set,
        // so the coroutine never goes on.
        if (Environment.OSVersion.Version.Build < 19041)
        {
            IVUtil.ShowMiniAlertPopup("Alert.Windows.Version.NotSupport.Title", "Alert.Windows.Version.NotSupport.Description", "Common.OK", (AlertType.Graphic), (res) => { Application.Quit(); });
        }
        else
            waitflag = false;


        yield return new WaitUntil(() => { return !waitflag; });

        waitflag = true;
        // The app stops only when the GPU lacks ASTC 10x10 and IV_ASTC_DEC_SUPPORT is 0.
        // DebugSupprotFormat, run earlier in Awake, sets that value first.
        if (!SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_10x10) && IVConfig.IV_ASTC_DEC_SUPPORT == 0)
        {
            IVUtil.ShowMiniAlertPopup("Alert.ASTC.NotSupport.Title", "Alert.ASTC.NotSupport.Description", "Common.OK", (AlertType.Graphic), (res) => { Application.Quit(); });
        }
        else
            waitflag = false;

        yield return new WaitUntil(() => { return !waitflag; });

        waitflag = true;
        // Any graphics API whose name contains "Open", such as OpenGLCore or OpenGLES3, gets only
        // a warning; closing it clears waitflag.
        if (SystemInfo.graphicsDeviceType.ToString().Contains("Open"))
        {
            IVUtil.ShowMiniAlertPopup("Scene.Main.Header.Notification.Title", "Alert.Graphic.Description", "Common.OK", (AlertType.Graphic), (res) => { waitflag = false; });
        }
        else
            waitflag = false;


        yield return new WaitUntil(() => { return !waitflag; });

        waitflag = true;
        SceneManager.LoadSceneAsync("DRANOFENConnect", LoadSceneMode.Additive);

        IVUtil.GetPublicIPAddress((res) => { IVConfig.UserPublicIP = res; });

        _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Loading");

        VELSALIO.Web.Api.GetConfig((_res) => {
            // The response passes when the status code's text contains 20 or 30, e.g. 200 or 302;
            // otherwise waitflag is cleared without selecting a server.
            if (_res.statuscode.ToString().Contains("20") || _res.statuscode.ToString().Contains("30"))
            {

                string currentVersion = UnityEngine.Application.version;
                string latestVersion = "";
                if (Application.platform == RuntimePlatform.Android)
                {
                    latestVersion = _res.data["application"]["android"]["version"].ToString();
                    IVConfig.IV_APP_UPDATE_STORE_PATH = _res.data["application"]["android"]["store_url"].ToString();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    latestVersion = _res.data["application"]["ios"]["version"].ToString();
                    IVConfig.IV_APP_UPDATE_STORE_PATH = _res.data["application"]["ios"]["store_url"].ToString();
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    latestVersion = _res.data["application"]["windows"]["version"].ToString();
                    IVConfig.IV_APP_UPDATE_STORE_PATH = _res.data["application"]["windows"]["store_url"].ToString();
                }
                else
                    latestVersion = "1.1.0";
                if (latestVersion != null)
                {
                    needupdate = IVUtil.CompareVersions(currentVersion, latestVersion);
                }

                if (needupdate == 1)
                {
                    IVUtil.ShowMiniAlertPopup("Alert.Update.Title", "Alert.Update.Description", "Common.OK", (AlertType.Update), (c) => { waitflag = false; });
                }
                else
                {
                    // waitflag is cleared only in SelectServer's completion callback, after the
                    // chosen server text is recorded as an attribute when an IVBacktraceManager
                    // exists.
                    StartCoroutine(IVUtil.SelectServer(_res, () =>
                    {
                        FindObjectOfType<IVBacktraceManager>()?.SetAttribute("Server Location", IVConfig.IV_GET_MAP_CDN_TEXT);
                        waitflag = false;
                    }));
                }
            }
            else
            {
                waitflag = false;
                Debug.Log(" @[IAP] Get Product fail : " + _res.statuscode);
            }
        });
        yield return new WaitUntil(() => { return !waitflag; });

        // The notice request must finish before ExistUrgent is asked. -9999 means no urgent
        // notice; any other value indexes notice.notices for the popup's title and content.
        yield return new WaitUntil(() => SingletonMonoBehaviour<IVNoticeManager>.Instance.requestFinished);
        waitflag = true;
        int notice_index = SingletonMonoBehaviour<IVNoticeManager>.Instance.ExistUrgent();
        if (notice_index == -9999)
        {
            waitflag = false;
        }
        else
        {
            IVUtil.ShowMiniAlertPopup(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[notice_index].title, SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[notice_index].content, "Common.OK", AlertType.Notice, (res) => { waitflag = false; });
        }

        yield return new WaitUntil(() => { return !waitflag; });

        waitflag = true;
        _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.AssetData.Validating");
              // Success starts GoToMainMenu. Failure leaves the intro on the failure message with
              // " [Online] ..." appended, and no later step runs.
              StartCoroutine(ValidateAssetData((wasSuccesful) =>
            {
                if (wasSuccesful)
                {
                    StartCoroutine(GoToMainMenu());                
                }
                else                

                {
                    _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.AssetData.Validating.Failed");
                    _messageText.text += " [Online] ...";
                    Debug.LogError("Validating AssetData Failed [Online] ...");
                }
            }));
        yield return null;
    }


    private IEnumerator GoToMainMenu()
    {
        _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Network.Loading");

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(IVConfig.IV_GOTOMAIN_WAITTIME);

        IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_SCENE;

        IVUtil.IVMoveToLandingPageDelegate.Invoke();
    }


    private IEnumerator ValidateAssetData(Action<bool> onFinishedCallback)
    {
        // The error channel is subscribed only while validation runs, so each error code shows in
        // _progressText in brackets. If _validator is null, this yields one frame and
        // onFinishedCallback is never called.
        _validatorErrorChannel.Subscribe(OnValidateError);
        yield return _validator?.ValidateAssetData(onFinishedCallback);
        _validatorErrorChannel.Unsubscribe(OnValidateError);
    }

    private void OnValidateError(IVErrorCode errorCode)
    {
        _progressText.text = $"[{errorCode}]";
    }
    #endregion

    #region Debug Function
    private void DebugSupprotFormat()
    {
        // A CPU decoder level is chosen only when the GPU lacks ASTC 10x10. SSE4.1 sets 2, then
        // AVX2 overwrites it with 1, so a CPU with both ends at 1; with neither, the value is left
        // as it was.
        if (!SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_10x10))
        {
            if (IVUtil.is_supported_sse41() == 1)
                IVConfig.IV_ASTC_DEC_SUPPORT = 2;
            if (IVUtil.is_supported_avx2() == 1)
                IVConfig.IV_ASTC_DEC_SUPPORT = 1;

            FindObjectOfType<IVBacktraceManager>()?.SetAttribute("ASTCDEC Supoort", IVConfig.IV_ASTC_DEC_SUPPORT.ToString());
        }
    }
    #endregion
}
