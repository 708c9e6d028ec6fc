/*
 * Runs the settings page of the home screen. Its buttons open the club distance, environment,
 * configuration and tutorial popups or spawn an aspect-ratio popup. On enable it links the home
 * header buttons down into this page and shows app and connected-device version texts, hiding a
 * device version that is empty. A game-setting listener shows the ball type option only while the
 * swing stick setting is non-zero. Update watches typed keys for a command that switches on test
 * mode.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVSettingPanel : MonoBehaviour
{
    public Button _clubDistanceButton;
    public Button _environmentButton;
    public Button _configurationsButton;
    public Button _tutorialButton;

    /// <summary>
    /// Taken from the parent object in Awake. OnEnable reads its header buttons, so the panel must
    /// sit under an IVHome.
    /// </summary>
    private IVHome ivHome;

    public TMP_Text _appVersionText;
    public TMP_Text _mmiVersionText;
    public TMP_Text _lmVersionText;

    public Button _aspecRatioButton;
    public GameObject _aspectRatioSettingPopupPrefab;

    /// <summary>
    /// Sliding window of the most recent typed characters, compared with _testCommand once it holds
    /// that many.
    /// </summary>
    private Queue<char> _commandBuffer = new Queue<char>();
    private readonly string _testCommand = "velsalio522";

    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    public GameObject _ballTypeSetting;

    void Awake()
    {
        ivHome = transform.parent.GetComponent<IVHome>();
        _aspecRatioButton.onClick.AddListener(() =>
        {
            Instantiate(_aspectRatioSettingPopupPrefab);
        });

        _clubDistanceButton.onClick.AddListener(() =>
        {
            IVUtil.ShowClubDistanceSettingPopup();
        });

        _environmentButton.onClick.AddListener(() =>
        {
            IVUtil.ShowEnvironmentSettingPopup();
        });

        _configurationsButton.onClick.AddListener(() =>
        {
            IVUtil.ShowConfigurationsSettingPopup();
        });

        _tutorialButton.onClick.AddListener(() =>
        {
            IVUtil.ShowTutorial();
        });

        // Subscribed in Awake and removed in OnDestroy, so the ball type option keeps following
        // the setting even while the panel is disabled.
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }

    void OnDestroy()
    {
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }

    private void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        if (key == IVGameSetting.GameSettingEnum.Swingstick_drir)
        {
            // A value of 0 hides the ball type option and resets BallType to 0.
            bool _isdown = (int)value == 0;
            _ballTypeSetting.SetActive(!_isdown);
            if (_isdown)
            {
                IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, 0);
            }
        }
    }


    private void OnEnable()
    {
        NavigationSetting(ivHome._homeButton, ivHome._notificationButton, ivHome._settingsButton, ivHome._myAccountButton, ivHome._logOutButton);

        _appVersionText.text = "APP Version " + Application.version.ToString();

        // A device version text is shown only when its version string is known.
        _mmiVersionText.enabled = !string.IsNullOrEmpty(IVConfig.CONNECTED_DEVICE_MMI_VERSION);
        _mmiVersionText.text = "MMI Version " + IVConfig.CONNECTED_DEVICE_MMI_VERSION;

        _lmVersionText.enabled = !string.IsNullOrEmpty(IVConfig.CONNECTED_DEVICE_LM_VERSION);
        _lmVersionText.text = "LM Version " + IVConfig.CONNECTED_DEVICE_LM_VERSION;

        _ballTypeSetting.SetActive((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir) == 1);
    }

    void Start()
    {
    }

    void Update()
    {
        // Once test mode is on, key watching stops.
        if (IVConfig.TEST_MODE)
            return;

        if (string.IsNullOrEmpty(Input.inputString))
            return;

        Debug.Log(Input.inputString);

        // Keeps only the first character typed this frame.
        _commandBuffer.Enqueue(Input.inputString[0]);

        // When the window is full, its contents are joined and the oldest character is dropped, so
        // the next key shifts the window by one.
        if (_commandBuffer.Count >= _testCommand.Length)
        {
            sb.Clear();
            foreach (char c in _commandBuffer)
            {
                sb.Append(c);
            }
            _commandBuffer.Dequeue();

            if (sb.ToString() == _testCommand)
            {
                IVSoundHelper.PlayDatamodeResult();
                IVConfig.TEST_MODE = true;
                _commandBuffer = null;
            }
        }
    }

    /// <summary>
    /// Points the down direction of each given button at the club distance button.
    /// </summary>
    public void NavigationSetting(params Button[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            UnityEngine.UI.Navigation tempNavigation = buttons[i].navigation;
            tempNavigation.selectOnDown = _clubDistanceButton;
            buttons[i].navigation = tempNavigation;
        }
    }
}
