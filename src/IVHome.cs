/*
 * Drives the home menu. Each mode button plays a click, stores its target page in
 * IVConfig._landingPage and asks IVUtil to move to that page. It then remembers itself as the
 * selection to restore and rewires the down-navigation of the top bar buttons. The game button is
 * gated twice, first on the course info download and then on a mobile-data confirmation. While
 * that download is pending, a coroutine dims and locks the game button until it completes. Sounds
 * are initialized in Start and stopped when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using BestHTTP;
using System.Collections.Generic;
using LightBuzz;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using System.Net.Sockets;

/// <summary>
/// IVHome
/// </summary>
public class IVHome : MonoBehaviour
{
    public GameObject _homeContainer;
    public GameObject _notificationContainer;
    public GameObject _settingsContainer;
    public GameObject _myAccountcontainer;
    public GameObject _chargecontainer;

    public Button _homeButton;
    public Button _notificationButton;
    public Button _settingsButton;
    public Button _myAccountButton;
    public Button _logOutButton;
    public Button[] _ctas;

    [Header("Home container")]
    public Button _drivingRangesButton;
    public Button _puttingPracticeButton;
    public Button _nearPinButton;
    public Button _gameButton;
    public Button _multiButton;
    public GameObject _gameButtonProgress;

    public IVSettingOption _windSpeedOption;
    public IVSettingOption _windDirectionOption;
    public IVSettingOption _airPressureOption;
    public IVSettingOption _humidityOption;
    public IVSettingOption _temperatureOption;

    /// <summary>
    /// Last mode button pressed. OnEnable reselects it so focus returns to the same button when the
    /// home screen comes back. It stays null until a mode button is clicked.
    /// </summary>
    private GameObject _selectedObject;

    /// <summary>
    /// Targets for the top bar's down-navigation, one per landing page. SelectButtonChange picks
    /// one according to IVConfig._landingPage.
    /// </summary>
    public Button _firstSelect_dr;
    public Button _firstSelect_pt;
    public Button _firstSelect_np;
    public Button _firstSelect_game;
    public Button _firstSelect_multi;

    private float _windSpeed;
    private float _windDirection;
    private float _airPressure;
    private float _humidity;
    private float _temperature;

    void OnDestroy()
    {
        IVSoundHelper.StopAll();
    }

    void OnEnable()
    {
        if (_selectedObject != null)
        {
            IVUtil.SetSelectedGameObject(_selectedObject);
        }
    }

    void Start()
    {
        _drivingRangesButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            IVConfig._landingPage = IVConfig.LANDINGPAGE.DRIVINGRANGES_PAGE;
            IVUtil.IVMoveToLandingPageDelegate();

            _selectedObject = _drivingRangesButton.gameObject;
            SelectButtonChange();
        });

        _puttingPracticeButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            IVConfig._landingPage = IVConfig.LANDINGPAGE.PUTTINGPRACTICE_PAGE;
            IVUtil.IVMoveToLandingPageDelegate();

            _selectedObject = _puttingPracticeButton.gameObject;
            SelectButtonChange();
        });

        _nearPinButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            IVConfig._landingPage = IVConfig.LANDINGPAGE.NEARPIN_PAGE;
            IVUtil.IVMoveToLandingPageDelegate();

            _selectedObject = _nearPinButton.gameObject;
            SelectButtonChange();
        });

        _gameButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            // While course info is not yet downloaded, the press only starts the wait coroutine
            // and returns. It does not navigate, so the user has to press again once the button is
            // restored.
            if (IVUtil.CourseInfoDownloadSucess == false)
            {
                StartCoroutine(WaitGameButton());
                return;
            }

            // On a carrier data connection the move happens only if the user confirms the popup
            // (res true). Cancelling leaves the page and the selection unchanged.
            if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                IVUtil.ShowMiniAlertPopup(
                    "Alert.MobileData.Title",
                    "Alert.MobileData.Description",
                    "Common.Cancel",
                    "Common.OK",
                    (res) =>
                    {
                        if (res == true)
                        {
                            IVConfig._landingPage = IVConfig.LANDINGPAGE.GAME_PAGE;
                            IVUtil.IVMoveToLandingPageDelegate();

                            _selectedObject = _gameButton.gameObject;
                            SelectButtonChange();
                        }   
                    });
                return;
            }

            IVConfig._landingPage = IVConfig.LANDINGPAGE.GAME_PAGE;
            IVUtil.IVMoveToLandingPageDelegate();

            _selectedObject = _gameButton.gameObject;
            SelectButtonChange();
        });

        _multiButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            IVConfig._landingPage = IVConfig.LANDINGPAGE.MULTI_PAGE;
            IVUtil.IVMoveToLandingPageDelegate();
            _selectedObject = _multiButton.gameObject;

            SelectButtonChange();
        });

        // The home button does not set a landing page itself. SelectButtonChange uses whatever
        // IVConfig._landingPage currently holds.
        _homeButton.onClick.AddListener(SelectButtonChange);

        IVSoundHelper.Init();
    }
    /// <summary>
    /// Locks the game button while course info downloads. It expects IVFontGlowAnim,
    /// IVCanvasGroupAnim, IVImageChangeAnim and CanvasGroup on the button, since the GetComponent
    /// results are used without checks.
    /// </summary>
    private IEnumerator WaitGameButton()
    {
        _gameButtonProgress.SetActive(true);
        _gameButton.enabled = false;

        Vector3 pos = _gameButton.transform.position;
        // Places the progress indicator over the button in world space.
        _gameButtonProgress.transform.position = pos;

        IVFontGlowAnim fontGlowAnim = _gameButton.GetComponent<IVFontGlowAnim>();
        IVCanvasGroupAnim canvasGroupAnim = _gameButton.GetComponent<IVCanvasGroupAnim>();
        IVImageChangeAnim imageChangeAnim = _gameButton.GetComponent<IVImageChangeAnim>();
        CanvasGroup canvasGroup = _gameButton.GetComponent<CanvasGroup>();
        float prevAlpha = canvasGroup.alpha;

        // Deselecting first clears the highlight; the animators are then disabled so they cannot
        // reapply it while the button is locked.
        fontGlowAnim.OnDeselect(null);
        canvasGroupAnim.OnDeselect(null);
        imageChangeAnim.OnDeselect(null);

        fontGlowAnim.enabled = false;
        canvasGroupAnim.enabled = false;
        imageChangeAnim.enabled = false;

        // The alpha saved above is put back when the wait ends.
        canvasGroup.alpha = 0.1f;

        // Polls once per frame and leaves only when no download is running and the last one
        // succeeded. A failed download keeps the button locked until a later download succeeds.
        while (IVUtil.CourseInfoDownloading || (!IVUtil.CourseInfoDownloadSucess))
        {
            yield return null;
        }

        _gameButtonProgress.SetActive(false);
        canvasGroup.alpha = prevAlpha;
        _gameButton.enabled = true;

        fontGlowAnim.enabled = true;
        canvasGroupAnim.enabled = true;
        imageChangeAnim.enabled = true;
    }

    /// <summary>
    /// Points the down-navigation of every _ctas button at the first control of the current page.
    /// For example, after the putting button is pressed, pressing down from the top bar goes to
    /// _firstSelect_pt. Landing pages without a case leave the navigation as it was.
    /// </summary>
    private void SelectButtonChange()
    {
        Navigation navigation;

        switch (IVConfig._landingPage)
        {
            case IVConfig.LANDINGPAGE.HOME_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        // Navigation is a struct, so it is copied, changed and assigned back;
                        // changing the copy alone would not affect the button.
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _drivingRangesButton;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;

            case IVConfig.LANDINGPAGE.DRIVINGRANGES_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _firstSelect_dr;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _firstSelect_pt;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _firstSelect_np;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;

            case IVConfig.LANDINGPAGE.GAME_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _firstSelect_game;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;

            case IVConfig.LANDINGPAGE.MULTI_PAGE:
                {
                    for (int i = 0; i < _ctas.Length; i++)
                    {
                        navigation = _ctas[i].navigation;
                        navigation.selectOnDown = _firstSelect_multi;
                        _ctas[i].navigation = navigation;
                    }
                }
                break;
        }
    }
}
