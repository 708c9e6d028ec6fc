/*
 * Shows the current club's short name and sprite, and places and sizes the sprite by the club's
 * index. Handlers are registered on the game data and game setting delegates in Awake and removed
 * in OnDestroy. Mqtt_Setup shows or hides the object, Mqtt_Club refreshes the club, and After_Shot
 * hides it unless the active scene is one of the two data-mode scenes. A click plays a sound and
 * queues a Stat input event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class IVClubUI : MonoBehaviour
{
    public TMP_Text _clubText;
    public Image _clubImage;

    private bool _menuflag = false;

    List<IVClubData.ClubType> _clubOrder = new List<IVClubData.ClubType>
    {
        IVClubData.ClubType.driver,
        IVClubData.ClubType.wood3,
        IVClubData.ClubType.wood5,
        IVClubData.ClubType.wood7,
        IVClubData.ClubType.iron4,
        IVClubData.ClubType.iron5,
        IVClubData.ClubType.iron6,
        IVClubData.ClubType.iron7,
        IVClubData.ClubType.iron8,
        IVClubData.ClubType.iron9,
        IVClubData.ClubType.P_Wedge,
        IVClubData.ClubType.A_Wedge,
        IVClubData.ClubType.S_Wedge,
        IVClubData.ClubType.putter
    };

    /// <summary>
    /// CheckCurrentScene only ever sets these to true. Nothing here sets them back to false.
    /// </summary>
    bool _inDrivingRangeDataModeScene = false;
    bool _inNearPinDataModeScene = false;
    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataDelegate;
        IVGameSetting._gameSettingDelegate += GameSettingDelegate;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataDelegate;
        IVGameSetting._gameSettingDelegate -= GameSettingDelegate;
    }

    void Start()
    {
        CheckCurrentScene();

        UpdateClubUI();

        GetComponent<Button>().onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            // Queues the Stat event with 0 as its argument.
            SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(IVInputManager.Event.Stat, 0);
        });
    }

    void UpdateClubUI()
    {
        _clubText.text = IVUtil.GetClubShortName();
        _clubImage.sprite = IVUtil.GetClubSprite();

        // The index picks the layout below. 0 gets 280 at x 15, 1 to 3 get 280 at x 10 (3 at x 0),
        // 13 gets 500, and all others get 400 at x 0.
        int clubnum = IVUtil.GetClubNum(IVClubData.currentClub);
        int clubAnchorX = 0;
        int clubSizeY = 0;

        // A "small" variant moves the image 5 units left and shrinks both sides by 130. For
        // example, club 0 on a small button sits at x 15 - 5 = 10 with size 280 - 130 = 150.
        if (gameObject.name.Contains("small"))
        {
            clubAnchorX = 5;
            clubSizeY = 130;
        }

        if (clubnum == 0)
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(15 - clubAnchorX, _clubImage.rectTransform.anchoredPosition.y);
            _clubImage.rectTransform.sizeDelta = new Vector2(280 - clubSizeY, 280 - clubSizeY);
        }
        else if (clubnum == 1 || clubnum == 2 || clubnum == 3)
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(10 - clubAnchorX, _clubImage.rectTransform.anchoredPosition.y);
            if (clubnum == 3)
                _clubImage.rectTransform.anchoredPosition = new Vector2(0, _clubImage.rectTransform.anchoredPosition.y);
            _clubImage.rectTransform.sizeDelta = new Vector2(280 - clubSizeY, 280 - clubSizeY);
        }
        else if (clubnum == 13)
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(0, _clubImage.rectTransform.anchoredPosition.y);
            // The vertical anchored position is kept in every branch; only x and size change.
            _clubImage.rectTransform.sizeDelta = new Vector2(500 - clubSizeY, 500 - clubSizeY);
        }
        else
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(0, _clubImage.rectTransform.anchoredPosition.y);
            _clubImage.rectTransform.sizeDelta = new Vector2(400 - clubSizeY, 400 - clubSizeY);
        }
    }

    void GameDataDelegate(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Mqtt_Setup:
                // value is unboxed as an int. 1 shows the object and any other number hides it.
                gameObject.SetActive((int)value == 1);
                break;
            case IVGameData.GameDataEnum.Mqtt_Club:
                UpdateClubUI();
                break;
            case IVGameData.GameDataEnum.After_Shot:
                // The scene is checked again on every shot. In either data-mode scene the object
                // stays visible after the shot.
                CheckCurrentScene();
                if (_inDrivingRangeDataModeScene)
                    return;
                if (_inNearPinDataModeScene)
                    return;

                gameObject.SetActive(false);
                break;
        }
    }

    void GameSettingDelegate(IVGameSetting.GameSettingEnum key, object value)
    {
        switch (key)
        {
            case IVGameSetting.GameSettingEnum.Driver:
            case IVGameSetting.GameSettingEnum.Wood_3:
            case IVGameSetting.GameSettingEnum.wood_4:
            case IVGameSetting.GameSettingEnum.Wood_5:
            case IVGameSetting.GameSettingEnum.Iron_4:
                // Reacts only to the five club-distance keys listed, and assigns currentClub its
                // own value. Other setting keys do nothing here.
                IVClubData.currentClub = IVClubData.currentClub;
                break;
        }
    }

    private void CheckCurrentScene()
    {
        // Exact, case-sensitive scene name comparisons. A renamed scene would leave both flags
        // false.
        if (SceneManager.GetActiveScene().name == "DrivingRangeDataMode")
        {
            _inDrivingRangeDataModeScene = true;
        }
        if (SceneManager.GetActiveScene().name == "NearPinDataMode")
        {
            _inNearPinDataModeScene = true;
        }
    }
}
