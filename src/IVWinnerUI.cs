/*
 * Shows the winners screen: Start hides the title text, the shine effect and all frames, and
 * ShowWinnerUI plays a victory sound, shows the title and fills one frame per winner in order.
 */
using UnityEngine;

public class IVWinnerUI : MonoBehaviour
{
    [SerializeField] private GameObject _winnerText;
    [SerializeField] private GameObject _sunShineEffect;

    [SerializeField] private IVWinnerFrame[] _frames;

    [SerializeField] private Canvas _canvas;

    private void Awake()
    {
        // Only a null array triggers a scene-wide search for frames.
        if (_frames == null)
            _frames = FindObjectsOfType<IVWinnerFrame>();

        if (!_canvas)
        {
            _canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        }

    }
    private void Start()
    {
        HideWinnerUI();
    }

    public void ShowWinnerUI(IVPlayerInfoSO[] winners)
    {
        IVSoundHelper.PlayFanfareVictory();

        _winnerText.gameObject.SetActive(true);
        // winners[i] goes into _frames[i], so there must be no more winners than frames; frames
        // beyond the winner count stay hidden from Start.
        for (int i = 0; i < winners.Length; i++)
        {
            _frames[i].gameObject.SetActive(true);
            _frames[i].SetPlayerInfo(winners[i].nickName, winners[i].totalScore, winners[i].profile, winners[i].color);
        }
    }

    public void HideWinnerUI()
    {
        _winnerText.gameObject.SetActive(false);
        _sunShineEffect.gameObject.SetActive(false);
        for (int i = 0; i < _frames.Length; i++)
            _frames[i].gameObject.SetActive(false);
    }
}
