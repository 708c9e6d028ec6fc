/*
 * Shows a UI label at the point where a straight line from the ball toward the target first
 * reaches green, along with the distance to that point. Set steps outward from the ball one unit
 * at a time, then refines the result within the last unit in 0.1 steps. The hit point and distance
 * are kept in fields, and Draw projects them through the shot camera onto the canvas. The label is
 * hidden when the ball already lies on green or apron, when the target is farther than 80, when no
 * green is found, and after each shot.
 */
using UnityEngine;
using UnityEngine.UI;

public class IVGreenEdgeInfo : MonoBehaviour
{
    [SerializeField] private Camera _shotCam;
    [SerializeField] private RectTransform _canvas;
    [Space, SerializeField] private RectTransform _rectTransform;
    
    [SerializeField] private Image _lineImage, _distanceTextBG;
    [SerializeField] private TMPro.TMP_Text _distanceText;

    private RaycastHit _hit;
    private Vector3 _point;
    private float _distance;
    /// <summary>
    /// Shifts the placed label 32 units left and 32 units down from the projected point.
    /// </summary>
    private Vector2 _offset = new Vector2(-32, -32);

    void Awake()
    {
        if (_rectTransform == null)
            _rectTransform = GetComponent<RectTransform>();

        IVGameData._gameDataDelegate += GameDataEvent;
    }
    
    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    #region IVGameData
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.After_Shot)
        {
            Hide();
        }   
    }
    #endregion

    public void Set(Vector3 ballPos, Vector3 targetPos, int localDir)
    {
        if (IVFieldChecker.GetFieldMask(ballPos) == (int)IVFieldChecker.MaskType.MT_GREEN ||
        IVFieldChecker.GetFieldMask(ballPos) == (int)IVFieldChecker.MaskType.MT_APRON)
        {
            Hide();
            return;
        }

        var ballPos2D = new Vector3(targetPos.x, 0, targetPos.z) - new Vector3(ballPos.x, 0, ballPos.z);
        var direction = ballPos2D.normalized;
        // localDir rotates the flat ball-to-target direction about the vertical axis by that many
        // degrees, so the probe line can differ from the target line.
        var rotation = Quaternion.Euler(0, localDir, 0);

        var dir = rotation * direction;
        var d2 = IVUtil.Get2DDistance(ballPos, targetPos);
        var i = 1f;

        if (d2 > 80)
        {
            Hide();
            return;
        }

        #region calculate distance to green
        // Probes up to 30 units past the target distance. For d2 = 50, i runs from 1 to 80, and if
        // no green is found the loop exits with i at 81.
        for (; i <= d2 + 30; i++)
        {
            if (IVFieldChecker.GetFieldMask(ballPos + dir * i, out _hit) == (int)IVFieldChecker.MaskType.MT_GREEN)
            {
                _distance = i;
                _point = _hit.point;
                break;
            }
        }

        // A first green beyond the target also counts as no green: with d2 = 50, a hit at i = 55
        // is rejected here.
        if (i > d2)
        {
            Debug.Log("There is no Green");
            Hide();
            return;
        }
        
        // Rescans the unit before the hit. Because step i already matched, the result is no
        // greater than i; green starting near 12.3 gives a value within 0.1 of that instead of 13.
        for (float j = i - 1f; j <= i; j += 0.1f) // Find more precisely distance
        {
            if (IVFieldChecker.GetFieldMask(ballPos + dir * j, out _hit) == (int)IVFieldChecker.MaskType.MT_GREEN)
            {
                _distance = j;
                _point = _hit.point;
                break;
            }
        }
        #endregion

        Draw();
    }

    void Draw()
    {
        _lineImage.gameObject.SetActive(true);
        _distanceTextBG.gameObject.SetActive(true);

        var viewPortPoint = _shotCam.WorldToViewportPoint(_point);

        // Viewport coordinates run from 0 to 1 starting at the bottom-left. Scaling them by the
        // canvas size gives an offset from that corner, which matches anchoredPosition only when
        // the label is anchored at the canvas's bottom-left.
        var x = viewPortPoint.x * _canvas.rect.width;
        var y = viewPortPoint.y * _canvas.rect.height;
        _rectTransform.anchoredPosition = new Vector2(x, y) + _offset;

        _distanceText.text = IVUtil.GetDistanceUIText(_distance);
    }

    /// <summary>
    /// Turns off the line and the text background; the distance text object itself is not toggled
    /// here.
    /// </summary>
    public void Hide()
    {
         _lineImage.gameObject.SetActive(false);
         _distanceTextBG.gameObject.SetActive(false);
    }
}
