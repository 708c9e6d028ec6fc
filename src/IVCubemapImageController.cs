/*
 * Downloads a six-face cubemap of colour and depth data as two halves, splits the joined bytes per
 * face using a 128-byte trailer, inflates each face on worker threads and uploads the result into
 * one of two texture sets bound to six renderers. Two pipelines, the main image and the DGC image,
 * each have their own byte buffers and ImageState field but share the texture sets, the response
 * fields and one lock. Callers start a fetch with GetImage or GetDGC, wait for GetDone, then call
 * SetImage or SetDGC and wait for SetDone. Failures go through HandleException, which stops every
 * coroutine.
 */
#define IV_DEBUG_ON

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using BestHTTP;


public class IVCubemapImageController : MonoBehaviour
{

    /// <summary>
    /// Found with FindObjectOfType in Awake when left unassigned in the Inspector.
    /// </summary>
    [SerializeField] private IVImageDownloader _imageDownloader;
    /// <summary>
    /// Optional: HandleException raises the error code on it only when it is assigned.
    /// </summary>
    [SerializeField] private IVErrorEventChannelSO _loadingErrorChannel;
    /// <summary>
    /// Progress markers in pipeline order: the request coroutines set Downloaded and GetDone,
    /// DecompressData sets Decompressed, Decode sets Decoded, Load sets Loaded, the apply coroutine
    /// sets SetDone, and HandleException sets Error.
    /// </summary>
    public enum ImageState
    {
        NULL,
        Downloaded,
        Decompressed,
        GetDone,
        Decoded,
        Loaded,
        SetDone,
        Error,
    }

    /// <summary>
    /// One set of six colour and six depth face textures; two sets are kept so a load fills one
    /// while the other stays bound to the renderers.
    /// </summary>
    struct CubemapTextures
    {
        public Texture2D[] colorTexture;
        public Texture2D[] depthTexture;

        /// <summary>
        /// Reads the static format flags, so Awake must set them before constructing. Colour faces
        /// are width by height in ASTC 6x6 when the GPU supports it, else RGBA32. Depth faces are a
        /// quarter of the original size per axis, 512 by 512 for the 2048 by 2048 used in Awake, in
        /// RHalf or else RGHalf. The global _IsDepthSupported shader flag is written here too, so
        /// the last set constructed decides it.
        /// </summary>
        public CubemapTextures(int originalWidth, int originalHeight, int width, int height)
        {
            colorTexture = new Texture2D[6];
            depthTexture = new Texture2D[6];
            if (_astcFormatSupport)
            {
                for (int i = 0; i < 6; i++)
                {
                    colorTexture[i] = new Texture2D(width, height, TextureFormat.ASTC_6x6, false);
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    colorTexture[i] = new Texture2D(width, height, TextureFormat.RGBA32, false);
                }
            }
            for (int i = 0; i < 6; i++)
            {
                colorTexture[i].wrapMode = TextureWrapMode.Clamp;
                colorTexture[i].name = "CubemapColorTexture";
            }


            if (_depthFormatSupport)
            {
                for (int i = 0; i < 6; i++)
                {
                    depthTexture[i] = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.RHalf, false);
                }
                Shader.SetGlobalFloat("_IsDepthSupported", 1);
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    depthTexture[i] = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.RGHalf, false);
                }
                Shader.SetGlobalFloat("_IsDepthSupported", 0);
            }

            for (int i = 0; i < 6; i++)
            {
                depthTexture[i].name = "CubemapDepthTexture";
                depthTexture[i].wrapMode = TextureWrapMode.Clamp;
                depthTexture[i].filterMode = FilterMode.Bilinear;
            }
        }
    }
    /// <summary>
    /// Static, so shared by every instance; Awake only ever sets them to true.
    /// </summary>
    public static bool _depthFormatSupport;
    public static bool _astcFormatSupport;
    /// <summary>
    /// Double buffer of face texture sets; _index picks the set the next Load writes into and flips
    /// after each apply.
    /// </summary>
    private CubemapTextures[] _textures = new CubemapTextures[2];
    private int _index = 0;
    /// <summary>
    /// Latest successful response for the first and second half; shared by the main and DGC request
    /// coroutines, which _lock keeps from overlapping.
    /// </summary>
    private HTTPResponse _response0;
    private HTTPResponse _response1;
    /// <summary>
    /// _responseTime is overwritten by each successful response, so after a fetch it holds the
    /// later of the two arrival times.
    /// </summary>
    private DateTime _requestTime;
    private DateTime _responseTime;
    /// <summary>
    /// Six per-face buffers of fixed capacity filled by the request coroutines and inflated in
    /// place by DecompressData; a face length larger than the capacity makes Array.Copy throw,
    /// reported as E401.
    /// </summary>
    private byte[][] _colorBuffer;
    private const int color = 0;
    private byte[][] _depthBuffer;
    private const int depth = 1;

    /// <summary>
    /// Same layout as _colorBuffer and _depthBuffer, used only by the DGC pipeline.
    /// </summary>
    private byte[][] _DGCColorBuffer;
    private byte[][] _DGCDepthBuffer;

    [SerializeField] private ImageState _state;
    public ImageState State { get { return _state; } }
    [SerializeField] private ImageState _DGCState;
    public ImageState DGCState { get { return _DGCState; } }

    /// <summary>
    /// Last code passed to HandleException; a later success does not clear it.
    /// </summary>
    public IVErrorCode ErrorCode;

    /// <summary>
    /// Created only when the landing page is GAME_SCENE, and only then does RequestImageCoroutine
    /// append to it.
    /// </summary>
    private List<Dictionary<string, string>> _logs;
    /// <summary>
    /// Running totals updated by UploadLogs from the size field of each uploaded log entry.
    /// </summary>
    public long downloadSize;
    public int downloadCount;

    // to lock previous request thread.
    private bool _lock = false;

    /// <summary>
    /// Format detection must run before the two CubemapTextures are built because their constructor
    /// reads the static flags. Both texture sets and all four per-face buffer arrays are allocated
    /// once here and reused by every request.
    /// </summary>
    void Awake()
    {
        if (SystemInfo.SupportsTextureFormat(TextureFormat.RHalf))
        {
            _depthFormatSupport = true;
        }
        if (SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_6x6))
        {
            _astcFormatSupport = true;
        }

        if (!_imageDownloader)
        {
            _imageDownloader = FindObjectOfType<IVImageDownloader>();
        }

        _textures = new CubemapTextures[2];
        _textures[0] = new CubemapTextures(2048, 2048, 2048, 1536);
        _textures[1] = new CubemapTextures(2048, 2048, 2048, 1536);

        _state = ImageState.NULL;
        _DGCState = ImageState.NULL;

        _colorBuffer = new byte[6][];
        _depthBuffer = new byte[6][];
        _DGCColorBuffer = new byte[6][];
        _DGCDepthBuffer = new byte[6][];

        for (int i = 0; i < 6; i++)
        {
            _colorBuffer[i] = new byte[505136];
            // 512 * 512 * 2 = 524288 bytes, one two-byte texel per pixel of a 512 by 512 depth
            // face, which is exactly what Load reads pair by pair.
            _depthBuffer[i] = new byte[512 * 512 * 2];
            _DGCColorBuffer[i] = new byte[505136];
            _DGCDepthBuffer[i] = new byte[512 * 512 * 2];
        }

        if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE)
        {
            _logs = new List<Dictionary<string, string>>();
        }
    }

    /// <summary>
    /// Returns at once; progress is seen only through State, and a call made while another request
    /// runs waits on _lock instead of overlapping.
    /// </summary>
    public void GetImage(string url)
    {
        StartCoroutine(RequestImageCoroutine(url));
    }

    public void GetDGC(string url)
    {
        StartCoroutine(RequestDGCCoroutine(url));
    }

    /// <summary>
    /// Load uploads whatever the main buffers hold, so this follows a request that reached GetDone;
    /// renderer[i] receives face i, so more than six renderers run past the face arrays.
    /// </summary>
    public void SetImage(Renderer[] renderer)
    {
        StartCoroutine(LoadAndApplyCoroutine(renderer));
    }

    public void SetDGC(Renderer[] renderer)
    {
        StartCoroutine(LoadAndApplyCoroutine(renderer, true));
    }

    /// <summary>
    /// Aborts only the downloader's most recent request, which during a fetch is the second half.
    /// </summary>
    public void Cancle()
    {
        _imageDownloader.CancleDownload();
    }


    /// <summary>
    /// Waits for _lock, fetches both halves in parallel, joins them, slices out per-face colour and
    /// depth bytes, then inflates them and marks GetDone. The lock is held until GetDone or until
    /// HandleException releases it.
    /// </summary>
    IEnumerator RequestImageCoroutine(string url)
    {
        while (_lock)
        {
            yield return null;
        }
        _lock = true;
        _requestTime = DateTime.Now;

        // Drops the last five characters and appends 0 or 1: "maps/p12.astc" gives
        // "maps/p120.astc" and "maps/p121.astc".
        string urlPrefix = url.Substring(0, url.Length - 5);
        string url0 = urlPrefix + 0 + ".astc";
        string url1 = urlPrefix + 1 + ".astc";

        bool finished0 = false;
        bool finished1 = false;

        _state = ImageState.NULL;

        // Both requests are sent before either completes; each callback sets its finished flag on
        // success or failure, and a failure calls HandleException, which stops this coroutine
        // before the flags are checked.
        _imageDownloader.Download(url0, (_, response) =>
        {
            OnRequestFinished(_, response, true, out finished0);
        });
        _imageDownloader.Download(url1, (_, response) =>
        {
            OnRequestFinished(_, response, false, out finished1);
        });

        while (!(finished0 && finished1)) yield return null;

        // Missing responses or halves under 3000 bytes are rejected as E105; the trailer alone
        // takes the last 128 bytes.
        if (_response0 == null || _response1 == null || _response0.Data.Length < 3000 || _response1.Data.Length < 3000)
        {
            HandleException(IVErrorCode.E105);
            yield break;
        }

        try
        {
            // The halves are joined so face offsets index the combined stream and one face may
            // span both files.
            byte[] data = new byte[_response0.Data.Length + _response1.Data.Length];
            Array.Copy(_response0.Data, 0, data, 0, _response0.Data.Length);
            Array.Copy(_response1.Data, 0, data, _response0.Data.Length, _response1.Data.Length);

            // The trailer is the last 128 bytes: six Int32 face offsets at bytes 0 to 23, then
            // from byte 32 a 16-byte record per face with the colour length at +0 and the depth
            // length at +12, in platform byte order. For data.Length 10000 and face 2, the offset
            // is read at 9880, the colour length at 9936 and the depth length at 9948. Depth bytes
            // follow the colour bytes of the same face.
            for (int i = 0; i < 6; i++)
            {
                int offset = BitConverter.ToInt32(data, data.Length - (128 - (i * 4)));
                int colorCDLen = BitConverter.ToInt32(data, data.Length - (128 - (i * 16 + 32)));
                int depthCDLen = BitConverter.ToInt32(data, data.Length - (128 - (i * 16 + 12 + 32)));

                // A zero length skips the copy and leaves that face's buffer holding the previous
                // image's bytes.
                if (colorCDLen != 0)
                {
                    Array.Copy(data, offset, _colorBuffer[i], 0, colorCDLen);
                }
                if (depthCDLen != 0)
                {
                    Array.Copy(data, offset + colorCDLen, _depthBuffer[i], 0, depthCDLen);
                }
            }
            // Only main-image fetches are logged; spent is request start to last response, e.g.
            // 12:00:00:100 to 12:00:00:450 gives 350ms, and size is the joined byte count.
            if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE)
            {
                Dictionary<string, string> temp = new Dictionary<string, string>
                {
                    { "imageType", "Cube"},
                    { "url", url.Replace("\\", "/") ?? ""},
                    { "request", _requestTime.ToString("HH:mm:ss:fff") ?? ""},
                    { "response", _responseTime.ToString("HH:mm:ss:fff") ?? ""},
                    { "spent", string.Format("{0}ms", (_responseTime - _requestTime).TotalMilliseconds)},
                    { "size", string.Format("{0}",data.Length)},
                    { "ip", IVConfig.UserPublicIP},
                    { "serverLocation", IVConfig.IV_MAP_CDN_ROOT},
                };
                _logs.Add(temp);
            }
        }
        catch (Exception)
        {
            // Any trailer offset or length that falls outside the arrays lands here as E401.
            HandleException(IVErrorCode.E401);
            yield break;
        }

        // DecompressData is async void and sets Decompressed itself when done, so this loop polls
        // each frame while _lock stays held.
        _state = ImageState.Downloaded;
        DecompressData();
        while (_state != ImageState.Decompressed)
            yield return null;

        _state = ImageState.GetDone;
        _lock = false;
    }

    /// <summary>
    /// Same flow as RequestImageCoroutine but fills the DGC buffers and DGC state and writes no log
    /// entry; it shares _lock, the response fields and the request time with the main pipeline.
    /// </summary>
    IEnumerator RequestDGCCoroutine(string url)
    {
        while (_lock)
        {
            yield return null;
        }
        _lock = true;
        _requestTime = DateTime.Now;

        string urlPrefix = url.Substring(0, url.Length - 5);
        string url0 = urlPrefix + 0 + ".astc";
        string url1 = urlPrefix + 1 + ".astc";

        bool finished0 = false;
        bool finished1 = false;

        _DGCState = ImageState.NULL;

        _imageDownloader.Download(url0, (_, response) =>
        {
            OnRequestFinished(_, response, true, out finished0, true);
        });
        _imageDownloader.Download(url1, (_, response) =>
        {
            OnRequestFinished(_, response, false, out finished1, true);
        });

        while (!(finished0 && finished1)) yield return null;

        if (_response0 == null || _response1 == null || _response0.Data.Length < 3000 || _response1.Data.Length < 3000)
        {
            HandleException(IVErrorCode.E105, true);
            yield break;
        }
        try
        {
            byte[] data = new byte[_response0.Data.Length + _response1.Data.Length];
            Array.Copy(_response0.Data, 0, data, 0, _response0.Data.Length);
            Array.Copy(_response1.Data, 0, data, _response0.Data.Length, _response1.Data.Length);

            for (int i = 0; i < 6; i++)
            {
                int offset = BitConverter.ToInt32(data, data.Length - (128 - (i * 4)));
                int colorCDLen = BitConverter.ToInt32(data, data.Length - (128 - (i * 16 + 32)));
                int depthCDLen = BitConverter.ToInt32(data, data.Length - (128 - (i * 16 + 12 + 32)));

                if (colorCDLen != 0)
                {
                    Array.Copy(data, offset, _DGCColorBuffer[i], 0, colorCDLen);
                }
                if (depthCDLen != 0)
                {
                    Array.Copy(data, offset + colorCDLen, _DGCDepthBuffer[i], 0, depthCDLen);
                }
            }
        }
        catch (Exception)
        {
            HandleException(IVErrorCode.E401, true);
            yield break;
        }

        _DGCState = ImageState.Downloaded;
        DecompressData(true);
        while (_DGCState != ImageState.Decompressed)
            yield return null;
        _DGCState = ImageState.GetDone;
        _lock = false;
    }

    /// <summary>
    /// Starts the async load for the chosen pipeline, polls until it reports Loaded, then binds
    /// face i of the current set to renderer[i] and flips _index so the next load fills the other
    /// set. If the load fails, HandleException stops this coroutine while it is still polling.
    /// </summary>
    IEnumerator LoadAndApplyCoroutine(Renderer[] renderer, bool isDGC = false)
    {
        if (isDGC)
        {
            LoadDGC();
            while (_DGCState != ImageState.Loaded)
                yield return null;
        }
        else
        {
            Load();
            while (_state != ImageState.Loaded)
                yield return null;
        }

        // Either pipeline being Loaded allows the bind, but only the pipeline passed in is marked
        // SetDone.
        if (_state == ImageState.Loaded || _DGCState == ImageState.Loaded)
        {
            for (int i = 0; i < renderer.Length; i++)
            {
                renderer[i].material.SetTexture("_MainTex", _textures[_index].colorTexture[i]);
                renderer[i].material.SetTexture("_DepthTexture", _textures[_index].depthTexture[i]);
            }
            // Pre-increment then modulo: 0 becomes 1 and 1 becomes 0.
            _index = ++_index % 2;
            if (isDGC)
            {
                _DGCState = ImageState.SetDone;
            }
            else
            {
                _state = ImageState.SetDone;
            }
        }
    }






    /// <summary>
    /// async void, so callers see completion only through _state. Decode supplies colour as raw
    /// ASTC or as decoded RGBA32, matching the texture format, and each face is uploaded with
    /// Apply(false), so no mipmaps are built. Loaded is set only after all six faces; an exception
    /// partway leaves earlier faces of this set already replaced.
    /// </summary>
    async void Load()
    {
        byte[][] destination = await Decode();
        try
        {
            {
                for (int i = 0; i < 6; i++)
                {
                    _textures[_index].colorTexture[i].LoadRawTextureData(destination[i]);
                    _textures[_index].colorTexture[i].Apply(false);

                    // For a 512 by 512 face, texel x=3, y=1 has cnt 515, lands at initD index 2060
                    // and takes source bytes 1030 and 1031.
                    if (!_depthFormatSupport)
                    {
                        int width = _textures[_index].depthTexture[i].width;
                        int height = _textures[_index].depthTexture[i].height;
                        // RGHalf texels are four bytes: the two half-depth bytes followed by two
                        // zero bytes.
                        byte[] initD = new byte[4 * width * height];
                        int cnt = 0;
                        byte[] bufferDepth = _depthBuffer[i];
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                initD[y * width * 4 + 4 * x] = bufferDepth[2 * cnt];
                                initD[y * width * 4 + 4 * x + 1] = bufferDepth[2 * cnt + 1];
                                initD[y * width * 4 + 4 * x + 2] = 0;
                                initD[y * width * 4 + 4 * x + 3] = 0;
                                cnt++;
                            }
                        }
                        _textures[_index].depthTexture[i].LoadRawTextureData(initD);
                        _textures[_index].depthTexture[i].Apply(false);
                    }
                    else
                    {
                        _textures[_index].depthTexture[i].LoadRawTextureData(_depthBuffer[i]);
                        _textures[_index].depthTexture[i].Apply(false);
                    }
                }
            }

            Debug.Log($"[##] Finish Load to Gpu ({DateTime.Now.ToString("hh-mm-ss-fff")})");
            _state = ImageState.Loaded;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            HandleException(IVErrorCode.E404);
        }
    }
    /// <summary>
    /// Mirror of Load for the DGC buffers and DGC state; it writes into the same texture set chosen
    /// by _index, so main and DGC loads share one double buffer.
    /// </summary>
    async void LoadDGC()
    {
        byte[][] destination = await DecodeDGC();
        try
        {
            {
                for (int i = 0; i < 6; i++)
                {
                    _textures[_index].colorTexture[i].LoadRawTextureData(destination[i]);
                    _textures[_index].colorTexture[i].Apply(false);

                    // Without RHalf, each two-byte depth texel is widened to four bytes with the
                    // upper two zeroed, as in Load.
                    if (!_depthFormatSupport)
                    {
                        int width = _textures[_index].depthTexture[i].width;
                        int height = _textures[_index].depthTexture[i].height;
                        byte[] initD = new byte[4 * width * height];
                        int cnt = 0;
                        byte[] bufferDepth = _DGCDepthBuffer[i];
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                initD[y * width * 4 + 4 * x] = bufferDepth[2 * cnt];
                                initD[y * width * 4 + 4 * x + 1] = bufferDepth[2 * cnt + 1];
                                initD[y * width * 4 + 4 * x + 2] = 0;
                                initD[y * width * 4 + 4 * x + 3] = 0;
                                cnt++;
                            }
                        }
                        _textures[_index].depthTexture[i].LoadRawTextureData(initD);
                        _textures[_index].depthTexture[i].Apply(false);
                    }
                    else
                    {
                        _textures[_index].depthTexture[i].LoadRawTextureData(_DGCDepthBuffer[i]);
                        _textures[_index].depthTexture[i].Apply(false);
                    }
                }
            }

            _DGCState = ImageState.Loaded;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            HandleException(IVErrorCode.E404, true);
        }
    }

    /// <summary>
    /// With GPU ASTC support this returns the inflated colour buffer unchanged; otherwise it
    /// decodes all six faces on a worker thread with IVUtil.ImageDecodeCUBE_RGBA_astc_ver2 and
    /// returns the callback's result, keeping the undecoded buffer when the callback passes null.
    /// </summary>
    async Task<byte[][]> Decode()
    {
        byte[][] decoded = _colorBuffer;
        try
        {
            if (!_astcFormatSupport)
            {
                await Task.Run(() =>
                {
                    IVUtil.ImageDecodeCUBE_RGBA_astc_ver2(_colorBuffer, result =>
                    {
                        if(result != null)
                        {
                            decoded = result;
                        }
                    });
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            HandleException(IVErrorCode.E403, true);
        }
        _state = ImageState.Decoded;
        return decoded;
    }

    /// <summary>
    /// Same as Decode but over _DGCColorBuffer and _DGCState.
    /// </summary>
    async Task<byte[][]> DecodeDGC()
    {
        byte[][] decoded = _DGCColorBuffer;
        try
        {
            if (!_astcFormatSupport)
            {
                await Task.Run(() =>
                {
                    IVUtil.ImageDecodeCUBE_RGBA_astc_ver2(_DGCColorBuffer, result =>
                    {
                        if (result != null)
                        {
                            decoded = result;
                        }
                    });
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            HandleException(IVErrorCode.E403, true);
        }
        _DGCState = ImageState.Decoded;
        return decoded;
    }

    /// <summary>
    /// Called from the download callbacks; isFirst picks which response field is filled. finished
    /// is set to true on both paths, and a failure reports E103 through HandleException first,
    /// which already stops the waiting coroutine.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response, bool isFirst, out bool finished, bool isDGC = false)
    {
        if (response != null && response.IsSuccess)
        {
            _responseTime = DateTime.Now;
            Debug.Log($"[##] Arrive {(isFirst ? "First" : "Second")} Response ({DateTime.Now.ToString("hh-mm-ss-fff")}) : {request.State}");
            if (isFirst)
            {
                _response0 = response;
            }
            else
            {
                _response1 = response;
            }
        }
        else
        {
            Debug.LogError($"Image Download Error {request.State}");
            HandleException(IVErrorCode.E103, isDGC);
        }
        finished = true;
    }

    /// <summary>
    /// async void: faces are inflated one at a time, each step awaiting its own Task.Run, and the
    /// pipeline's Decompressed state is set at the end for the polling request coroutine.
    /// </summary>
    async void DecompressData(bool isDGC = false)
    {
        try
        {
            for (int i = 0; i < 6; i++)
            {
                // With GPU ASTC, the inflated colour data is shifted left 16 bytes in place so
                // block data starts at index 0 for LoadRawTextureData; Array.Copy handles the
                // overlap, and the last 16 bytes keep their old values. The software-decode path
                // gets the buffer unshifted.
                if (_astcFormatSupport)
                {
                    await Task.Run(() =>
                    {
                        if (!isDGC)
                        {
                            IVADLUtil.DecompressBuf(_colorBuffer[i], ref _colorBuffer[i], IVADLUtil.CompressType.zip);
                            Array.Copy(_colorBuffer[i], 16, _colorBuffer[i], 0, _colorBuffer[i].Length - 16);
                        }
                        else
                        {
                            IVADLUtil.DecompressBuf(_DGCColorBuffer[i], ref _DGCColorBuffer[i], IVADLUtil.CompressType.zip);
                            Array.Copy(_DGCColorBuffer[i], 16, _DGCColorBuffer[i], 0, _DGCColorBuffer[i].Length - 16);
                        }
                    });
                }
                else
                {
                    await Task.Run(() =>
                    {
                        if (!isDGC)
                        {
                            IVADLUtil.DecompressBuf(_colorBuffer[i], ref _colorBuffer[i], IVADLUtil.CompressType.zip);
                        }
                        else
                        {
                            IVADLUtil.DecompressBuf(_DGCColorBuffer[i], ref _DGCColorBuffer[i], IVADLUtil.CompressType.zip);
                        }
                    });
                }
                // Depth is inflated for every face, whatever the format support.
                await Task.Run(() =>
                {
                    if (!isDGC)
                    {
                        IVADLUtil.DecompressBuf(_depthBuffer[i], ref _depthBuffer[i], IVADLUtil.CompressType.zip);
                    }
                    else
                    {
                        IVADLUtil.DecompressBuf(_DGCDepthBuffer[i], ref _DGCDepthBuffer[i], IVADLUtil.CompressType.zip);
                    }
                });
            }
            Debug.Log($"[##] Finish Decompress Image ({DateTime.Now.ToString("hh-mm-ss-fff")})");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            HandleException(IVErrorCode.E402, isDGC);
        }
        if (isDGC)
        {
            _DGCState = ImageState.Decompressed;
        }
        else
        {
            _state = ImageState.Decompressed;
        }
    }

    /// <summary>
    /// Needs _logs, which exists only when the landing page is GAME_SCENE. Each entry adds its
    /// parsed size to downloadSize and one to downloadCount before the list goes to
    /// IVUserActivityManager and is cleared.
    /// </summary>
    public void UploadLogs()
    {
        if (_logs.Count == 0)
            return;

        for (int i = 0; i < _logs.Count; i++)
        {
            downloadSize += long.Parse(_logs[i]["size"]);
            downloadCount++;
        }

        SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogDownloadImages(_logs);
        _logs.Clear();
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine on this behaviour, including the other pipeline's
    /// request or apply, not just the failing one; _lock is then released so a later request can
    /// start. Only the named pipeline's state becomes Error.
    /// </summary>
    void HandleException(IVErrorCode errorCode, bool isDGC = false)
    {
        StopAllCoroutines();
        _lock = false;
        _loadingErrorChannel?.RaiseEvent(errorCode);
        ErrorCode = errorCode;
        if (isDGC)
        {
            _DGCState = ImageState.Error;
        }
        else
        {
            _state = ImageState.Error;
        }
    }

}
