/*
 * A single popup that edits one game setting and picks its editor from the key passed to Set: an
 * emoji grid, a distance-by-club panel, a radio list, an up/down stepper or a course-list picker.
 * Set hides every container, shows the matching one, builds or wires its controls and subscribes
 * OnIMEventDelegate to input events, which OnDestroy removes. Editors write the chosen value
 * through IVUtil.SetGameSetting, report through the callback (true on save, false on back) and
 * close. While their container is in use, two coroutines scroll the club and emoji content to keep
 * the selected item in view, sharing one SmoothDamp velocity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VELSALIO;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using TMPro;

public class IVSettingPopup_ver2 : IVBasePopup
{
    // 공통
    private Button _closeButton;
    /// <summary>
    /// Assigned by the distance-by-club, radio, stepper and course-list branches of Set. The emoji
    /// and player branches do not assign it, so after a first Set for those keys no title is
    /// written.
    /// </summary>
    private TMP_Text _title;
    public Button _backgroundButton;

    #region Updown Container
    [Header("Updown Container")]
    public GameObject _updownContainer;
    public Button _updownCloseButton;
    public TMP_Text _updownTitle;
    public TMP_Text _dataValue;
    public Button _updownSaveButton;

    public IVHoldingButton _upButton;
    public IVHoldingButton _downButton;

    /// <summary>
    /// Index into the stepper's string list that is on screen. The stepper's save button is the
    /// only place it is written to the setting.
    /// </summary>
    private int _updownDataNum;
    #endregion

    #region Select Container
    [Header("Select Container")]
    public GameObject _selectContainer;
    public ToggleGroup _toggleGroup;
    public IVSelectData _radioButton;
    public Button _selectCloseButton;
    public TMP_Text _selectTitle;
    /// <summary>
    /// Index of the toggle last turned on in the radio list. It is written to the setting at once.
    /// </summary>
    private int _radioButtonNum;
    public Button _selectSaveButton;
    #endregion

    #region Distance By Club Container
    [Header("Distance By Club Container")]
    public GameObject _dbcContainer;
    public GameObject _dbcScrollRectObject;
    public GameObject _dbcfirstSelect;
    public Button _dbcSaveButton;
    public TMP_Text _dbcTitle;
    /// <summary>
    /// Each item saves its own club distance when DBCSave runs.
    /// </summary>
    public IVClubSettingButtonAnim[] _clubItems;
    #endregion

    #region Emoji Container
    [Header("Emoji Container")]
    public GameObject _emojiContainer;
    public GameObject _emojiContent;
    #endregion

    #region Course List Container
    [Header("Course List Container")]
    public GameObject _courselistContainer;
    public ToggleGroup _courselistGroup;
    public GameObject _courselistGo;
    public TMP_Text _courselistTitle;
    /// <summary>
    /// Course index last picked in the course-list editor, before it is placed into
    /// IVUtil._courselistNum1 or _courselistNum2.
    /// </summary>
    int courselistNum;
    #endregion
    /// <summary>
    /// Key being edited. Handlers read this field when they fire, not when they were wired.
    /// </summary>
    public IVGameSetting.GameSettingEnum _settingKey;

    void OnDestroy()
    {
        // Pairs with the subscription at the end of Set, so the input manager stops calling into
        // this popup once it is destroyed.
        IVInputManager._EventDelegate -= OnIMEventDelegate;
    }
    int _step;

    /// <summary>
    /// Invoked with true when a value is saved and with false on the input manager's Back event.
    /// </summary>
    public Action<bool> _onFinish;
    public void Set(IVGameSetting.GameSettingEnum data, Action<bool> callback = null)
    {
        _onFinish = callback;
        _settingKey = data;

        _updownContainer.SetActive(false);
        _selectContainer.SetActive(false);
        _dbcContainer.SetActive(false);
        _emojiContainer.SetActive(false);
        _courselistContainer.SetActive(false);

        SetCallback(IVUtil.SetLastSelectedGameObject);
        SetCallback(IVSoundHelper.PlayMenuClick);

        // Keys Player__p1 to Player__p1 + 3 skip every editor branch, so for them only the title
        // and the input subscription are set up.
        if (_settingKey < IVGameSetting.GameSettingEnum.Player__p1 || _settingKey > IVGameSetting.GameSettingEnum.Player__p1 + 3)
        {
            if (_settingKey >= IVGameSetting.GameSettingEnum.Emoji__p1 && _settingKey <= IVGameSetting.GameSettingEnum.Emoji__p4)
            {
                _emojiContainer.SetActive(true);

                // Buttons form a two-column grid in child order, and the navigation is set by hand
                // below.
                var buttons = _emojiContent.transform.GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    // The value saved for an emoji is the sprite name of the button's grandchild
                    // image, read when the button is clicked.
                    Image icon = buttons[i].transform.GetChild(0).GetChild(0).GetComponent<Image>();
                    buttons[i].onClick.AddListener(() =>
                    {
                        IVUtil.SetGameSetting(_settingKey, icon.sprite.name);
                        _onFinish?.Invoke(true);
                        Close();
                    });


                    // Grid links for two columns. Example with five buttons: button 1 gets down 3
                    // and left 0; button 3 gets up 1 and left 2 but no down, since 3 < 3 fails;
                    // button 4 gets up 2 and no down or right.
                    if (i >= 2)
                    {
                        var nav = buttons[i].navigation;
                        nav.selectOnUp = buttons[i - 2];
                        buttons[i].navigation = nav;
                    }
                    if (i < buttons.Length - 2)
                    {
                        var nav = buttons[i].navigation;
                        nav.selectOnDown = buttons[i + 2];
                        buttons[i].navigation = nav;
                    }
                    if (i < buttons.Length - 1 && i % 2 == 0)
                    {
                        var nav = buttons[i].navigation;
                        nav.selectOnRight = buttons[i + 1];
                        buttons[i].navigation = nav;
                    }
                    if (i % 2 == 1)
                    {
                        var nav = buttons[i].navigation;
                        nav.selectOnLeft = buttons[i - 1];
                        buttons[i].navigation = nav;
                    }
                }

                // Runs until the emoji container is deactivated, then selects the first emoji.
                StartCoroutine(ScrollMoveEmoji());
                IVUtil.SetSelectedGameObject(buttons[0].gameObject);
            }
            else if (IVGameSetting.GameSettingEnum.Distance_by_Club == _settingKey)
            {
                // This flag keeps ScrollMove looping. DBCSave and the Back input event clear it.
                IVMain._remoteflag_DistanceByClub = true;
                _dbcContainer.SetActive(true);
                _title = _dbcTitle;

                // Selects the first club item 0.1 s later through Invoke by method name.
                Invoke("InvokeSelectGameObject", 0.1f);
                StartCoroutine(ScrollMove());
                _dbcSaveButton.onClick.AddListener(() =>
                {
                    DBCSave();
                });
            }
            else
            {
                List<string> strList;

                // Keys with a string list get radio buttons. Otherwise the stepper's list is
                // tried, and last the two course-list keys.
                if (IVUtil.GetGameSettingStringDataList(_settingKey, out strList))
                {
                    _selectContainer.SetActive(true);
                    _title = _selectTitle;

                    _selectSaveButton.onClick.AddListener(() =>
                    {
                        // Radio choices are saved as soon as they are picked, so this save button
                        // only closes.
                        Close();
                    });

                    SetToggleMode(strList, callback);
                }
                else
                {
                    List<string> strList2;

                    if (IVUtil.GetGameSettingUpdownDataList(_settingKey, out strList2))
                    {
                        _updownContainer.SetActive(true);
                        // The down button gets initial focus.
                        EventSystem.current.SetSelectedGameObject(_downButton.gameObject);
                        _title = _updownTitle;
                        // The stored setting is used as an index into the list, so a stored 3
                        // shows strList2[3].
                        _dataValue.text = strList2[(int)IVUtil.GetGameSetting(_settingKey)];
                        // 거리값에 단위 붙히기
                        if (_settingKey.ToString().Contains("Distance"))
                        {
                            // Only keys whose name contains "Distance" and also "pt" or "np" get a
                            // unit. A unit value of 0 appends "m". A value of 1 appends "ft" for
                            // pt keys and "yd" otherwise. Any other value appends "yd".
                            if (_settingKey.ToString().Contains("pt") || _settingKey.ToString().Contains("np"))
                            {
                                var distance_unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
                                if (distance_unit == 0)
                                {
                                    _dataValue.text += "m";
                                }
                                else if (distance_unit == 1)
                                {
                                    if (_settingKey.ToString().Contains("pt"))
                                    {
                                        _dataValue.text += "ft";
                                    }
                                    else
                                    {
                                        _dataValue.text += "yd";
                                    }
                                }
                                else
                                {
                                    _dataValue.text += "yd";
                                }
                            }
                        }
                        // Stepping starts from the stored index.
                        _updownDataNum = (int)IVUtil.GetGameSetting(_settingKey);

                        _upButton.onClick.AddListener(() =>
                        {
                            IVSoundHelper.PlayMenuClick();

                            _updownDataNum += 1;

                            var distance_unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);

                            // With the yard unit, the three pt distance keys stop at index 9.
                            // Every other case stops at the last list entry. Example: at index 9
                            // on Distance_Max__pt, up makes 10, which is clamped back to 9.
                            if (distance_unit == (int)IVWebnAPI.Enums.Distance_Unit.YARD)
                            {
                                if (_settingKey == IVGameSetting.GameSettingEnum.Distance_Fixed__pt || _settingKey == IVGameSetting.GameSettingEnum.Distance_Min__pt || _settingKey == IVGameSetting.GameSettingEnum.Distance_Max__pt)
                                {
                                    if (_updownDataNum >= 9)
                                    {
                                        _updownDataNum = 9;
                                    }
                                }
                                else
                                {
                                    if (_updownDataNum >= strList2.Count)
                                    {
                                        _updownDataNum = strList2.Count - 1;
                                    }
                                }
                            }
                            else
                            {
                                if (_updownDataNum >= strList2.Count)
                                {
                                    _updownDataNum = strList2.Count - 1;
                                }
                            }

                            _dataValue.text = strList2[_updownDataNum];


                            // 거리값에 단위 붙히기
                            if (_settingKey.ToString().Contains("Distance"))
                            {
                                if (_settingKey.ToString().Contains("pt") || _settingKey.ToString().Contains("np"))
                                {
                                    // The unit is read again on each press. The suffix follows the
                                    // same rule as the first display, but here it is compared with
                                    // the IVWebnAPI METER and YARD values.
                                    distance_unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
                                    if (distance_unit == (int)IVWebnAPI.Enums.Distance_Unit.METER)
                                    {
                                        _dataValue.text += "m";
                                    }
                                    else if (distance_unit == (int)IVWebnAPI.Enums.Distance_Unit.YARD)
                                    {
                                        if (_settingKey.ToString().Contains("pt"))
                                        {
                                            _dataValue.text += "ft";
                                        }
                                        else
                                        {
                                            _dataValue.text += "yd";
                                        }
                                    }
                                    else
                                    {
                                        _dataValue.text += "yd";
                                    }
                                }
                            }

                        });


                        _downButton.onClick.AddListener(() =>
                        {
                            IVSoundHelper.PlayMenuClick();

                            _updownDataNum -= 1;
                            // Stops at the first entry. Down has no unit-specific limit.
                            if (_updownDataNum < 0)
                            {
                                _updownDataNum = 0;
                            }
                            _dataValue.text = strList2[_updownDataNum];

                            // 거리값에 단위 붙히기
                            if (_settingKey.ToString().Contains("Distance"))
                            {
                                if (_settingKey.ToString().Contains("pt") || _settingKey.ToString().Contains("np"))
                                {
                                    var distance_unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
                                    if (distance_unit == (int)IVWebnAPI.Enums.Distance_Unit.METER)
                                    {
                                        _dataValue.text += "m";
                                    }
                                    else if (distance_unit == (int)IVWebnAPI.Enums.Distance_Unit.YARD)
                                    {
                                        if (_settingKey.ToString().Contains("pt"))
                                        {
                                            _dataValue.text += "ft";
                                        }
                                        else
                                        {
                                            _dataValue.text += "yd";
                                        }
                                    }
                                    else
                                    {
                                        _dataValue.text += "yd";
                                    }
                                }
                            }
                        });

                        _updownSaveButton.onClick.AddListener(() =>
                        {
                            IVSoundHelper.PlayMenuClick();

                            // Only this button stores the stepped index. The close and background
                            // buttons leave the setting unchanged.
                            IVUtil.SetGameSetting(_settingKey, _updownDataNum);

                            if (callback != null)
                                callback(true);

                            Close();
                        });
                    }
                    else if (IVGameSetting.GameSettingEnum.CourseList1 == _settingKey || IVGameSetting.GameSettingEnum.CourseList2 == _settingKey)// course list 처리
                    {
                        _title = _courselistTitle;
                        _courselistContainer.SetActive(true);
                        // Both course-list keys read the CourseList1 value, a '/'-separated list
                        // of course names. "-1" falls back to the current course's list in
                        // IVUtil._golfcourse_dic and stays "-1" when no entry is found.
                        var courselist = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.CourseList1).ToString();
                        if (courselist == "-1")
                        {
                            IVUtil.GolfCourseInfo info;
                            if (IVUtil._golfcourse_dic.TryGetValue(IVGameSetting._course, out info))
                            {
                                courselist = info.courselist;
                            }
                        }

                        var courselists = courselist.Split('/');
                        List<Toggle> NavBtn = new List<Toggle>();

                        // The index now assigned to the slot being edited, used to pre-select its
                        // toggle.
                        int num = 0;
                        if (IVGameSetting.GameSettingEnum.CourseList1 == _settingKey)
                        {
                            num = IVUtil._courselistNum1;
                        }
                        else if (IVGameSetting.GameSettingEnum.CourseList2 == _settingKey)
                        {
                            num = IVUtil._courselistNum2;
                        }
                        for (int i = 0; i < courselists.Length; i++)
                        {
                            var go = Instantiate(_radioButton, _courselistGroup.transform);
                            NavBtn.Add(go.GetComponent<Toggle>());
                            // Clones are activated explicitly because Instantiate copies the
                            // template's active state.
                            go.gameObject.SetActive(true);
                            go._toggle.group = _courselistGroup;
                            // The listener is attached after go.Set, so any change Set makes to
                            // the toggle does not reach it.
                            go.Set(courselists[i], i == num);

                            if (i == num)
                            {
                                EventSystem.current.SetSelectedGameObject(go.gameObject);
                            }

                            // Per-iteration copy for the closure, as in the other loops.
                            int temp = i;
                            go._toggle.onValueChanged.AddListener((bool x) =>
                            {
                                if (x)
                                {
                                    // The two slots never end up with the same index: picking the
                                    // other slot's index swaps them. Example: num1 0 and num2 1,
                                    // editing CourseList1 and picking 1, gives num2 0 and num1 1.
                                    courselistNum = temp;
                                    // 1 2 중에 선택하고 저장
                                    if (IVGameSetting.GameSettingEnum.CourseList1 == _settingKey)
                                    {
                                        // 겹칠  2 =  1;  1 =  2;
                                        if (IVUtil._courselistNum2 == courselistNum)
                                        {
                                            IVUtil._courselistNum2 = IVUtil._courselistNum1;
                                            IVUtil._courselistNum1 = courselistNum;
                                        }
                                        else
                                        {
                                            IVUtil._courselistNum1 = courselistNum;
                                        }
                                    }
                                    else if (IVGameSetting.GameSettingEnum.CourseList2 == _settingKey)
                                    {
                                        if (IVUtil._courselistNum1 == courselistNum)
                                        {
                                            IVUtil._courselistNum1 = IVUtil._courselistNum2;
                                            IVUtil._courselistNum2 = courselistNum;
                                        }
                                        else
                                        {
                                            IVUtil._courselistNum2 = courselistNum;
                                        }
                                    }
                                    Debug.Log(string.Format("@@@@@@ {0} /////  {1} // {2}", courselist, IVUtil._courselistNum1, IVUtil._courselistNum2));
                                    // Both settings receive the whole course string unchanged.
                                    // Which course each slot uses lives only in
                                    // IVUtil._courselistNum1 and _courselistNum2.
                                    IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.CourseList1, courselist);
                                    IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.CourseList2, courselist);

                                    if (callback != null)
                                        callback(true);

                                    NavBtn.Clear();
                                    Close();
                                }
                            });
                        }

                        // Links the toggles into a vertical chain: the first gets only down, the
                        // last only up and the middle ones both. A single toggle gets no links.
                        for (int i = 0; i < NavBtn.Count; ++i)
                        {
                            var nav = NavBtn[i].navigation;

                            if (i == 0 && NavBtn.Count > 1)
                            {
                                nav.selectOnDown = NavBtn[i + 1];
                            }
                            else if (i == NavBtn.Count - 1)
                            {
                                if (i > 0)
                                    nav.selectOnUp = NavBtn[i - 1];
                            }
                            else
                            {
                                nav.selectOnDown = NavBtn[i + 1];
                                nav.selectOnUp = NavBtn[i - 1];
                            }

                            NavBtn[i].navigation = nav;
                        }
                    }
                }
            }
        }

        // Uses UnityEngine.Object's bool conversion, so nothing is written when no title was
        // chosen.
        if (_title)
            _title.GetComponent<IVLocalizedText>().text = LocalizeTitle(_settingKey);

        IVInputManager._EventDelegate += OnIMEventDelegate;
    }

    private void DBCSave()
    {
        // Clearing the flag ends ScrollMove's loop on its next frame. Every club item saves before
        // the callback and the close.
        IVMain._remoteflag_DistanceByClub = false;
        foreach (var item in _clubItems)
        {
            item.Save();
        }

        if (_onFinish != null)
            _onFinish(true);

        Close();
    }

    private void SetToggleMode(List<string> strList, Action<bool> callback = null)
    {
        // The stored index, used to pre-select a toggle and to tell whether a pick actually
        // changes the language.
        int settingValue = (int)IVUtil.GetGameSetting(_settingKey);

        List<Toggle> NavBtn = new List<Toggle>();

        for (int i = 0; i < strList.Count; i++)
        {
            var go = Instantiate(_radioButton, _toggleGroup.transform);
            NavBtn.Add(go.GetComponent<Toggle>());
            go.gameObject.SetActive(true);
            go._toggle.group = _toggleGroup;
            go.Set(strList[i], i == settingValue);

            if (i == settingValue)
            {
                EventSystem.current.SetSelectedGameObject(go.gameObject);
            }

            int temp = i;
            go._toggle.onValueChanged.AddListener((bool x) =>
            {
                if (x)
                {
                    _radioButtonNum = temp;
                    // Written as soon as a toggle turns on, before the language check, the
                    // callback and the close.
                    IVUtil.SetGameSetting(_settingKey, _radioButtonNum);

                    // 언어 설정을 하면 dialog창의 문자가 바껴서 팝업이 끊기지 않아 수정
                    if (_settingKey == IVGameSetting.GameSettingEnum.Language && settingValue != _radioButtonNum)
                    {
                        // The picked index is cast straight to IVLocalizationManager.Language, so
                        // the list order maps to that enum's values.
                        IVLocalizationManager.Instance.ChangeLanguage((IVLocalizationManager.Language)_radioButtonNum);
                        IVNoticeManager.Instance.GetNotice();
                    }

                    if (callback != null)
                        callback(true);

                    NavBtn.Clear();
                    Close();
                }
            });
        }

        for (int i = 0; i < NavBtn.Count; ++i)
        {
            var nav = NavBtn[i].navigation;

            if (i == 0 && NavBtn.Count > 1)
            {
                nav.selectOnDown = NavBtn[i + 1];
            }
            else if (i == NavBtn.Count - 1)
            {
                if (i > 0)
                    nav.selectOnUp = NavBtn[i - 1];
                // The last toggle leads down to the save button. The save button is switched to
                // explicit navigation with up leading back to that toggle.
                nav.selectOnDown = _selectSaveButton;
                var twenty = _selectSaveButton.navigation;
                twenty.mode = Navigation.Mode.Explicit;
                twenty.selectOnUp = NavBtn[i];
                _selectSaveButton.navigation = twenty;
            }
            else
            {
                nav.selectOnDown = NavBtn[i + 1];
                nav.selectOnUp = NavBtn[i - 1];
            }

            NavBtn[i].navigation = nav;
        }
    }

    private void SetToggleDisable(string title, string disableTitle, GameObject radioButton)
    {
        // Disables the radio button and greys its label when the titles match. It expects a child
        // path "Item Container/Item Label" holding a TMP_Text.
        if (title == disableTitle)
        {
            radioButton.GetComponent<Toggle>().interactable = false;
            radioButton.transform.Find("Item Container").transform.Find("Item Label").GetComponent<TMP_Text>().color = Color.gray;
        }
    }

    private void Start()
    {
        // These close without writing the stepper value and without invoking the callback.
        _selectCloseButton.onClick.AddListener(Close);
        _updownCloseButton.onClick.AddListener(Close);
        _backgroundButton.onClick.AddListener(Close);
    }

    void OnIMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {
        // Select saves the club distances only while that panel is visible. Back clears the club
        // flag when the panel is visible and reports false, and does not close the popup here.
        switch (eventID)
        {
            case IVInputManager.Event.Select:
                if (_dbcContainer.activeInHierarchy)
                {
                    DBCSave();
                }
                break;

            case IVInputManager.Event.Back:
                if (_dbcContainer.activeInHierarchy)
                {
                    IVMain._remoteflag_DistanceByClub = false;
                }
                _onFinish?.Invoke(false);
                break;
        }
    }

    void InvokeSelectGameObject()
    {
        EventSystem.current.SetSelectedGameObject(_dbcfirstSelect);
    }

    private string LocalizeTitle(IVGameSetting.GameSettingEnum key)
    {
        string title;
        // English puts "Set" before the setting name. Korean, Japanese and Vietnamese put it
        // after. Any other language uses the raw, unlocalized setting name followed by the
        // localized "Set".
        switch (IVLocalizationManager.Instance.CurrentLanguage)
        {
            case IVLocalizationManager.Language.english:
                title = IVUtil.Localize("GameSetting.Set") + " " + IVUtil.Localize(IVUtil.GetGameSettingLocalizationKey(key));
                break;

            case IVLocalizationManager.Language.korean:
            case IVLocalizationManager.Language.japanese:
            case IVLocalizationManager.Language.vietnamese:
                title = IVUtil.Localize(IVUtil.GetGameSettingLocalizationKey(key)) + " " + IVUtil.Localize("GameSetting.Set");
                break;

            default:
                title = IVUtil.GetGameSettingName(key) + " " + IVUtil.Localize("GameSetting.Set");
                break;
        }
        return title;
    }

    IEnumerator ScrollMove()
    {
        // Each frame finds the selected child. Children 0 to 3 target y 0, and a later child i
        // targets y (i - 3) * 100, so child 5 targets 200. SmoothDamp eases there with 0.2 s
        // smoothing.
        while (IVMain._remoteflag_DistanceByClub)
        {
            for (int i = 0; i < _dbcScrollRectObject.transform.childCount; i++)
            {
                if (_dbcScrollRectObject.transform.GetChild(i).gameObject == EventSystem.current.currentSelectedGameObject)
                {
                    if (i <= 3) // 1~4
                    {
                        _dbcScrollRectObject.GetComponent<RectTransform>().anchoredPosition =
                                        Vector2.SmoothDamp(_dbcScrollRectObject.GetComponent<RectTransform>().anchoredPosition, Vector2.zero - new Vector2(0, 0), ref m_velocity, 0.2f);
                    }
                    else
                    {
                        _dbcScrollRectObject.GetComponent<RectTransform>().anchoredPosition =
                            Vector2.SmoothDamp(_dbcScrollRectObject.GetComponent<RectTransform>().anchoredPosition, Vector2.zero - new Vector2(0, (i - 3) * -100), ref m_velocity, 0.2f);
                    }
                }
            }
            yield return null;
        }

    }
    /// <summary>
    /// Velocity shared by the SmoothDamp calls in both scroll coroutines.
    /// </summary>
    Vector2 m_velocity;
    IEnumerator ScrollMoveEmoji()
    {
        // Children 0 to 6 target y 0. Beyond that, (i - 6) / 2 uses integer division, so each row
        // of two moves together: child 7 targets 0, children 8 and 9 target 150, and child 10
        // targets 300.
        while (_emojiContainer.activeSelf)
        {
            for (int i = 0; i < _emojiContent.transform.childCount; i++)
            {
                if (_emojiContent.transform.GetChild(i).gameObject == EventSystem.current.currentSelectedGameObject)
                {
                    if (i <= 6)
                    {
                        _emojiContent.GetComponent<RectTransform>().anchoredPosition =
                                        Vector2.SmoothDamp(_emojiContent.GetComponent<RectTransform>().anchoredPosition, Vector2.zero - new Vector2(0, 0), ref m_velocity, 0.2f);
                    }
                    else
                    {
                        _emojiContent.GetComponent<RectTransform>().anchoredPosition =
                                        Vector2.SmoothDamp(_emojiContent.GetComponent<RectTransform>().anchoredPosition, Vector2.zero - new Vector2(0, (i - 6) / 2 * -150), ref m_velocity, 0.2f);
                    }
                }
            }
            yield return null;
        }

    }
}
