/*
 * Shows a loading screen while the scene chosen by IVConfig._landingPage loads additively.
 * LoadScene and ProgressBar run side by side and share IVUtil._loadingProgressValue: LoadScene
 * raises it to 0.2, 0.4, 0.6 and finally 1, and ProgressBar animates the slider toward it. The
 * flag _isCharge also gates completion. It starts true when no BLE device is connected; otherwise
 * it turns true on an Mqtt_Charge value of 1 or after 45 seconds in SendChargeMessage. When the
 * bar reaches 1 with _isCharge set, the loading scene unloads itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static IVConfig;
using static IVUtil;
using UnityEngine.UI;
using TMPro;

public class IVLoadingSystem : MonoBehaviour
{
    [SerializeField] private TMP_Text LoadingText;
    [SerializeField] private TMP_Text TitleText;
    [SerializeField] private TMP_Text SliderText;
    [SerializeField] private TMP_Text ErrorText;
    [SerializeField] private GameObject SliderContainer;
    [SerializeField] private Button SampleButton;
    [SerializeField] private IVErrorEventChannelSO _loadingErrorChennel;

    private AsyncOperation _asyncTask;
    private bool _isCharge = false;
    private Coroutine _progressCoroutine;

    #region Unity Event Functions
    public void Awake()
    {
        IVUtil.SetCameraLetterBox(Camera.main);

        // The enum name without "_SCENE" is the fallback title, e.g. HOME_SCENE shows HOME. The
        // switch below replaces it with a localized key for the eight gameplay pages.
        TitleText.text = IVConfig._landingPage.ToString().Replace("_SCENE", "");
        _isCharge = !SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected;

        IVGameData._gameDataDelegate += GameDataEvent;
        _loadingErrorChennel.Subscribe(OnErrorEvent);

        switch (IVConfig._landingPage)
        {
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.DrivingRanges.Title");
                break;

            case IVConfig.LANDINGPAGE.NEARPIN_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Nearpin.Title");
                break;

            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.PuttingPractice.Title");
                break;

            case IVConfig.LANDINGPAGE.GAME_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Game.Title");
                break;

            case IVConfig.LANDINGPAGE.MULTI_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Multi.Title");
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_DATAMODE_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.DrivingRanges.DataMode.Title");
                break;

            case IVConfig.LANDINGPAGE.NEARPIN_DATAMODE_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Nearpin.DataMode.Title");
                break;

            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE:
                TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.PuttingPractice.DataMode.Title");
                break;

        }

        Resources.UnloadUnusedAssets();
        GC.Collect(); // @[IV-3617] [IV-3885] 언로드되지 않는 어드레서블을 위해 강제GC디컬렉션
        // The shared progress is reset before ProgressBar starts, so a value left by an earlier
        // load is not shown.
        IVUtil._loadingProgressValue = 0f;
        _progressCoroutine = StartCoroutine(ProgressBar());
    }

    private void Start()
    {
        StartCoroutine(LoadScene());
    }

    private void OnErrorEvent(IVErrorCode errorCode)
    {
        ErrorText.text = errorCode.ToString();

        // Restarting ProgressBar resets its local value to 0, and its first pass jumps straight
        // back to the current shared progress.
        if (_progressCoroutine != null)
        {
            StopCoroutine(_progressCoroutine);
            _progressCoroutine = StartCoroutine(ProgressBar());
        }
    }

    private void OnDestroy()
    {
        // Both subscriptions made in Awake are removed, so no event reaches a destroyed loader.
        IVGameData._gameDataDelegate -= GameDataEvent;
        _loadingErrorChennel.Unsubscribe(OnErrorEvent);
    }

    #endregion


    #region Callback Methods
    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.Mqtt_Charge)
        {
            Debug.Log(string.Format("Mqtt_charge : {0}", (int)value));
            // value is unboxed as int, so this key must carry a boxed int. Only 1 sets _isCharge;
            // other values leave it unchanged.
            if ((int)value == 1) // @[IV-3776] 데이터모드 분리
                _isCharge = true;
        }
    }

    private void OnClickSampleButton()
    {
        Debug.Log("Click SampleButton");
    }
    #endregion


    #region Methods
    public IEnumerator LoadScene()
    {
        yield return null;

        IVUtil._loadingProgressValue = 0.2f;

        if (SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected)
            StartCoroutine(SendChargeMessage());

        switch (IVConfig._landingPage)
        {
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("DrivingRange", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_DATAMODE_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("DrivingRangeDataMode", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("Mode_Putting", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("PuttingDataMode", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("Mode_NearPin", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_DATAMODE_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("NearPinDataMode", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.GAME_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
                break;
            case IVConfig.LANDINGPAGE.MULTI_SCENE:
                _asyncTask = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
                break;

            // An unknown landing page logs an error and stops with progress at 0.2, and no scene
            // is loaded.
            default:
                Debug.LogError("landingPage failed");
                yield break;
        }

        IVUtil._loadingProgressValue = 0.4f;

        // With activation held back, Unity reports progress only up to 0.9, so 0.9 marks the load
        // as done but not yet activated.
        _asyncTask.allowSceneActivation = false;
        while (_asyncTask.progress < 0.9f)
            yield return null;

        IVUtil._loadingProgressValue = 0.6f;

        _asyncTask.allowSceneActivation = true;
        // Waits for the charge reply when BLE is connected, and for the shared progress to reach
        // 0.8, which this method never sets itself. It then sets 1 so ProgressBar can finish.
        while ((SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !_isCharge) || IVUtil._loadingProgressValue < 0.8f)
            yield return null;

        IVUtil._loadingProgressValue = 1f;
    }


    public IEnumerator ProgressBar()
    {
        Slider slider = SliderContainer.GetComponent<Slider>();
        float value = 0f;
        float loadingProgress = 0f;
        // The loop ends only when value reaches 1, which needs the shared progress at 1, and
        // _isCharge is true. The creep below stops short at 0.99.
        while (value < 1f || !_isCharge)
        {
            if (loadingProgress != IVUtil._loadingProgressValue)
            {
                loadingProgress = IVUtil._loadingProgressValue;
            }

            if (value < loadingProgress) // @[IV-3510] SliderBar 오작동. value < loadingProgress 되면 value = loadingProgress 해줌.
            {
                value = loadingProgress;
            }

            // Between updates the bar creeps 0.05 per second below 0.8, then 0.003 per second up
            // to 0.99. At 60 fps, 0.6 to 0.8 takes about 4 seconds and 0.8 to 0.99 about 63.
            if (value + Time.deltaTime * 0.05f < 0.8f)
            {
                value += Time.deltaTime * 0.05f;
            }
            else if (value + Time.deltaTime * 0.003f < 0.99f)
            {
                value += Time.deltaTime * 0.003f;
            }
            // N0 rounds to a whole percent, e.g. 0.456 shows 46%.
            SliderText.text = (value * 100).ToString("N0") + "%";
            slider.value = value;

            yield return null;
        }
        slider.value = 1f;

        yield return null;
        SceneManager.UnloadSceneAsync("LoadingScene");
    }

    private IEnumerator SendChargeMessage()
    {
        DRANOFENConnector bluetoothManager = SingletonMonoBehaviour<DRANOFENConnector>.Instance;
        while (1 == 1)
        {
            // Once 45 seconds have passed since the BLE connection, the charge counts as received
            // and the poll ends.
            if (bluetoothManager.GetTimeSinceConnect() >= 45)
            {
                _isCharge = true;
            }

            if (_isCharge)
            {
                break;
            }

            // Otherwise a charge request goes out every 2 seconds until _isCharge turns true, here
            // or in GameDataEvent.
            SingletonMonoBehaviour<IVShotManager>.Instance.HG_Get_Charge();
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(2);
        }
    }
    #endregion
}
