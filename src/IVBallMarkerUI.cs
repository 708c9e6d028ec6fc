using UnityEngine;
using UnityEngine.UI;
using TMPro;

#if IV_DEBUG_ON

public class IVBallMarkerUI : MonoBehaviour
{
    [SerializeField] private IVPlayerInfoSO _player;
    [Space]
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private TMP_Text _nameText;
    [SerializeField] private Image _colorImage;
    [SerializeField] private RectTransform _canvasRect;
    

    private bool show;
    void Awake()
    {
        if (!_rectTransform) _rectTransform = GetComponent<RectTransform>();
        if (!_nameText) _nameText = GetComponentInChildren<TMP_Text>();
        if (!_colorImage) _colorImage = GetComponentInChildren<Image>();
        if (!_canvasRect) _canvasRect = FindObjectOfType<Canvas>().GetComponent<RectTransform>();

        IVGameData._gameDataDelegate += GameDataEvent;
    }

    void Start()
    {
        if (_player == null) return;

        _nameText.text = _player.nickName;
        _colorImage.color = _player.color;

        Hide();
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.Approve_Panal)
        {
            if (!_player.isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }

    void LateUpdate()
    {
        if (!_player || !_player.ball) return;
        if (!_player.ball.activeSelf) 
        {
            Hide();
            return;
        }
        if (Camera.main == null) return;

        bool visble = _player.ivShot.HasBallStopped() && IsInCamView(_player.ball.transform.position);
        if (visble)
        {
            if (!show) Show();

            Vector3 ballPos = Camera.main.WorldToViewportPoint(_player.ball.transform.position);

            Vector2 uiPos = new Vector2((ballPos.x * _canvasRect.sizeDelta.x) - (_canvasRect.sizeDelta.x * 0.5f),
                                (ballPos.y * _canvasRect.sizeDelta.y) - (_canvasRect.sizeDelta.y * 0.5f) + 40);

            _rectTransform.anchoredPosition = uiPos;
        }
        else
        {
            if (show) Hide();
        }
    }

    /// <summary>
    /// CameraView 내에 대상 포인트가 들어오는지 확인합니다.
    /// </summary>
    /// <param name="pos"> 대상 포인트 </param>
    /// <returns> CameraView 범위 내에 들어오면 true, 아니면 false 반환</returns>
    private bool IsInCamView(Vector3 pos)
    {
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(pos);
        return screenPoint.z> 0;
    }

    private void Show()
    {
        _nameText.enabled = true;
        _colorImage.enabled = true;


        show = true;
    }

    private void Hide()
    {
        _nameText.enabled = false;
        _colorImage.enabled = false;

        show = false;
    }
}
#endif
