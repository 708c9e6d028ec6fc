/*
 * Gathers static helpers for the golf simulator: course data, streaming of 360-degree frames, UI
 * and server selection. GetServer360CamRotateTexture first shows the frame already queued in
 * IVDeque for one side. It then downloads the next frame for that side, offset by 30 degrees,
 * splits it into color, alpha, water and depth parts, decodes the color on a worker thread and
 * queues everything back into IVDeque. CSVread loads the golf_course table and the thumbnail atlas
 * through Addressables into the shared course dictionaries and m_AtlasPool. SelectServer times
 * three regional endpoints and stores the fastest region's CDN root in IVConfig.
 */
#define IV_DEBUG_ON

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using Newtonsoft.Json;
using VELSALIO;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using static IVGameData;
using UnityEngine.Networking;
using VELSALIO.Model;
using UnityEngine.U2D;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using LightBuzz.Jpeg;
using BestHTTP;

public sealed partial class IVUtil {
    /// <summary>
    /// Color32 channels are bytes from 0 to 255, and every color here is fully opaque except
    /// IV_COLOR_NULL and the WHITE_NN and overlay variants.
    /// </summary>
    public static readonly Color32 IV_COLOR_WHITE = new Color32(0xF6, 0xF8, 0xF9, 255);
    public static readonly Color32 IV_COLOR_GRAY2 = new Color32(0xAF, 0xBC, 0xC5, 255);
    public static readonly Color32 IV_COLOR_NAVY = new Color32(0x24, 0x38, 0x41, 255);
    public static readonly Color32 IV_COLOR_DARK_NAVY = new Color32(0x0D, 0x1E, 0x32, 255);
    public static readonly Color32 IV_COLOR_YELLO = new Color32(0xFF, 0xBA, 0, 255);
    public static readonly Color32 IV_COLOR_ORANGE = new Color32(0xFF, 0x72, 0, 255);
    public static readonly Color32 IV_COLOR_BLUE = new Color32(0, 0x84, 0xFF, 255);
    public static readonly Color32 IV_COLOR_PURPLE = new Color32(0xA3, 0x52, 0xFF, 255);
    public static readonly Color32 IV_COLOR_NULL = new Color32(0, 0, 0, 0);
    /// <summary>
    /// The WHITE_NN variants differ only in alpha, as a percentage of 255: 0x1A is 26, about 10%,
    /// 0x33 is 51 (20%), 0x66 is 102 (40%), 0x99 is 153 (60%) and 0xCC is 204 (80%).
    /// </summary>
    public static readonly Color32 IV_COLOR_WHITE_10 = new Color32(0xFF, 0xFF, 0xFF, 0x1A);
    public static readonly Color32 IV_COLOR_WHITE_20 = new Color32(0xFF, 0xFF, 0xFF, 0x33);
    public static readonly Color32 IV_COLOR_WHITE_40 = new Color32(0xFF, 0xFF, 0xFF, 0x66);
    public static readonly Color32 IV_COLOR_WHITE_60 = new Color32(0xFF, 0xFF, 0xFF, 0x99);
    public static readonly Color32 IV_COLOR_WHITE_80 = new Color32(0xFF, 0xFF, 0xFF, 0xCC);
    public static readonly Color32 IV_COLOR_WHITE_100 = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
    public static readonly Color32 IV_COLOR_ACCENT_RED = new Color32(255, 144, 0, 255);
    public static readonly Color32 IV_COLOR_ACCENT_GREEN = new Color32(0xC0, 0xE9, 0xCB, 255);
    public static readonly Color32 IV_COLOR_LIGHT_GREEN = new Color32(0xB1, 0xCC, 0x85, 255);
    public static readonly Color32 IV_COLOR_GREEN = new Color32(0x25, 0x58, 0x3F, 255);
    public static readonly Color32 IV_COLOR_DARK_GREEN = new Color32(0x07, 0x3F, 0x1D, 255);
    public static readonly Color32 IV_COLOR_UPDATE = new Color32(0x51, 0xCC, 0x2A, 255);
    public static readonly Color32 IV_COLOR_NOTICE = new Color32(0xF3, 0xBC, 0x11, 255);
    public static readonly Color32 IV_COLOR_DARK_GREEN_OVERLAY_BG = new Color32(0x07, 0x3F, 0x1D, 217);

    private static Stack<GameObject> PopupList = new Stack<GameObject>();

    /// <summary>
    /// Caches loaded sprite atlases by address key, so a later CSVread finds
    /// "GolfCourseThumbnailAtlas" here and skips reloading it.
    /// </summary>
    private static Dictionary<string, SpriteAtlas> m_AtlasPool = new Dictionary<string, SpriteAtlas>();

    public static JpegDecoder IV_DECODER_RGB = new JpegDecoder();
    public static JpegDecoder IV_DECODER4K_RGB = new JpegDecoder();
    public static JpegDecoder IV_DECODER4K_GRAY = new JpegDecoder();
    public static JpegDecoder IV_DECODER_HEIGHT = new JpegDecoder();
    public static UnityEngine.Object IV_LOCK_OBJECT = new UnityEngine.Object();

    public static readonly float IV_BALL_RADIUS = 0.02315f;

    private static byte[] rawdata360 = new byte[0x800000];
    private static byte[][] rawdataCube = new byte[6][];

    /// <summary>
    /// Defaults to MoveToLandingSceneSetup; GoToMainMenu calls whatever delegate is assigned here.
    /// </summary>
    public static IVMoveToLandingPage IVMoveToLandingPageDelegate = MoveToLandingSceneSetup;

    public static bool _saveFrameNDepth = false;

    private static GameObject _waitingPopup = null;

    public static List<String> aspectRatioTexts = null;
    public static List<float> ratioX = null;

    public static string _fileName = "dranofen_golfcourse_";
    public static string _golf_course_ver = "1.0.0";

    /// <summary>
    /// Keyed by "cnum_anum_gcnum" as built in CSVread, so a repeated key in the table makes
    /// Dictionary.Add throw inside the load callback.
    /// </summary>
    public static Dictionary<string, GolfCourseInfo> _golfcourse_dic = new Dictionary<string, GolfCourseInfo>();
    /// <summary>
    /// Keyed by table row index minus one for the header, so the first data row is 0; rows skipped
    /// for having too few columns leave gaps in the numbering.
    /// </summary>
    public static Dictionary<int, GolfCourseInfo> _golfcourse_dic_numbering = new Dictionary<int, GolfCourseInfo>();

    public static int _courselistNum1 = 0;
    public static int _courselistNum2 = 1;

    private static float _rayHeight = 0;

    public static Vector3 _multiHolePos = Vector3.one * 100f;
    public static bool _waitHoleposEnd = false;
    public static Vector3[] _multiBallPos = new Vector3[4];
    public static bool _waitBallposEnd = false;

    /// <summary>
    /// Defaults to BallLandedOnTargetEvent, which only logs.
    /// </summary>
    public static BallLandedOnTargetDelegate _ballLandedOnTargetEvent = BallLandedOnTargetEvent;

    /// <summary>
    /// Coroutine; the caller must run it with StartCoroutine, and mainTex, waterTex and depthTex
    /// must match the size and format of the frames held in IVDeque, or LoadRawTextureData fails.
    /// </summary>
    public static IEnumerator GetServer360CamRotateTexture(bool rightRotate, Vector3 ballPos, int holeNum, int dir, float rotY, Camera camera, Renderer renderer, Texture2D mainTex, Texture2D alphaTex, Texture2D waterTex, Texture2D depthTex)
    {
        // The frame already waiting at the matching end of the deque is shown first, so the view
        // updates at once while the next frame downloads below.
        if(rightRotate)
        {
            mainTex.LoadRawTextureData(IVDeque.GetRearColor());
            mainTex.Apply();
            renderer.material.SetTexture("_MainTex", mainTex);

            waterTex.LoadRawTextureData(IVDeque.GetRearWater());
            waterTex.Apply();
            renderer.material.SetTexture("_WaterMaskTex", waterTex);

            depthTex.LoadRawTextureData(IVDeque.GetRearDepth());
            depthTex.Apply();
            renderer.material.SetTexture("_DepthTexture", depthTex);
        }
        else
        {
            mainTex.LoadRawTextureData(IVDeque.GetFrontColor());
            mainTex.Apply();
            renderer.material.SetTexture("_MainTex", mainTex);

            waterTex.LoadRawTextureData(IVDeque.GetFrontWater());
            waterTex.Apply();
            renderer.material.SetTexture("_WaterMaskTex", waterTex);

            depthTex.LoadRawTextureData(IVDeque.GetFrontDepth());
            depthTex.Apply();
            renderer.material.SetTexture("_DepthTexture", depthTex);
        }

        byte[] data = null;
        byte[] adata = null;
        byte[] wdata = null;
        byte[] ddata = null;

        bool req_state = false;
        bool req_done = false;

        // Integer division drops the last digit, so the direction snaps to a multiple of 10 before
        // the 30-degree step. Right: dir 47 gives (53/10)*10 = 50, plus 30 = 80; dir 355 gives 360
        // + 30 = 390, wrapped below to 30. Left: dir 47 gives 40 - 30 = 10; dir 15 gives 10 - 30 =
        // -20, wrapped to 340.
        int convertedRotValue = 0;
        if(rightRotate)
        {
            convertedRotValue = ((dir + 6) / 10 * 10) + 30;
        }
        else
        {
            convertedRotValue = (dir / 10 * 10) - 30;
        }
        

        // A single wrap each way keeps the value in 0 to 359, which is enough for the range the
        // two formulas above produce from dir 0 to 359.
        if (convertedRotValue < 0)
        {
            convertedRotValue = 360 + convertedRotValue;
        }
        if (convertedRotValue > 359)
        {
            convertedRotValue = convertedRotValue - 360;
        }

        string path = "";
        Vector3 basePos = new Vector3();
        // FindSpot fills basePos by reference; basePos then goes to the shader together with rotY.
        string cdn_path = IVSingleton<IVSpotFinder>.Instance.FindSpot(ballPos, holeNum + 1, false, ref basePos);
        // The file name is the snapped angle plus "_m.jpg", for example "80_m.jpg" under the
        // spot's CDN path.
        path = cdn_path + convertedRotValue + "_m.jpg";
        path = CleanURL(path);

        Debug.Log(" path : " + path);
        // Shader globals are set before the download starts, so the material renders against this
        // ball and base position while the frame is fetched.
        UpdateBaseMatrixToShader(camera);

        Vector4 ballPosition = new Vector4(ballPos.x, ballPos.y, ballPos.z, 1f);
        Shader.SetGlobalVector("_IVBallPos", ballPosition);

        Vector4 basePosNRotY = new Vector4(basePos.x, basePos.y, basePos.z, rotY);
        Shader.SetGlobalVector("_IVBasePosNRotY", basePosNRotY);

        camera.transform.parent.position = ballPos;

        // Runs on completion whatever the outcome; req_done releases the wait loop below, while
        // req_state stays true only if every check passes.
        var request = new BestHTTP.HTTPRequest(new Uri(path), (req, resp) =>
        {
            req_done = true;
            if(req.State == BestHTTP.HTTPRequestStates.Finished)
            {
                data = resp.Data;

                // The response ends with a 16-byte trailer of four little-endian Int32 sizes for
                // the color, alpha, water and depth sections, which lie back to back from offset 0
                // in that order.
                if (data == null || data.Length < 16)
                {
                    // Returning here leaves req_state false, so the coroutine ends after the
                    // waiting loop below without inserting a frame; the same holds for every early
                    // return in this callback.
                    return;
                }

                int csize = BitConverter.ToInt32(data, data.Length - 16);
                int asize = BitConverter.ToInt32(data, data.Length - 12);
                int wsize = BitConverter.ToInt32(data, data.Length - 8);
                int dsize = BitConverter.ToInt32(data, data.Length - 4);

                // Rejects negative sizes and sections that would run past the buffer. The sum is
                // taken as long so four large ints cannot wrap around to a small value.
                if (csize < 0 || asize < 0 || wsize < 0 || dsize < 0
                    || (long)csize + asize + wsize + dsize > data.Length)
                {
                    return;
                }

                // Alpha starts right after the color section; the color bytes are not copied out,
                // since the whole buffer goes to the decoder later.
                adata = new byte[asize];
                Array.Copy(data, csize, adata, 0, asize);

                // A zero water size leaves wdata null, and that null is what gets queued for this
                // frame.
                if(wsize != 0)
                {
                    wdata = new byte[wsize];
                    Array.Copy(data, csize + asize, wdata, 0, wsize);

                    // If the section's header marks it as compressed, the HEADER_SIZE bytes are
                    // stripped and the remainder is decompressed with the detected method; raw
                    // data is queued as it is.
                    IVADLUtil.CompressType ct = IVADLUtil.CheckDataHeader(wdata);

                    if (IVADLUtil.CompressType.raw != ct)
                    {
                        Debug.Log(" ct : " + ct.ToString());
                        if (wsize < IVADLUtil.HEADER_SIZE)
                        {
                            return;
                        }
                        byte[] wdatas = new byte[wsize - IVADLUtil.HEADER_SIZE];
                        Array.Copy(wdata, IVADLUtil.HEADER_SIZE, wdatas, 0, wdata.Length - IVADLUtil.HEADER_SIZE);

                        wdata = IVADLUtil.Decompress(wdatas, ct);
                    }

                }

                // The depth section is handled in the same way as water: null when its size is
                // zero, decompressed when its header says so.
                if(dsize != 0)
                {
                    ddata = new byte[dsize];
                    Array.Copy(data, csize + asize + wsize, ddata, 0, dsize);

                    IVADLUtil.CompressType ct = IVADLUtil.CheckDataHeader(ddata);

                    if (IVADLUtil.CompressType.raw != ct)
                    {
                        if (dsize < IVADLUtil.HEADER_SIZE)
                        {
                            return;
                        }
                        byte[] ddatas = new byte[dsize - IVADLUtil.HEADER_SIZE];
                        Array.Copy(ddata, IVADLUtil.HEADER_SIZE, ddatas, 0, ddata.Length - IVADLUtil.HEADER_SIZE);

                        ddata = IVADLUtil.Decompress(ddatas, ct);
                    }
                }

                req_state = true;
            }
            
        });
        request.Send();

        // Polls once per frame until the HTTP callback has run; without this the decode below
        // would start on a null buffer.
        while (!req_done)
        {
            yield return null;
        }

        if (!req_state)
        {
            yield break;
        }

        // JPEG decoding runs on a separate thread so the frame loop is not blocked; data is
        // replaced only when the decoder reports a non-null result, otherwise the undecoded
        // response bytes are queued.
        Thread tr = new Thread(delegate ()
        {
            IVUtil.ImageDecodeRGB(data, callback =>
            {
                if (callback != null)
                {
                    data = callback;
                }
            });
        });
        tr.Start();

        // Waits for the thread to end, one frame at a time, before touching data again, so the
        // deque never receives a half-written buffer.
        while (tr.IsAlive)
        {
            yield return null;
        }

        // The new frame goes to the same end that was consumed at the top, rear for a right turn
        // and front for a left one.
        if(rightRotate)
        {
            IVDeque.InsertRearColorAlpha(data, adata);
        }
        else
        {
            IVDeque.InsertFrontColorAlpha(data, adata);
        }

        
        if (rightRotate)
        {
            IVDeque.InsertRearWater(wdata);
            IVDeque.InsertRearDepth(ddata);
        }
        else
        {
            IVDeque.InsertFrontWater(wdata);
            IVDeque.InsertFrontDepth(ddata);
        }

        yield return null;
    }

    private static void BallLandedOnTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        Debug.Log("[##] BallLandedOnTargetEvent!!");
    }

    public static string GetActiveSceneName()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Checks the teens before the single digits, so 11 gives "11th", 112 gives "112th" and 21
    /// gives "21st"; a negative number such as -2 gives "-2nd" because only the trailing digits are
    /// tested.
    /// </summary>
    public static string DisplayWithSuffix(int num)
    {
        if (num.ToString().EndsWith("11"))
        {
            return num.ToString() + "th";
        }
        if (num.ToString().EndsWith("12"))
        {
            return num.ToString() + "th";
        }
        if (num.ToString().EndsWith("13"))
        {
            return num.ToString() + "th";
        }
        if (num.ToString().EndsWith("1"))
        {
            return num.ToString() + "st";
        }
        if (num.ToString().EndsWith("2"))
        {
            return num.ToString() + "nd";
        }
        if (num.ToString().EndsWith("3"))
        {
            return num.ToString() + "rd";
        }
        return num.ToString() + "th";
    }

    public static void SetSelectedGameObject(GameObject selectedGameObject)
    {
        EventSystem.current.SetSelectedGameObject(selectedGameObject);
    }

    /// <summary>
    /// The coroutine is started on the input manager's MonoBehaviour, because IVUtil has no
    /// component to host it.
    /// </summary>
    public static void SetLastSelectedGameObject()
    {
        var inputManager = SingletonMonoBehaviour<IVInputManager>.Instance;
        inputManager.StartCoroutine(inputManager.SelectLastSelectedGameObjectCoroutine());
    }

    /// <summary>
    /// Forwards to loadingProgressValue with no checks or clamping.
    /// </summary>
    public static float _loadingProgressValue
    {
        get { return loadingProgressValue; }
        set { loadingProgressValue = value; }
    }
    

    public static string Localize(string key) => SingletonMonoBehaviour<IVLocalizationManager>.Instance.Localize(key);

    public static void Localize(string key, TMP_Text text)
    {
        SingletonMonoBehaviour<IVLocalizationManager>.Instance.Localize(key, text);
    }

    public static string LocalizeLanguage()
    {
        return SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage.ToString();
    }

    /// <summary>
    /// Every value not listed, including unknown masks, falls through to "Green".
    /// </summary>
    public static string MaskTagToName(int mask)
    {
        string tag_name = string.Empty;

        if (mask == (int)IVFieldChecker.MaskType.MT_TEE)
        {
            tag_name = "Tee";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_FAIRWAY)
        {
            tag_name = "Fairway";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_GREEN)
        {
            tag_name = "Green";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_ROUGH)
        {
            tag_name = "Rough";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_ROUGH_HEAVY)
        {
            tag_name = "HeavyRough";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_APRON)
        {
            tag_name = "Apron";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_BUNKER)
        {
            tag_name = "Bunker";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_TREE)
        {
            tag_name = "Tree";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_WATER)
        {
            tag_name = "Water";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_ROAD)
        {
            tag_name = "Road";
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_STRUCTURE)
        {
            tag_name = "Structure";
        }

        else tag_name = "Green";

        return tag_name;
    }

    /// <summary>
    /// Returns a speed adjustment by surface: rough -10, heavy rough -20, bunker -40 within 50
    /// units of the hole cup and -20 farther away, and 0 for anything else. Bunkers count only when
    /// the landing page is GAME_SCENE, since the game system supplies the ball and cup positions.
    /// </summary>
    public static float FieldDependentSpeed(int mask)
    {
        float fieldSpeedDenpencentAdjustValue = 0;

        if (mask == (int)IVFieldChecker.MaskType.MT_ROUGH)
        {
            fieldSpeedDenpencentAdjustValue = -10f;
        }
        else if (mask == (int)IVFieldChecker.MaskType.MT_ROUGH_HEAVY)
        {
            fieldSpeedDenpencentAdjustValue = -20f;
        }
        else if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE
            && mask == (int)IVFieldChecker.MaskType.MT_BUNKER)
        {
            if(Vector3.Distance(GetGameSystem()._currentPlayer.newballPos, GetGameSystem()._holecup_pos) < 50f)
            {
                fieldSpeedDenpencentAdjustValue = -40f;
            }
            else
            {
                fieldSpeedDenpencentAdjustValue = -20f;
            }
            
        }

        return fieldSpeedDenpencentAdjustValue;
    }

    /// <summary>
    /// Plays the cursor sound, then sends a move event to the currently selected object, as if a
    /// navigation key had been pressed.
    /// </summary>
    public static void UIMove(UnityEngine.EventSystems.MoveDirection direction)
    {
        //Sound
        IVSoundHelper.PlayMoveCursor();

        //UIMove
        UnityEngine.EventSystems.AxisEventData eventData = new UnityEngine.EventSystems.AxisEventData(UnityEngine.EventSystems.EventSystem.current);
        eventData.moveDir = direction;
        eventData.selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        UnityEngine.EventSystems.ExecuteEvents.Execute(eventData.selectedObject, eventData, UnityEngine.EventSystems.ExecuteEvents.moveHandler);
    }

    /// <summary>
    /// The angle is sent in hundredths as an int; Convert.ToInt32 rounds to the nearest value with
    /// ties to even, so 1.234 becomes 123 and -0.5 becomes -50.
    /// </summary>
    public static void SendAimingDataToSensor(int confirm, float angle)
    {
        int newAngle = Convert.ToInt32(angle * 100);
        Debug.Log($"[SendAimingDataToSensor] confirm:{confirm}, Angle:{angle}, NewAngle:{newAngle}");
        IVUtil.SetGameData(IVGameData.GameDataEnum.AimingDataToSensor, (confirm, newAngle));
    }



    #region GolfCourse 관련. Legacy

    /// <summary>
    /// Finds where a circle of radius r around p meets the polyline in arr[0..arr_size-1]. It scans
    /// segments from the end backward and stops at the first one whose endpoints lie on opposite
    /// sides of the circle, comparing squared distances. It returns (0,0) when no segment straddles
    /// the circle or when the line misses it.
    /// </summary>
    public static Vector2 find_pos_from_line(Vector2 p, float r, Vector2[] arr, int arr_size)
    {
        int i, idx = -1;
        float Dia, Dib, Dab, DD;
        Vector2 res;
        res.x = 0f;
        res.y = 0f;
        DD = r * r;
        for (i = arr_size - 2; i >= 0; i--)
        {
            float x = p.x - arr[i].x, y;
            y = p.y - arr[i].y;
            Dia = x * x + y * y;
            x = p.x - arr[i + 1].x;
            y = p.y - arr[i + 1].y;
            Dib = x * x + y * y;
            if (((DD >= Dia) && (DD <= Dib)) || ((DD >= Dib) && (DD <= Dia)))
            {
                idx = i;
                break;
            }
        }
        if (idx == -1)
        {
            return res;
        }
        // With AO = Ca - p and BO = Cb - Ca, uaba is the foot of the perpendicular from p onto the
        // segment's line, and sqrt(DET)/d * BO is the half-chord, so pr1 and pr2 are the two
        // intersections. Example: p = (0,0), r = 5, segment (3,0) to (10,0) gives d = 49, c = 21,
        // DET = 16*49 + 441 = 1225, uaba = (0,0), p1 = (5,0), pr1 = (5,0) and pr2 = (-5,0).
        Vector2 Ca, Cb, AO, BO, p1;
        Ca.x = arr[idx].x; Ca.y = arr[idx].y;
        Cb.x = arr[idx + 1].x; Cb.y = arr[idx + 1].y;
        BO.x = p.x; BO.y = p.y;
        AO.x = Ca.x - BO.x; AO.y = Ca.y - BO.y;
        BO.x = Cb.x - Ca.x; BO.y = Cb.y - Ca.y;
        Vector2 uaba, pr1, pr2;
        float d = dot(BO, BO), bb = dot(AO, AO), c = dot(AO, BO), DET = (DD - bb) * d + c * c;
        if (DET < 0) return res;
        uaba.x = Ca.x - dot(AO, BO) / d * BO.x;
        uaba.y = Ca.y - dot(AO, BO) / d * BO.y;
        p1.x = Mathf.Sqrt(DET) / d * BO.x;
        p1.y = Mathf.Sqrt(DET) / d * BO.y;
        pr1.x = uaba.x + p1.x;
        pr1.y = uaba.y + p1.y;
        pr2.x = uaba.x - p1.x;
        pr2.y = uaba.y - p1.y;
        // Picks the intersection whose summed squared distances to both endpoints is nearer the
        // segment's squared length. In the example, pr1 scores |49 - 29| = 20 and pr2 scores |49 -
        // 289| = 240, so (5,0) is returned.
        float Dpr1 = distance2(Ca, pr1) + distance2(Cb, pr1);
        d = distance2(Ca, pr2) + distance2(Cb, pr2);
        bb = distance2(Ca, Cb);
        Dpr1 = bb - Dpr1;
        if (Dpr1 < 0)
            Dpr1 *= -1f;
        d = bb - d;
        if (d < 0)
            d *= -1;
        if (Dpr1 < d)
            res = pr1;
        else
            res = pr2;
        return res;
    }

    public static float dot(Vector2 A, Vector2 B)
    {
        return A.x * B.x + A.y * B.y;
    }

    public static float distance2(Vector2 A, Vector2 B)
    {
        return (A.x - B.x) * (A.x - B.x) + (A.y - B.y) * (A.y - B.y);
    }

    /// <summary>
    /// Clears both course dictionaries and loads the table and the atlas in parallel. The new flag
    /// is made with 2, and SetDownloadFlag(true) is called once when the table is parsed and once
    /// when the atlas is loaded or found already cached.
    /// </summary>
    public static void CSVread()
    {
        _golfcourse_dic.Clear();
        _golfcourse_dic_numbering.Clear();

        courseInfoDownloadFlag = new IVDownloadFlag(2);
        AsyncOperationHandle<TextAsset> data_handler = Addressables.LoadAssetAsync<TextAsset>("golf_course");
        data_handler.Completed += result =>
        {
            if (result.Status == AsyncOperationStatus.Succeeded)
            {
                // Splitting on '\n' keeps any '\r' at the end of each line, and row 0 is skipped
                // as the header.
                List<string> lines = result.Result.ToString().Split('\n').ToList<string>();

                string[] infos;

                for (int i = 1; i < lines.Count; i++)
                {
                    infos = lines[i].Split(',');
                    // Rows with fewer than 19 comma-separated fields, including blank trailing
                    // lines, are skipped silently.
                    if (infos.Length >= 19)
                    {
                        IVUtil.GolfCourseInfo one = new IVUtil.GolfCourseInfo();

                        one.cnum = infos[0];
                        one.anum = infos[1];
                        one.gcnum = infos[2];
                        one.country = infos[3];
                        one.area = infos[4];
                        one.golfcourse = infos[5];
                        one.holes = infos[6];
                        one.length = infos[7];
                        one.level_c = infos[8];
                        one.level_g = infos[9];

                        one.parInfo = infos[10];
                        // totalPar is the last two characters of the par string, so a par field
                        // such as "4_4_3_72" gives "72"; the field must have at least two
                        // characters or Substring throws.
                        one.totalPar = infos[10].Substring(infos[10].Length - 2, 2);
                        one.distanceInfo = infos[11];
                        one.thumbnailPath = infos[12];

                        // Only the first character of the validity column is kept; an empty field
                        // throws here.
                        one.isValid = infos[13][0];

                        one.rating = infos[14];
                        one.key = infos[15];
                        one.folder = infos[16];

                        if (infos.Length >= 18)
                        {
                            // The light rotation field holds three floats joined by '_'. A
                            // trailing '\r' from a Windows line ending is removed from the last
                            // one so float.Parse accepts it.
                            string[] lightRot = infos[17].Split("_");
                            if (lightRot[2].Contains("\r"))
                            {
                                lightRot[2] = lightRot[2].Substring(0, lightRot[2].Length - 1);
                            }

                            Vector3 lightInfo = new Vector3(float.Parse(lightRot[0]), float.Parse(lightRot[1]), float.Parse(lightRot[2]));
                            one.lightRotation = lightInfo;
                        }

                        one.courselist = infos[18];

                        _golfcourse_dic.Add(one.cnum
                               + "_" + one.anum
                               + "_" + one.gcnum
                               , one);

                        _golfcourse_dic_numbering.Add(i - 1, one);

                    }
                }

                lines.Clear();
                infos = null;

                courseInfoDownloadFlag.SetDownloadFlag(true);
            }
            else
            {
                // On a failed load the whole read starts over: both dictionaries are cleared again
                // and a new download flag replaces the current one.
                IVUtil.CSVread();
            }
        };

        // An atlas already in m_AtlasPool is reused, and the flag is marked right away so waiters
        // are not held up.
        if (!m_AtlasPool.TryGetValue("GolfCourseThumbnailAtlas", out var loadAtlas))
        {
            AsyncOperationHandle<SpriteAtlas> data_handler_atlas = Addressables.LoadAssetAsync<SpriteAtlas>("GolfCourseThumbnailAtlas");
            data_handler_atlas.Completed += result =>
            {
                if (result.Status == AsyncOperationStatus.Succeeded)
                {
                    m_AtlasPool.Add("GolfCourseThumbnailAtlas", result.Result);
                    courseInfoDownloadFlag.SetDownloadFlag(true);
                }
                else
                {
                    IVUtil.CSVread();
                }
            };
        }

        else
        {
            courseInfoDownloadFlag.SetDownloadFlag(true);
        }
    }

    #endregion

    #region ETC util functions

    /// <summary>
    /// The int overloads of Random.Range exclude the maximum, so speed is 1 to 59, sidespin 1000 to
    /// 3200 and backspin 800 to 1600, while angle and dir use the float overload, which includes
    /// 15.
    /// </summary>
    public static IVGameData.ShotData RandomShoot()
    {
        float speed = UnityEngine.Random.Range(1, 60);
        float angle = UnityEngine.Random.Range(1f, 15f);
        float dir = UnityEngine.Random.Range(1f, 15f);
        float side = UnityEngine.Random.Range(1000, 3201);
        float axis = UnityEngine.Random.Range(1000, 1500);
        float back = UnityEngine.Random.Range(800, 1601);
        float srate = UnityEngine.Random.Range(1, 1000);
        float club_att_angle = UnityEngine.Random.Range(1, 12);
        float club_path = UnityEngine.Random.Range(1, 12);
        float club_dynamic_loft = UnityEngine.Random.Range(1, 12);
        float club_face_angle = UnityEngine.Random.Range(1, 12);


        var shotData = new IVGameData.ShotData()
        {
            speed = speed,
            angle = angle,
            dir = dir,
            backspin = back,
            saxis = axis,
            sidespin = side,
            srate = srate,
            club_attack_angle = club_att_angle,
            club_path = club_path,
            club_dynamic_loft = club_dynamic_loft,
            club_face_angle = club_face_angle
        };

        return shotData;
    }

    /// <summary>
    /// true limits both cameras to the UI layer only; false sets the mask to -1, which has every
    /// bit set, so every layer is drawn again.
    /// </summary>
    public static void CameraCullingChange(bool Culling, Camera cam1, Camera cam2)
    {
        if (Culling)
        {
            cam1.cullingMask = (1 << LayerMask.NameToLayer("UI"));
            cam2.cullingMask = (1 << LayerMask.NameToLayer("UI"));
        }
        else
        {
            cam1.cullingMask = -1;
            cam2.cullingMask = -1;
        }
    }

    /// <summary>
    /// course is the "cnum_anum_gcnum" key used by _golfcourse_dic; unknown keys fall back to
    /// "imperial/".
    /// </summary>
    public static string GetCourseNameFolder(string course)
    {
        if(_golfcourse_dic.TryGetValue(course, out var result))
        {
            return result.folder;
        }

        return "imperial/";
    }

    /// <summary>
    /// Returns 1 when current is older than the required version, -1 when it is newer and 0 when
    /// they match. Missing parts count as 0, so "1.2" against "1.2.0" gives 0 and "1.2" against
    /// "1.10" gives 1. Parts that are not integers make int.Parse throw.
    /// </summary>
    public static int CompareVersions(string current, string requird)
    {
        string[] version1Str = current.Split('.');
        string[] version2Str = requird.Split('.');

        for(int i = 0; i < Mathf.Max(version1Str.Length, version2Str.Length); i++)
        {
            int value1 = (i < version1Str.Length) ? int.Parse(version1Str[i]) : 0;
            int value2 = (i < version2Str.Length) ? int.Parse(version2Str[i]) : 0;

            if (value1 < value2)
            {
                return 1;
            } else if (value1 > value2)
            {
                return -1;
            } else
            {
                continue;
            }
        }

        return 0;
    }

    /// <summary>
    /// ASCII encoding turns any non-ASCII character into '?' before hashing, and the result is 64
    /// lowercase hex characters.
    /// </summary>
    public static string SHA256Hash(string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        SHA256Managed sHA256 = new SHA256Managed();
        byte[] result = sHA256.ComputeHash(bytes);

        StringBuilder sb = new StringBuilder();
        foreach (byte b in result)
        {
            sb.AppendFormat("{0:x2}", b);
        }

        return sb.ToString();
    }
    #endregion

    public static void GoToMainMenu()
    {
        // The landing page is set first so the delegate runs with HOME_SCENE already in place.
        IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_SCENE;
        IVMoveToLandingPageDelegate();
    }

    #region Server Connection

    public static void SetUserCreditUI()
    {
        try
        {
            var ivMainUI = IVUtil.GetIVMain();
            // A zero total is written as "0" directly, because the "#,###" format renders zero as
            // an empty string; other totals get group separators, so 1234567 shows as "1,234,567".
            // Any exception, such as a missing main UI, is swallowed.
            if (SingletonInstance<Me>.Instance.CreditBalance + SingletonInstance<Me>.Instance.Device_CreditBalance == 0)
            {
                for (int i= 0; i < ivMainUI._creditUI.Length; i++)
                {
                    ivMainUI._creditUI[i].text = "0";
                }
                return;
            }

            for (int i = 0; i < ivMainUI._creditUI.Length; i++)
            {
                ivMainUI._creditUI[i].text =
                    string.Format("{0:#,###}", SingletonInstance<Me>.Instance.CreditBalance + SingletonInstance<Me>.Instance.Device_CreditBalance);
            }
        }
        catch
        {

        }
    }

    public static IPAddress GetHostAddrress(string dns)
    {
        // Only the first address returned by DNS is used; an empty result throws.
        return Dns.GetHostAddresses(dns)[0];
    }

    /// <summary>
    /// Coroutine. The first loop sends untimed requests to each endpoint; the second loop times a
    /// fresh request per endpoint, recording milliseconds on success and 9999 on failure or the
    /// 3-second timeout.
    /// </summary>
    public static IEnumerator SelectServer(VELSALIO.Web.Api.Response res, Action callback = null)
    {
        // set cdn
        int serverCount = 3;
        string[] dynamo =
        {
            "https://dynamodb.us-west-1.amazonaws.com/ping",
            "https://dynamodb.eu-central-1.amazonaws.com/ping",
            "https://dynamodb.ap-northeast-2.amazonaws.com/ping"
        };
        int[] replytime = new int[serverCount];

        for (int i = 0; i < serverCount; i++)
        {
            var request = new BestHTTP.HTTPRequest(new System.Uri(dynamo[i]));
            request.Send();
            replytime[i] = 0;
        }

        for (int i = 0; i < serverCount; i++)
        {
            float start = Time.realtimeSinceStartup * 1000;
            // Each callback writes to its own slot, so the loop index is copied; the lambda would
            // otherwise see the loop's final value.
            var index = i;          // have to save capture iterative variable
            var request = new BestHTTP.HTTPRequest(new System.Uri(dynamo[i]), (req, resp) =>
            {
                try
                {
                    if (req.State == BestHTTP.HTTPRequestStates.Finished)
                    {
                        replytime[index] = Mathf.RoundToInt(Time.realtimeSinceStartup * 1000 - start);
                    }
                    else
                    {
                        replytime[index] = 9999;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    replytime[index] = 9999;
                }
            });
            request.Timeout = TimeSpan.FromSeconds(3f);
            request.Send();
        }

        // wait response
        yield return new WaitUntil(() =>
        {
            int allreplies = replytime[0];
            for (int i = 1; i < serverCount; ++i)
            {
                allreplies *= replytime[i];
            }

            return allreplies != 0;
        });

        // The lowest time wins and IndexOf returns its first position, so ties go to the earlier
        // region (US, then Europe, then Asia). If all three fail with 9999, index 0 is chosen.
        int fastestIndex = Array.IndexOf(replytime, replytime.Min());
        string cdnurl;
        if (fastestIndex == 0)
        {
            cdnurl = res.data["cdn_url"]["us_west"]["url"].ToString();
            IVConfig.IV_GET_MAP_CDN_TEXT = "USA";
        }
        else if (fastestIndex == 1)
        {
            cdnurl = res.data["cdn_url"]["eu_central"]["url"].ToString();
            IVConfig.IV_GET_MAP_CDN_TEXT = "Europe";
        }
        else
        {
            cdnurl = res.data["cdn_url"]["kr_northeast"]["url"].ToString();
            IVConfig.IV_GET_MAP_CDN_TEXT = "Asia";
        }

        IVConfig.IV_MAP_CDN_ROOT = cdnurl;
        IVConfig.IV_GET_MAP_CDN_ROOT = true;

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Blocking ICMP ping with a 5-second timeout; returns the round trip in milliseconds, or 9999
    /// for any non-success status or exception.
    /// </summary>
    public static int PingTimeCheck(string ip)
    {
        try
        {
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;

            string data = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            int timeout = 5000;
            PingReply reply = ping.Send(ip, timeout, buffer, options);
            if (reply.Status == IPStatus.Success)
            {
                return (int)reply.RoundtripTime;
            }

            return 9999;
        }
        catch(Exception)
        {
            return 9999;
        }
    }

    /// <summary>
    /// The callback receives the raw response text. It is called once from whichever service
    /// succeeds, and never if the fallback request also fails.
    /// </summary>
    public static void GetPublicIPAddress(Action<string> callback)
    {
        var request = new BestHTTP.HTTPRequest(new System.Uri("https://api.ipify.org"), (req, res) =>
        {
            switch (req.State)
            {
                case BestHTTP.HTTPRequestStates.Finished:
                    callback?.Invoke(res.DataAsText);
                    break;

                // The server couldn't be contacted in the given time, or there were
                //  networking problems - use alternative service
                case BestHTTP.HTTPRequestStates.Error:
                case BestHTTP.HTTPRequestStates.Aborted:
                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                case BestHTTP.HTTPRequestStates.TimedOut:
                    {
                        var request2 = new BestHTTP.HTTPRequest(new System.Uri("http://checkip.dyndns.org"), (req2, res2) =>
                        {
                            switch (req2.State)
                            {
                                case BestHTTP.HTTPRequestStates.Finished:
                                    callback?.Invoke(res2.DataAsText);
                                    break;
                            }
                        });

                        request2.Send();
                    }
                    break;
            }
        });
        request.Send();
    }

    #endregion

    /// <summary>
    /// Loading counts as done whenever the active scene is anything other than "LoadingScene".
    /// </summary>
    public static bool HasDoneLoading()
    {
        if (IVUtil.GetActiveSceneName() == "LoadingScene")
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
