/*
 * Shows the kind of ground the ball lies on. Each lie has an image and a name, hazard and water
 * share one name, and OB has its own name. Green speed is shown on green or apron, and a penalty
 * marker appears for bunker or rough in the game scene. Field_Layer events only record and display
 * the lie in _currentField. Mqtt_Setup later uses that stored lie to choose the green speed and
 * penalty display, and After_Shot hides them. The green speed text is read from settings at Start
 * and again when the Green_speed setting changes. Both this object's button and _menu queue a Menu
 * input event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class IVFieldLayerUI : MonoBehaviour
{
    [SerializeField] GameObject[] _layerImages;
    [SerializeField] GameObject[] _layerNames;
    [SerializeField] GameObject[] _panelty;

    [SerializeField] TMP_Text _greenSpeedText;
    public Button _menu;

    /// <summary>
    /// Starts as MT_WATER. A first Field_Layer of MT_WATER therefore counts as unchanged and leaves
    /// the layer objects as they were.
    /// </summary>
    IVFieldChecker.MaskType _currentField = IVFieldChecker.MaskType.MT_WATER;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }
    
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(IVInputManager.Event.Menu);
        });

        _menu.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            SingletonMonoBehaviour<IVInputManager>.Instance.QueueIR(IVInputManager.Event.Menu);
        });

        GetGreenSpeed();
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                _greenSpeedText.gameObject.SetActive(false);

                for (int i = 0; i < _panelty.Length; i++)
                    _panelty[i].SetActive(false);

                // Outside the game-scene landing page, the whole panel also hides after a shot.
                if (IVConfig._landingPage != IVConfig.LANDINGPAGE.GAME_SCENE)
                    gameObject.SetActive(false);

                break;

            case IVGameData.GameDataEnum.Mqtt_Setup:
                gameObject.SetActive(true);
                // Green speed is visible only while the stored lie is green or apron.
                _greenSpeedText.gameObject.SetActive(_currentField == IVFieldChecker.MaskType.MT_GREEN || _currentField == IVFieldChecker.MaskType.MT_APRON);

                for (int i = 0; i < _panelty.Length; i++)
                    _panelty[i].SetActive(false);

                if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE && (_currentField == IVFieldChecker.MaskType.MT_BUNKER || _currentField == IVFieldChecker.MaskType.MT_ROUGH || _currentField == IVFieldChecker.MaskType.MT_ROUGH_HEAVY))
                {
                    // Thresholds: -40 or less shows marker 2, above -40 up to -20 shows marker 1,
                    // and anything higher shows marker 0. For example, -30 shows marker 1.
                    // _panelty needs at least three entries.
                    float speed = IVUtil.FieldDependentSpeed((int)_currentField);
                    if (speed <= -40)
                        _panelty[2].SetActive(true);
                    else if (speed <= -20)
                        _panelty[1].SetActive(true);
                    else
                        _panelty[0].SetActive(true);
                }

                break;

            case IVGameData.GameDataEnum.GameMenu:
                // GameMenu 1 hides the panel, and any other value shows it.
                gameObject.SetActive(!((int)value == 1));
                break;

            case IVGameData.GameDataEnum.Field_Layer:
                // This range check depends on the enum's order. Lies from MT_CARTPATH to MT_TREE,
                // and MT_OTHER, are ignored, so the last shown lie stays on screen.
                if ((IVFieldChecker.MaskType)value >= IVFieldChecker.MaskType.MT_CARTPATH && (IVFieldChecker.MaskType)value <= IVFieldChecker.MaskType.MT_TREE)
                    return;

                if ((IVFieldChecker.MaskType)value == IVFieldChecker.MaskType.MT_OTHER)
                    return;

                if (_currentField == (IVFieldChecker.MaskType)value)
                    return;

                _currentField = (IVFieldChecker.MaskType)value;

                // All images and names are cleared before one is turned back on, so at most one of
                // each is active.
                for (int i = 0; i < _layerImages.Length; i++)
                    _layerImages[i].SetActive(false);

                for (int i = 0; i < _layerNames.Length; i++)
                    _layerNames[i].SetActive(false);

                // Lies up to MT_ROUGH_HEAVY use their enum value directly as the array index. Both
                // arrays must follow the enum order and be long enough.
                if (_currentField <= IVFieldChecker.MaskType.MT_ROUGH_HEAVY)
                {
                    _layerImages[(int)_currentField].SetActive(true);
                    _layerNames[(int)_currentField].SetActive(true);
                }
                else if (_currentField == IVFieldChecker.MaskType.MT_HAZARD || _currentField == IVFieldChecker.MaskType.MT_WATER)
                {
                    // Hazard and water share name slot 8, and OB uses slot 9, with no image for
                    // any of them. _layerNames therefore needs at least ten entries.
                    _layerNames[8].SetActive(true);
                }
                else if (_currentField == IVFieldChecker.MaskType.MT_OB)
                {
                    _layerNames[9].SetActive(true);
                }
                break;
        }
    }

    void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        switch (key)
        {
            case IVGameSetting.GameSettingEnum.Green_speed:
                GetGreenSpeed();
                break;
        }
    }

    void GetGreenSpeed()
    {
        int value = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed);
        List<string> greenspeedlist;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Green_speed, out greenspeedlist);
        // The stored setting is used directly as an index into the list of green speed labels, so
        // it must lie within that list.
        _greenSpeedText.text = greenspeedlist[value];
        _greenSpeedText.color = Color.white;
    }
}
