/*
 * Lets the player step through a fixed club order and choose a club, using buttons or
 * IVInputManager ClubUp, ClubDown and Select events. Start finds the current club's index in
 * _clubOrder, fills in the club name, image and neighbour labels, and wires the buttons. Each step
 * moves _clubOrderNum, refreshes the neighbour labels and calls UpdateClubUI, which switches the
 * club at once and, in the Game scene, redraws the minimap line. Select applies the club again and
 * closes. Open subscribes to input events, and the close callback unsubscribes them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using VELSALIO;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;

public class IVClubChangePopup : IVBasePopup
{
    public Button _upButton = null;
    public Button _downButton = null;
    public Button _clubButton = null;
    public Image _clubImage;
    public TMP_Text _clubName = null;
    public TMP_Text _upText = null;
    public TMP_Text _downText = null;
    /// <summary>
    /// Index of the shown club in _clubOrder. It is -1 when the current club is not in the list,
    /// such as the putter when Set did not append it.
    /// </summary>
    private int _clubOrderNum;
    /// <summary>
    /// Up moves toward the driver at index 0; down moves toward the wedges, or toward the putter
    /// when it has been appended.
    /// </summary>
    private List<IVClubData.ClubType> _clubOrder = new List<IVClubData.ClubType>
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
    };

    public override void Open(float duration = 0f)
    {
        base.Open(duration);

        // Adds a handler on each open; the callback set below removes it on close. Delegate
        // removal compares target and method, so the new delegate instance still matches the one
        // added.
        IVInputManager._EventDelegate += new IVInputManager.EventDelegate(IMEventDelegate);

        SetCallback(delegate ()
        {
            IVInputManager._EventDelegate -= new IVInputManager.EventDelegate(IMEventDelegate);
        });
    }

    private void IMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {
        switch (eventID)
        {
            case IVInputManager.Event.ClubUp:
                OnSelectClubChangeUp();
                return;
            case IVInputManager.Event.Select:
                OnSelectClubChange();
                return;
            case IVInputManager.Event.ClubDown:
                OnSelectClubChangeDown();
                return;
        }
    }

    /// <summary>
    /// Must run before Start so that an appended putter is counted in the index lookup and the
    /// labels.
    /// </summary>
    public void Set(Action callback = null, bool selectablePutter = false)
    {
        if (callback != null)
        {
            SetCallback(callback);
        }
        
        if (selectablePutter == true)
        {
            _clubOrder.Add(IVClubData.ClubType.putter);
        }
    }

    private void Start()
    {
        _clubName.text = IVUtil.GetClubFullName_ver2(IVClubData.currentClub);
        _clubImage.sprite = IVUtil.GetClubSprite();

        // FindIndex returns -1 when the club is absent. The image then takes the 0 offset, the up
        // label becomes "-", and the down label shows the driver.
        _clubOrderNum = _clubOrder.FindIndex(x => x == IVClubData.currentClub);

        // The driver image is shifted 45 units, the next two woods 20 units, and the rest not at
        // all. UpdateClubUI repeats this.
        if (_clubOrderNum == 0)
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(45, _clubImage.rectTransform.anchoredPosition.y);
        }
        else if ((_clubOrderNum == 1 || _clubOrderNum == 2))
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(20, _clubImage.rectTransform.anchoredPosition.y);
        }
        else
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(0, _clubImage.rectTransform.anchoredPosition.y);
        }

        _clubButton.onClick.AddListener(delegate ()
        {
            OnSelectClubChange();
        });

        // In the game scene, when the current ball position has field mask 2, both neighbour
        // labels show "-" and the up and down buttons get no listeners. The input-event path still
        // steps.
        if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE && IVFieldChecker.GetFieldMask(IVUtil.GetGameSystem()._currentPlayer.ball.transform.position) == 2)
        {
            _upText.text = "-";
            _downText.text = "-";
            return;
        }

        _upButton.onClick.AddListener(delegate ()
        {
            OnSelectClubChangeUp();
        });

        _downButton.onClick.AddListener(delegate ()
        {
            OnSelectClubChangeDown();
        });

        if (_clubOrderNum < 1)
        {
            _upText.text = "-";
        }
        else
        {
            _upText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum - 1]);
        }

        // The last index has no club below it.
        if(_clubOrderNum == _clubOrder.Count - 1)
        {
            _downText.text = "-";
        }
        else
        {
            _downText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum + 1]);
        }
    }

    /// <summary>
    /// Moves one club up, clamped at index 0, and still plays the cursor sound at the clamp. For
    /// example, from index 3 (wood7) it moves to 2, showing wood3 above and wood7 below.
    /// </summary>
    public void OnSelectClubChangeUp()
    {
        _clubOrderNum--;

        if (_clubOrderNum < 0)
        {
            _clubOrderNum = 0;
        }

        if (_clubOrderNum < 1)
        {
            _upText.text = "-";
            _downText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum + 1]);
        }
        else
        {
            _upText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum - 1]);
            _downText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum + 1]);
        }

        UpdateClubUI();
    }

    /// <summary>
    /// Past the end the index is clamped back and the method returns without updating the UI. From
    /// -1 (club not listed) it lands on index 0, so the up label is "-".
    /// </summary>
    public void OnSelectClubChangeDown()
    {
        _clubOrderNum++;

        if (_clubOrderNum >= _clubOrder.Count)
        {
            _clubOrderNum = _clubOrder.Count - 1;
            return;
        }

        if (_clubOrderNum == _clubOrder.Count - 1)
        {
            _upText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum - 1]);
            _downText.text = "-";
        }
        else
        {
            _upText.text = _clubOrderNum < 1 ? "-" : IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum - 1]);
            _downText.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum + 1]);
        }

        UpdateClubUI();
    }

    /// <summary>
    /// Applies the club only for a valid index. With -1 the popup just plays the click and closes.
    /// </summary>
    public void OnSelectClubChange()
    {
        if (_clubOrderNum >= 0)
        {
            IVUtil.ChangeClub(_clubOrder[_clubOrderNum]);
        }
        IVSoundHelper.PlayMenuClick();
        Close();
    }

    /// <summary>
    /// Applies the club on every step, so moving the cursor changes the club even without a select.
    /// </summary>
    private void UpdateClubUI()
    {
        IVSoundHelper.PlayMoveCursor();
        _clubName.text = IVUtil.GetClubFullName_ver2(_clubOrder[_clubOrderNum]);
        _clubImage.sprite = IVUtil.GetClubSprite(_clubOrder[_clubOrderNum]);

        if (_clubOrderNum == 0)
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(45, _clubImage.rectTransform.anchoredPosition.y);
        }
        else if ((_clubOrderNum == 1 || _clubOrderNum == 2))
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(20, _clubImage.rectTransform.anchoredPosition.y);
        }
        else
        {
            _clubImage.rectTransform.anchoredPosition = new Vector2(0, _clubImage.rectTransform.anchoredPosition.y);
        }

        IVUtil.ChangeClub(_clubOrder[_clubOrderNum]);

        // The minimap line mode is 0 when the player's yardage is at most the club distance plus
        // 10, and 1 otherwise. For example, a distance of 150 with a yardage of 155 gives 0, and a
        // yardage of 165 gives 1.
        if (SceneManager.GetActiveScene().name == "Game")
        {
            if (IVUtil.GetGameSystem()._currentPlayer.yardage <= IVUtil.GetGameSystem()._currentPlayer.GetClubDistance() + 10)
            {
                IVGameData._gameDataDelegate.Invoke(IVGameData.GameDataEnum.MinimapLineDraw, 0);
            }
            else
            {
                IVGameData._gameDataDelegate.Invoke(IVGameData.GameDataEnum.MinimapLineDraw, 1);
            }
        }

    }
}
