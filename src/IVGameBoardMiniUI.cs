/*
 * Small scoreboard showing the mode title, elapsed time and the shot count. In putting practice
 * the count reads hole-ins / shots. One coroutine advances the clock every frame from Start.
 * Another waits while LoadingScene is active, then sets the localized titles once for the current
 * scene and ends. Game data events drive the rest: Mqtt_Setup shows or hides the board, After_Shot
 * counts a shot and hides the board outside the data-mode scenes, and HoleIn counts a hole-in.
 * Scene flags are read from the active scene name at Start and on every shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class IVGameBoardMiniUI : MonoBehaviour
{
    [SerializeField] TMP_Text InfoTitle;
    [SerializeField] TMP_Text TimeTitle;
    [SerializeField] TMP_Text TotalShotTitle;
    [SerializeField] TMP_Text _timeValue;
    [SerializeField] TMP_Text _shotsTitle;
    [SerializeField] TMP_Text _shotsValue;
    [SerializeField] GameObject _parentUI;
    private int _shotsCount = 0;
    private int _holeinCount = 0;
    private float _time = 0f;

    /// <summary>
    /// CheckCurrentScene only ever sets these flags to true. Nothing here sets them back to false.
    /// </summary>
    private bool _inPuttingScene = false;

    bool _inDrivingRangeDataModeScene = false;
    bool _inNearPinDataModeScene = false;
    bool _inPuttingDataModeScene = false;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataDelegateEvnet;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataDelegateEvnet;
    }

    void Start()
    {
        StartCoroutine(TimeUpdate());
        StartCoroutine(UpdateLocalizeText());
        CheckCurrentScene();
    }

    void GameDataDelegateEvnet(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Mqtt_Setup:
                _parentUI.SetActive((int)value == 1);
                break;
            case IVGameData.GameDataEnum.After_Shot:
                CheckCurrentScene();
                // The board stays up after a shot only in the three data-mode scenes. Everywhere
                // else it is hidden until the next Mqtt_Setup.
                if (_inDrivingRangeDataModeScene || _inNearPinDataModeScene || _inPuttingDataModeScene)
                {
                    _parentUI.SetActive(true);
                }
                else
                {
                    _parentUI.SetActive(false);
                }

                // Shots are counted even while the board is hidden. For example, three shots with
                // one hole-in in Mode_Putting show "1 / 3".
                ++_shotsCount;
                if (_inPuttingScene)
                {
                    _shotsValue.text = _holeinCount.ToString() + " / " + _shotsCount.ToString();
                }
                else
                {
                    _shotsValue.text = _shotsCount.ToString();
                }
                break;
            case IVGameData.GameDataEnum.HoleIn:
                // Hole-ins are always counted, but the text changes only in Mode_Putting. Other
                // scenes keep showing the plain shot count.
                _holeinCount += 1;
                if (_inPuttingScene)
                {
                    _shotsValue.text = _holeinCount.ToString() + " / " + _shotsCount.ToString();
                }
                break;
        }
    }

    private void CheckCurrentScene()
    {
        if (SceneManager.GetActiveScene().name == "Mode_Putting")
        {
            _inPuttingScene = true;
        }
        if (SceneManager.GetActiveScene().name == "DrivingRangeDataMode")
        {
            _inDrivingRangeDataModeScene = true;
        }
        if (SceneManager.GetActiveScene().name == "NearPinDataMode")
        {
            _inNearPinDataModeScene = true;
        }
        if (SceneManager.GetActiveScene().name == "PuttingDataMode")
        {
            _inPuttingDataModeScene = true;
        }
    }

    IEnumerator TimeUpdate()
    {
        while (true)
        {
            // Adds the scaled frame time, so the clock stops while Time.timeScale is 0.
            _time += Time.deltaTime;
            System.TimeSpan sTime = System.TimeSpan.FromSeconds(_time);
            // The hh part holds only the hours within a day, so past 24 hours the days are
            // dropped. For example, 3725 seconds shows 01:02:05.
            string timeString = sTime.ToString("hh\\:mm\\:ss");
            _timeValue.text = timeString;
            yield return null;
        }
    }

    IEnumerator UpdateLocalizeText()
    {
        while (true)
        {
            string sceneName = SceneManager.GetActiveScene().name;
            switch (sceneName)
            {
                case "LoadingScene":
                    // While the loading scene is active, the coroutine waits one frame and checks
                    // again.
                    yield return null;
                    break;
                default:
                    switch (sceneName)
                    {
                        case "DrivingRange":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.DrivingRanges.Title");
                            break;
                        case "DrivingRangeDataMode":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.DrivingRanges.DataMode.Title");
                            break;
                        case "Mode_NearPin":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Nearpin.Title");
                            break;
                        case "NearPinDataMode":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Nearpin.DataMode.Title");
                            break;
                        case "Mode_Putting":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.PuttingPractice.Title");
                            break;
                        case "PuttingDataMode":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.PuttingPractice.DataMode.Title");
                            break;
                        case "Game":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Game.Title");
                            break;
                        case "Multi":
                            InfoTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Main.Menu.Multi.Title");
                            break;
                    }

                    // A scene name not listed above leaves InfoTitle's key unchanged, but
                    // TotalShotTitle is always set.
                    if (SceneManager.GetActiveScene().name == "Mode_Putting")
                    {
                        TotalShotTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Common.TotalShot.Title.Practice");
                    }
                    else
                    {
                        TotalShotTitle.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Common.TotalShot.Title");
                    }

                    // Ends the coroutine, so the titles are set only once for the scene found
                    // first.
                    yield break;
            }
        }
    }
}
