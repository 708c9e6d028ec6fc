/*
 * Keeps a sprite marker floating above the hole's flag and draws a UI line from it to a
 * screen-space marker. Start waits for the loading scene to finish, then starts a coroutine that
 * runs each frame while a main camera exists. Each pass scales and places the sprite from the
 * latest hole distance, projects its top into the viewport, and stretches and rotates the
 * connection line toward the marker UI. Game data events update that distance and show or hide the
 * whole marker, restarting or stopping the coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Unity.Linq;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

public class IVHoleCupMarker2D : MonoBehaviour
{
    [SerializeField] Canvas _UICanvas;
    [SerializeField] RectTransform _holeCupMarkerUI;
    [SerializeField] GameObject ConnectionLine;
    [SerializeField] SpriteRenderer _greenRenderer;
    [SerializeField] GameObject Ball;
    [SerializeField] GameObject HoleCup;
    [SerializeField] GameObject FlagGroup; // GolfHoleCup > FlagGroup 

    SpriteRenderer _bodyRenderer;
    RectTransform _lineRectTransform;
    Coroutine _coroutine;
    IVGameSystem _gameSystem;
    float _bodyHeight;
    float _bodyWidth;
    MeshRenderer _stickRenderer;
    Vector3 _camToHole;
    Vector2 _nextConnectionLinePos;
    /// <summary>
    /// Holds the last Distance_To_Hole value, which drives the marker's scale every frame; it stays
    /// 0 until the first such event arrives.
    /// </summary>
    float distance;

    const float _moveDistance = 1f;
    const float _upDownDistance = 0.3f;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
    }

    async Task Start()
    {
        _bodyRenderer = GetComponent<SpriteRenderer>();
        _lineRectTransform = ConnectionLine.GetComponent<RectTransform>();
        // Picks the first descendant of FlagGroup named "stick"; the height of its bounds lifts
        // the marker above the flag. First throws if no such descendant exists.
        _stickRenderer = FlagGroup.Descendants().Where(g => g.name.Equals("stick")).First().GetComponent<MeshRenderer>();

        // Polls once per frame while the loading scene is active and progress has not passed 1,
        // and continues as soon as either condition fails.
        while (IVUtil._loadingProgressValue <= 1f && SceneManager.GetActiveScene().name == "LoadingScene")
        { 
            await Task.Yield();
        }

        _gameSystem = FindObjectOfType<IVGameSystem>();

        // Calls the parameterless wrapper below, which stores the handle so later events can stop
        // this loop.
        StartCoroutine();
    }

    #region IVGameData
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Distance_To_Hole:
                distance = (float)value;
                break;

            case IVGameData.GameDataEnum.HoleCupMaker:
                _holeCupMarkerUI.gameObject.SetActive((bool)value);
                ConnectionLine.SetActive((bool)value);
                gameObject.SetActive((bool)value);
                // Activation above comes first because a coroutine cannot start on an inactive
                // object. Stopping before starting keeps a single update loop running.
                if ((bool)value)
                {
                    StopCoroutine();
                    StartCoroutine();
                }
                else
                {
                    StopCoroutine();
                }
                break;
        }
    }
    #endregion

    IEnumerator CoUpdateMarkerUI()
    {
        // Passed by value, so ProcessBody overwrites only its own copy and this local stays zero.
        Vector3 viewportPos = Vector3.zero;
        RectTransform canvasRect = _UICanvas.GetComponent<RectTransform>();
        RectTransform connectionLine = ConnectionLine.GetComponent<RectTransform>();

        while (true)
        {
            if (Camera.main == null)
            {
                yield return null;
                continue;
            }

            ProcessBody(viewportPos, canvasRect, connectionLine);

            yield return null;
        }
    }

    void ProcessBody(Vector3 viewportPos, RectTransform canvasRect, RectTransform connectionLine)
    {
        var mainCam = Camera.main;

        // Height grows linearly with distance: 1.5 at 20 and 3 at 40. Width is held at 0.5 up to a
        // distance of 5, where the formula also gives 0.5, then grows to 3 at 30.
        _bodyHeight = distance * 1.5f / 20f;
        if (distance <= 5)
            _bodyWidth = 0.5f;
        else
            _bodyWidth = distance * 1.5f / 15f;
        transform.localScale = new Vector3(_bodyWidth, _bodyHeight, transform.localScale.z);
        // Places the sprite above the flag group's origin by the stick's height plus the body
        // height divided by 1.3.
        transform.position = new Vector3(FlagGroup.transform.position.x, FlagGroup.transform.position.y + _stickRenderer.bounds.size.y + _bodyHeight / 1.3f, FlagGroup.transform.position.z);
        
        var body = _bodyRenderer.bounds;
        var bodyPoint = body.max;
        // Projects a point just under the top of the sprite's bounds, at the sprite's own x and z.
        viewportPos = mainCam.WorldToViewportPoint(new Vector3(transform.position.x, bodyPoint.y - 0.01f, transform.position.z));

        #region 화면 밖에 마커가 있을때 ConnectionLine 위치 조정
        // When the marker is off the left or right edge, or behind the camera (negative z), the
        // line end is pinned just outside one side and keeps its last y. Overflow past the top or
        // bottom alone falls through to the else branch.
        if (viewportPos.x < 0 || viewportPos.x > 1 || viewportPos.z < 0)
        {
            _camToHole = transform.position - mainCam.transform.position;

            float connectionLinePosX;
            var crossProduct = Vector3.Cross(_camToHole, mainCam.transform.forward).y;

            if (crossProduct >= 0) // cam.forward 기준 오른쪽에 hole이 위치해있을 때
                connectionLinePosX = -0.1f;
            else // 왼쪽에 hole이 위치해있을 때
                connectionLinePosX = 1.1f;

            float curPosY = _nextConnectionLinePos.y;
            // -0.1 and 1.1 are viewport x values just beyond the edges. Subtracting half the width
            // converts them to centre-based canvas units; a width of 1920 gives -1152 or 1152.
            _nextConnectionLinePos = new Vector2(connectionLinePosX * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * .5f, curPosY);
        }
        else
        {
            // Maps viewport 0 to 1 onto canvas coordinates centred on zero, so viewport (0.5, 0.5)
            // becomes (0, 0).
            _nextConnectionLinePos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * .5f,
                                            viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * .5f);
        }
        connectionLine.anchoredPosition = _nextConnectionLinePos;
        #endregion

        // The line spans from its own anchor to the marker UI. Atan2 measures from the x axis, so
        // subtracting 90 aligns the line's local up axis with that gap.
        var diff = (Vector3)(_holeCupMarkerUI.anchoredPosition - connectionLine.anchoredPosition);
        _lineRectTransform.sizeDelta = new Vector2(_lineRectTransform.sizeDelta.x, diff.magnitude); // 선 길이
        var angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg; // 선 각도
        connectionLine.localRotation = Quaternion.Euler(0, 0, angle - 90);
        // Turns the sprite's forward axis toward the camera after it has been placed.
        transform.LookAt(mainCam.transform);
    }

    void SetPosOnGround()
    {
        var ray = new Ray(transform.position, Vector3.down);

        if (Physics.Raycast(ray, out RaycastHit hit, 20f) && hit.collider != null)
        {
            var greenSizeY = _greenRenderer.size.y / 2f;
            var distToPivot = _bodyRenderer.bounds.min.y - hit.point.y;

            transform.position = new Vector3(
                transform.position.x,
                transform.position.y - distToPivot + greenSizeY,
                transform.position.z);
        }
    }

    /// <summary>
    /// Always starts a new update loop and overwrites the stored handle, so callers stop the
    /// previous loop first.
    /// </summary>
    void StartCoroutine()
    {
        _coroutine = StartCoroutine(CoUpdateMarkerUI());
    }

    void StopCoroutine()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }

    void SetPositionFromHoleCup()
    {

    }

    #region TEST
    void Update()
    {
        if (IVConfig.TEST_MODE)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                transform.position = new Vector3(transform.position.x - _moveDistance, transform.position.y, transform.position.z);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                transform.position = new Vector3(transform.position.x + _moveDistance, transform.position.y, transform.position.z);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - _moveDistance);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + _moveDistance);
            }
            else if (Input.GetKeyDown(KeyCode.U)) // 상
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + _upDownDistance, transform.position.z);
            }
            else if (Input.GetKeyDown(KeyCode.N)) // 하
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - _upDownDistance, transform.position.z);
            }
        }
    }
    #endregion

    /// <summary>
    /// Removes the handler from the static delegate so events no longer reach this destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;

        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }
}
