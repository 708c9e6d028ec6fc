/*
 * Lets the user show or hide up to four per-player setting panels and keeps the stored player
 * count and per-player settings in step. Start reads the stored count, shows that many panels and
 * wires the buttons. The add button shows the next panel. Each remove button shifts the later
 * players' settings down one slot and clears the freed last slot. The close and save buttons write
 * the count back to the game settings, while the reset button only closes and does not write the
 * count.
 */
using VELSALIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVPlayerSettingPopup : IVBasePopup
{
    public TMP_Text _titleText;
    public TMP_Text _playerText;
    public TMP_Text _levelText;
    public TMP_Text _teeText;
    public TMP_Text _handedText;

    /// <summary>
    /// Panels indexed by player slot. Start and the add button index this with the current count,
    /// which stays at or below four because the add button is hidden at four.
    /// </summary>
    public GameObject[] _playerSettings;

    public Button _closeButton;
    public Button _playerAddButton;
    /// <summary>
    /// Button i removes the player at slot offset i + 1, so the first player has no remove button.
    /// The shift below starts at offset i + 1.
    /// </summary>
    public Button[] _playerSubButtons;
    public Button _resetButton;
    public Button _saveButton;

    /// <summary>
    /// Count held by the popup. Add and remove change it immediately, and it reaches the stored
    /// setting only through the close or save button.
    /// </summary>
    public int _playerCount;

    void Awake()
    {
        _titleText.text = IVUtil.Localize("PlayerSetting.Title");
        _playerText.text = IVUtil.Localize("PlayerSetting.Player");
        _levelText.text = IVUtil.Localize("PlayerSetting.Level");
        _teeText.text = IVUtil.Localize("PlayerSetting.Tee");
        _handedText.text = IVUtil.Localize("PlayerSetting.Handed");
    }

    void Start()
    {
        _playerCount = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm);
        if (_playerCount >= 4)
        {
            // Hiding the add button's parent at four players keeps the add handler from indexing
            // past the fourth panel.
            _playerAddButton.transform.parent.gameObject.SetActive(false);
        }
        for (int i = 0; i < _playerCount; i++)
        {
            _playerSettings[i].SetActive(true);
        }

        _closeButton.onClick.AddListener(() =>
        {
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm, _playerCount);
            Close();
        });

        _resetButton.onClick.AddListener(Close);

        _saveButton.onClick.AddListener(() =>
        {
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__gm, _playerCount);
            Close();
        });

        _playerAddButton.onClick.AddListener(() =>
        {
            // 플레이어 수 늘어나면 그 인덱스 세팅창 활성화
            _playerSettings[_playerCount].SetActive(true);
            _playerCount++;
            if (_playerCount >= 4)
                _playerAddButton.transform.parent.gameObject.SetActive(false);
        });

        for (int i = 0; i < _playerSubButtons.Length; i++)
        {
            // A copy per iteration, so each closure keeps its own index instead of sharing the
            // loop variable.
            int temp = i;
            _playerSubButtons[temp].onClick.AddListener(() =>
            {
                // The per-player keys are reached as offsets from each __p1 value, which relies on
                // p1 to p4 being consecutive enum values.
                IVGameSetting.GameSettingEnum startPlayerSettingEnum = IVGameSetting.GameSettingEnum.Player__p1;
                IVGameSetting.GameSettingEnum startLevelSettingEnum = IVGameSetting.GameSettingEnum.Level__p1;
                IVGameSetting.GameSettingEnum startTeeSettingEnum = IVGameSetting.GameSettingEnum.Tee__p1;
                IVGameSetting.GameSettingEnum startHandedSettingEnum = IVGameSetting.GameSettingEnum.Handed__p1;

                // 3명 4명에서 하나 줄어들 때 다른 인덱스의 정보도 끌어와 줄이는 로직
                if (_playerCount > temp + 2)
                {
                    // Copies each later slot one position down. Example: with four players and
                    // temp 0, slot 1 takes slot 2 and slot 2 takes slot 3, then the count drops to
                    // 3 and slot 3 is reset. With temp 2 the condition 4 > 4 fails, so only slot 3
                    // is reset.
                    for (int idx = temp; idx < _playerCount - 2; idx++)
                    {
                        IVUtil.SetGameSetting(startPlayerSettingEnum + idx + 1, IVUtil.GetGameSetting(startPlayerSettingEnum + idx + 2));
                        IVUtil.SetGameSetting(startLevelSettingEnum + idx + 1, IVUtil.GetGameSetting(startLevelSettingEnum + idx + 2));
                        IVUtil.SetGameSetting(startTeeSettingEnum + idx + 1, IVUtil.GetGameSetting(startTeeSettingEnum + idx + 2));
                        IVUtil.SetGameSetting(startHandedSettingEnum + idx + 1, IVUtil.GetGameSetting(startHandedSettingEnum + idx + 2));
                    }
                }

                _playerCount--;
                // After the decrement the count equals the offset of the freed last slot. That
                // slot gets the default name "Player" plus its 1-based number (offset 3 gives
                // "Player4") and zero level, tee and handedness.
                IVUtil.SetGameSetting(startPlayerSettingEnum + _playerCount, "Player" + (_playerCount + 1));
                IVUtil.SetGameSetting(startLevelSettingEnum + _playerCount, 0);
                IVUtil.SetGameSetting(startTeeSettingEnum + _playerCount, 0);
                IVUtil.SetGameSetting(startHandedSettingEnum + _playerCount, 0);
                _playerSettings[_playerCount].SetActive(false);
                // There are now fewer than four players, so the add button is shown again.
                _playerAddButton.transform.parent.gameObject.SetActive(true);
            });
        }
    }
}
