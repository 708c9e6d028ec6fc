/*
 * Drives the game-setup panel, which switches between a main view, a player list of up to four
 * rows and a course selection view. Button listeners and input-manager Back and Select events move
 * between the three containers and set which object has focus. Start caches each row's child
 * buttons into _playerSettingButton. PlayerContainerNavigation rebuilds explicit up/down
 * navigation from that cache whenever rows are shown or hidden. The player count is read from the
 * number-of-players game setting and written back to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VELSALIO;
using TMPro;

public class IVGamePlayerPanel : MonoBehaviour
{
    public TMP_Text _playerText;
    public TMP_Text _levelText;
    public TMP_Text _teeText;
    public TMP_Text _handedText;
    public TMP_Text _emojiText;

    public TMP_Text _courseName;
    public TMP_Text _courseCountry;
    public TMP_Text _courseHoles;
    public TMP_Text _courseLength;
    public TMP_Text _courseCourse;
    public TMP_Text _courseGreen;

    public GameObject[] _playerList;
    public Button _addPlayer;
    public Button[] _subPlayer;
    public Button _playerContainerOK;
    public Button _courseSelectOK;
    public Button _onPlayerSetting;
    public Button _onCourseSelect;

    public GameObject _mainContainer;
    public GameObject _playerContainer;
    public GameObject _courseContainer;

    public GameObject _firstSelect_mainContainer;
    public GameObject _firstSelect_playerContainer;
    public GameObject _firstSelect_courseContainer;

    /// <summary>
    /// Number of visible player rows, which AddPlayer caps at 4. It is loaded from the game setting
    /// on enable and saved only when the player list is confirmed.
    /// </summary>
    private int _playerCount = 1;
    /// <summary>
    /// Per-row button cache filled in Start. Row 0 has no remove button, so its SubBtn stays null.
    /// </summary>
    private PlayerSettingButton[] _playerSettingButton = new PlayerSettingButton[4];

    /// <summary>
    /// Set to false right after the course button opens the course container. The next Select event
    /// while that container is active only sets it back to true and does nothing else.
    /// </summary>
    private bool _courseSelect = true;

    private struct PlayerSettingButton
    {
        public Button LoginBtn, Nickname, Level, Tee, Hander, Emoji, SubBtn;
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a hidden panel does not react to Back or
        // Select.
        IVInputManager._EventDelegate -= IMEventDelegate;
    }

    private void OnEnable()
    {
        IVInputManager._EventDelegate += IMEventDelegate;

        _mainContainer.SetActive(true);
        _playerContainer.SetActive(false);
        _courseContainer.SetActive(false);

        // The add-player button's parent is shown only while the player container is open.
        _addPlayer.transform.parent.gameObject.SetActive(false);

        IVUtil.SetSelectedGameObject(_firstSelect_mainContainer);

        _playerCount = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm);

        for (int i = 0; i < _playerList.Length; i++)
        {
            // Shows exactly the first _playerCount rows. For example, a saved count of 3 shows
            // rows 0, 1 and 2 and hides row 3.
            _playerList[i].SetActive(i < _playerCount);
        }

        // On the first enable Start has not filled the button cache yet, so navigation is rebuilt
        // here only on later enables. Start builds it the first time.
        if (_playerSettingButton[0].Nickname != null)
            PlayerContainerNavigation();
    }

    void Start()
    {
        _addPlayer.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            AddPlayer();
        });

        _playerContainerOK.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            PlayerOkBtn();
        });

        _courseSelectOK.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            CourseSelectOkBtn();
            _courseSelect = true;
            IVUtil.SetSelectedGameObject(_onCourseSelect.gameObject);
        });

        _onPlayerSetting.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            _playerContainer.SetActive(true);
            _addPlayer.transform.parent.gameObject.SetActive(true);
            _mainContainer.SetActive(false);
            IVUtil.SetSelectedGameObject(_firstSelect_playerContainer);
        });

        _onCourseSelect.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            _courseContainer.SetActive(true);
            _mainContainer.SetActive(false);
            _courseSelect = false;
        });

        for (int i = 0; i < _subPlayer.Length; i++)
        {
            // Copies the loop index so each listener keeps its own row instead of sharing the
            // final value of i.
            int temp = i;
            _subPlayer[temp].onClick.AddListener(() =>
            {
                IVSoundHelper.PlayMenuClick();

                // Remove button temp hides row temp + 1. The first remove button belongs to row 1,
                // so row 0 can't be removed this way.
                _playerList[temp + 1].SetActive(false);
                _playerCount--;
                PlayerContainerNavigation();

                // Finds the highest row still visible, so focus moves to its nickname button after
                // the removed row disappears.
                int lastIndex = 3;
                while(!_playerList[lastIndex].activeSelf)
                {
                    lastIndex--;
                }

                IVUtil.SetSelectedGameObject(_playerSettingButton[lastIndex].Nickname.gameObject);
            });
        }

        // Expects each row's children in the order login, nickname, level, tee, hand, emoji and,
        // for rows 1 to 3, remove. A different hierarchy order would wire the wrong buttons.
        for (int i = 0; i < 4; i++)
        {
            _playerSettingButton[i].LoginBtn = _playerList[i].transform.GetChild(0).gameObject.GetComponent<Button>();
            _playerSettingButton[i].Nickname = _playerList[i].transform.GetChild(1).gameObject.GetComponent<Button>();
            _playerSettingButton[i].Level = _playerList[i].transform.GetChild(2).gameObject.GetComponent<Button>();
            _playerSettingButton[i].Tee = _playerList[i].transform.GetChild(3).gameObject.GetComponent<Button>();
            _playerSettingButton[i].Hander = _playerList[i].transform.GetChild(4).gameObject.GetComponent<Button>();
            _playerSettingButton[i].Emoji = _playerList[i].transform.GetChild(5).gameObject.GetComponent<Button>();
            
            if(i != 0)
                _playerSettingButton[i].SubBtn = _playerList[i].transform.GetChild(6).gameObject.GetComponent<Button>();
        }

        PlayerContainerNavigation();
    }

    /// <summary>
    /// Raises the player count, shows the first hidden row among rows 1 to 3, then relinks
    /// navigation.
    /// </summary>
    private void AddPlayer()
    {
        _playerCount++;

        // Caps the count at 4. Going from 4 to 5 is undone and nothing else changes.
        if (_playerCount >= 5)
        {
            _playerCount = 4;
            return;
        }

        // Fills the lowest gap first. With rows 0 and 2 visible, the new row is row 1 rather than
        // row 3.
        for (int i = 1; i < 4; i++)
        {
            if (!_playerList[i].activeSelf)
            {
                _playerList[i].SetActive(true);
                break;
            }
        }

        PlayerContainerNavigation();
    }

    private void PlayerOkBtn()
    {
        // The count is stored only here, so leaving the player container with Back keeps adds and
        // removals out of the setting.
        IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm, _playerCount);
        _mainContainer.SetActive(true);
        _playerContainer.SetActive(false);
        _addPlayer.transform.parent.gameObject.SetActive(false);
        IVUtil.SetSelectedGameObject(_firstSelect_mainContainer);
    }

    public void CourseSelectOkBtn()
    {
        _mainContainer.SetActive(true);
        IVUtil.SetSelectedGameObject(_onCourseSelect.gameObject);
        _courseContainer.SetActive(false);
    }

    /// <summary>
    /// Rewrites explicit Unity UI navigation so up/down moves column by column between visible
    /// rows, skipping hidden ones. The last visible row leads down to the OK button.
    /// </summary>
    private void PlayerContainerNavigation()
    {
        // Scans from row 3 down to the highest active row, so at least one row must be active.
        int lastIndex = 3;
        while (!_playerList[lastIndex].activeSelf)
        {
            lastIndex--;
        }

        Navigation nav;

        nav = _playerContainerOK.navigation;
        nav.selectOnUp = _playerSettingButton[lastIndex].Nickname;
        _playerContainerOK.navigation = nav;

        // Both the OK and add buttons go up to the nickname of the last visible row.
        nav = _addPlayer.navigation;
        nav.selectOnUp = _playerSettingButton[lastIndex].Nickname;
        _addPlayer.navigation = nav;

        Button[] lastbutton = { _playerSettingButton[lastIndex].Nickname, _playerSettingButton[lastIndex].Level,
            _playerSettingButton[lastIndex].Tee, _playerSettingButton[lastIndex].Hander, _playerSettingButton[lastIndex].Emoji ,
            _playerSettingButton[lastIndex].SubBtn};

        for (int i = 0; i < lastbutton.Length; i++)
        {
            // Skips row 0's null SubBtn slot, since row 0 has no remove button.
            if (i == lastbutton.Length - 1 && lastIndex == 0)
                continue;

            nav = lastbutton[i].navigation;
            nav.selectOnDown = _playerContainerOK;
            lastbutton[i].navigation = nav;
        }

        // first is the previous visible row and playerRange searches for the next visible row
        // after it. Each pair found is linked, then the search continues from the lower row.
        int first = 0;
        int playerRange = 1;

        while (playerRange < 4)
        {
            // Skips hidden rows. With rows 0 and 2 visible, row 0 is linked directly to row 2; the
            // next search then runs past row 3 and stops.
            while (playerRange < 4 && !_playerList[playerRange].activeSelf)
                playerRange++;

            if (playerRange >= 4)
                break;

            Button[] firstButton = { _playerSettingButton[first].Nickname, _playerSettingButton[first].Level,
                _playerSettingButton[first].Tee, _playerSettingButton[first].Hander, _playerSettingButton[first].Emoji ,
            _playerSettingButton[first].SubBtn};

            Button[] secondButton = { _playerSettingButton[playerRange].Nickname, _playerSettingButton[playerRange].Level,
                _playerSettingButton[playerRange].Tee, _playerSettingButton[playerRange].Hander, _playerSettingButton[playerRange].Emoji ,
            _playerSettingButton[playerRange].SubBtn};

            for (int i = 0; i < firstButton.Length; i++)
            {
                // Skips the remove-button column only when the upper row is row 0. The lower row
                // is always 1 or higher, so its SubBtn is filled.
                if (i == firstButton.Length - 1 && first == 0)
                    continue;

                nav = firstButton[i].navigation;
                nav.selectOnDown = secondButton[i];
                firstButton[i].navigation = nav;

                nav = secondButton[i].navigation;
                nav.selectOnUp = firstButton[i];
                secondButton[i].navigation = nav;
            }

            first = playerRange;
            playerRange += 1;
        }
    }

    /// <summary>
    /// Back steps out of a sub-container or goes home, and Select drives the course container.
    /// Other events are ignored.
    /// </summary>
    private void IMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {
        if (eventID == IVInputManager.Event.Back)
        {
            // While any popup is open, Back is left to that popup.
            if (IVUtil.PopupCount > 0)
                return; 

            if (_playerContainer.activeInHierarchy) // 플레이어 설정화면으로 돌아가기
            {
                _mainContainer.SetActive(true);
                _playerContainer.SetActive(false);
                _addPlayer.transform.parent.gameObject.SetActive(false);
                IVUtil.SetSelectedGameObject(_firstSelect_mainContainer);
                return;
            }

            if (_courseContainer.activeInHierarchy)
            {
                _mainContainer.SetActive(true);
                IVUtil.SetSelectedGameObject(_onCourseSelect.gameObject);
                _courseContainer.SetActive(false);
                return;
            }

            IVSoundHelper.PlayMenuClick();

            // 홈으로 돌아가기
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            IVUtil.GetIVMain().ChangeContainer(IVMain.Page.home);
        }
        else if (eventID == IVInputManager.Event.Select)
        {
            if(_courseContainer.activeInHierarchy)
            {
                if(_courseSelect)
                {
                    // If the focused object's parent's parent is named "Tab", Select submits that
                    // object instead of closing course selection.
                    if(EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.transform.parent.parent.name == "Tab")
                    {
                        ExecuteEvents.Execute<ISubmitHandler>(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);
                        return;
                    }

                    // Otherwise Select confirms the course and returns to the main container.
                    CourseSelectOkBtn();
                    return;
                }

                _courseSelect = true;
            }
        }
        else return;
    }
}
