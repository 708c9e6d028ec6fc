/*
 * Draws a rotating marker over the ball on screen during a shot. Awake subscribes to landing,
 * game-data and UI events. Game data After_Shot 1 shows the marker and sets its turn speed from
 * side spin and spin axis, while After_Shot 2 or a landing mask of 0 to 8 hides it, and a player
 * change rebinds the ball. While active, LateUpdate maps the ball's viewport point onto the
 * canvas, turns the marker each frame and swaps its sprite by the ball controller's Visible flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IVAuraUI : MonoBehaviour
{
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private RectTransform _canvasRectTransform;

    [SerializeField] private Sprite _unvisibleSprite;

    private Image _image;
    private Sprite _originSprite;

    private GameObject _ball;
    private IVBallController _ballController;
    private Rigidbody _rb;
    private Coroutine onHitCoroutine;

    private float sideSpin;
    private float spinAxis;
    private float direction;
    private float speed;

    void Awake()
    {
        if (!_rectTransform) _rectTransform = GetComponent<RectTransform>();
        if (!_canvasRectTransform) _canvasRectTransform = GameObject.Find("Canvas").GetComponent<RectTransform>();
        if (!_image) _image = GetComponent<Image>();
        _originSprite = _image.sprite;

        // Subscribing here rather than in OnEnable keeps the handlers attached while the object is
        // inactive, so GameDataEvent can call Show on a hidden marker; OnDestroy removes all
        // three.
        IVUtil._ballLandedOnTargetEvent += BallLandingOnTargetEvent;
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameUI._gameUIDelegate += GameUIEvent;
    }

    void Start()
    {
        SetupBall(GameObject.FindGameObjectWithTag("Ball"));
        Hide();
    }

    void OnEnable()
    {
        // Deactivating the object stops the hit coroutine, which can leave the image disabled;
        // re-enabling it here restores the image.
        if (!_image.enabled) _image.enabled = true;
    }

    void OnDestroy()
    {
        IVUtil._ballLandedOnTargetEvent -= BallLandingOnTargetEvent;
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameUI._gameUIDelegate -= GameUIEvent;
    }

    void LateUpdate()
    {
        if (!gameObject.activeInHierarchy) return;
        if (Camera.main == null) return;
        if (_ball == null) return;

        // dir is -1 when the ball's velocity points against the camera's forward, reversing the
        // turn; with speed 300 and a 0.02 s frame the z rotation changes by 6 degrees.
        float dir = (Vector3.Dot(Camera.main.transform.forward, _rb.velocity) < 0) ? -1f : 1f;
        transform.Rotate(0f, 0f, speed * dir * Time.deltaTime);

        // Viewport x and y run from 0 to 1, so scaling by canvas size and subtracting half gives
        // an offset from the canvas center; on a 1920-wide canvas, x 0.75 gives 1440 - 960 = 480.
        Vector3 ballViewportPoint = Camera.main.WorldToViewportPoint(_ball.transform.position);
        Vector2 uiPos = new Vector2((ballViewportPoint.x * _canvasRectTransform.sizeDelta.x) - (_canvasRectTransform.sizeDelta.x * 0.5f),
                                    (ballViewportPoint.y * _canvasRectTransform.sizeDelta.y) - (_canvasRectTransform.sizeDelta.y * 0.5f));

        _rectTransform.anchoredPosition = uiPos;
        _image.sprite = _ballController.Visible ? _originSprite : _unvisibleSprite;
    }

    private void BallLandingOnTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        int land = IVFieldChecker.GetMaskFromRaycastHit(otherHitResult);

        // For masks 0 to 8, Hide deactivates the object first, so the activeInHierarchy check
        // below skips the blink.
        if (0 <= land && land <= 8)
        {
            Hide();
        }
        if (onHitCoroutine == null)
        {
            if(gameObject.activeInHierarchy && land != 10)
                StartCoroutine(OnHitCouroutine());
        }
    }

    /// <summary>
    /// Disables the image for half a second, then enables it again.
    /// </summary>
    private IEnumerator OnHitCouroutine()
    {
        _image.enabled = false;

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.5f);
        _image.enabled = true;
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if(key == IVGameData.GameDataEnum.After_Shot)
        {
            if ((int)value == 1)
            {
                Show();

                sideSpin = IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin);
                spinAxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);

                // The sign comes from the spin axis and the magnitude from side spin divided by 5:
                // side spin -1500 with spin axis 2 gives speed 300, and with axis -2 gives -300.
                direction = (spinAxis < 0) ? -1f : 1f;
                speed = Mathf.Abs(sideSpin) / 5f;
                speed *= direction;
            }
            else if((int)value == 2)
            {
                Hide();
            }
        }
    }


    private void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        if (key == IVGameUI.GameUIEnum.ChangePlayer)
        {
            IVPlayerInfoSO player = (IVPlayerInfoSO)value;
            SetupBall(player.ball);
        }
    }

    // ball의 rigidbody를 가져온다.
    public void SetupBall(GameObject ball)
    {
        // A null ball keeps the previous binding, so a player without a ball leaves the marker on
        // the last one.
        if (ball == null) return;

        _ball = ball;
        _rb = _ball.GetComponent<Rigidbody>();
        _ballController = _ball.GetComponent<IVBallController>();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
