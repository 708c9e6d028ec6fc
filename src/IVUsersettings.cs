/*
 * Fills the account settings screen from the Me model and keeps it in sync: Awake subscribes to Me
 * change events, MeChangeEvent updates the matching text or image for each tag, and OnDestroy
 * unsubscribes. Each time the screen is enabled it points the home tab buttons' down navigation at
 * the password button, shows the handed setting and copies all profile values. When no one is
 * logged in, it also dims and locks the section buttons. Start attaches the button handlers; each
 * remembers the selected UI object before opening a popup and reselects it in the popup's
 * callback, so keyboard or controller focus returns to the same button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class IVUsersettings : MonoBehaviour
{
    [SerializeField] private TMP_Text _idText;
    [SerializeField] private TMP_Text _pwText;
    [SerializeField] private TMP_Text _emailText;
    [SerializeField] private TMP_Text _rankText;
    [SerializeField] private TMP_Text _rankYearlyText;
    [SerializeField] private TMP_Text _rankMonthlyText;
    [SerializeField] private TMP_Text _pointText;
    [SerializeField] private TMP_Text _playTimeText;
    [SerializeField] private Image _emojiImage;

    [Space]
    [SerializeField] private Button _editEmojiButton;
    [SerializeField] private Button _editNicknameButton;
    [SerializeField] private Button _editEmailButton;
    [SerializeField] private Button _passwordButton;
    [SerializeField] private Button _handedButton;
    [SerializeField] private Button _distancebyclubButton;
    [SerializeField] private Button _dataresetButton;
    [SerializeField] private Button _privacysButton;
    [SerializeField] private Button _termsButton;
    [SerializeField] private Button _chargeButton;

    [Space]
    [SerializeField] private IVHome _ivHome;

    [Space]
    [SerializeField] private IVLocalizedText _handerValue;

    [Space]
    [SerializeField] private CanvasGroup[] _sectionButtons;
    [SerializeField] private TMP_Text[] _sectionTexts; // Setting Rank,Yearly,Monthly,Point,Play Text -> "-"

    private void Awake()
    {
        VELSALIO.Model.Me.Instance._changeEventDelegate += MeChangeEvent;

        // When not assigned in the inspector, IVHome is taken from the direct parent; OnEnable
        // relies on it for navigation.
        if (!_ivHome)
            _ivHome = this.transform.parent.GetComponent<IVHome>();

    }
    private void OnDestroy()
    {
        VELSALIO.Model.Me.Instance._changeEventDelegate -= MeChangeEvent;
    }

    private void OnEnable()
    {
        // UI Navi setting
        
        NavigationSetting(_ivHome._homeButton, _ivHome._notificationButton, _ivHome._settingsButton, _ivHome._myAccountButton, _ivHome._logOutButton);

        // 핸드 설정
        string handed = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed).Equals(0) ? "Account.Right.Hander" : "Account.Left.Hander";
        // The key chosen above maps setting 0 to right-handed and anything else to left-handed.
        _handerValue.GetComponent<IVLocalizedText>().UpdateLocalizeKey(handed);
        // MainData의 데이터를 UI에 초기화
        UpdateUIFromME();

        // 로그인에 따른 섹션 버튼과 텍스트 초기값
        if (VELSALIO.Model.Me.Instance.IsLogin)
        {
            // When logged in, the texts are not reset here because UpdateUIFromME has filled them
            // just above.
            for (int i = 0; i < _sectionButtons.Length; i++)
            {
                // Logged in: every section button is fully opaque and clickable.
                _sectionButtons[i].alpha = 1.0f;
                _sectionButtons[i].interactable = true;
            }
        }
        else
        {
            for (int i = 0; i < _sectionButtons.Length; i++)
            {
                // _sectionTexts is indexed with the button index, so it needs at least as many
                // entries as _sectionButtons.
                _sectionButtons[i].alpha = 0.4f;                // 투명도 설정
                _sectionButtons[i].interactable = false;        // 상호작용 끄기
                _sectionTexts[i].text = "-";                    // 텍스트 설정
            }
        }
    }

    private void Start()
    {

        _editEmojiButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            // The selected object is captured before the popup takes focus and reselected in its
            // callback.
            var go = EventSystem.current.currentSelectedGameObject;

            IVUtil.ShowSettingPopup(IVGameSetting.GameSettingEnum.Emoji__p1, (res) =>
            {
                // The chosen emoji setting is written to Me as a string.
                VELSALIO.Model.Me.Instance.Emoji = (IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Emoji__p1)).ToString();
                EventSystem.current.SetSelectedGameObject(go);

            });

        });

        _editNicknameButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowChangeNicknamePopup((res) => {


                EventSystem.current.SetSelectedGameObject(go);

            });
        });

        _editEmailButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowChangeEmailPopup((res) => {

                EventSystem.current.SetSelectedGameObject(go);

            });
        });

        // 패스워드 변경
        _passwordButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowChangePasswordPopup((res) => {
                EventSystem.current.SetSelectedGameObject(go);

            });
        });

        _handedButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowSettingPopup(IVGameSetting.GameSettingEnum.Handed, (res) => {
                // The label updates whether or not someone is logged in, but the Me profile only
                // receives the value when logged in.
                var handedValue = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed);
                string value = handedValue.Equals(0) ? "Account.Right.Hander" : "Account.Left.Hander";
                _handerValue.GetComponent<IVLocalizedText>().UpdateLocalizeKey(value);
                if (VELSALIO.Model.Me.Instance.IsLogin)
                    VELSALIO.Model.Me.Instance.Handed = (int)handedValue;

                EventSystem.current.SetSelectedGameObject(go);
            });
        });

        _distancebyclubButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowSettingPopup(IVGameSetting.GameSettingEnum.Distance_by_Club, (res) => {

                // Both the profile write and the focus restore run only for a logged-in user.
                if (VELSALIO.Model.Me.Instance.IsLogin)
                {
                    VELSALIO.Model.Me.Instance.Distance_By_Club = (IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_by_Club)).ToString();
                    EventSystem.current.SetSelectedGameObject(go);
                }
            });
        });

        _privacysButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            // 푸시 리모트 막기
            IVMain._remoteflag_Terms = true;

            var go = EventSystem.current.currentSelectedGameObject;
            // The first argument is true for this privacy popup and false for the terms popup
            // below; the flag set before opening is cleared in the callback.
            IVUtil.ShowTermsPopup(true, (res) => {

                // 약관부터 푸시 대비
                IVMain._remoteflag_Terms = false;

                EventSystem.current.SetSelectedGameObject(go);

            });
        });

        _termsButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            // 푸시 리모트 막기
            IVMain._remoteflag_Terms = true;

            var go = EventSystem.current.currentSelectedGameObject;
            IVUtil.ShowTermsPopup(false, (res) =>
            {

                // 약관부터 푸시 대비
                IVMain._remoteflag_Terms = false;

                EventSystem.current.SetSelectedGameObject(go);
            });
        });


    }

    private void MeChangeEvent(string tag, object data)
    {



        // Null data is ignored, so a value cleared to null leaves the previous text in place.
        if (data == null)
        {
            return;
        }

        // Tags are compared as exact strings; an unknown tag changes nothing.
        if (tag == "Nickname")
            _idText.text = data.ToString();

        if (tag == "Email")
            _emailText.text = data.ToString();

        // Rank values get a "# " prefix, so rank 12 shows as # 12.
        if (tag == "Rank")
            _rankText.text = "# " + data.ToString();

        if (tag == "Rank_Yearly")
            _rankYearlyText.text = "# " + data.ToString();

        if (tag == "Rank_Monthly")
            _rankMonthlyText.text = "# " + data.ToString();

        if (tag == "PointBalance")
            _pointText.text = data.ToString();

        if (tag == "Play_Time")
            _playTimeText.text = data.ToString();

        // The emoji value is turned into a sprite by IVUtil.GetProfileImage.
        if (tag == "Emoji")
            _emojiImage.sprite = IVUtil.GetProfileImage(data.ToString());

    }

    // 최초 UI 정보
    private void UpdateUIFromME()
    {
        // Uses the same fields and formatting as MeChangeEvent, read all at once from Me.
        _idText.text = VELSALIO.Model.Me.Instance.Nickname;
        _emailText.text = VELSALIO.Model.Me.Instance.Email;
        _rankText.text = "# " + VELSALIO.Model.Me.Instance.Rank;
        _rankYearlyText.text = "# " + VELSALIO.Model.Me.Instance.Rank_Yearly;
        _rankMonthlyText.text = "# " + VELSALIO.Model.Me.Instance.Rank_Monthly;
        _pointText.text = VELSALIO.Model.Me.Instance.PointBalance.ToString();
        _playTimeText.text = VELSALIO.Model.Me.Instance.Play_Time.ToString();
        _emojiImage.sprite = IVUtil.GetProfileImage(VELSALIO.Model.Me.Instance.Emoji);
    }

    /// <summary>
    /// Navigation is a struct, so it is copied, changed and assigned back; changing the copy alone
    /// would not affect the button.
    /// </summary>
    public void NavigationSetting(params Button[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            var navi = buttons[i].navigation;
            navi.selectOnDown = _passwordButton.GetComponent<Button>();
            buttons[i].navigation = navi;
        }

    }
}
