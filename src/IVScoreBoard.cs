using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// End-of-game score board. GameEnd opens it with one row per player in the game: the nickname,
/// the score of each hole against par and the total. While it is open the game takes no shot;
/// closing it (its button, or Select/Menu on the remote) ends the game and returns to the main menu.
/// It starts closed.
/// </summary>
public class IVScoreBoard : MonoBehaviour
{
    [SerializeField] private IVPlayerInfoSO[] _players;
    [SerializeField] private TMP_Text[] _rows;
    [SerializeField] private Button _closeButton;

    private bool _opened = false;

    void Awake()
    {
        _closeButton.onClick.AddListener(Close);

        if (!_opened)
            gameObject.SetActive(false);
    }

    void OnEnable()
    {
        IVInputManager._EventDelegate += OnIMEventDelegate;
    }

    void OnDisable()
    {
        IVInputManager._EventDelegate -= OnIMEventDelegate;
    }

    public void GameEnd()
    {
        _opened = true;
        gameObject.SetActive(true);

        int row = 0;
        for (int i = 0; i < _players.Length && row < _rows.Length; i++)
        {
            IVPlayerInfoSO player = _players[i];
            if (player == null || !player.isPlaying)
                continue;

            string text = player.nickName;
            if (player.scoreArray != null)
            {
                for (int hole = 0; hole < player.scoreArray.Length; hole++)
                    text += "  " + ScoreText(player.scoreArray[hole]);
            }
            text += "  " + ScoreText(player.totalScore);

            _rows[row].gameObject.SetActive(true);
            _rows[row].text = text;
            row++;
        }
        for (; row < _rows.Length; row++)
            _rows[row].gameObject.SetActive(false);

        IVUtil.SetSelectedGameObject(_closeButton.gameObject);
    }

    public void Close()
    {
        if (!gameObject.activeSelf)
            return;

        IVSoundHelper.PlayMenuClick();
        gameObject.SetActive(false);
        IVUtil.GoToMainMenu();
    }

    // Score against par: "+1", "0", "-2".
    private static string ScoreText(int score)
    {
        return score.ToString("+0;-0;0");
    }

    void OnIMEventDelegate(IVInputManager.Event eventID, object param)
    {
        switch (eventID)
        {
            case IVInputManager.Event.Select:
                if ((int)param == 1)    // key up
                    return;
                Close();
                break;
            case IVInputManager.Event.Menu:
                Close();
                break;
        }
    }
}
