/*
 * Runs the main menu. Awake and Start subscribe to the landing-page delegate, the credit and
 * game-setting events and the remote-input delegate, and OnDestroy removes all four subscriptions.
 * Start opens the home page, loads the managers and resets the game-server data, then requests
 * config and IAP data. It then either chains the login, tutorial and Bluetooth popups or selects
 * the default menu button. Header buttons and the Back key go through ChangeContainer, which hides
 * every container and mode panel, shows one page and rewires where Down leads from the header
 * buttons. OnIMEventDelegate turns remote keys into selection moves, submits and popups, or into
 * terms scrolling and club adjustments while the static flags are set.
 */
#define IV_DEBUG_ON
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using Unity.Linq;
using System.Linq;
using VELSALIO.Web;

using Debug = UnityEngine.Debug;

public class IVMain : MonoBehaviour
{
    private const string TAG = "Main";

    GameObject _mainThreadDispatcher;
    GameObject _inputManager;

    /// <summary>
    /// Found by FindObjectOfType in Awake and may be null; GetNoticeCoroutine checks for that
    /// before waiting on it.
    /// </summary>
    IVNoticeManager _noticeManager;

    /// <summary>
    /// The four mode panels are switched by both MoveToLandingPage and ChangeContainer. _homePanel
    /// also supplies the IVHome component whose driving-ranges button is the default selection
    /// throughout this class.
    /// </summary>
    public GameObject _homePanel;
    public GameObject _drivingRangesPanel;
    public GameObject _puttingPracticePanel;
    public GameObject _nearPinPanel;
    public GameObject _gamePanel;

    public GameObject _header;

    /// <summary>
    /// ChangeContainer deactivates every one of these before activating the container for the
    /// requested page.
    /// </summary>
    public GameObject _homeContainer;
    public GameObject _notificationContainer;
    public GameObject _settingsContainer;
    public GameObject _myAccountcontainer;
    public GameObject _chargeCreditContainer;

    /// <summary>
    /// Header buttons show which page is active through their CanvasGroup alpha: 1.0 for the
    /// current page, 0.7 for the rest. The log-out button is only ever dimmed.
    /// </summary>
    public Button _homeButton;
    public Button _notificationButton;
    public Button _settingsButton;
    public Button _myAccountButton;
    public Button _logOutButton;

    /// <summary>
    /// SetMainmenuButton points the Down navigation of these three buttons at _gameButton, or
    /// clears it.
    /// </summary>
    public Button _nearpinButton;
    public Button _puttingButton;
    public Button _drivingRangesButton;

    public Button _gameButton;
    public Button _multiButton;

    /// <summary>
    /// The credit button is activated in Start only for a logged-in non-guest user. Its child
    /// object named "CreditText" receives every credit update.
    /// </summary>
    public Button _creditButton;
    public Button _chargeCreditButton;

    public RectTransform _bluetoothRect;
    public Button _bluetoothButton;
    public Image _bluetoothImage;
    public TMP_Text _bluetoothText;

    public TMP_Text _title;
    /// <summary>
    /// Filled by StartMain from IVUtil.GetSharedData before the config request starts.
    /// </summary>
    private SharedData _sharedData;

    /// <summary>
    /// Header buttons whose selectOnDown ChangeContainer rewrites for each page. The notice page
    /// reads element 1, so the array needs at least two entries.
    /// </summary>
    [SerializeField]
    public Button[] _ctas;

    /// <summary>
    /// The Setting and MyAccount entries become the Down target from the header when their pages
    /// open.
    /// </summary>
    public Button _firstSelect_Setting;
    public Button _firstSelect_Notification;
    public Button _firstSelect_MyAccount;
    public Button _firstSelect_Credit;

    public Button _btn;

    public TMP_Text[] _creditUI;

    public GameObject _progressPanels;

    /// <summary>
    /// Shows IVConfig.IV_GET_MAP_CDN_TEXT once the config response has been handled.
    /// </summary>
    public TMP_Text _serverTextUI;

    public GameObject _tutorial;

    /// <summary>
    /// Unread-notice badges: GetReadableNotice sets them, and the notification button hides them.
    /// </summary>
    public GameObject _noticeImage1;
    public GameObject _noticeImage2;

    /// <summary>
    /// Values passed to ChangeContainer; credit is the only one that highlights no header button
    /// and shows no title.
    /// </summary>
    public enum Page
    {
        home,
        notice,
        settings,
        account,
        credit
    }


    /// <summary>
    /// Read by OnIMEventDelegate. While DistanceByClub is true, Left and Right change the selected
    /// club setting instead of moving the selection. While Terms is true, Select closes the terms
    /// popup and Up and Down scroll it.
    /// </summary>
    public static bool _remoteflag_DistanceByClub = false;
    public static bool _remoteflag_Terms = false;


    /// <summary>
    /// These subscriptions go to static delegates and events, so they must be matched by the
    /// removals in OnDestroy.
    /// </summary>
    protected virtual void Awake()
    {
        IVUtil.SetCameraLetterBoxMenu(Camera.main);
        IVUtil.IVMoveToLandingPageDelegate += MoveToLandingPage;
        _noticeManager = FindObjectOfType<IVNoticeManager>();
        IVCreditManager.OnChanged += CreditDataEvent;
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }

    /// <summary>
    /// Only the aspect-ratio key matters here; the menu letterbox is reapplied so the camera
    /// follows the new ratio.
    /// </summary>
    private void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        if (key == IVGameSetting.GameSettingEnum.AspectRatio)
        {
            IVUtil.SetCameraLetterBoxMenu(Camera.main);
        }
    }

     /// <summary>
     /// The order matters: the home page is shown first, input is hooked up, then the CSV data and
     /// managers are initialised before StartMain sends the config request that depends on them.
     /// </summary>
     void Start()
    {
        ChangeContainer(Page.home);

        IVInputManager._EventDelegate += OnIMEventDelegate;

        IVUtil.CSVread();
        IVManagers.Init();
        StartMain();


        // A user who is neither logged in nor a guest gets the login popup. Its callback arguments
        // are not inspected; whatever the outcome, the tutorial prompt and then the Bluetooth
        // check follow.
        if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin == false && SingletonInstance<VELSALIO.Model.Me>.Instance.Guest == false)
        {
            IVUtil.ShowLoginPopup((go, res) =>
            {
                // PlayerPrefs "Tutorial" stays 0 until the first prompt, so the tutorial question
                // is asked only on the first run.
                if (PlayerPrefs.GetInt("Tutorial", 0) == 0)
                {
                    IVUtil.ShowTutorialPopup(c =>
                    {
                        // The flag is saved before the answer is checked, so declining also stops
                        // the prompt from appearing again.
                        PlayerPrefs.SetInt("Tutorial", 1);

                        if (c) //true : open tutorial
                        {
                            IVUtil.ShowTutorial(() =>
                            {
                                //if bluetooth was not connected - open bluetooth popup
                                if (IVConfig.IV_BLUETOOTHNAME == "" || IVConfig.IV_BLUETOOTHNAME == null || SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected == false)
                                {
                                    // The Bluetooth popup opens when the device name is empty or
                                    // null, or when BLE is not connected. After it closes,
                                    // selection returns to the driving-ranges button.
                                    IVUtil.ShowBluetoothPopup(a =>
                                    {
                                        IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                                    });
                                }
                            });
                        }
                        else //false : not open tutorial
                        {
                            //if bluetooth was not connected - open bluetooth popup
                            if (IVConfig.IV_BLUETOOTHNAME == "" || IVConfig.IV_BLUETOOTHNAME == null || SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected == false)
                            {
                                IVUtil.ShowBluetoothPopup(b =>
                                {
                                    IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                                });
                            }
                        }
                    });

                }
                else
                {

                    //if bluetooth was not connected - open bluetooth popup
                    if (IVConfig.IV_BLUETOOTHNAME == "" || IVConfig.IV_BLUETOOTHNAME == null || SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected == false)
                    {
                        IVUtil.ShowBluetoothPopup(d =>
                        {
                            IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                        });
                    }

                }
            });

        }
        else
        {
            // For logged-in or guest users, the default selection waits 0.1 s in the coroutine
            // rather than being set on this frame.
            StartCoroutine(SetDefaultSelectedGameObject());
            IVUtil.SetUserCreditUI();
            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin == true && SingletonInstance<VELSALIO.Model.Me>.Instance.Guest == false)
            {
                _creditButton.gameObject.SetActive(true);
            }
        }




        // One coroutine waits for the notice request and may show the notice popup; the other sets
        // the unread badges.
        StartCoroutine(GetNoticeCoroutine());
        StartCoroutine(GetReadableNotice());


        _homeButton.GetComponent<CanvasGroup>().alpha = 1.0f;

        // Home and notification both reset the landing page to HOME_PAGE; settings, account and
        // credit leave it unchanged.
        _homeButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            ChangeContainer(Page.home);
        });
        _notificationButton.onClick.AddListener(() =>
        {
            _noticeImage1.SetActive(false);
            _noticeImage2.SetActive(false);
            IVSoundHelper.PlayMenuClick();
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            ChangeContainer(Page.notice);
        });
        _settingsButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            ChangeContainer(Page.settings);
        });
        _myAccountButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            ChangeContainer(Page.account);
        });
        _chargeCreditButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            ChangeContainer(Page.credit);
        });
        _creditButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            ChangeContainer(Page.credit);
        });
        // The confirm buttons are ordered No and then Yes, so req 0 means No and selection returns
        // to the log-out button.
        _logOutButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            IVUtil.ShowConfirmPopup("Common.LogOut.Question", "Common.No", "Common.Yes", (ago, req) =>
            {
                IVSoundHelper.PlayMenuClick();
                if (req == 0)
                {
                    IVUtil.SetSelectedGameObject(_logOutButton.gameObject);
                }
                else
                {
                    if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin == true)
                    {
                        // The server call is asynchronous. The BLE disconnect, the return to the
                        // home page and the new login popup below run at once, without waiting for
                        // this response.
                        VELSALIO.Web.Api.Logout(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName,
                            (res) =>
                            {
                                // Success is judged by the status code text, for example 200 gives
                                // "200", which contains "20". A code such as 500 takes the failure
                                // branch, which only records the activity and leaves the local
                                // session untouched.
                                if (res.statuscode.ToString().Contains("20"))
                                {
                                    Debug.Log(" @[Logout] Success");
                                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(false);
                                    IVUtil.Logout(false);
                                    SingletonInstance<VELSALIO.Model.Me>.Instance.LogOut();
                                }
                                else
                                {
                                    Debug.Log(" @[Logout] Fail , Error code : " + res.statuscode.ToString());
                                    SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogLogInOut(false);
                                }
                            });
                    }
                    SingletonMonoBehaviour<DRANOFENConnector>.Instance.DisconnectBLE();
                    ChangeContainer(Page.home);
                    IVUtil.ShowLoginPopup((b, res) =>
                    {

                        // After logging in again, the Bluetooth popup reopens because the
                        // connection was dropped above.
                        if (IVConfig.IV_BLUETOOTHNAME == null || SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected == false)
                        {
                            IVUtil.ShowBluetoothPopup(a =>
                            {
                                IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                            });
                        }
                    });

                }
            });
        });

        // A guest or logged-out user gets a disabled game button with no Down navigation leading
        // to it.
        SetMainmenuButton(SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin);

    }

    /// <summary>
    /// Refreshes the credit text each time this object is enabled, not only when a change event
    /// arrives.
    /// </summary>
    private void OnEnable()
    {
        int credit = IVManagers.Credit.GetCredit();
        CreditDataEvent(credit);
    }

    /// <summary>
    /// Without these removals the static delegates would keep calling into this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        IVUtil.IVMoveToLandingPageDelegate -= MoveToLandingPage;
        IVInputManager._EventDelegate -= OnIMEventDelegate;
        IVCreditManager.OnChanged -= CreditDataEvent;
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }

    /// <summary>
    /// Each pair is formatted by KeyValuePair.ToString, so a dictionary holding x→1 and y→2 gives
    /// "[x, 1], [y, 2]" in enumeration order. A null dictionary throws in Select.
    /// </summary>
    public string GetString<K, V>(IDictionary<K, V> dict)
    {
        var strings = dict.Select(kvp => kvp.ToString());
        return string.Join(", ", strings);
    }

    /// <summary>
    /// The game server is cleared both in PlayerPrefs and in the in-memory shared data before the
    /// config request, so no earlier server choice carries over.
    /// </summary>
    void StartMain()
    {
        _sharedData = IVUtil.GetSharedData();
        _sharedData.SetPlayerPrefsString("GameServer", "");
        _sharedData.SetData("GameServer", "");
        _sharedData.SetPlayerPrefsString("social_tag", "semo");

        ApiConfig();
    }

    //'GET /api/config' and get cdn data and iap data
    public void ApiConfig()
    {

        // A null response ends the callback silently. Otherwise any code whose text contains "20"
        // or "30" is accepted, for example 200 or 301.
        VELSALIO.Web.Api.GetConfig((res) =>
        {
            //statuscode 200(normal)  301(urgent) 
            //nullError - if chaos version, getConfig data was not loaded(because GETCONFIG Queue was not kept 10)
            
            if (res == null)
                return;

            if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
            {
                // The first time through, SelectServer runs as a coroutine on this object and
                // fills the server text when it finishes. Later calls show the stored text at
                // once.
                if (IVConfig.IV_GET_MAP_CDN_ROOT == false)
                {
                    StartCoroutine(IVUtil.SelectServer(res, () =>
                    {
                        _serverTextUI.text = IVConfig.IV_GET_MAP_CDN_TEXT;
                    }));
                }
                else
                {
                    _serverTextUI.text = IVConfig.IV_GET_MAP_CDN_TEXT;
                }

                // IAP data is requested only after config succeeds, and its raw data string is
                // handed to the IAP manager.
                VELSALIO.Web.Api.GetIAPData((a) => {

                    if (a.statuscode.ToString().Contains("20") || a.statuscode.ToString().Contains("30"))
                    {
                        SingletonMonoBehaviour<IVIAPManager>.Instance.Init(a.data.ToString());
                    }
                    else
                    {
                        Debug.Log(" @[IAP] Get Product fail : " + a.statuscode.ToString());
                    }
                });
            }
            else
            {
                Debug.Log(" @[CONFIG] Get CONFIG fail : " + res.statuscode.ToString());
            }
        });         
    }
   

    /// <summary>
    /// Polls once per frame with no timeout until the notice request finishes, then shows the popup
    /// only if a notice exists.
    /// </summary>
    IEnumerator GetNoticeCoroutine()
    {
        if (_noticeManager == null)
        {
            yield break;

        }

        while (!_noticeManager.requestFinished)
        {
            yield return null;
        }
        if (_noticeManager.HasNotice() == true)
            _noticeManager.ShowNoticePopup();
    }


    /// <summary>
    /// Called through IVUtil's landing-page delegate and driven by IVConfig._landingPage. Only
    /// HOME_PAGE touches _homePanel; the other cases leave it as it is, and an unlisted value
    /// changes nothing.
    /// </summary>
    void MoveToLandingPage()
    {
        switch (IVConfig._landingPage)
        {
            case IVConfig.LANDINGPAGE.HOME_PAGE:
                {
                    _homePanel.SetActive(true);
                    _drivingRangesPanel.SetActive(false);
                    _puttingPracticePanel.SetActive(false);
                    _nearPinPanel.SetActive(false);
                    _gamePanel.SetActive(false);
                }
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_PAGE:
                {
                    _drivingRangesPanel.SetActive(true);
                    _puttingPracticePanel.SetActive(false);
                    _nearPinPanel.SetActive(false);
                    _gamePanel.SetActive(false);
                }
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_PAGE:
                {
                    _drivingRangesPanel.SetActive(false);
                    _puttingPracticePanel.SetActive(true);
                    _nearPinPanel.SetActive(false);
                    _gamePanel.SetActive(false);
                }
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_PAGE:
                {
                    _drivingRangesPanel.SetActive(false);
                    _puttingPracticePanel.SetActive(false);
                    _nearPinPanel.SetActive(true);
                    _gamePanel.SetActive(false);
                }
                break;
            case IVConfig.LANDINGPAGE.GAME_PAGE:
                {
                    _drivingRangesPanel.SetActive(false);
                    _puttingPracticePanel.SetActive(false);
                    _nearPinPanel.SetActive(false);
                    _gamePanel.SetActive(true);
                }
                break;
            // The multi page hides all four mode panels and opens the create-a-game popup.
            case IVConfig.LANDINGPAGE.MULTI_PAGE:
                {
                    _drivingRangesPanel.SetActive(false);
                    _puttingPracticePanel.SetActive(false);
                    _nearPinPanel.SetActive(false);
                    _gamePanel.SetActive(false);
                    // The multiplayer game starts only when the popup reports true.
                    IVUtil.ShowMultiCreatePopup(ok => { if (ok) IVUtil.MultiGameRealStart(); });
                }
                break;

        }
    }

    /// <summary>
    /// If the charge-credit button holds the selection, it is cleared first. The credit case sets
    /// no new selection, so the next arrow key goes through SetLastSelectedGameObject.
    /// </summary>
    public void ChangeContainer(Page page)
    {
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == _chargeCreditButton.gameObject)
        {
            IVUtil.SetSelectedGameObject(null);
        }

        // Everything is hidden and every header button is dimmed first, so only the chosen page is
        // visible and only its button returns to full alpha.
        _homeContainer.SetActive(false);
        _drivingRangesPanel.SetActive(false);
        _puttingPracticePanel.SetActive(false);
        _nearPinPanel.SetActive(false);
        _gamePanel.SetActive(false);
        _notificationContainer.SetActive(false);
        _settingsContainer.SetActive(false);
        _myAccountcontainer.SetActive(false);
        _chargeCreditContainer.SetActive(false);

        _title.gameObject.SetActive(false);

        _homeButton.GetComponent<CanvasGroup>().alpha = 0.7f;
        _notificationButton.GetComponent<CanvasGroup>().alpha = 0.7f;
        _settingsButton.GetComponent<CanvasGroup>().alpha = 0.7f;
        _myAccountButton.GetComponent<CanvasGroup>().alpha = 0.7f;
        _logOutButton.GetComponent<CanvasGroup>().alpha = 0.7f;

        switch (page)
        {
            case Page.home:
                _homeContainer.SetActive(true);
                _homeButton.GetComponent<CanvasGroup>().alpha = 1.0f;
                // Navigation is a struct, so each copy is changed and assigned back. Down from the
                // header leads to this class's _drivingRangesButton, while the selection itself
                // goes to IVHome's button of the same name.
                for (int i = 0; i < _ctas.Length; i++)
                {
                    Navigation nav = _ctas[i].navigation;                    
                    nav.selectOnDown = _drivingRangesButton;             
                    _ctas[i].navigation = nav;
                }
                IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                break;
            case Page.notice:
                _notificationContainer.SetActive(true);
                _notificationButton.GetComponent<CanvasGroup>().alpha = 1.0f;
                _title.gameObject.SetActive(true);
                _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Header.Notification.Title");

                // n is read before the loop, so every button, including element 1, receives the
                // Down target element 1 had on entry. For example, after the settings page that
                // target is _firstSelect_Setting.
                Navigation n = _ctas[1].navigation;
                
                for (int i = 0; i < _ctas.Length; i++)
                {
                    Navigation nav = _ctas[i].navigation;                   
                    nav.selectOnDown = n.selectOnDown;             
                    _ctas[i].navigation = nav;
                }              
                break;
            case Page.settings:
                _settingsContainer.SetActive(true);
                _settingsButton.GetComponent<CanvasGroup>().alpha = 1.0f;
                _title.gameObject.SetActive(true);
                _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Header.Settings.Title");
                for (int j = 0; j < _ctas.Length; j++)
                {
                    Navigation nav = _ctas[j].navigation;
                    nav.selectOnDown = _firstSelect_Setting;
                    _ctas[j].navigation = nav; 
                }
                break;
            case Page.account:
                _myAccountcontainer.SetActive(true);
                _myAccountButton.GetComponent<CanvasGroup>().alpha = 1.0f;
                _title.gameObject.SetActive(true);
                _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Header.MyAccount.Title");
                for (int j = 0; j < _ctas.Length; j++)
                {
                    Navigation nav = _ctas[j].navigation;
                    nav.selectOnDown = _firstSelect_MyAccount;
                    _ctas[j].navigation = nav;
                }
                break;
            case Page.credit:
                _chargeCreditContainer.SetActive(true);
                break;
        }
    }

    public void OnIMEventDelegate(IVInputManager.Event EventID, System.Object param)
    {
        Debug.Log(string.Format("IVMain:OnIMEventDelegate({0})", EventID));

        // For Select the parameter must be a boxed int, because the cast throws otherwise. A value
        // of 1 is ignored and other values go on to submit.
        if (EventID == IVInputManager.Event.Select && (int)param == 1)
        {
            return;
        }

        switch (EventID)
        {
            case IVInputManager.Event.Power:
                {
                    // The selection is captured when the answer arrives; on No (b == 0) it is
                    // restored, and on Yes the application quits.
                    IVUtil.ShowConfirmPopup("Common.Application.Quit.Question", "Common.No", "Common.Yes", (a, b) =>
                    {
                        GameObject go = EventSystem.current.currentSelectedGameObject;
                        if (b == 0)
                        {
                            IVSoundHelper.PlayMenuClick();
                            IVUtil.SetSelectedGameObject(go);
                        }
                        else
                        {
                            IVSoundHelper.PlayMenuClick();
                            Application.Quit();
                        }
                    });
                }
                break;
            case IVInputManager.Event.Select:
                // With no selection, Select does nothing. Otherwise it either closes the terms
                // popup found among the selection's parents or sends a submit event to the
                // selection, as a press would.
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    if (_remoteflag_Terms == true)
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponentInParent<VELSALIO.IVTermsPopup>().Close();
                    }
                    else
                    {
                        ExecuteEvents.Execute<UnityEngine.EventSystems.ISubmitHandler>(EventSystem.current.currentSelectedGameObject, null, UnityEngine.EventSystems.ExecuteEvents.submitHandler);
                    }
                }
                    break;
            case IVInputManager.Event.Up:
                {
                    // In terms mode the selected object must exist and carry IVUITouchScroll; Up
                    // and Down then scroll it instead of moving focus.
                    if (_remoteflag_Terms == true)
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<VELSALIO.IVUITouchScroll>().UpScroll();
                    }
                    else
                    {
                        // When nothing is selected, the first arrow press restores the last
                        // selection instead of moving, so focus reappears before it can travel.
                        if (EventSystem.current.currentSelectedGameObject == null)
                        {
                            IVUtil.SetLastSelectedGameObject();
                        }
                        else
                        {
                            IVUtil.UIMove(MoveDirection.Up);
                        }
                    }
                }
                break;
            case IVInputManager.Event.Down:
                {
                    if (_remoteflag_Terms == true)
                    {                        
                        EventSystem.current.currentSelectedGameObject.GetComponent<VELSALIO.IVUITouchScroll>().DownScroll();
                    }
                    else
                    {
                        if (EventSystem.current.currentSelectedGameObject == null)
                        {
                            IVUtil.SetLastSelectedGameObject();
                        }
                        else
                        {
                            IVUtil.UIMove(MoveDirection.Down);
                        }
                    }
                }
                break;
            case IVInputManager.Event.Right:
                {
                    // In club-distance mode the selected object must carry
                    // IVClubSettingButtonAnim, and Right and Left raise or lower its value.
                    if (_remoteflag_DistanceByClub == true)
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<IVClubSettingButtonAnim>().PlusValue();
                    }
                    else
                    {
                        if (EventSystem.current.currentSelectedGameObject == null)
                        {
                            IVUtil.SetLastSelectedGameObject();
                        }
                        else
                        {
                            IVUtil.UIMove(MoveDirection.Right);
                        }
                    }
                }
                break;
            case IVInputManager.Event.Left:
                {
                    if (_remoteflag_DistanceByClub == true)
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<IVClubSettingButtonAnim>().MinusValue();
                    }
                    else
                    {
                        if (EventSystem.current.currentSelectedGameObject == null)
                        {
                            IVUtil.SetLastSelectedGameObject();
                        }
                        else
                        {
                            IVUtil.UIMove(MoveDirection.Left);
                        }
                    }
                }
                break;
            case IVInputManager.Event.Back:
                {
                    // Back returns home only when no popup is open and the game panel is inactive;
                    // in any other state the key is ignored.
                    if (IVUtil.PopupCount <= 0 && _gamePanel.activeInHierarchy == false)
                    {
                        IVSoundHelper.PlayMenuClick();
                        IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
                        ChangeContainer(Page.home);
                        IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
                    }
                }
                break;
            // Mute is handled with no action.
            case IVInputManager.Event.Mute:
                break;
        }
    }

    /// <summary>
    /// The text object is looked up by name on every call. First throws if no "CreditText" exists
    /// under the credit button. The value is written without grouping, so 1500 shows as "1500".
    /// </summary>
    private void CreditDataEvent(int credits)
    {
        Debug.Log(string.Format("IVMain.Credit.onChanged -----> {0}", credits));

        var text = _creditButton.gameObject
            .DescendantsAndSelf()
            .First(go => go.name == "CreditText")
            .GetComponent<TMP_Text>();

        text.text = string.Format("{0}", credits);
    }


    /// <summary>
    /// Only null is treated as "no device"; any other name turns the icon and text white and shows
    /// the name.
    /// </summary>
    public void BluetoothUISet()
    {
        if(IVConfig.IV_BLUETOOTHNAME == null)
        {
            _bluetoothImage.color = Color.red;
            _bluetoothText.color = Color.red;
            _bluetoothText.text = "No device";
        }
        else
        {
            _bluetoothImage.color = Color.white;
            _bluetoothText.color = Color.white;
            _bluetoothText.text = IVConfig.IV_BLUETOOTHNAME;
        }

        // The layout is marked for rebuild 0.1 s later rather than on this frame.
        StartCoroutine(LayoutRebuild(_bluetoothRect));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the rebuild never happens.
    /// </summary>
    IEnumerator LayoutRebuild(RectTransform rt)
    {
        yield return new WaitForSeconds(0.1f);
        LayoutRebuilder.MarkLayoutForRebuild(rt);
    }

    /// <summary>
    /// Selection is set after a 0.1 s scaled-time delay instead of on the first frame.
    /// </summary>
    IEnumerator SetDefaultSelectedGameObject() //default menu button ----> driving ranges
    {
        yield return new WaitForSeconds(0.1f);
        IVUtil.SetSelectedGameObject(_homePanel.GetComponent<IVHome>()._drivingRangesButton.gameObject);
    }

    /// <summary>
    /// True makes the game button clickable and raycast-blocking at alpha 0.6, and Down from the
    /// three mode buttons leads to it. False dims it to 0.25 and removes that Down link.
    /// </summary>
    public void SetMainmenuButton(bool bo)
    {
        _gameButton.GetComponent<Button>().interactable = bo;
        _gameButton.GetComponent<CanvasGroup>().blocksRaycasts = bo;

        // Navigation structs are copied, edited and assigned back below, because editing a copy
        // alone changes nothing.
        Navigation nav0 = _drivingRangesButton.navigation;
        Navigation nav1 = _nearpinButton.navigation;
        Navigation nav2 = _puttingButton.navigation;

        if (bo == true)
        {
            _gameButton.GetComponent<CanvasGroup>().alpha = 0.6f;           
            nav0.selectOnDown = _gameButton;
            nav1.selectOnDown = _gameButton;
            nav2.selectOnDown = _gameButton;
        }
        else
        {
            _gameButton.GetComponent<CanvasGroup>().alpha = 0.25f;
            nav0.selectOnDown = null;
            nav1.selectOnDown = null;
            nav2.selectOnDown = null;
        }
        _drivingRangesButton.navigation = nav0;
        _nearpinButton.navigation = nav1;
        _puttingButton.navigation = nav2;
    }


    /// <summary>
    /// After 1 s GetNotice is called and the notice list is scanned straight away; the notice data
    /// and its array must be non-null at that point.
    /// </summary>
    IEnumerator GetReadableNotice()
    {
        yield return new WaitForSeconds(1f);
        SingletonMonoBehaviour<IVNoticeManager>.Instance.GetNotice(); 
        int a = 0;
        // The loop stops at the first non-urgent notice whose PlayerPrefs value under its _id is
        // still 0. For example, with an urgent unread notice, a normal notice stored as 1 and a
        // normal notice stored as 0, the third one sets a to 1.
        for (int i = 0; i < SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices.Length; i++)
        {
            if(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[i].category != "urgent")
            {
                if(PlayerPrefs.GetInt(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[i]._id, 0) == 0)
                {
                    a = 1;
                    break;
                }
            }
           
        }

        // a works as a flag: 0 hides both badges and 1 shows both.
        if (a == 0)
        {
            _noticeImage1.SetActive(false);
            _noticeImage2.SetActive(false);
        }
        else
        {
            _noticeImage1.SetActive(true );
            _noticeImage2.SetActive(true);
        }
            

    }
}
