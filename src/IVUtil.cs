/*
 * Static helpers for a Unity app covering image decoding, asset lookup, URL cleanup and placing
 * things on terrain. Compressed image bytes are decoded by native ASTC entry points chosen from
 * IVConfig.IV_ASTC_DEC_SUPPORT, or by JPEG decoder instances. Every decode runs under
 * IV_LOCK_OBJECT, hands the pixel bytes to a callback and only logs exceptions. Asset bundles,
 * sprite atlases and CDN URLs are looked up or normalized by name. Mesh vertices are draped onto
 * colliders by vertical raycasts, and hole positions on the "Green" area are found by random
 * sampling with a lowest-gradient grid fallback, all built on FindLayerMask and RayHeight.
 */
#define IV_DEBUG_ON

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;

using System.Runtime.InteropServices;

using BestHTTP;
using VELSALIO;
using Velsalio;


public sealed partial class IVUtil {
    static SharedData g_sharedData = null;

    //Course Info 파일을 Local storage로 부터 불러왔는지 / Server로 부터 불러왔는지 여부
    public static IVDownloadFlag courseInfoDownloadFlag = null;

    /// <summary>
    /// True only when a flag object exists and reports success; a null flag counts as not
    /// succeeded.
    /// </summary>
    public static bool CourseInfoDownloadSucess {
        get {
            return courseInfoDownloadFlag != null && courseInfoDownloadFlag.DownloadSuccess;
        }
    }
    /// <summary>
    /// A null flag counts as still downloading, so anything polling this keeps waiting until
    /// courseInfoDownloadFlag has been assigned.
    /// </summary>
    public static bool CourseInfoDownloading {
        get {
            return courseInfoDownloadFlag == null || courseInfoDownloadFlag.Downloading;
        }
    }

    //Compete Birdwview 
    public static int _birdviewPlayerCount = 0;
    public static int _readyPlayerCount = 0;

    static int mqtt_ReadyFlag = 0;
    /// <summary>
    /// Plain pass-through to mqtt_ReadyFlag with no validation or notification, so any value can be
    /// written.
    /// </summary>
    public static int _mqtt_ReadyFlag {
        get {
            return mqtt_ReadyFlag;
        }
        set {
            mqtt_ReadyFlag = value;
        }
    }

    private static float loadingProgressValue;

    /// <summary>
    /// Compared by ordinal (0, 1, 2) against the int IVConfig.IV_ASTC_DEC_SUPPORT in every ASTC
    /// decode method; ASTC_NONE, or any value other than 1 or 2, falls through to the "not Support"
    /// log and no native call.
    /// </summary>
    public enum ASTC_Decode { ASTC_NONE, ASTC_AVX2, ASTC_SSE41 };

    /// <summary>
    /// Counts every entry on PopupList, including entries that already compare equal to null.
    /// </summary>
    public static int PopupCount {
        get { return PopupList.Count; }
    }
    /// <summary>
    /// Pops entries that compare equal to null off the top before peeking, so reading this property
    /// changes PopupList. It returns null when the stack empties or the top entry has no
    /// IVBasePopup component.
    /// </summary>
    public static IVBasePopup LastPopup {
        get {
            while (PopupCount > 0 && PopupList.Peek() == null)
                PopupList.Pop();

            return PopupCount > 0 ? PopupList.Peek()?.GetComponent<IVBasePopup>() : null;
        }
    }


    /// <summary>
    /// The AVX2 and SSE4.1 libraries export the same three decode entry points with identical
    /// signatures, so the decode methods below only swap which import they call. The callers pass
    /// color 4 and size the output as width*height*4 bytes.
    /// </summary>
    [DllImport("astcdec_avx2.dll", EntryPoint = "astcdec_decode")]
    public static extern int astcdec_decode_avx2(byte[] buf, byte[] dec, int lzma, int w, int h, int color);
    [DllImport("astcdec_avx2.dll", EntryPoint = "astcdec_decode_cube")]
    public static extern int astcdec_decode_cube_avx2(byte[] buf0, byte[] buf1, byte[] buf2, byte[] buf3, byte[] buf4, byte[] buf5,
                                                        byte[] dec0, byte[] dec1, byte[] dec2, byte[] dec3, byte[] dec4, byte[] dec5,
                                                        int w, int h, int color, int thread_count);
    [DllImport("astcdec_avx2.dll", EntryPoint = "astcdec_decode_thread")]
    public static extern int astcdec_decode_thread_avx2(byte[] buf, byte[] dec, int w, int h, int color, int thread_count);

    [DllImport("astcdec_sse41.dll", EntryPoint = "astcdec_decode")]
    public static extern int astcdec_decode_sse41(byte[] buf, byte[] dec, int lzma, int w, int h, int color);
    [DllImport("astcdec_sse41.dll", EntryPoint = "astcdec_decode_cube")]
    public static extern int astcdec_decode_cube_sse41(byte[] buf0, byte[] buf1, byte[] buf2, byte[] buf3, byte[] buf4, byte[] buf5,
                                                        byte[] dec0, byte[] dec1, byte[] dec2, byte[] dec3, byte[] dec4, byte[] dec5,
                                                        int w, int h, int color, int thread_count);
    [DllImport("astcdec_sse41.dll", EntryPoint = "astcdec_decode_thread")]
    public static extern int astcdec_decode_thread_sse41(byte[] buf, byte[] dec, int w, int h, int color, int thread_count);

    /// <summary>
    /// Both capability queries are bound to astcdec_avx2.dll, including the SSE4.1 one.
    /// </summary>
    [DllImport("astcdec_avx2.dll", EntryPoint = "is_supported_avx2")]
    public static extern int is_supported_avx2();
    [DllImport("astcdec_avx2.dll", EntryPoint = "is_supported_sse41")]
    public static extern int is_supported_sse41();

    /// <summary>
    /// Decodes one 2048x1024 ASTC image into a freshly allocated buffer, so each caller gets its
    /// own array. The buffer is allocated before the branch, so the callback also runs in the
    /// unsupported-decoder case and then receives an untouched buffer. A null or empty input or a
    /// null callback throws, and that exception is caught and logged like any other, so the
    /// callback is simply not invoked.
    /// </summary>
    public static void ImageDecodeScreen_RGBA_astc(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            // 8*1024*1024 = 8,388,608 = 2048*1024*4, one byte per channel for the four channels
            // the color argument asks for.
            byte[] dec = new byte[8 * 1024 * 1024]; //2048*1024*4
            // Every decode method in this class takes IV_LOCK_OBJECT, so at most one native or
            // JPEG decode runs at a time across all of them. The callback is invoked after the
            // lock is released.
            lock (IV_LOCK_OBJECT) {
                if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_AVX2) {
                    astcdec_decode_avx2(data, dec, 0, 2048, 1024, 4);
                }
                else if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_SSE41) {
                    astcdec_decode_sse41(data, dec, 0, 2048, 1024, 4);
                }
                else {
                    Debug.LogError("ASTC Decode not Support!!");
                }
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Same flow as ImageDecodeScreen_RGBA_astc, but it uses the threaded entry point with 2
    /// threads and decodes into the shared rawdata360 array, which is not allocated here. Every
    /// callback receives that same array, so its contents are overwritten by the next call. A
    /// caller must finish with the bytes, or copy them, before another decode starts.
    /// </summary>
    public static void ImageDecodeScreen_RGBA_astc_ver2(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            lock (IV_LOCK_OBJECT) {
                if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_AVX2) {
                    astcdec_decode_thread_avx2(data, rawdata360, 2048, 1024, 4, 2);
                }
                else if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_SSE41) {
                    astcdec_decode_thread_sse41(data, rawdata360, 2048, 1024, 4, 2);
                }
                else {
                    Debug.LogError("ASTC Decode not Support!!");
                }
            }
            if (rawdata360 != null) {
                callback(rawdata360);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Same flow as ImageDecodeScreen_RGBA_astc for a 2048x1536 image: 12*1024*1024 = 12,582,912 =
    /// 2048*1536*4 bytes, newly allocated per call.
    /// </summary>
    public static void ImageDecodeCUBE_RGBA_astc(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            byte[] dec = new byte[12 * 1024 * 1024]; //2048*1536*4
            lock (IV_LOCK_OBJECT) {
                if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_AVX2) {
                    astcdec_decode_avx2(data, dec, 0, 2048, 1536, 4);
                }
                else if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_SSE41) {
                    astcdec_decode_sse41(data, dec, 0, 2048, 1536, 4);
                }
                else {
                    Debug.LogError("ASTC Decode not Support!!");
                }
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Decodes six ASTC images in one native call, with thread_count 1, into the shared rawdataCube
    /// buffers and passes that same array of arrays to the callback. data must hold at least six
    /// entries; the length check only rejects an empty array, and a shorter one makes data[n]
    /// throw, which is caught and logged.
    /// </summary>
    public static void ImageDecodeCUBE_RGBA_astc_ver2(byte[][] data, System.Action<byte[][]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            // Slot 0 alone serves as the marker that all six 12 MiB buffers exist; they are
            // allocated together on the first call and reused afterwards.
            if (rawdataCube[0] == null) {
                for (int i = 0; i < 6; i++) {
                    rawdataCube[i] = new byte[12 * 1024 * 1024]; //2048*1536*4
                }
            }

            lock (IV_LOCK_OBJECT) {
                if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_AVX2) {
                    astcdec_decode_cube_avx2(data[0], data[1], data[2], data[3], data[4], data[5],
                                                rawdataCube[0], rawdataCube[1], rawdataCube[2], rawdataCube[3], rawdataCube[4], rawdataCube[5],
                                                        2048, 1536, 4, 1);
                }
                else if (IVConfig.IV_ASTC_DEC_SUPPORT == (int)ASTC_Decode.ASTC_SSE41) {
                    astcdec_decode_cube_sse41(data[0], data[1], data[2], data[3], data[4], data[5],
                                                rawdataCube[0], rawdataCube[1], rawdataCube[2], rawdataCube[3], rawdataCube[4], rawdataCube[5],
                                                        2048, 1536, 4, 1);
                }
                else {
                    Debug.LogError("ASTC Decode not Support!!");
                }
            }
            if (rawdataCube != null) {
                callback(rawdataCube);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Decodes JPEG bytes to RGB with IV_DECODER4K_RGB under the shared lock. A null result becomes
    /// a logged "Decode Failed", and the callback is not called.
    /// </summary>
    public static void ImageDecode4KRGB(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            byte[] dec = null;
            lock (IV_LOCK_OBJECT) {
                // The decoded width and height are discarded, so callbacks get only the raw pixel
                // bytes and must already know the image dimensions.
                dec = IV_DECODER4K_RGB.Decode(data, LightBuzz.Jpeg.PixelFormat.RGB, LightBuzz.Jpeg.Flag.NONE, out int nWidth, out int nHeight);
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Same as ImageDecode4KRGB but with IV_DECODER4K_GRAY and Gray8bit output, which is one byte
    /// per pixel instead of three.
    /// </summary>
    public static void ImageDecode4KGray(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            byte[] dec = null;
            lock (IV_LOCK_OBJECT) {
                dec = IV_DECODER4K_GRAY.Decode(data, LightBuzz.Jpeg.PixelFormat.Gray8bit, LightBuzz.Jpeg.Flag.NONE, out int nWidth, out int nHeight);
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Same pattern with IV_DECODER_RGB, a separate decoder instance from the 4K one, still
    /// serialized by the same lock.
    /// </summary>
    public static void ImageDecodeRGB(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            byte[] dec = null;
            lock (IV_LOCK_OBJECT) {
                dec = IV_DECODER_RGB.Decode(data, LightBuzz.Jpeg.PixelFormat.RGB, LightBuzz.Jpeg.Flag.NONE, out int nWidth, out int nHeight);
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// RGB output like ImageDecode4KRGB, but through IV_DECODER_HEIGHT, so it can run interleaved
    /// with the other decoders only one at a time.
    /// </summary>
    public static void ImageDecode4KRGB_height(byte[] data, System.Action<byte[]> callback) {
        try {
            if (data == null || data.Length == 0 || callback == null) {
                throw new System.Exception("Null Reference!!");
            }

            byte[] dec = null;
            lock (IV_LOCK_OBJECT) {
                dec = IV_DECODER_HEIGHT.Decode(data, LightBuzz.Jpeg.PixelFormat.RGB, LightBuzz.Jpeg.Flag.NONE, out int nWidth, out int nHeight);
            }
            if (dec != null) {
                callback(dec);
            }
            else {
                throw new System.Exception("Decode Failed");
            }
        }
        catch (System.Exception exception) {
            Debug.LogError("Crash trigger : " + exception.Message);
        }
    }

    /// <summary>
    /// Finds a loaded bundle by comparing only the last '/' segment of name with bundle names.
    /// "Bundles/NearPinImage" and "NearPinImage" both match a bundle named "NearPinImage". When no
    /// loaded bundle matches, it loads from disk only for the three listed names. Any other
    /// unmatched name returns null.
    /// </summary>
    public static AssetBundle GetAssetBundle(string name) {
        AssetBundle unityAssetBundle = null;
        IEnumerator<AssetBundle> enumerator = AssetBundle.GetAllLoadedAssetBundles().GetEnumerator();
        // A name with no '/' splits into one element, so name_short is the whole name.
        string[] name_split = name.Split('/');
        string name_short = name_split[name_split.Length - 1];
        while (enumerator.MoveNext()) {
            AssetBundle bundle = enumerator.Current;
            if (bundle != null && bundle.name.Equals(name_short)) {
                unityAssetBundle = bundle;
                return unityAssetBundle;
            }
        }
        if (unityAssetBundle == null) {
            // Compares the full name, not name_short, so a path such as "x/DrivingRangesImage"
            // that is not already loaded gets no disk fallback.
            if (name.Equals("DrivingRangesImage") || name.Equals("NearPinImage") || name.Equals("PuttingPracticeImage")) {
                unityAssetBundle = AssetBundle.LoadFromFile(Path.Combine(IVUtil.GetPath() + "/AssetData/", name));
            }
        }

        return unityAssetBundle;
    }

    /// <summary>
    /// Maps IVConfig._landingPage to a scene load by name. The practice, game and near-pin scene
    /// values all go through "LoadingScene", while NONE, every *_PAGE value and unlisted values
    /// load nothing. Scene names must exist in the build for SceneManager.LoadScene to find them.
    /// </summary>
    private static void MoveToLandingSceneSetup() {
        switch (IVConfig._landingPage) {
            default:
                return;
            case IVConfig.LANDINGPAGE.INTRO_SCENE:
                SceneManager.LoadScene("Intro");
                break;
            case IVConfig.LANDINGPAGE.HOME_SCENE:
                SceneManager.LoadScene("Main");
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_DATAMODE_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.GAME_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.MULTI_SCENE:
                SceneManager.LoadScene("Multi");
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_DATAMODE_SCENE:
                SceneManager.LoadScene("LoadingScene");
                break;
            case IVConfig.LANDINGPAGE.NONE:
                break;
            case IVConfig.LANDINGPAGE.HOME_PAGE:
                break;
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_PAGE:
                break;
            case IVConfig.LANDINGPAGE.NEARPIN_PAGE:
                break;
            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_PAGE:
                break;
            case IVConfig.LANDINGPAGE.GAME_PAGE:
                break;
            case IVConfig.LANDINGPAGE.MULTI_PAGE:
                break;
            case IVConfig.LANDINGPAGE.CREDIT_PAGE:
                break;
        }
    }

    /// <summary>
    /// Caches atlases in m_AtlasPool by name and loads misses from Resources under "Atlas/". A
    /// failed load is not cached, so the next call with the same name tries Resources again.
    /// </summary>
    public static UnityEngine.U2D.SpriteAtlas GetAtlas(string n, bool reload = false) {
        if (m_AtlasPool == null) {
            Debug.LogError("Atlas Pool is null!!");
            return null;
        }
        if (string.IsNullOrEmpty(n)) {
            Debug.LogWarning("Warning: Atlas name is null!");
            return null;
        }
        UnityEngine.U2D.SpriteAtlas result = null;
        // The single '|' evaluates both operands; with two bools the outcome is the same as '||'.
        if (!m_AtlasPool.ContainsKey(n) | reload) {
            Debug.LogWarning("Warning: Trying to (re)load :" + n);
            result = Resources.Load<UnityEngine.U2D.SpriteAtlas>("Atlas/" + n);
            if (result == null) {
                Debug.LogWarning("Warning: Failed to load atlas:" + n);
                return null;
            }
            m_AtlasPool.Add(n, result);
        }
        else if (!m_AtlasPool.TryGetValue(n, out result)) {
            Debug.LogWarning("Warning: Failed to get atlas from pool:" + n);
            return null;
        }
        return result;
    }


    public static string CleanURL(string url) {
        if (string.IsNullOrEmpty(url)) {
            return url;
        }

        var indexOfDoubleSlash = url.IndexOf("://");
        if (-1 == indexOfDoubleSlash) {
            return url.Replace("//", "/");
        }
        else {
            var current = url.Substring(0, indexOfDoubleSlash + 3);
            var next = url.Substring(indexOfDoubleSlash + 3).Replace("//", "/");

            return current + next;
        }
    }

    /// <summary>
    /// Copies a sprite's rect out of its texture when the rect width differs from the texture
    /// width, as for a packed sprite. Otherwise it returns the sprite's own texture object, not a
    /// copy. Only width is compared. GetPixels needs a readable texture; any exception falls back
    /// to returning the whole source texture.
    /// </summary>
    public static Texture2D SpriteToTexture2D(Sprite sprite) {
        try {
            if (sprite.rect.width != sprite.texture.width) {
                Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                // Ceiling is applied to the rect position and size read from the source, while the
                // new texture's size above uses truncating casts.
                Color[] newColors = sprite.texture.GetPixels((int)System.Math.Ceiling(sprite.rect.x),
                                                               (int)System.Math.Ceiling(sprite.rect.y),
                                                               (int)System.Math.Ceiling(sprite.rect.width),
                                                               (int)System.Math.Ceiling(sprite.rect.height));
                newText.SetPixels(newColors);
                newText.Apply();
                return newText;
            }
            else
                return sprite.texture;
        }
        catch {
            return sprite.texture;
        }
    }

    /// <summary>
    /// Builds CDN root + course folder + name and lets CleanURL remove doubled slashes where those
    /// pieces join. With a root ending in "/" and a folder starting with "/", the "//" at the seam
    /// becomes "/".
    /// </summary>
    public static string GetSpotPathFromLocalNetwork(string name) {
        string path = IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course) + name;
        Debug.Log("######## 360 JSON URL :: " + path);
        return CleanURL(path);
    }
    /// <summary>
    /// Produces exactly the same URL as GetSpotPathFromLocalNetwork; only the log text differs.
    /// </summary>
    public static string GetSpotPathCube_FromServer(string name) {
        string path = IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course) + name;
        Debug.Log(" ::IVUtil.cs :: SERVER JSON URL :: " + path);
        return CleanURL(path);
    }

    /// <summary>
    /// Truncates each axis toward zero, then rounds down toward zero to a multiple of 10 with
    /// integer division. (37.9, -4.2, -15.6) gives x 37 to 30, y -4 to 0 and z -15 to -10, so the
    /// key is "spot_30_0_-10". Because of rounding toward zero, bucket 0 covers -9 to 9, which is
    /// 19 units wide, while the other buckets cover 10.
    /// </summary>
    public static string GetSpotKey(Vector3 v) {
        int x = (int)v.x;
        x = (x / 10) * 10;

        int y = (int)v.y;
        y = (y / 10) * 10;

        int z = (int)v.z;
        z = (z / 10) * 10;

        return string.Format("spot_{0}_{1}_{2}", x, y, z);
    }

    /// <summary>
    /// Drapes part of a mesh onto the ground. For each selected vertex it casts a ray down from 100
    /// units above the vertex's world position against the Onemesh and Green layers, then tries
    /// upward if nothing is below. The hit point plus zOffset on world Y replaces the vertex.
    /// Vertices with no hit keep their position.
    /// </summary>
    public static void assignMat(GameObject holecupBox, float zOffset) {

        // MeshFilter.mesh gives this object its own mesh instance, so the edits do not touch other
        // objects sharing the original asset.
        Mesh mesh = holecupBox.GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        // vertices_new is the same array as vertices, so the loop edits the copy returned by
        // mesh.vertices in place.
        Vector3[] vertices_new = vertices;

        RaycastHit hit;

        for (int i = 0; i < vertices.Length; ++i) {
            // mesh.bounds is in mesh-local space, so this keeps only vertices whose local z is at
            // or beyond the bounds centre, roughly half the mesh.
            if (mesh.bounds.center.z > vertices[i].z)
                continue;

            Vector3 targetV = holecupBox.transform.TransformPoint(vertices[i]);
            // Starting the ray 100 units above the vertex lets the downward cast hit ground up to
            // 100 units higher than the vertex itself.
            targetV.y += 100;
            // FindLayerMask returns single-bit masks, so OR-ing them lets one raycast hit either
            // layer.
            if (Physics.Raycast(new Ray(targetV, Vector3.down), out hit, float.PositiveInfinity,
                                IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Green"))) {
                Vector3 z = hit.point;
                // The offset is added on world Y before converting back to local space, despite
                // the parameter's name.
                z.y += zOffset;
                z = holecupBox.transform.InverseTransformPoint(z);
                vertices_new[i] = z;
            }
            else if (Physics.Raycast(new Ray(targetV, Vector3.up), out hit, float.PositiveInfinity,
                                    IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Green"))) {
                Vector3 z = hit.point;
                z.y += zOffset;
                z = holecupBox.transform.InverseTransformPoint(z);
                vertices_new[i] = z;
            }
        }
        // Mesh.vertices returns a copy, so the edited array must be assigned back for the change
        // to show. The collider is reassigned so physics uses the new shape. UploadMeshData(false)
        // keeps the CPU-side data readable for later edits.
        mesh.uv = uvs;
        mesh.vertices = vertices_new;
        holecupBox.GetComponent<MeshCollider>().sharedMesh = mesh;
        mesh.UploadMeshData(false);
    }

    /// <summary>
    /// Same draping as assignMat, but it moves only vertices near the top of the mesh and has no
    /// upward-ray fallback, so a vertex with nothing below it stays where it was.
    /// </summary>
    public static void adjustHoleCupCup(GameObject holecupCup, float zOffset) {
        Mesh mesh = holecupCup.GetComponent<MeshFilter>().mesh;

        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = null;
        Vector3[] vertices_new = null;

        int i = 0;
        uvs = mesh.uv;
        vertices_new = vertices;

        RaycastHit hit;
        // The threshold is center.y + 0.8*extents.y. With center y 0 and extents y 1 the mesh
        // spans -1 to 1, and only vertices at y 0.8 or higher move, the top 10% of its height.
        Vector3 halfHeight = mesh.bounds.center + mesh.bounds.extents * 0.8f;

        while (i < vertices.Length) {
            if (halfHeight.y > vertices[i].y) {
                i++;
                continue;
            }

            Vector3 targetV = holecupCup.transform.TransformPoint(vertices[i]);
            targetV.y += 100;

            if (Physics.Raycast(new Ray(targetV, Vector3.down), out hit, float.PositiveInfinity,
                                IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Green"))) {
                Vector3 z = hit.point;
                z.y += zOffset;
                z = holecupCup.transform.InverseTransformPoint(z);
                vertices_new[i] = z;
            }
            i++;
        }
        mesh.uv = uvs;
        mesh.vertices = vertices_new;
        holecupCup.GetComponent<MeshCollider>().sharedMesh = mesh;
        mesh.UploadMeshData(false);
    }
    /// <summary>
    /// Tries the name as given, then lowercased, then uppercased, then trimmed (trimming the
    /// original string, not a cased form). It returns LayerMask.NameToLayer's -1 after logging when
    /// none match.
    /// </summary>
    public static int FindLayerIndex(string layerName) {
        int mask = LayerMask.NameToLayer(layerName);
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.ToLower());
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.ToUpper());
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.Trim());
        if (-1 == mask) Debug.LogError("FindLayerIndex:: " + layerName + " Layer not found!!");

        return mask;
    }
    /// <summary>
    /// Same lookup as FindLayerIndex but returns a bit mask. When no layer is found, 1 &lt;&lt; -1
    /// uses only the low five bits of the shift count (31), so the result is int.MinValue, the bit
    /// for layer 31.
    /// </summary>
    public static int FindLayerMask(string layerName) {
        int mask = LayerMask.NameToLayer(layerName);
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.ToLower());
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.ToUpper());
        if (-1 == mask) mask = LayerMask.NameToLayer(layerName.Trim());
        if (-1 == mask) Debug.LogError("FindLayerMask:: " + layerName + " Layer not found!!");

        return 1 << mask;
    }
    /// <summary>
    /// Casts down from 10 units above pos against the OBMesh layer only. The return value comes
    /// from the hit object's tag: "OB" gives 2, "Hazard" gives 1 and any other tag gives 0. A miss
    /// also returns 2, the same as "OB".
    /// </summary>
    public static int OBMeshCheck(Vector3 pos) {
        RaycastHit hit;
        if (Physics.Raycast(pos + Vector3.up * 10f, Vector3.down, out hit, float.MaxValue, IVUtil.FindLayerMask("OBMesh"))) {

            if (hit.transform.CompareTag("OB")) {
                //OB
                return 2;
            }
            else if (hit.transform.CompareTag("Hazard")) {
                //Hazard
                return 1;
            }
            else {
                return 0;                //nothing..
            }
        }
        else {
            return 2;                   //nothing..
        }
    }
    /// <summary>
    /// The local named _radius actually holds an angle in degrees: 0 for a FRONT course type, 180
    /// otherwise. With center (10, 20) and radius 5, FRONT gives (10, 25) and any other type gives
    /// (10, 15).
    /// </summary>
    public static Vector2 ComputePointOnCircleEdge(Vector2 centerPoint, float radius) {
        Vector2 targetVertex = new Vector2(0.0f, 0.0f);
        int _radius = (Velsalio.IVPuttingSettings.CourseType == Velsalio.CourseType.FRONT) ? 0 : 180;

        targetVertex.x = centerPoint.x + radius * Mathf.Sin(Mathf.Deg2Rad * _radius);
        targetVertex.y = centerPoint.y + radius * Mathf.Cos(Mathf.Deg2Rad * _radius);

        return targetVertex;
    }
    /// <summary>
    /// angle is in degrees, measured from +y toward +x, because sin drives x and cos drives y.
    /// Center (1, 1), radius 2 and angle 90 give (3, 1).
    /// </summary>
    public static Vector2 ComputePointOnCircleEdge2(Vector2 centerPoint, float radius, float angle) {
        Vector2 targetVertex = new Vector2(0.0f, 0.0f);
        float _radius = angle;

        targetVertex.x = centerPoint.x + radius * Mathf.Sin(Mathf.Deg2Rad * _radius);
        targetVertex.y = centerPoint.y + radius * Mathf.Cos(Mathf.Deg2Rad * _radius);

        return targetVertex;
    }

    /// <summary>
    /// 0 means unset, and reading returns 5000 in that case. The setter accepts a nonzero value
    /// only while unset; later nonzero writes are ignored until 0 is written to reset it. Setting
    /// 30, then 40, leaves 30.
    /// </summary>
    public static float RayHeight {
        get {
            if (_rayHeight == 0f) {
                return 5000f;
            }
            else {
                return _rayHeight;
            }
        }
        set {
            if (value == 0f) {
                _rayHeight = value;
                return;
            }
            else {
                if (_rayHeight == 0f) {
                    _rayHeight = value;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Samples up to 100 random (x, z) points in a green_w by green_h rectangle around the green
    /// centre. The first point that passes IsInnerGreen with radius 3.5 and Check_hole_location
    /// ends the loop, and the hole is taken from an Onemesh raycast there. Returns true only when
    /// that raycast hits. Otherwise the lowest-gradient fallback still writes holepos when it can,
    /// but the method returns false.
    /// </summary>
    public static bool Green_hole_pos(Vector3 greenCenterPos, float green_w, float green_h, float stimp, ref Vector3 holepos) {
        float greenCenter_x = greenCenterPos.x;
        float greenCenter_z = greenCenterPos.z;

        float rand_x = 0f;
        float rand_z = 0f;

        int count = 0;
        bool valid_hole = false;

        RaycastHit hit;
        Vector3 check_pos = new Vector3(0f, 0f, 0f);

        count = 0;
        // The ray origin height comes from RayHeight, which is 5000 unless it has been set.
        check_pos.y = RayHeight;

        while (count < 100) {
            count++;
            rand_x = UnityEngine.Random.Range(greenCenter_x - green_w / 2, greenCenter_x + green_w / 2);
            rand_z = UnityEngine.Random.Range(greenCenter_z - green_h / 2, greenCenter_z + green_h / 2);

            if (IVUtil.IsInnerGreen(rand_x, rand_z, 3.5f)) {
                Debug.Log("IsAroundGreen");
                if (Check_hole_location(rand_x, rand_z, stimp)) {
                    Debug.Log("Check_hole_location");
                    check_pos.x = rand_x;
                    check_pos.z = rand_z;
                    if (Physics.Raycast(check_pos, Vector3.down, out hit, float.PositiveInfinity, FindLayerMask("Onemesh"))) {
                        holepos = hit.point;
                        valid_hole = true;
                        break;
                    }
                    else if (Physics.Raycast(check_pos, Vector3.up, out hit, float.PositiveInfinity, FindLayerMask("Onemesh"))) {
                        holepos = hit.point;
                        valid_hole = true;
                        break;
                    }
                    else {
                        // The first candidate passing both checks ends the search even when both
                        // rays miss, so later samples are not tried.
                        valid_hole = false;
                        break;
                    }
                }
            }
        }

        //If valid hole position not found, replace it by using slope info.
        if (!valid_hole) {
            Debug.LogError("******** Gen_Hole_Pos valid_hole = False!! *********");
            float tmp_grad_mag = 0f;
            float min_grad_mag = 100000;
            int min_grad_idx_i = 0;
            int min_grad_idx_j = 0;
            // Scans a 13 by 13 grid (indices -6 to 6, step 0.5, so offsets of -3 to +3 units) for
            // the smallest Get_grad_mag. If no grid point reports a value, the indices stay 0 and
            // the green centre itself is used.
            for (int j = -6; j <= 6; j++) {
                for (int i = -6; i <= 6; i++) {
                    if (Get_grad_mag(greenCenter_x + i * 0.5f, greenCenter_z + j * 0.5f, ref tmp_grad_mag)) {
                        if (tmp_grad_mag < min_grad_mag) {
                            min_grad_mag = tmp_grad_mag;
                            min_grad_idx_i = i;
                            min_grad_idx_j = j;
                        }
                    }
                }
            }
            rand_x = greenCenter_x + min_grad_idx_i * 0.5f;
            rand_z = greenCenter_z + min_grad_idx_j * 0.5f;
            check_pos.x = rand_x;
            // The fallback starts its ray at a fixed y of 20 rather than RayHeight and uses no
            // layer mask, so any collider can supply the point.
            check_pos.y = 20f;
            check_pos.z = rand_z;

            if (Physics.Raycast(check_pos, Vector3.down, out hit, float.PositiveInfinity)) {
                holepos = hit.point;
            }
            else if (Physics.Raycast(check_pos, Vector3.up, out hit, float.PositiveInfinity)) {
                holepos = hit.point;
            }
            else {
                Debug.LogError("********* Green_hole_pos func Fail!! *********");
            }
            return false;
        }

        return valid_hole;
    }

    /// <summary>
    /// True as soon as any of nine points has field mask 2 (green): the centre plus eight
    /// neighbours on a square at dist along each axis, so the corners sit about 1.41*dist away.
    /// </summary>
    public static bool IsAroundGreen(float x, float z, float dist) {
        bool result = false;

        float[] around_x = { 0f, 0f, 1f, 1f, 1f, 0f, -1f, -1f, -1f };
        float[] around_z = { 0f, -1f, -1f, 0f, 1f, 1f, 1f, 0f, -1f };
        Vector3 check_point;
        check_point = new Vector3();

        check_point.y = 1000f;

        for (int i = 0; i < 9; i++) {
            check_point.x = x + around_x[i] * dist;
            check_point.z = z + around_z[i] * dist;

            if (IVFieldChecker.GetFieldMask(check_point) == 2) { //if Green ..
                return true;
            }
        }

        return result;
    }

    /// <summary>
    /// True only when all nine points are green. The 0.717 factor puts the diagonal points about
    /// 1.014*dist out, so the eight outer points lie close to a circle of radius dist. With dist
    /// 3.5 the diagonals are at offsets of ±2.51 on both axes.
    /// </summary>
    public static bool IsInnerGreen(float x, float z, float dist) {
        bool result = true;

        float[] around_x = { 0f, 0f, 0.717f, 1f, 0.717f, 0f, -0.717f, -1f, -0.717f };
        float[] around_z = { 0f, -1f, -0.717f, 0f, 0.717f, 1f, 0.717f, 0f, -0.717f };
        Vector3 check_point;
        check_point = new Vector3();

        check_point.y = 1000f;

        for (int i = 0; i < 9; i++) {
            check_point.x = x + around_x[i] * dist;
            check_point.z = z + around_z[i] * dist;

            if (IVFieldChecker.GetFieldMask(check_point) != 2) { //if not Green ..
                return false;
            }
        }

        return result;
    }

    /// <summary>
    /// Offsets the pivot's (x, z) by the putting distance using ComputePointOnCircleEdge and takes
    /// the hole from a Green-layer raycast there when CheckIfWithInGreen passes. The offset point
    /// depends only on the pivot and the settings, so retries change only the ray start height. If
    /// no point is found, it falls back to the lowest-gradient grid around the unshifted pivot.
    /// holepos is left unchanged when every raycast misses.
    /// </summary>
    public static void ComputeHoleNewPosition(Vector3 holePositionPivot, float green_w, float green_h, float stimp, ref Vector3 holepos) {
        Vector2 holeNewPosition;
        holeNewPosition = new Vector2();

        holeNewPosition.x = holePositionPivot.x;
        holeNewPosition.y = holePositionPivot.z;

        bool found_point = false;
        RaycastHit hit;
        Vector3 check_position;
        check_position = new Vector3();
        // The start height is 500 here, and each iteration adds another 500 (1000, 1500, and so
        // on), up to 30 tries.
        check_position.y += 500;
        int MaxCount = 30;
        int count = 0;

        while (count < MaxCount) {
            count++;
            Vector2 biasedHoleCoordinates = ComputePointOnCircleEdge(holeNewPosition, Velsalio.IVPuttingSettings.Distance);
            check_position = new Vector3(biasedHoleCoordinates.x, check_position.y + 500, biasedHoleCoordinates.y);

            int green_mask = FindLayerMask("Green");

            // Once the point is inside the green, the loop ends after this iteration whether or
            // not the raycasts hit.
            if (CheckIfWithInGreen(check_position.x, check_position.z)) {

                if (
                    Physics.Raycast(check_position, Vector3.down, out hit, float.PositiveInfinity, green_mask)) {
                    holepos = hit.point;
                    found_point = true;
                    break;
                }
                else if (Physics.Raycast(check_position, Vector3.up, out hit, float.PositiveInfinity, green_mask)) {
                    holepos = hit.point;
                    found_point = true;
                    break;
                }
                else {
                    found_point = false;
                    Debug.LogError("Holecup position not found within green region.");
                    break;
                }
            }
        }

        //If valid hole position not found, replace it by using slope info.
        if (!found_point) {
            Debug.LogError("ComputeHoleNewPosition() : Could not find a suitable position. will use default.");
            float tmp_grad_mag = 0f;
            float min_grad_mag = 100000;
            int min_grad_idx_i = 0;
            int min_grad_idx_j = 0;
            for (int j = -6; j <= 6; j++) {
                for (int i = -6; i <= 6; i++) {
                    if (Get_grad_mag(holeNewPosition.x + i * 0.5f, holeNewPosition.y + j * 0.5f, ref tmp_grad_mag)) {
                        if (tmp_grad_mag < min_grad_mag) {
                            min_grad_mag = tmp_grad_mag;
                            min_grad_idx_i = i;
                            min_grad_idx_j = j;
                        }
                    }
                }
            }
            // The grid is centred on the pivot, not on the offset point tested above, and the ray
            // starts at y 20 against the Green layer only.
            check_position.x = holeNewPosition.x + min_grad_idx_i * 0.5f;
            check_position.y = 20f;
            check_position.z = holeNewPosition.y + min_grad_idx_j * 0.5f;

            if (Physics.Raycast(check_position, Vector3.down, out hit, float.PositiveInfinity, FindLayerMask("Green")))
            {
                holepos = hit.point;
                return;
            }
            else if (Physics.Raycast(check_position, Vector3.up, out hit, float.PositiveInfinity, FindLayerMask("Green")))
            {
                holepos = hit.point;
                return;
            }
            else
            {
                Debug.LogError("holepos? ?? ??!!");
            }
        }
    }

    /// <summary>
    /// Checks a 3 by 3 grid at 1-unit spacing around (x, z), casting down from y 500 and then up
    /// against the Green layer. The first point missing in both directions returns false; the empty
    /// branch bodies mean a hit simply passes that point.
    /// </summary>
    public static bool CheckIfWithInGreen(float x, float z) {
        bool result = true;

        float[] around_x = { 0f, 0f, 1f, 1f, 1f, 0f, -1f, -1f, -1f };
        float[] around_z = { 0f, -1f, -1f, 0f, 1f, 1f, 1f, 0f, -1f };
        RaycastHit hit;
        Vector3 check_point = new Vector3();

        int nMask_Green = FindLayerMask("Green");

        check_point.y = 500f;

        for (int i = 0; i < 9; i++) {
            check_point.x = x + around_x[i];
            check_point.z = z + around_z[i];

            if (Physics.Raycast(check_point, Vector3.down, out hit, float.PositiveInfinity, nMask_Green)) { } 
            else if (Physics.Raycast(check_point, Vector3.up, out hit, float.PositiveInfinity, nMask_Green)) { }
            else {
                Debug.LogError("Hole position outside of green");
                return false;
            }
        }

        return result;
    }
}
