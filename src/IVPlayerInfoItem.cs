/*
 * Scoreboard panel for one player described by an IVPlayerInfoSO. It subscribes to the game UI and
 * game data delegates in Awake and then hides itself, so it keeps listening while inactive until a
 * name event shows it. UI events for other players are ignored except ChangePlayer, which every
 * panel handles to move the turn marker. The handlers update distance, score, shot ordinal, colour
 * and the hole-out view, where the score relative to par picks a name such as BIRDIE.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVPlayerInfoItem : MonoBehaviour
{
    [SerializeField] private IVPlayerInfoSO _player;

    [Space]
    [SerializeField] private TMP_Text _nameText;
    [SerializeField] private TMP_Text _distanceText;
    [SerializeField] private TMP_Text _scoreText;
    [SerializeField] private TMP_Text _shotCountText;

    [Space]
    [SerializeField] private Image _colorImage;
    [SerializeField] private Image _sequenceImage;
    [SerializeField] private Image _profileImage;

    [Space]
    [SerializeField] private TMP_Text _holeOutText;
    [SerializeField] private GameObject _distanceGroup;
    [SerializeField] private TMP_Text _holeOutScoreName;
    [SerializeField] private TMP_Text _holeOutScoreValue;

    private void Awake()
    {
        IVGameUI._gameUIDelegate += new IVGameUI.GameUIDelegate(GameUIEvent);
        IVGameData._gameDataDelegate += new IVGameData.GameDataDelegate(GameDataEvent);

        // Deactivating here defers Start until SetName reactivates the object, so the profile and
        // colour are applied on first display.
        gameObject.SetActive(false);
    }

    private void Start()
    {
        if (_profileImage)
        {
            _profileImage.sprite = _player.profile;
        }
        SetColor(_player.color);
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.ChangeHole:
                // A new hole resets the shot label to 1st.
                UpdateShotCountText(1);
                break;
        }
    }

    private void OnDestroy()
    {
        // Removing a newly built delegate works because delegate equality compares target and
        // method, so this undoes the Awake subscription.
        IVGameUI._gameUIDelegate -= new IVGameUI.GameUIDelegate(GameUIEvent);
        IVGameData._gameDataDelegate -= new IVGameData.GameDataDelegate(GameDataEvent);
    }

    private void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value = null)
    {

        // The second if is the body of the first: ChangePlayer reaches every panel, and every
        // other key reaches only the panel whose id matches.
        if(key != IVGameUI.GameUIEnum.ChangePlayer)
        if (_player.id != id)
            return;

        switch (key)
        {
            case IVGameUI.GameUIEnum.name:
                SetName((string)value);
                break;

            // The unboxing casts need the exact type, so a yardage sent as a double or int throws.
            case IVGameUI.GameUIEnum.yardage:
                UpdateDistanceText((float)value);

                break;

            case IVGameUI.GameUIEnum.total_score:
                UpdateScoreText((int)value);

                break;
            case IVGameUI.GameUIEnum.HoleOut:
                UpdateHoleOut((bool)value);
                break;

            case IVGameUI.GameUIEnum.color:
                SetColor((Color)value);
                break;

            case IVGameUI.GameUIEnum.ChangePlayer:
                ToggleProfile(id == _player.id);
                // Shows the upcoming shot, one past the shots already taken.
                if (id == _player.id)
                    UpdateShotCountText(((IVPlayerInfoSO)value).shot + 1);
                break;
        }
    }

    private void UpdateShotCountText(int shotCount)
    {
        string ordinal = "th";

        // Only 1, 2 and 3 get st, nd and rd; every other count, such as 4 or 12, gets th.
        if (shotCount == 1)
            ordinal = "st";

        else if (shotCount == 2)
            ordinal = "nd";

        else if (shotCount == 3)
            ordinal = "rd";

        _shotCountText.text = $"{shotCount}{ordinal}";
    }

    private void UpdateScoreText(int totalScore)
    {
        _scoreText.text = $"{totalScore}";
    }

    private void UpdateDistanceText(float distance)
    {
        _distanceText.text = IVUtil.GetDistanceUIText(distance, _player.isPutt, "N1", "N0", "N1");
    }

    private void SetName(string name)
    {
        gameObject.SetActive(true);
        _nameText.text = $"{name}";
    }

    private void SetColor(Color color)
    {
        _colorImage.color = color;
    }

    private void ToggleProfile(bool isOn)
    {
        _sequenceImage.gameObject.SetActive(isOn);
    }

    private void UpdateHoleOut(bool holeOut)
    {
        _holeOutText.gameObject.SetActive(holeOut);
        _distanceGroup.SetActive(!holeOut);
        _shotCountText.gameObject.SetActive(!holeOut);
        _holeOutScoreName.gameObject.SetActive(holeOut);
        _holeOutScoreValue.gameObject.SetActive(holeOut);
        _holeOutScoreValue.text = $"{_player.score}";

        // Positive scores get a plus sign, so 2 shows +2; zero and negatives show as they are.
        if (_player.score > 0)
            _holeOutScoreValue.text = $"+{_holeOutScoreValue.text}";

        // The score is relative to par; a score outside -4 to 5 leaves the previous name text.
        switch (_player.score)
        {
            case -4:
                _holeOutScoreName.text = "CONDOR";
                break;
            case -3:
                _holeOutScoreName.text = "ALBATROSS";
                break;
            case -2:
                _holeOutScoreName.text = "EAGLE";
                break;
            case -1:
                _holeOutScoreName.text = "BIRDIE";
                break;
            case 0:
                _holeOutScoreName.text = "PAR";
                break;
            case 1:
                _holeOutScoreName.text = "BOGEY";
                break;
            case 2:

                _holeOutScoreName.text = "DOUBLE BOGEY";
                break;
            case 3:

            // A score of 3 with 6 shots means a par 3, so it counts as double par.
            if (_player.shot == 6)
                    _holeOutScoreName.text = "DOUBLE PAR";
            else
                    _holeOutScoreName.text = "TRIPLE BOGEY";
                break;
            case 4:
                // Likewise, a score of 4 with 8 shots means a par 4.
                if (_player.shot == 8)
                    _holeOutScoreName.text = "DOUBLE PAR";
                else
                    _holeOutScoreName.text = "QUADRUPLE";
                break;
            case 5:
                _holeOutScoreName.text = "DOUBLE PAR";

                break;
        }
    }
}
