/*
 * Builds a golf-course minimap: the decoded course image is resampled into a rotated 256x512 strip
 * running from the ball toward the hole, and the ball markers, hole marker, aim or target lines
 * and OB/hazard outlines are placed over it. Work is driven by IVGameData and IVGameUI delegate
 * events. MinimapUI value 0 runs SetMinimap, 1 runs SetMinimapZoom, and 2 clears the lines and the
 * cached image data. Either setup coroutine stores _center, _angle and _dist. SetBallPos,
 * map_phy2img and every line-drawing coroutine read these fields, so a setup must run before any
 * line draw gives meaningful positions. Decoded image bytes are cached per view until a MinimapUI
 * value of 2 drops them.
 */
#define IV_DEBUG_ON

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LightBuzz.Jpeg;
using TMPro;
using Vectrosity;
using System.Threading;
using System.Linq;

/// <summary>
/// Subscribes to the static game-data and game-UI delegates for its whole lifetime, from Awake
/// until OnDestroy.
/// </summary>
public class IVMinimap : MonoBehaviour
{
    [SerializeField] private IVPlayerInfoSO[] _players;
    public IVGameSystem _ivGameSystem;
    public GameObject _parentUI;
    public Image _minimapImage;
    public GameObject _maskObj;
    private Texture2D _minimapTex;
    private Vector2 _ballPos;
    private Vector2 _holecupPos;
    public RectTransform _holeRect;
    public RectTransform[] _ballRect;
    public TMP_Text _windSpeed;
    public Image _windDirection;

    /// <summary>
    /// Output RGB24 buffer for the 256x512 minimap: 256*512*3 = 393,216 bytes, the exact size
    /// LoadRawTextureData needs for _minimapTex. It is reused by every setup and never cleared
    /// between them.
    /// </summary>
    byte[] _minimapdata = new byte[256 * 512 * 3];
    /// <summary>
    /// Backing list of _minimapLine. Vectrosity draws from this list, so adding points here and
    /// then calling Draw renders them.
    /// </summary>
    List<Vector2> _minimapLinePoint = new List<Vector2>();
    List<Vector2> _targetLinePoint = new List<Vector2>();
    List<Vector2> _holecupLinePoint = new List<Vector2>();    
    List<Vector2> _obLinePoint = new List<Vector2>();
    List<Vector2> _hazardLinePoint = new List<Vector2>();
    Vector2 _dir;
    float _angle;
    float _dist;
    Vector2 _center;

    Vector2 _spt;
    Vector2 _ept;

    /// <summary>
    /// Holds ball, target point and hole for TargetLineDraw, in that order. The entries are in
    /// world x/z until TargetLineDraw converts them in place to minimap pixel coordinates.
    /// </summary>
    Vector2[] _lineTemp = new Vector2[3];
    /// <summary>
    /// Size of the decoded source image. Make_FieldMap indexes it as a 2048x2048 RGB array of
    /// 12,582,912 bytes.
    /// </summary>
    int imgW = 2048;
    int imgH = 2048;
    /// <summary>
    /// Size of the resampled minimap in pixels. It matches the texture, the sprite rect and the
    /// ±128/256 centring offsets used throughout.
    /// </summary>
    int fieldW = 256;
    int fieldH = 512;
    /// <summary>
    /// UI offset applied to the distance label so it sits beside its point rather than on it.
    /// </summary>
    readonly Vector2 offset = new Vector2(50, -30);


    byte[] _minimapRawData;
    byte[] _minimapZoomData;
    byte[] _minimapHeightData;
    VectorLine _minimapLine;
    VectorLine _targetLine;
    VectorLine _holecupLine;
    VectorLine _obLine;
    VectorLine _hazardLine;
    VectorLine _testLine;
    [SerializeField] public Texture2D _lineTexture;
    /// <summary>
    /// OB and hazard lines from the last MinimapOBLineDraw. _vlist holds their point lists, one
    /// list per child of the pole object.
    /// </summary>
    List<VectorLine> _vline = new List<VectorLine>();
    List<List<Vector2>> _vlist = new List<List<Vector2>>();
    GameObject _poleObj;

    [SerializeField] public Texture2D _dotTex;

    public Button _hintBtn;
    public TextMeshProUGUI distanceIP;
    public TextMeshProUGUI distanceIP2Hole;
    public TextMeshProUGUI distanceIPHeight;
    public RectTransform distanceIPRect;
    public RectTransform distanceIP2HoleRect;
    public RectTransform distanceIPUpDown;


    /// <summary>
    /// Subscribing in Awake lets events arriving before Start reach the handlers. _minimapTex is
    /// only created in Start, so a setup must not run before then.
    /// </summary>
    private void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameUI._gameUIDelegate += GameUIEvent;
    }

    void Start()
    {        
        _minimapTex = new Texture2D(256, 512, TextureFormat.RGB24, false);        
    }


    /// <summary>
    /// Removes both handlers so the static delegates do not keep calling a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameUI._gameUIDelegate -= GameUIEvent;
    }

    /// <summary>
    /// World-space bounds of the source image, parsed from its asset name on each setup. phySX is
    /// the left edge, phySY the top (largest z) edge, and phyW/phyH the side length.
    /// </summary>
    float phyW, phyH;
    float phySX;
    float phySY;
    /// <summary>
    /// Index into the asset manager's name and textAsset arrays. It is shared by both setup
    /// coroutines and rewritten only when their decoded data is not cached.
    /// </summary>
    int filter = 0;
    int filter_height = 0;

    /// <summary>
    /// Normal-view setup. It decodes the base course image once and caches it, then frames a strip
    /// from ball to hole and resamples it into the texture. It then positions the markers and
    /// starts the line coroutines that match the remaining distance.
    /// </summary>
    IEnumerator SetMinimap()
    {
        if (_minimapRawData == null)
        {
            // Picks as the base image the first of names 0 and 1 that contains neither "_c" nor
            // "height", and falls back to index 2 if both do.
            if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[0].Contains("_c") == false &&
                SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[0].Contains("height") == false)
            {
                filter = 0;
            }
            else if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[1].Contains("_c") == false &&
            SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[1].Contains("height") == false)
            {
                filter = 1;
            }
            else
            {
                filter = 2;
            }
            // Encoded bytes of the chosen asset. The decode callback below replaces this captured
            // local with the decoded pixels.
            byte[] minimapBytes = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance.textAssets[filter].bytes;

            // Decoding runs on a worker thread, and the coroutine polls IsAlive once per frame so
            // the main thread keeps rendering. If the decoder's callback passes null, the field
            // gets the encoded bytes.
            System.Threading.Thread decodingThread = new System.Threading.Thread(() =>
            {
                // The callback assigns through the closure, so after the thread ends the local
                // holds either the decoded array or, on a null result, the original bytes.
                IVUtil.ImageDecode4KRGB(minimapBytes, (callback) => {
                    if (callback != null)
                    {
                        minimapBytes = callback;
                    }
                });
            });
            decodingThread.Start();
            while (decodingThread.IsAlive)
            {
                yield return null;
            }
            // Cached, so later normal-view setups skip decoding until MinimapUI value 2 clears it.
            _minimapRawData = minimapBytes;
        }

        // Underscore-separated fields 3, 4 and 5 of the asset name give the image's square bounds.
        // For example, fields 100, -200 and 500 give phyW = 1000, phySX = 100 - 500 = -400, phySY
        // = -200 + 500 = 300, and 2048/1000 = 2.048 source pixels per world unit.
        string[] s_name = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[filter].Split('_', System.StringSplitOptions.None);
        phyW = int.Parse(s_name[5]) * 2;
        phyH = int.Parse(s_name[5]) * 2;
        phySX = float.Parse(s_name[3]) - phyW / 2;
        phySY = float.Parse(s_name[4]) + phyW / 2;

        //////// draw background image        
        float ballPos_X = _ivGameSystem._currentPlayer.ball.transform.position.x;

        // Positions are flattened to 2D as (world x, world z). Vector2.y therefore means world z
        // throughout this class.
        Vector3 hole = _ivGameSystem._currentPlayer.newholePos;
        float holePos_X = _ivGameSystem._currentPlayer.newholePos.x;
        hole = _ivGameSystem._currentPlayer.newholePos;
        float holePos_Z = _ivGameSystem._currentPlayer.newholePos.z;
        _holecupPos = new Vector2(holePos_X, holePos_Z);

        float ballPos_holePos = _ivGameSystem._currentPlayer.ball.transform.position.z;
        _ballPos = new Vector2(ballPos_X, ballPos_holePos);

        // Atan2(-x, y) gives 0 degrees when the hole lies straight along +z and -90 when it lies
        // along +x. Rotating by -_angle later turns the ball-to-hole direction into the minimap's
        // up direction.
        _dir = (_holecupPos - _ballPos).normalized;

        _angle = Mathf.Atan2(-_dir.x, _dir.y) * Mathf.Rad2Deg;

        _dist = (_holecupPos - _ballPos).magnitude;
        // Extends the framed segment by 15% of the ball-hole distance behind the ball and past the
        // hole. A 100-unit shot becomes a 130-unit strip, so neither marker sits on the edge.
        _spt = _ballPos - _dir * _dist * 0.15f;
        _ept = _holecupPos + _dir * _dist * 0.15f;

        _dist = (_spt - _ept).magnitude;
        // Enforces a minimum strip length of 40 world units around the same midpoint. A 20-unit
        // putt extends to 26, is padded to 40, and ends 20 units either side of the centre.
        if (_dist < 40)
        {
            _dist = 40;
            _center = (_spt + _ept) / 2;
            _spt = _center - _dir * _dist * 0.5f;
            _ept = _center + _dir * _dist * 0.5f;
        }
        else
        {
            _center = (_spt + _ept) / 2;
        }

        // _dist is the strip's length and _dist/2 its width. Both map onto 256x512 pixels, giving
        // a uniform 512/_dist pixels per unit, or 3.94 for a 130-unit strip.
        Make_FieldMap(_minimapRawData, ref _minimapdata, _center.x, _center.y, _angle, _dist, fieldW, fieldH, imgW, imgH, phyW, phyH, phySX, phySY);

        // The texture is RGB24 and 256x512, so the buffer must be exactly 393,216 bytes or the
        // load throws.
        _minimapTex.LoadRawTextureData(_minimapdata);
        _minimapTex.Apply();
        _minimapImage.sprite = Sprite.Create(_minimapTex, new Rect(0f, 0f, 256f, 512f), new Vector2(0.5f, 0.5f));

        //////// end draw background image

        //////// draw ballPos, holePos        
        Vector2 ballImg = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _ballPos);
        // map_phy2img returns top-left-origin pixel coordinates, where the strip centre maps to
        // (128.5, 256.5).
        Vector2 holeImg = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);
        //        
        ballImg.x -= 128;
        // Converts to anchored UI coordinates around a centred pivot with y up. For example, pixel
        // (128.5, 59.6) becomes (0.5, 196.4), near the top of the map.
        ballImg.y = -ballImg.y + 256;
        holeImg.x -= 128;
        holeImg.y = -holeImg.y + 256;

        _holeRect.anchoredPosition = holeImg;

        // Player ball markers use the _center, _angle and _dist just computed, so this must follow
        // the framing above.
        SetBallPos();

        // StartCoroutine runs each coroutine synchronously up to its first yield. The OB outlines
        // and the chosen aim line are therefore built before this setup finishes.
        StartCoroutine(MinimapOBLineDraw());

        // Uses a short-shot line when the remaining yardage is within 10 of the club distance from
        // GetClubDistance(null). Otherwise it uses the split ball-target-hole display.
        if (_ivGameSystem._currentPlayer.yardage <= _ivGameSystem._currentPlayer.GetClubDistance(null) + 10)
        {
            _holecupPos = Vector2.zero;
            // _loadCubeTexture chooses between BallLineDraw, with its height readout, and
            // ShortLineDraw, which shows only a distance.
            if (_ivGameSystem._loadCubeTexture)
            {
                StartCoroutine(BallLineDraw());
            }
            else {
                StartCoroutine(ShortLineDraw());
            }
            if (distanceIP && distanceIP2Hole && _ivGameSystem._loadCubeTexture)
            {
                distanceIP.enabled = true;
                distanceIP2Hole.enabled = false;
            }
        }
        else
        {
            // Resetting the array makes _lineTemp[1] zero. TargetLineDraw then takes its first
            // target from the player's targetPos instead of recomputing it from the aim direction.
            _lineTemp = new Vector2[3];
            StartCoroutine(TargetLineDraw());

            if (distanceIP && distanceIP2Hole)
            {
                distanceIP.enabled = true;
                distanceIP2Hole.enabled = true;
            }
        }

        // Runs after the texture, sprite and line work above have been issued for this setup.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Zoom-view setup. It differs from SetMinimap in three ways: it blends the height image over a
    /// separate "_c" image, it frames the strip along the hole direction rotated by _localDir, and
    /// it places the hole marker at the true hole.
    /// </summary>
    IEnumerator SetMinimapZoom() {

        if (_minimapZoomData == null)
        {
            // The zoom image is the first of names 0 and 1 that contains "_c", falling back to
            // index 2.
            if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[0].Contains("_c") == true)
            {
                filter = 0;
            }
            else
            {
                if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[1].Contains("_c") == true)
                {
                    filter = 1;
                }
                else
                {
                    filter = 2;
                }
            }

            //height filter
            if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[0].Contains("height") == true)
            {
                filter_height = 0;
            }
            else
            {
                if (SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[1].Contains("height") == true)
                {
                    filter_height = 1;
                }
                else
                {
                    filter_height = 2;
                }
            }

            // The height image is found the same way by "height" into filter_height. The zoom
            // image bytes are read here and decoded on their own thread before the height image is
            // decoded.
            byte[] zoomData = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance.textAssets[filter].bytes;

            System.Threading.Thread decodingThread = new System.Threading.Thread(() =>
            {
                IVUtil.ImageDecode4KRGB(zoomData, (callback) => {
                    if (callback != null)
                    {
                        zoomData = callback;
                    }
                });
            });
            // The second decode starts only after this one has finished, so at most one decoding
            // thread runs at a time.
            decodingThread.Start();
            while (decodingThread.IsAlive)
            {
                yield return null;
            }

            //////////////////filter 에 따라 height image 도 갖고 오자 여기서////////////////////////////////
            byte[] heightData = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance.textAssets[filter_height].bytes;

            System.Threading.Thread decodingThread_height = new System.Threading.Thread(() =>
            {
                IVUtil.ImageDecode4KRGB_height(heightData, (callback) => {
                    if (callback != null)
                    {
                        heightData = callback;
                    }
                });
            });
            decodingThread_height.Start();
            while (decodingThread_height.IsAlive)
            {
                yield return null;
            }

            // Overlays the height image onto the zoom image where a weighted brightness 0.2R +
            // 0.7G + 0.1B reaches 25. A pixel of (0,40,0) scores 28 and is copied, while
            // (30,20,10) scores 21 and keeps the zoom colour. Indexing assumes zoomData is at
            // least as long as heightData.
            for (int i = 0; i < heightData.Length; i += 3)
            {
                if ( heightData[i] * 0.2f + heightData[i+1] * 0.7f + heightData[i+2] * 0.1f >= 25)
                {
                    zoomData[i] = heightData[i];
                    zoomData[i + 1] = heightData[i + 1];
                    zoomData[i + 2] = heightData[i + 2];
                }
            }
            // Both decoded buffers are cached together, so the merge runs once per cache lifetime.
            _minimapHeightData = heightData;
            _minimapZoomData = zoomData;
            ////////////////////////////////////////////////////////////////////////////////////
        }

        string[] s_name = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance._minimapName[filter].Split('_', System.StringSplitOptions.None);
        phyW = int.Parse(s_name[5]) * 2;
        phyH = int.Parse(s_name[5]) * 2;
        phySX = float.Parse(s_name[3]) - phyW / 2;
        phySY = float.Parse(s_name[4]) + phyW / 2;

        //////// draw background image        
        float ballPos_X = _ivGameSystem._currentPlayer.ball.transform.position.x;

        Vector3 hole = _ivGameSystem._currentPlayer.newholePos;
        float holePos_X = _ivGameSystem._currentPlayer.newholePos.x;
        hole = _ivGameSystem._currentPlayer.newholePos;
        float holePos_Z = _ivGameSystem._currentPlayer.newholePos.z;
        _holecupPos = new Vector2(holePos_X, holePos_Z);

        float ballPos_holePos = _ivGameSystem._currentPlayer.ball.transform.position.z;
        _ballPos = new Vector2(ballPos_X, ballPos_holePos);

        // adjust hole cup position
        Vector2 target_pos = _holecupPos - _ballPos;
        // Rotates the ball-to-hole vector by -_localDir degrees about the ball with a standard 2D
        // rotation. Rotation keeps its length, so only the strip's heading changes, and the 15%
        // margins and 40-unit minimum behave as in the normal view.
        float zoomAngle = -_ivGameSystem._localDir;
        Vector2 rotatePos;
        rotatePos.x = target_pos.x * Mathf.Cos(zoomAngle * Mathf.Deg2Rad) - target_pos.y * Mathf.Sin(zoomAngle * Mathf.Deg2Rad);
        rotatePos.y = target_pos.x * Mathf.Sin(zoomAngle * Mathf.Deg2Rad) + target_pos.y * Mathf.Cos(zoomAngle * Mathf.Deg2Rad);
        _holecupPos.x = rotatePos.x + _ballPos.x;
        _holecupPos.y = rotatePos.y + _ballPos.y;
        _dir = (_holecupPos - _ballPos).normalized;

        _angle = Mathf.Atan2(-_dir.x, _dir.y) * Mathf.Rad2Deg;

        _dist = (_holecupPos - _ballPos).magnitude;
        _spt = _ballPos - _dir * _dist * 0.15f;
        _ept = _holecupPos + _dir * _dist * 0.15f;

        _dist = (_spt - _ept).magnitude;
        if (_dist < 40)
        {
            _dist = 40;
            _center = (_spt + _ept) / 2;
            _spt = _center - _dir * _dist * 0.5f;
            _ept = _center + _dir * _dist * 0.5f;
        }
        else
        {
            _center = (_spt + _ept) / 2;
        }

        // Resamples the merged zoom data, not the base image, with the rotated framing.
        Make_FieldMap(_minimapZoomData, ref _minimapdata, _center.x, _center.y, _angle, _dist, fieldW, fieldH, imgW, imgH, phyW, phyH, phySX, phySY);

        _minimapTex.LoadRawTextureData(_minimapdata);
        _minimapTex.Apply();
        _minimapImage.sprite = Sprite.Create(_minimapTex, new Rect(0f, 0f, 256f, 512f), new Vector2(0.5f, 0.5f));

        //////// end draw background image


        //////// draw ballPos, holePos    
         _holecupPos.x = holePos_X;
        // Restores the real hole position after framing, so the hole marker shows where the hole
        // is rather than the rotated point.
        _holecupPos.y = holePos_Z;
        Vector2 ballImg = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _ballPos);
        Vector2 holeImg = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);
        //        
        ballImg.x -= 128;
        ballImg.y = -ballImg.y + 256;
        holeImg.x -= 128;
        holeImg.y = -holeImg.y + 256;

        _holeRect.anchoredPosition = holeImg;

        SetBallPos();

        StartCoroutine(MinimapOBLineDraw());

        // The zoom view's short-shot threshold is the wood3 club distance, with no extra margin.
        if (_ivGameSystem._currentPlayer.yardage <= _ivGameSystem._currentPlayer.GetClubDistance(IVClubData.ClubType.wood3))
        {
            _holecupPos = Vector2.zero;
            if (_ivGameSystem._loadCubeTexture)
            {
                StartCoroutine(BallLineDraw());
            }
            else
            {
                StartCoroutine(ShortLineDraw());
            }
        }
        else
        {
            _lineTemp = new Vector2[3];
            StartCoroutine(TargetLineDraw());
        }

        // Issued after the marker placement and line coroutine starts above.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }

    /// <summary>
    /// Draws the short-shot aim line from the ball along the aim direction. It labels the carry
    /// distance and the height change at its end, colouring the line red when that end is out of
    /// bounds.
    /// </summary>
    IEnumerator BallLineDraw()
    {
        if (_minimapLinePoint.Count != 0 && !_ivGameSystem._loadCubeTexture)
        {
            yield break;
        }


        // The target and dotted hole lines belong to the long-shot display, so they are removed
        // before this single line is shown.
        VectorLine.Destroy(ref _targetLine);
        VectorLine.Destroy(ref _holecupLine);

        if (_minimapLine == null)
        {
            // Created once and reused. The line holds _minimapLinePoint as its point list, so
            // clearing or filling that list changes what Draw renders.
            _minimapLine = new VectorLine("MinimapLine", _minimapLinePoint, 3f, LineType.Continuous, Joins.Weld);
            _minimapLine.points2.Clear();
            _minimapLine.SetMask(_maskObj.gameObject);
            _minimapLine.texture = _lineTexture;
            _minimapLine.rectTransform.localPosition = Vector3.zero;
            _minimapLine.rectTransform.anchoredPosition = Vector3.zero;
            _minimapLine.rectTransform.localRotation = Quaternion.identity;
            _minimapLine.rectTransform.localScale = Vector3.one;
        }

        // The ball is re-read from its transform, so the line starts at the ball's current
        // position even if it moved since setup.
        _ballPos = new Vector2(_ivGameSystem._currentPlayer.ball.transform.position.x, _ivGameSystem._currentPlayer.ball.transform.position.z);
        Vector2 _ball = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _ballPos);

        float linelen = 0f;
        _holecupPos = new Vector2(_ivGameSystem._currentPlayer.newholePos.x, _ivGameSystem._currentPlayer.newholePos.z);

        if (_holecupPos == Vector2.zero)
        {
            linelen = Vector2.Distance(_holecupPos, _ballPos);
        }
        else
        {
            // Line length is the remaining yardage capped at the club distance. The end point lies
            // _dir degrees from +z toward +x: with _dir = 90 and length 150, it is the ball plus
            // (150, 0).
            _minimapLinePoint.Clear();
            linelen = _ivGameSystem._currentPlayer.yardage;
            if (_ivGameSystem._currentPlayer.yardage > _ivGameSystem._currentPlayer.GetClubDistance())
             {
                linelen = _ivGameSystem._currentPlayer.GetClubDistance();
            }
            
            float linelen_X = Mathf.Sin(_ivGameSystem._dir * Mathf.Deg2Rad) * linelen;
            float linelen_Y = Mathf.Cos(_ivGameSystem._dir * Mathf.Deg2Rad) * linelen;
            Vector2 totlinepos = new Vector2(_ballPos.x + linelen_X, _ballPos.y + linelen_Y);
            _holecupPos = totlinepos;
        }

        // Shows the carry label and height readout and hides the to-hole label. The following
        // steps position them at the line's end.
        if (distanceIP && distanceIP2Hole)
        {
            distanceIP.enabled = true;            
            distanceIP2Hole.enabled = false;
            distanceIPRect.GetComponent<Image>().enabled = true;
            distanceIP2HoleRect.GetComponent<Image>().enabled = false;
            distanceIPHeight.enabled = true;
            distanceIPUpDown.GetComponent<Image>().enabled = true;

            Vector2 ballDistance = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);
            ballDistance.x -= 128;
            ballDistance.y = -ballDistance.y + 256;

            float yardage_y = _ivGameSystem._currentPlayer.ball.transform.position.y;
            // The height at the end point comes from a downward raycast onto the "Onemesh" layer,
            // plus the ball radius. The value on this line is used only when the ray hits nothing.
            float yardage_targetPos_y = _holecupPos.y;

            if (Physics.Raycast(new Vector3(_holecupPos.x, IVUtil.RayHeight, _holecupPos.y), Vector3.down, out RaycastHit hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                yardage_targetPos_y = hitInfo.point.y + IVUtil.IV_BALL_RADIUS;
            }
            float height2 = yardage_targetPos_y - yardage_y;

            // The label shows the capped line length, formatted by GetDistanceUIText with the
            // player's isPutt flag.
            distanceIP.text = $"{IVUtil.GetDistanceUIText(linelen, _ivGameSystem._currentPlayer.isPutt)}";
            
            // The label sits at the end point plus (50, -30), with x held within ±80 and y no
            // lower than -230 so it stays inside the map.
            distanceIPRect.anchoredPosition = new Vector2(Mathf.Clamp(ballDistance.x + offset.x, -80f, 80f), Mathf.Max(ballDistance.y + offset.y, -230));
            // The height text and arrow are only refreshed when the end point is in bounds.
            // Otherwise they keep their previous values.
            if (!IVFieldChecker.IsOB(new Vector3(_holecupPos.x, 100f, _holecupPos.y)))
            {
                distanceIPHeight.text = $"{IVUtil.GetDistanceUIText(Mathf.Abs(height2), _ivGameSystem._currentPlayer.isPutt)}";

                Color32 upDownColor = new Color32(255, 55, 55, 255);
                // Uphill or level (height2 ≥ 0) shows a red arrow flipped by a -1 y scale.
                // Downhill shows a blue arrow at normal scale.
                if (height2 >= 0)
                {
                    distanceIPUpDown.GetComponent<Image>().color = upDownColor;
                    distanceIPUpDown.localScale = new Vector3(distanceIPUpDown.transform.localScale.x, -1, distanceIPUpDown.transform.localScale.z);
                }
                else
                {
                    distanceIPUpDown.GetComponent<Image>().color = Color.blue;
                    distanceIPUpDown.localScale = new Vector3(distanceIPUpDown.transform.localScale.x, 1, distanceIPUpDown.transform.localScale.z);
                }
            }
        }
        
        Vector2 _holecup = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);


        _ball.x -= 128;
        // Together with the next steps this leaves x unchanged and turns y into 512 - y: a
        // bottom-left-origin 256x512 space for the line. Pixel y 59.6 becomes 452.4.
        _ball.y = -_ball.y + 256;

        _ball.x += 128;
        _ball.y += 256;

        _holecup.x -= 128;
        _holecup.y = -_holecup.y + 256;

        _holecup.x += 128;
        _holecup.y += 256;

        _minimapLinePoint.Add(_ball);
        _minimapLinePoint.Add(_holecup);

        // The IsOB probe is taken at height 100 above the line's end point.
        if (IVFieldChecker.IsOB(new Vector3(_holecupPos.x, 100f, _holecupPos.y)))
        {
            _minimapLine.color = Color.red;
        }
        else
        {
            _minimapLine.color = new Color32(255, 136, 0, 255);
        }

        // Draw runs at the end of the frame, after the points have been added and the line colour
        // set.
        yield return new WaitForEndOfFrame();
        _minimapLine.Draw();


    }

    /// <summary>
    /// Same line as BallLineDraw, but only the to-hole label is shown, carrying the line length. No
    /// height readout or arrow is updated.
    /// </summary>
    IEnumerator ShortLineDraw()
    {
        // Removes the long-shot lines, as in BallLineDraw, before the single aim line is used.
        VectorLine.Destroy(ref _targetLine);
        VectorLine.Destroy(ref _holecupLine);

        if (_minimapLine == null)
        {
            _minimapLine = new VectorLine("MinimapLine", _minimapLinePoint, 3f, LineType.Continuous, Joins.Weld);
            _minimapLine.points2.Clear();
            _minimapLine.SetMask(_maskObj.gameObject);
            _minimapLine.texture = _lineTexture;
            _minimapLine.rectTransform.localPosition = Vector3.zero;
            _minimapLine.rectTransform.anchoredPosition = Vector3.zero;
            _minimapLine.rectTransform.localRotation = Quaternion.identity;
            _minimapLine.rectTransform.localScale = Vector3.one;
        }

        _ballPos = new Vector2(_ivGameSystem._currentPlayer.ball.transform.position.x, _ivGameSystem._currentPlayer.ball.transform.position.z);
        Vector2 _ball = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _ballPos);

        float linelen = 0f;
        _holecupPos = new Vector2(_ivGameSystem._currentPlayer.newholePos.x, _ivGameSystem._currentPlayer.newholePos.z);

        if (_holecupPos == Vector2.zero)
        {
            linelen = Vector2.Distance(_holecupPos, _ballPos);
        }
        else
        {
            _minimapLinePoint.Clear();
            linelen = _ivGameSystem._currentPlayer.yardage;
            if (_ivGameSystem._currentPlayer.yardage > _ivGameSystem._currentPlayer.GetClubDistance())
            {
                linelen = _ivGameSystem._currentPlayer.GetClubDistance();
            }

            float linelen_X = Mathf.Sin(_ivGameSystem._dir * Mathf.Deg2Rad) * linelen;
            float linelen_Y = Mathf.Cos(_ivGameSystem._dir * Mathf.Deg2Rad) * linelen;
            Vector2 totlinepos = new Vector2(_ballPos.x + linelen_X, _ballPos.y + linelen_Y);
            _holecupPos = totlinepos;
        }

        // Hides the carry label, height readout and arrow, and shows the to-hole label instead.
        if (distanceIP && distanceIP2Hole)
        {
            distanceIP.enabled = false;            
            distanceIP2Hole.enabled = true;
            distanceIPRect.GetComponent<Image>().enabled = false;
            distanceIP2HoleRect.GetComponent<Image>().enabled = true;
            distanceIPHeight.enabled = false;
            distanceIPUpDown.GetComponent<Image>().enabled = false;

            Vector2 ballDistance = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);
            ballDistance.x -= 128;
            ballDistance.y = -ballDistance.y + 256;

            float yardage_y = _ivGameSystem._currentPlayer.ball.transform.position.y;
            float yardage_targetPos_y = _holecupPos.y;

            if (Physics.Raycast(new Vector3(_holecupPos.x, IVUtil.RayHeight, _holecupPos.y), Vector3.down, out RaycastHit hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                yardage_targetPos_y = hitInfo.point.y + IVUtil.IV_BALL_RADIUS;
            }

            distanceIP2Hole.text = $"{IVUtil.GetDistanceUIText(linelen, _ivGameSystem._currentPlayer.isPutt)}";

            // Unlike the carry label, this label's y is not shifted by the offset and is only
            // floored at -230.
            distanceIP2HoleRect.anchoredPosition = new Vector2(Mathf.Clamp(ballDistance.x + offset.x, -80f, 80f), Mathf.Max(ballDistance.y, -230));

        }

        Vector2 _holecup = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);


        _ball.x -= 128;
        _ball.y = -_ball.y + 256;

        _ball.x += 128;
        _ball.y += 256;

        _holecup.x -= 128;
        _holecup.y = -_holecup.y + 256;

        _holecup.x += 128;
        _holecup.y += 256;

        _minimapLinePoint.Add(_ball);
        _minimapLinePoint.Add(_holecup);

        if (IVFieldChecker.IsOB(new Vector3(_holecupPos.x, 100f, _holecupPos.y)))
        {
            _minimapLine.color = Color.red;
        }
        else
        {
            _minimapLine.color = new Color32(255, 136, 0, 255);
        }

        yield return new WaitForEndOfFrame();
        _minimapLine.Draw();


    }

    /// <summary>
    /// Long-shot display: a solid segment from the ball to the target point, plus a row of dots
    /// from the target back to the hole. Labels show the club distance and the target-to-hole
    /// distance, with a height readout at the target.
    /// </summary>
    IEnumerator TargetLineDraw()
    {
        // The single short-shot line is removed because this display replaces it.
        VectorLine.Destroy(ref _minimapLine);
        _targetLinePoint.Clear();
        _holecupLinePoint.Clear();
        // GetClubDistance() with no argument supplies both the target offset and the carry label
        // value.
        int distanceElement = _ivGameSystem._currentPlayer.GetClubDistance();

        if (_targetLine == null)
        {
            // Discrete lines treat each pair of points as a separate segment. With two points
            // added, this draws one ball-to-target segment.
            _targetLine = new VectorLine("TargetLine", _targetLinePoint, 2f, LineType.Discrete);
            _targetLine.points2.Clear();
            _targetLine.SetMask(_maskObj.gameObject);
            _targetLine.rectTransform.localPosition = Vector3.zero;
            _targetLine.rectTransform.anchoredPosition = Vector3.zero;
            _targetLine.rectTransform.localRotation = Quaternion.identity;
            _targetLine.rectTransform.localScale = Vector3.one;
            _targetLine.texture = _lineTexture;
        }

        if (_holecupLine == null)
        {
            // A Points line: each point becomes a 10-pixel dot drawn with _dotTex.
            _holecupLine = new VectorLine("HolecupLine", _holecupLinePoint, 10f, LineType.Points);
            _holecupLine.points2.Clear();
            _holecupLine.SetMask(_maskObj.gameObject);
            _holecupLine.texture = _dotTex;
            _holecupLine.rectTransform.localPosition = Vector3.zero;
            _holecupLine.rectTransform.anchoredPosition = Vector3.zero;
            _holecupLine.rectTransform.localRotation = Quaternion.identity;
            _holecupLine.rectTransform.localScale = Vector3.one;
        }

        _lineTemp[0] = new Vector2(_ivGameSystem._currentPlayer.ball.transform.position.x, _ivGameSystem._currentPlayer.ball.transform.position.z);

        // A zero entry is treated as "no target yet", so the player's targetPos is used. Otherwise
        // the target is recomputed from the ball and the current _dir at club distance, so aim
        // changes move it.
        if (_lineTemp[1] == Vector2.zero)
        {
            _lineTemp[1] = new Vector2(_ivGameSystem._currentPlayer.targetPos.x, _ivGameSystem._currentPlayer.targetPos.z);
        }
        else
        {
            float linelen_X = Mathf.Sin(_ivGameSystem._dir * Mathf.Deg2Rad) * distanceElement;
            float linelen_Y = Mathf.Cos(_ivGameSystem._dir * Mathf.Deg2Rad) * distanceElement;
            Vector2 totlinepos = new Vector2(_lineTemp[0].x + linelen_X, _lineTemp[0].y + linelen_Y);
            _lineTemp[1] = totlinepos;
        }

        if (distanceIP && distanceIP2Hole)
        {
            distanceIP.enabled = true;            
            distanceIP2Hole.enabled = true;
            distanceIPRect.GetComponent<Image>().enabled = true;
            distanceIP2HoleRect.GetComponent<Image>().enabled = true;
            distanceIPHeight.enabled = true;
            distanceIPUpDown.GetComponent<Image>().enabled = true;

            // The carry label goes at the target point and the to-hole label at the hole. Both are
            // converted to anchored coordinates.
            Vector2 ballDistance = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _lineTemp[1]);
            ballDistance.x -= 128;
            ballDistance.y = -ballDistance.y + 256;

            // Target-to-hole distance in world units. This is the value the to-hole label shows.
            float distance = Vector2.Distance(_lineTemp[1], _holecupPos);
            Vector2 holecupDistance = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _holecupPos);
            holecupDistance.x -= 128;
            holecupDistance.y = -holecupDistance.y + 256;

            float yardage_y = _ivGameSystem._currentPlayer.ball.transform.position.y;
            float yardage_targetPos_y = _ivGameSystem._currentPlayer.targetPos.y;

            // Target height is the "Onemesh" ground below the target plus the ball radius, falling
            // back to targetPos.y when the ray misses.
            if (Physics.Raycast(new Vector3(_lineTemp[1].x, 0, _lineTemp[1].y) + Vector3.up * IVUtil.RayHeight, Vector3.down, out RaycastHit hitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                yardage_targetPos_y = hitInfo.point.y + IVUtil.IV_BALL_RADIUS;
            }
            float height2 = yardage_targetPos_y - yardage_y;

            float yardage_y2 = _ivGameSystem._currentPlayer.newholePos.y;
            if (Physics.Raycast(_ivGameSystem._currentPlayer.newholePos + Vector3.up * IVUtil.RayHeight, Vector3.down, out RaycastHit holeHitInfo, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                yardage_y2 = holeHitInfo.point.y + IVUtil.IV_BALL_RADIUS;
            }

            float linelen = distanceElement;
            // linelen, the to-hole distance and the height are all passed in metres.

            distanceIP.text = $"{IVUtil.GetDistanceUIText(linelen, _ivGameSystem._currentPlayer.isPutt)}";
            distanceIP2Hole.text = $"{IVUtil.GetDistanceUIText(distance, _ivGameSystem._currentPlayer.isPutt)}";

            // The to-hole label is offset only in x and is not clamped, unlike the carry label.
            distanceIP2HoleRect.anchoredPosition = new Vector2(holecupDistance.x + offset.x, holecupDistance.y);
            distanceIPRect.anchoredPosition = new Vector2(Mathf.Clamp(ballDistance.x + offset.x, -80f, 80f), Mathf.Max(ballDistance.y + offset.y, -230));
            if (!IVFieldChecker.IsOB(new Vector3(_lineTemp[1].x, 100f, _lineTemp[1].y)))
            {
                distanceIPHeight.text = $"{IVUtil.GetDistanceUIText(Mathf.Abs(height2), _ivGameSystem._currentPlayer.isPutt)}";

                Color32 upDownColor = new Color32(255, 55, 55, 255);
                if (height2 >= 0)
                {
                    distanceIPUpDown.GetComponent<Image>().color = upDownColor;
                    distanceIPUpDown.localScale = new Vector3(distanceIPUpDown.transform.localScale.x, -1, distanceIPUpDown.transform.localScale.z);
                }
                else
                {
                    distanceIPUpDown.GetComponent<Image>().color = Color.blue;
                    distanceIPUpDown.localScale = new Vector3(distanceIPUpDown.transform.localScale.x, 1, distanceIPUpDown.transform.localScale.z);
                }
            }
        }

        // Line colour follows whether the target point is out of bounds: red if so, orange
        // otherwise.
        if (IVFieldChecker.IsOB(new Vector3(_lineTemp[1].x, 100f, _lineTemp[1].y)))
        {
            _targetLine.color = Color.red;
        }
        else
        {
            _targetLine.color = new Color32(255, 136, 0, 255);
        }

        

        // The hole end comes from _ivGameSystem._holecup_pos, not the player's newholePos.
        _lineTemp[2] = new Vector2(_ivGameSystem._holecup_pos.x, _ivGameSystem._holecup_pos.z);
        // Converts all three entries in place to bottom-left-origin minimap pixels, as for the
        // short line. After this, _lineTemp no longer holds world positions.
        for (int i = 0; i < _lineTemp.Length; i++)
        {
            _lineTemp[i] = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, _lineTemp[i]);

            _lineTemp[i].x -= 128;
            _lineTemp[i].y = -_lineTemp[i].y + 256;

            _lineTemp[i].x += 128;
            _lineTemp[i].y += 256;
        }


        _targetLinePoint.Add(_lineTemp[0]);
        _targetLinePoint.Add(_lineTemp[1]);

        // Dot spacing is 10 pixels along the target-to-hole segment. A 95-pixel gap truncates to
        // 9, giving 10 dots at 0, 10 … 90 pixels from the target.
        float dis = Vector2.Distance(_lineTemp[1], _lineTemp[2]);
        dis = (int)(dis / 10);

        Vector2 _linetemp = (_lineTemp[1] - _lineTemp[2]).normalized;

        for (int i = 0; i <= dis; ++i)
        {
            Vector2 holeCup = _lineTemp[1] - _linetemp * (i * 10);
            _holecupLinePoint.Add(holeCup);
        }


        // Both lines are drawn at the end of the frame, after their point lists have been filled.
        yield return new WaitForEndOfFrame();
        _targetLine.Draw();
        _holecupLine.Draw();
    }

    /// <summary>
    /// Rebuilds the OB and hazard outlines from the children of the object tagged "Pole_line". Each
    /// child is one polyline whose points are its own children's world x/z positions, mapped into
    /// minimap pixels.
    /// </summary>
    IEnumerator MinimapOBLineDraw()
    {
        // Destroys the previous lines' GameObjects so repeated setups do not stack outlines.
        if (_vline.Count >= 1)
        {
            for (int i = 0; i < _vline.Count; i++)
            {
                GameObject.Destroy(_vline[i].rectTransform.gameObject);
            }
        }
        _vline.Clear();
        _vlist.Clear();
        _vline = new List<VectorLine>();
        _vlist = new List<List<Vector2>>();

        // Without the tagged pole object it logs an error and draws no outlines.
        _poleObj = GameObject.FindGameObjectWithTag("Pole_line");
        if (_poleObj == null)
        {
            Debug.LogError($"::IVMinimap :: Not exist Pole obj !!!! ");
            yield break;
        }
        // Counts every child, so each line's name suffix matches its child's position under the
        // pole object.
        int lineCount = 1;
        foreach (Transform child in _poleObj.transform)
        {
            // Every child gets a point list. Only children whose names contain "OB" or "Hazard"
            // get a line, and hazard lines are red.
            _vlist.Add(new List<Vector2>());
            if (child.name.Contains("OB"))
            {
                _vline.Add(new VectorLine($"OBLine_{lineCount}", _vlist[_vlist.Count - 1], 2f, LineType.Continuous, Joins.Weld));
                _vline[_vline.Count - 1].SetMask(_maskObj.gameObject);
                _vline[_vline.Count - 1].texture = _lineTexture;
                _vline[_vline.Count - 1].rectTransform.localPosition = Vector3.zero;
                _vline[_vline.Count - 1].rectTransform.anchoredPosition = Vector3.zero;
                _vline[_vline.Count - 1].rectTransform.localRotation = Quaternion.identity;
                _vline[_vline.Count - 1].rectTransform.localScale = Vector3.one;
            }
            else if(child.name.Contains("Hazard"))
            {
                _vline.Add(new VectorLine($"HazardLine_{lineCount}", _vlist[_vlist.Count - 1], 2f, LineType.Continuous, Joins.Weld));
                _vline[_vline.Count - 1].SetMask(_maskObj.gameObject);
                _vline[_vline.Count - 1].texture = _lineTexture;
                _vline[_vline.Count - 1].rectTransform.localPosition = Vector3.zero;
                _vline[_vline.Count - 1].rectTransform.anchoredPosition = Vector3.zero;
                _vline[_vline.Count - 1].rectTransform.localRotation = Quaternion.identity;
                _vline[_vline.Count - 1].rectTransform.localScale = Vector3.one;
                _vline[_vline.Count - 1].color = Color.red;
            }

            foreach (Transform vectorsLine in child)
            {

                Vector2 pos = new Vector2(vectorsLine.position.x, vectorsLine.position.z);
                // Uses the same framing as the background, so the outlines line up with the
                // resampled image.
                pos = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, pos);
                pos.x -= 128;
                pos.y = -pos.y + 256;
                pos.x += 128;
                pos.y += 256;

                _vlist[_vlist.Count - 1].Add(pos);
            }


            // Draws the most recently added line once its points have been filled.
            _vline[_vline.Count - 1].Draw();
            lineCount++;
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Dispatches game-data events to the minimap. The line-drawing cases rely on the framing left
    /// by the last setup coroutine.
    /// </summary>
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.MinimapUI:
                // Value 2 empties every point list and redraws each existing line, so they render
                // nothing. It then drops both decoded caches, so the next setup decodes again.
                if ((int)value == 2)
                {
                    _obLinePoint.Clear();
                    _hazardLinePoint.Clear();
                    _targetLinePoint.Clear();
                    _holecupLinePoint.Clear();
                    _minimapLinePoint.Clear();


                    if (_hazardLine != null)
                    {
                        _hazardLine.Draw();
                    }

                    if (_obLine != null)
                    {
                        _obLine.Draw();
                    }
                    if (_targetLine != null)
                    {
                        _targetLine.Draw();
                    }

                    if (_holecupLine != null)
                    {
                        _holecupLine.Draw();
                    }

                    if(_minimapLine != null)
                    {
                        _minimapLine.Draw();
                    }

                    _minimapRawData = null;
                    _minimapZoomData = null;
                }
                else if ((int)value == 0) // map normalView
                {                     
                    StartCoroutine(SetMinimap());
                }
                else if ((int)value == 1) // map zoomView
                {
                    StartCoroutine(SetMinimapZoom());
                }
                break;
            case IVGameData.GameDataEnum.MinimapLineDraw:
                // Line redraws are skipped while the ball's field mask is blackout.
                if (_ivGameSystem._currentPlayer.ivShot.GetFieldMaskToIndex(_ivGameSystem._currentPlayer.ball.transform.position) !=
                    (int)IVMask.IV_Mask.blackout)
                {
                    // Value 0 redraws the short-shot line and value 1 the target line, without
                    // reframing the map.
                    if ((int)value == 0)
                    {
                        if (_ivGameSystem._loadCubeTexture)
                        {
                            StartCoroutine(BallLineDraw());
                        }
                        else
                        {
                            StartCoroutine(ShortLineDraw());
                        }
                    }
                    else if ((int)value == 1)
                    {
                        StartCoroutine(TargetLineDraw());
                    }
                }
                break;
            case IVGameData.GameDataEnum.Mqtt_Setup:
                // Shows the minimap only when the value is 1.
                _parentUI.SetActive(((int)value == 1) ? true : false);
                break;
            case IVGameData.GameDataEnum.After_Shot:
                _parentUI.SetActive(false);
                break;
            case IVGameData.GameDataEnum.Ingame:
                // Hides every ball marker, then colours and shows one per player by index.
                // _ballRect must be at least as long as _players.
                for (int i = 0; i < _ballRect.Length; i++)
                {
                    _ballRect[i].GetComponent<Image>().enabled = false;
                }
                for (int i = 0; i < _players.Length; i++)
                {
                    Image img = _ballRect[i].GetComponent<Image>();
                    img.color = _players[i].color;
                    img.enabled = _players[i].isPlaying;
                }
                break;
            case IVGameData.GameDataEnum.ChangeHole:
                // Shows each player's marker again on a new hole according to isPlaying.
                for (int i = 0; i < _players.Length; i++)
                {
                    _ballRect[i].GetComponent<Image>().enabled = _players[i].isPlaying;
                }
                break;
            case IVGameData.GameDataEnum.Shot:
            case IVGameData.GameDataEnum.Shot_Done:
            case IVGameData.GameDataEnum.Ball_Setup:
                break;
            case IVGameData.GameDataEnum.Mqtt_Club:
                break;
        }
    }

    /// <summary>
    /// Shows the wind speed and turns the wind arrow relative to the current aim. The z rotation is
    /// -90 - windDirection + _dir in degrees: wind 30 and aim 30 give -90.
    /// </summary>
    public void UpdateWindInfo()
    {
        var _speed = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);
        var _direction = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction);
        _windSpeed.text = $"{IVUtil.GetSpeedUIText(_speed)}";
        _windDirection.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, -90f - _direction + _ivGameSystem._dir);
    }

    /// <summary>
    /// Handles UI events per player index id, which selects that player's ball marker.
    /// </summary>
    void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        switch (key)
        {
            case IVGameUI.GameUIEnum.ChangePlayer:
                // Moving the marker to the last sibling makes it render above the other players'
                // markers.
                _ballRect[id].transform.SetAsLastSibling();
                break;
            case IVGameUI.GameUIEnum.HoleOut:
                // Hides the marker when the value is true, meaning that player has holed out.
                _ballRect[id].GetComponent<Image>().enabled = !((bool)value);
                break;
        }
    }

    /// <summary>
    /// Positions each playing player's marker from newballPos using the current framing. It only
    /// hides non-playing markers and never re-enables them; enabling is handled by the Ingame and
    /// ChangeHole events.
    /// </summary>
    private void SetBallPos()
    {
        for (int i = 0; i < _players.Length; i++)
        {
            if (!_players[i].isPlaying)
            {
                _ballRect[i].GetComponent<Image>().enabled = false;
                continue;
            }
            Vector2 ballPos = new Vector2(_players[i].newballPos.x, _players[i].newballPos.z);
            Vector2 _ball = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, ballPos);

            _ball.x -= 128;
            _ball.y = -_ball.y + 256;
            _ballRect[i].anchoredPosition = _ball;

        }
    }


    /// <summary>
    /// Maps a world (x, z) point to minimap pixels. It subtracts the centre, rotates by -angle
    /// degrees, scales by fw/bw and fh/bh, then shifts to a top-left origin with y pointing down.
    /// Callers pass bw = _dist/2 and bh = _dist, so both axes scale by 512/_dist.
    /// </summary>
    Vector2 map_phy2img(float cx, float cy, float angle, float bw, float bh, float fw, float fh, Vector2 phy)
    {
        phy.x -= cx;
        phy.y -= cy;
        Vector2 img = new Vector2();

        // The rotation by -angle turns the framed ball-to-hole direction into +y before the y
        // flip, which places the hole above the ball.
        float radian = -angle * Mathf.Deg2Rad;
        img.x = Mathf.Cos(radian) * phy.x - Mathf.Sin(radian) * phy.y;
        img.y = Mathf.Sin(radian) * phy.x + Mathf.Cos(radian) * phy.y;
        img.x *= fw * 1 / bw;
        img.y *= fh * 1 / bh;

        // The centre lands at (fw/2 + 0.5, fh/2 + 0.5), which is (128.5, 256.5) for the 256x512
        // field.
        img.x += fw / 2 + 0.5f;
        img.y = -img.y + fh / 2 + 0.5f;

        return img;
    }

    /// <summary>
    /// Inverse of map_phy2img without its 0.5 offset. It undoes the flip and scale, rotates back by
    /// +angle, and adds the centre.
    /// </summary>
    Vector2 map_img2phy(float cx, float cy, float angle, float bw, float bh, float fw, float fh, Vector2 img)
    {
        img.x -= fw / 2;
        img.y = -(img.y - fh / 2);
        img.x = img.x / fw * (bw / 1);
        img.y = img.y / fh * (bh / 1);

        Vector2 phy = new Vector2();
        // Unlike map_phy2img, angle is not converted from degrees here, so callers must pass
        // radians.
        float radian = -angle;
        phy.x = Mathf.Cos(radian) * img.x + Mathf.Sin(radian) * img.y;
        phy.y = -Mathf.Sin(radian) * img.x + Mathf.Cos(radian) * img.y;

        phy.x += cx;
        phy.y += cy;

        return phy;
    }

    // fw, fh : field width, height
    // pSize : physics width, height
    // pSX, pSY : physics width, height's left bottom base
    void Make_FieldMap(byte[] src, ref byte[] dst, float cx, float cy, float angle, float dist, int fW, int fH, int pW, int pH, float psizeW, float psizeH, float pSX, float pSY)
    {
        // Nearest-neighbour resampler. For each of the fW x fH output pixels it finds the world
        // point it covers and then the source pixel at that point, and copies that pixel's three
        // RGB bytes.
        Vector2 local_pos;
        Vector3 world_pos;

        // Output pixel (fW/2, fH/2) corresponds to the world point (cx, cy).
        float center_X = fW * 0.5f;
        float center_Y = fH * 0.5f;

        // The strip is dist/2 wide and dist long, so each pixel step covers dist/512 world units
        // on both axes for 256x512 output.
        float cX = dist * 0.5f;
        float cY = dist;

        float dX = cX / fW;
        float dY = cY / fH;

        // These rotate by +angle, the inverse of map_phy2img's rotation, so a pixel and the world
        // point it shows correspond both ways.
        float cosval = Mathf.Cos(-angle * Mathf.Deg2Rad);
        float sinval = Mathf.Sin(-angle * Mathf.Deg2Rad);

        int phyPos = 0;
        int isoPos = 0;
        for (int y = 0; y < fH; y++)
        {
            for (int x = 0; x < fW; x++)
            {
                // Output row 0 lies dist/2 behind the centre, on the ball side. Texture rows start
                // at the bottom, so the ball end appears low on the map.
                local_pos.x = (x - center_X) * dX;
                local_pos.y = (y - center_Y) * dY;

                world_pos.x = (cosval * local_pos.x + sinval * local_pos.y) + cx;
                world_pos.z = -sinval * local_pos.x + cosval * local_pos.y + cy;

                // make map
                world_pos.x = (world_pos.x) - pSX;
                // Offsets from the image's left and top edges. Scaling and negating z below turns
                // these into column and row indices counted down from the top.
                world_pos.z = (world_pos.z) - pSY;

                world_pos.x = world_pos.x * pW / psizeW;
                world_pos.z = world_pos.z * pH / psizeH;

                world_pos.z = -world_pos.z;
                // Rounds to the nearest source pixel.
                int tempX = (int)(world_pos.x + 0.5f);
                int tempZ = (int)(world_pos.z + 0.5f);

                // Output pixels that fall outside the source are skipped. They keep what an
                // earlier call wrote there, or zero on the first call.
                if (tempX < 0 || tempX >= pW || tempZ < 0 || tempZ >= pH)
                {
                    continue;
                }

                // Both buffers are row-major RGB24, three bytes per pixel.
                phyPos = (3 * tempZ * pW) + (3 * tempX);
                isoPos = (3 * y * fW) + (3 * x);

                dst[isoPos] = src[phyPos];
                dst[isoPos + 1] = src[phyPos + 1];
                dst[isoPos + 2] = src[phyPos + 2];
            }
        }
    }

    /// <summary>
    /// Draws the points of _mapCenterPointarr as one continuous line in the same minimap space as
    /// the other lines. Each element's x and y are used as world x/z.
    /// </summary>
    IEnumerator testCenterLine()
    {
        List<Vector2> _testPoint = new List<Vector2>();

        if (_testLine == null)
        {
            _testLine = new VectorLine("TestLine", _testPoint, 2f, LineType.Continuous, Joins.Weld);
            _testLine.SetMask(_maskObj.gameObject);
            _testLine.texture = _lineTexture;
            _testLine.rectTransform.localPosition = Vector3.zero;
            _testLine.rectTransform.anchoredPosition = Vector3.zero;
            _testLine.rectTransform.localRotation = Quaternion.identity;
            _testLine.rectTransform.localScale = Vector3.one;
        }
        // The point list is local and filled before the end-of-frame Draw, so the line shows this
        // call's points.
        for (int i = 0; i < _ivGameSystem._mapCenterPointarr.Length; i++)
        {
            Vector2 pos = new Vector2(_ivGameSystem._mapCenterPointarr[i].x, _ivGameSystem._mapCenterPointarr[i].y);
            pos = map_phy2img(_center.x, _center.y, _angle, _dist / 2, _dist, fieldW, fieldH, pos);
            pos.x -= 128;
            pos.y = -pos.y + 256;
            pos.x += 128;
            pos.y += 256;

            _testPoint.Add(pos);
        }
        yield return new WaitForEndOfFrame();
        _testLine.Draw();
    }

    /// <summary>
    /// Drops the reference so the next testCenterLine creates a new line. The old line object is
    /// not destroyed.
    /// </summary>
    private void test()
    {
        _testLine = null;
    }
}
