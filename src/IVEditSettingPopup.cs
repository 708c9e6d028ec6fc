/*
 * A settings menu popup. While it exists, it marks the game menu as open, takes its title from the
 * active scene, shows the user's combined credit and wires the back and quit buttons. Each setting
 * option gets a Select trigger that works out a target scroll position. A coroutine started at the
 * end of Start eases the scroll view toward that target every frame while a setting option is
 * selected. Quitting asks for confirmation first and then moves to the home landing page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;

public class IVEditSettingPopup: VELSALIO.IVBasePopup
{
    private IVSettingPopup_ver2 ivSettingPopup;

    public Button _backbutton;
    public Button _quitbutton;

    [Tooltip("text에 Localization key 값을 넣어야합니다.")]
    public TMP_Text _titleText;
    public TMP_Text _nicknameText;
    public TMP_Text _backTitle;
    public TMP_Text _quitTitle;
    public TMP_Text _saveSettionTitle;
    public TMP_Text _loadSessionTitle;

    public ScrollRect _scrollRect;
    public RectTransform _itemContainerRect;
    /// <summary>
    /// Layers are grouped in blocks of this size, and selecting anything in a block scrolls to the
    /// first layer of that block. It is used as an integer divisor, so it must be nonzero.
    /// </summary>
    public int _stepCount;
    /// <summary>
    /// One scroll group: parentRect supplies the position to scroll to, and selecting any object in
    /// settingOptionList triggers that scroll.
    /// </summary>
    [System.Serializable]
    public struct SettingOptionsLayer
    {
        public RectTransform parentRect;
        public List<GameObject> settingOptionList;
    }
    [SerializeField]
    public List<SettingOptionsLayer> _settingOptionsLayers;
    /// <summary>
    /// Target vertical normalized position, where 1 is the top and values are clamped at 0 from
    /// below. OnPointerClickDelegate writes it and ScrollMove reads it.
    /// </summary>
    private float _scrollOffset;
    /// <summary>
    /// Holds the exact coroutine instance so OnDestroy can stop that same instance.
    /// </summary>
    private IEnumerator _scrollMoveIEnumer;

    public RectTransform _bluetoothRect;
    public Image _bluetoothImage;
    public TMP_Text _bluetoothText;

    public GameObject _creditObject;
    public TMP_Text _creditValue;


    #region MonoBehaviour
    void OnEnable()
    {
        _nicknameText.gameObject.SetActive(true);
    }
    private void OnDestroy()
    {
        StopCoroutine(_scrollMoveIEnumer);
    }
    void Start()
    {
        // GameMenu stays at 1 while this popup is up, and the callback handed to SetCallback sets
        // it back to 0.
        IVUtil.SetGameData(IVGameData.GameDataEnum.GameMenu, 1);

        SetCallback(() =>
        {
            IVUtil.SetGameData(IVGameData.GameDataEnum.GameMenu, 0);
        });

        // Waits out LoadingScene, then sets the title once for the scene it lands in.
        StartCoroutine(UpdateLocalizeText());

        

        if (VELSALIO.Model.Me.Instance.IsLogin)
        {
            // Shows the sum of both balances with thousands separators, so 12345 becomes "12,345".
            _creditValue.text = string.Format("{0:#,###}", (VELSALIO.Model.Me.Instance.CreditBalance + VELSALIO.Model.Me.Instance.Device_CreditBalance));
        }
        else
        {
            // Signed-out users see no credit row at all.
            _creditObject.SetActive(false);
        }




        _backbutton.onClick.AddListener(() =>
        {            
            IVSoundHelper.PlayMenuClick();
            Close();
        });

        _quitbutton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            // A reply of 0 keeps the user in the menu and puts focus back on the quit button so
            // controller navigation resumes from it. Any other reply leads home.
            IVUtil.ShowConfirmPopup("Popup.GoMain", "Common.No", "Common.Yes", delegate (GameObject ago, int req)
            {
                GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
                if (req == 0)
                {
                    IVSoundHelper.PlayMenuClick();
                    IVUtil.SetSelectedGameObject(_quitbutton.gameObject);
                    return;
                }
                else
                {
                    // GotoMain overwrites this with HOME_SCENE before it navigates, so HOME_SCENE
                    // is the value in effect when the move happens.
                    IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
                    IVSoundHelper.PlayMenuClick();
                    GotoMain();
                }
            });
        });

        foreach (var settingOptionsLayer in _settingOptionsLayers)
        {
            foreach (var settingItemObject in settingOptionsLayer.settingOptionList)
            {
                // Every option gets its own trigger with a Select entry, so selection through the
                // EventSystem, whether by navigation or by click, reaches OnPointerClickDelegate.
                var et = settingItemObject.AddComponent<EventTrigger>();
                if (et.triggers.Find(x => x.eventID == EventTriggerType.Select) == null)
                {
                    var selectEntry = new EventTrigger.Entry();
                    selectEntry.eventID = EventTriggerType.Select;
                    selectEntry.callback.AddListener((data) =>
                    {
                        OnPointerClickDelegate(data);
                    });
                    et.triggers.Add(selectEntry);
                }
            }
        }

        // Stored before starting so OnDestroy can stop it.
        _scrollMoveIEnumer = ScrollMove();
        StartCoroutine(_scrollMoveIEnumer);
    }

    void OnPointerClickDelegate(BaseEventData data)
    {
        // Index of the layer whose option list contains the newly selected object.
        var index = _settingOptionsLayers.FindIndex(x => x.settingOptionList.Exists(y => y == data.selectedObject));
        // Rounds the index down to the start of its block. With _stepCount 3, index 4 gives
        // (4/3)*3 = 3, so layers 3, 4 and 5 all scroll to layer 3.
        var layerRect = _settingOptionsLayers[(index / _stepCount) * _stepCount].parentRect;
        // Turns the layer's distance below the top into a normalized position. With scrollbar size
        // 0.25 and content height 2000, the scrollable range is 1500; a layer at y = -600 gives
        // 600/1500 = 0.4, so the offset is 0.6.
        _scrollOffset = 1 - (-layerRect.anchoredPosition.y / ((1 - _scrollRect.verticalScrollbar.size) * _itemContainerRect.rect.height));
        // A layer beyond the scrollable range gives a negative result. For example, y = -1800
        // gives 1 - 1.2 = -0.2, which is clamped to 0.
        if (_scrollOffset < 0)
        {
            _scrollOffset = 0;
        }
    }

    IEnumerator ScrollMove()
    {
        float m_velocity = 0;
        while (true)
        {
            // Only pulls the view while a setting option is selected, so scrolling is left alone
            // at other times.
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<IVSettingOption>() != null)
            {
                // Smooth time is 0.2 s, and m_velocity carries the damping velocity from frame to
                // frame.
                _scrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(_scrollRect.verticalNormalizedPosition, _scrollOffset, ref m_velocity, 0.2f);
            }
            yield return null;
        }
    }

    private void GotoMain()
    {
        IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_SCENE;
        IVUtil.IVMoveToLandingPageDelegate();
    }

    IEnumerator UpdateLocalizeText()
    {
        while (true)
        {
            var sceneName = SceneManager.GetActiveScene().name;

            switch (sceneName)
            {
                case "LoadingScene":
                    // Keeps polling each frame until the loading scene has been replaced.
                    yield return null;
                    continue;

                case "DrivingRange":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.DrivingRanges.Title");
                    break;
                case "DrivingRangeDataMode":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.DrivingRanges.DataMode.Title");
                    break;

                case "Mode_NearPin":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.Nearpin.Title");
                    break;
                case "NearPinDataMode":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.Nearpin.DataMode.Title");
                    break;

                case "Mode_Putting":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.PuttingPractice.Title");
                    break;
                case "PuttingDataMode":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.PuttingPractice.DataMode.Title");
                    break;

                case "Game":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.Game.Title");
                    break;
                case "Multi":
                    _titleText.text = IVUtil.Localize("Scene.Main.Menu.Multi.Title");
                    break;
            }

            // Ends after one pass. Scenes not listed leave the title text as it was.
            yield break;
        }
    } 
    #endregion

}
