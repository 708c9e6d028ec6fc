/*
 * Streams compressed 360° views for a ring of 36 slots a 10-degree step apart, and keeps three
 * decoded as a window (left, centre, right) around slot _index. RequestImageCoroutine fills slot
 * 17 and its two neighbours, and RotateCoroutine shifts the window one step, uploads the new
 * centre and then fetches or re-decodes the next neighbour. Each download passes through
 * OnRequestFinished, DecompressData and Decode, and Load uploads the result to GPU textures.
 * Coroutines sync with these callbacks only by polling _state, and failures go to HandleException,
 * which stops every coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using BestHTTP;

using UnityEngine;

public class IV360ImageController : MonoBehaviour
{
    /// <summary>
    /// Coroutines wait on exact values: Downloaded and Decompressed come from response handling,
    /// Decoded from Decode, Loaded from Load, GetDone and GetSideDone from RequestImageCoroutine,
    /// SetDone after binding or rotation, and Error from HandleException.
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
        GetSideDone,
        Error,
    }

    /// <summary>
    /// Reused GPU textures: color at the decoded size, water and depth at a quarter of the source
    /// size, which is 672×340 for Awake's 2688×1360. The constructor reads the static format flags,
    /// so they must be set first.
    /// </summary>
    private struct Texture360
    {
        public Texture2D colorTexture;
        public Texture2D depthTexture;
        public Texture2D waterTexture;

        public Texture360(int originalWidth, int originalHeight, int width, int height)
        {

            // Must agree with Decode, which expands color data to RGBA on the CPU only when ASTC
            // is unsupported.
            if (_astcFormatSupport)
            {
                colorTexture = new Texture2D(width, height, TextureFormat.ASTC_10x10, false);
            }
            else
            {
                colorTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            }

            colorTexture.filterMode = FilterMode.Trilinear;
            colorTexture.wrapMode = TextureWrapMode.Clamp;

            waterTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.R8, false);
            waterTexture.filterMode = FilterMode.Bilinear;
            waterTexture.wrapMode = TextureWrapMode.Clamp;

            // R16 takes the two-byte depth samples as they are; with RGB24, Load spreads each
            // sample across R and G.
            if (_depthFormatSupport)
            {
                depthTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.R16, false);
                Shader.SetGlobalFloat("_IsDepthSupported", 1);
            }
            else
            {
                depthTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.RGB24, false);
                Shader.SetGlobalFloat("_IsDepthSupported", 0);
            }
            depthTexture.filterMode = FilterMode.Bilinear;
            depthTexture.wrapMode = TextureWrapMode.Clamp;

            colorTexture.name = "360ColorTexture";
            waterTexture.name = "360WaterTexture";
            depthTexture.name = "360DepthTexture";
        }
    }

    [SerializeField] private IVImageDownloader _imageDownloader;
    [SerializeField] private IVErrorEventChannelSO _loadingErrorChannel;
    private Texture360 _textures;
    /// <summary>
    /// Static and set only to true in Awake, so every instance shares them.
    /// </summary>
    public static bool _depthFormatSupport = false;
    public static bool _astcFormatSupport = false;

    [SerializeField] private ImageState _state;

    public ImageState State => _state;

    public IVErrorCode ErrorCode;

    /// <summary>
    /// Per-slot payloads for the 36-slot ring; a null water entry means the view has no water mask.
    /// </summary>
    private byte[][] _colorBuffer;
    private byte[][] _waterBuffer;
    private byte[][] _depthBuffer;

    /// <summary>
    /// Marks slots whose buffers are filled, so a rotation can re-decode them instead of
    /// downloading again.
    /// </summary>
    private bool[] _downloadImage;
    /// <summary>
    /// Window entries: 0 is the left neighbour, 1 is the view on screen and 2 is the right
    /// neighbour; _readyImage flags each one.
    /// </summary>
    private byte[][] _decodedColorBuffer;

    private bool[] _readyImage;

    private int _index;

    

    private const int color = 0;
    private const int water = 1;
    private const int depth = 2;

    private string _previousURL;
    private Coroutine rotateCoroutine;
    private DateTime _requestTime;
    private DateTime _responseTime;
    private List<Dictionary<string, string>> _logs;

    public long downloadSize;
    public int downloadCount;

    void Awake()
    {
        if (SystemInfo.SupportsTextureFormat(TextureFormat.R16))
        {
            _depthFormatSupport = true;
        }
        if (SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_10x10))
        {
            _astcFormatSupport = true;
        }

        if (!_imageDownloader)
        {
            _imageDownloader = FindObjectOfType<IVImageDownloader>();
        }

        _textures = new Texture360(2688, 1360, 2048, 1024);

        _state = ImageState.NULL;
        _colorBuffer = new byte[36][];
        _waterBuffer = new byte[36][];
        _depthBuffer = new byte[36][];
        _downloadImage = new bool[36];

        _decodedColorBuffer = new byte[3][];
        _readyImage = new bool[3];

        _index = 17;
        if (SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_10x10))
        {
            // Fixed size for ASTC data; the RGBA case is 2048 × 1024 × 4 = 8,388,608 bytes.
            int arraySize = 337856;
            for (int n = 0; n < 3; n++)
            {
                _decodedColorBuffer[n] = new byte[arraySize];
            }
        }
        else
        {
            int arraySize = 2048 * 1024 * 4;
            for (int n = 0; n < 3; n++)
            {
                _decodedColorBuffer[n] = new byte[arraySize];
            }
        }

        // _logs stays null unless the landing page is the game scene.
        if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE)
        {
            _logs = new List<Dictionary<string, string>>();
        }
    }

    public void GetImage(string url, int dir)
    {
        StartCoroutine(RequestImageCoroutine(url, dir));
    }

    public void SetImage(Renderer renderer)
    {
        LoadAndApplyCoroutine(renderer);
    }

    public void Rotate(bool isRight, Vector3 ballPos, int holenum, int dir, float rotY, Camera camera,
        Renderer renderer)
    {
        rotateCoroutine = StartCoroutine(RotateCoroutine(isRight, ballPos, holenum, dir, rotY, camera, renderer));
    }

    IEnumerator RotateCoroutine(bool isRight, Vector3 ballPos, int holenum, int dir, float rotY, Camera camera,
        Renderer renderer)
    {
        // Waits until the current view and the incoming neighbour are decoded before shifting the
        // window.
        while (!_readyImage[1] || !_readyImage[isRight ? 2 : 0])
        {
            yield return null;
        }

        // A right turn moves the slot forward (35 wraps to 0) and shifts the window left; entry 2
        // still holds a copy of the new centre and is marked not ready until its neighbour is
        // decoded.
        if (isRight)
        {
            // Buffer shift
            _index += 1;
            if (_index > 35)
            {
                _index = 0;
            }

            Array.Copy(_decodedColorBuffer, 1, _decodedColorBuffer, 0, _decodedColorBuffer.Length - 1);
            Array.Copy(_readyImage, 1, _readyImage, 0, _readyImage.Length - 1);
            _readyImage[2] = false;
        }
        else
        {
            // Buffer shift
            _index -= 1;
            if (_index < 0)
            {
                _index = 35;
            }

            Array.Copy(_decodedColorBuffer, 0, _decodedColorBuffer, 1, _decodedColorBuffer.Length - 1);
            Array.Copy(_readyImage, 0, _readyImage, 1, _readyImage.Length - 1);
            _readyImage[0] = false;
        }

        LoadAndApplyCoroutine(renderer);

        Vector3 hole;
        hole = new Vector3();
        // FindSpot fills hole through ref; the returned string is the base URL for the neighbour
        // download.
        string url = IVSingleton<IVSpotFinder>.Instance.FindSpot(ballPos, false, holenum, ref hole, false);
        IVUtil.UpdateBaseMatrixToShader(camera);

        Vector4 shaderBallPos = new Vector4(ballPos.x, ballPos.y, ballPos.z, 1);
        Shader.SetGlobalVector("_IVBallPos", shaderBallPos);
        Shader.SetGlobalFloat("_IVDirY", dir);
        Vector4 shaderBasePos = new Vector4(hole.x, hole.y, hole.z, rotY);
        Shader.SetGlobalVector("_IVBasePosNRotY", shaderBasePos);

        camera.transform.parent.position = ballPos;

        // The slot to prefetch lies one step past the new centre in the turn direction, wrapped
        // into 0..35.
        int nextIndex = isRight ? _index + 1 : _index - 1;
        if (nextIndex > 35)
        {
            nextIndex = 0;
        }

        if (nextIndex < 0)
        {
            nextIndex = 35;
        }

        if (_downloadImage[nextIndex])
        {
            Decode(nextIndex, isRight ? 2 : 0);
        }
        else
        {
            int imageDir = 0;

            if (isRight)
            {
                // Rounds dir to the nearest ten, with a last digit of 4 or more rounding up, then
                // adds ten: dir 34 gives 50, dir 33 gives 40, and 355 gives 370, which wraps to
                // 10.
                imageDir = ((dir + 6) / 10) * 10 + 10;
            }
            else
            {
                // Truncates to the ten below, then subtracts ten: dir 5 gives -10, which wraps to
                // 350.
                imageDir = (dir / 10) * 10 - 10;
            }

            if (imageDir < 0)
            {
                imageDir = 360 + imageDir;
            }

            if (imageDir > 359)
            {
                imageDir -= 360;
            }

            string path = url + imageDir.ToString() + "_m.astc";
            path = IVUtil.CleanURL(path);
            Debug.Log(" path : "  + path);

            _state = ImageState.NULL;

            // On a transport failure OnRequestFinished calls HandleException, which stops this
            // coroutine; the lambda then steps _index and the window back one place. A short or
            // malformed payload reports as successful, so it raises Error without that step back.
            _imageDownloader.Download(path, (request, response) =>
            {
                OnRequestFinished(nextIndex, request, response);
                if (response == null || !response.IsSuccess)
                {
                    if (isRight)
                    {
                        _index -= 1;
                        if (_index < 0)
                        {
                            _index = 35;
                        }

                        Array.Copy(_decodedColorBuffer, 0, _decodedColorBuffer, 1, _decodedColorBuffer.Length - 1);
                        Array.Copy(_readyImage, 0, _readyImage, 1, _readyImage.Length - 1);
                    }
                    else
                    {
                        _index += 1;
                        if (_index > 35)
                        {
                            _index = 0;
                        }

                        Array.Copy(_decodedColorBuffer, 1, _decodedColorBuffer, 0, _decodedColorBuffer.Length - 1);
                        Array.Copy(_readyImage, 1, _readyImage, 0, _readyImage.Length - 1);
                    }
                }
            }, true);

            while (_state != ImageState.Decompressed)
            {
                yield return null;
            }

            // Decode is not awaited; in the RGBA case it later sets Decoded, which overwrites the
            // SetDone written below.
            Decode(nextIndex, isRight ? 2 : 0);
            _downloadImage[nextIndex] = true;
        }

        _state = ImageState.SetDone;
    }

    /// <summary>
    /// Resets the ring and loads the requested direction into slot 17 and entry 1, then fetches
    /// both neighbours after one second. Each request waits for Decompressed and Decoded before the
    /// next starts, so only one download is in flight.
    /// </summary>
    IEnumerator RequestImageCoroutine(string url, int dir)
    {
        _requestTime = DateTime.Now;
        _index = 17;
        for (int n = 0; n < _downloadImage.Length; n++)
        {
            _downloadImage[n] = false;
        }

        for (int n = 0; n < _readyImage.Length; n++)
        {
            _readyImage[n] = false;
        }

        // Values of 360 or more become 0 rather than being reduced modulo 360; truncation maps dir
        // 47 to 40.
        if (dir >= 360)
        {
            dir = 0;
        }

        int imageDir = (dir / 10) * 10;
        int sign = 1;
        int dqNum = _index;

        string path = "";

        path = url + imageDir.ToString() + "_m.astc";

        _state = ImageState.NULL;

        // The lambda captures the variable dqNum, which changes only after the wait for
        // Decompressed that follows this callback.
        _imageDownloader.Download(path, (request, response) => OnRequestFinished(dqNum, request, response), true);

        while (_state != ImageState.Decompressed)
        {
            yield return null;
        }

        _downloadImage[dqNum] = true;
        Decode(dqNum, 1);
        while (_state != ImageState.Decoded)
        {
            yield return null;
        }

        _state = ImageState.GetDone;

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);

        // The sign flips on each pass: n = 1 goes to slot 16 and ten degrees less (entry 0), and n
        // = 2 goes to slot 18 and ten degrees more (entry 2). Starting from 0: 350, then 370,
        // which wraps to 10.
        for (int n = 1; n < 3; n++)
        {
            sign = sign - (sign * 2);
            dqNum = dqNum + (sign * n);
            imageDir = imageDir + (10 * sign * n);
            if (imageDir > 359)
            {
                imageDir = imageDir - 360;
            }

            if (imageDir < 0)
            {
                imageDir = 360 + imageDir;
            }

            path = url + imageDir.ToString() + "_m.astc";
            _state = ImageState.NULL;

            _imageDownloader.Download(path, (request, response) => OnRequestFinished(dqNum, request, response), true);

            while (_state != ImageState.Decompressed)
            {
                yield return null;
            }

            _downloadImage[dqNum] = true;
            Decode(dqNum, n == 1 ? 0 : 2);
            while (_state != ImageState.Decoded)
            {
                yield return null;
            }
        }

        yield return null;

        _state = ImageState.GetSideDone;
    }

    void LoadAndApplyCoroutine(Renderer renderer)
    {
        Load();

        // When Load fails, HandleException has set Error, so the materials keep their previous
        // textures.
        if (_state == ImageState.Loaded)
        {
            renderer.material.SetTexture("_MainTex", _textures.colorTexture);
            renderer.material.SetTexture("_WaterMaskTex", _textures.waterTexture);
            renderer.material.SetTexture("_DepthTexture", _textures.depthTexture);
            _state = ImageState.SetDone;
        }
    }

    /// <summary>
    /// Color comes from window entry 1, while water and depth come from ring slot _index; any
    /// exception, such as LoadRawTextureData rejecting a buffer of the wrong size, is reported as
    /// E408.
    /// </summary>
    void Load()
    {
        try
        {
            _textures.colorTexture.LoadRawTextureData(_decodedColorBuffer[1]);
            _textures.colorTexture.Apply(false);

            if (_waterBuffer[_index] != null)
            {
                Shader.SetGlobalInteger("_IsWater", 1);
                _textures.waterTexture.LoadRawTextureData(_waterBuffer[_index]);
                _textures.waterTexture.Apply(false);
            }
            else
            {
                Shader.SetGlobalInteger("_IsWater", 0);
            }

            if (!_depthFormatSupport)
            {
                // Pixel k's bytes 2k and 2k+1 become R and G, and B is 0; pixel 1 copies org[2]
                // and org[3] into newColor[3] and newColor[4]. The loop reads 672 × 340 × 2 =
                // 456,960 bytes, the size OnRequestFinished allocates for depth.
                int oldWidth = 672;
                int oldHeight = 340;
                byte[] newColor = new byte[3 * oldWidth * oldHeight];
                int count = 0;
                byte[] org = _depthBuffer[_index];
                for (int j = 0; j < oldHeight; j++)
                {
                    for (int i = 0; i < oldWidth; i++)
                    {
                        newColor[j * oldWidth * 3 + 3 * i] = org[2 * count];
                        newColor[j * oldWidth * 3 + 3 * i + 1] = org[2 * count + 1];
                        newColor[j * oldWidth * 3 + 3 * i + 2] = 0;
                        count++;
                    }
                }

                _textures.depthTexture.LoadRawTextureData(newColor);
                _textures.depthTexture.Apply(false);
            }
            else
            {
                _textures.depthTexture.LoadRawTextureData(_depthBuffer[_index]);
                _textures.depthTexture.Apply(false);
            }

            Debug.Log("[##] Finish Load to Gpu (" + DateTime.Now.ToString("hh-mm-ss-fff") + ")");
            _state = ImageState.Loaded;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);

            HandleException(IVErrorCode.E408);
        }
    }

    /// <summary>
    /// Fills window entry destIndex from ring slot srcIndex; callers start it without awaiting and
    /// watch _state and _readyImage.
    /// </summary>
    async Task Decode(int srcIndex, int destIndex)
    {
        int startIndex = _index;
        // This assigns a reference, not a copy, and with ASTC support it is the only step.
        _decodedColorBuffer[destIndex] = _colorBuffer[srcIndex];

        try
        {
            if (!_astcFormatSupport)
            {
                byte[] decoded = null;
                await Task.Run(() =>
                {
                    IVUtil.ImageDecodeScreen_RGBA_astc(_colorBuffer[srcIndex], (result) =>
                    {
                        decoded = result;
                    });
                });

                // The code after await resumes on Unity's main-thread synchronization context; a
                // result is kept only if no rotation moved _index meanwhile.
                if (decoded != null && _index == startIndex)
                {
                    _decodedColorBuffer[destIndex] = decoded;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);

            HandleException(IVErrorCode.E407);
        }

        // Decoded is set even when the window moved, so waiting loops move on, but the entry is
        // marked ready only when _index is unchanged.
        _state = ImageState.Decoded;
        if (_index == startIndex)
        {
            _readyImage[destIndex] = true;
        }
    }

    /// <summary>
    /// The payload holds the color, water and depth blocks back to back, and the trailer stores
    /// their sizes as 32-bit integers at Length-16, Length-8 and Length-4.
    /// </summary>
    void OnRequestFinished(int index, HTTPRequest request, HTTPResponse response)
    {
        int colorSize = 0;
        int depthSize = 0;
        int waterSize = 0;
        if (response != null && response.IsSuccess == true)
        {
            _responseTime = DateTime.Now;
            Debug.Log($"[##] Arrive Response ({DateTime.Now.ToString("hh-mm-ss-fff")}) : {request.State}");

            // Responses under 3000 characters when read as text fail with E105 before any parsing.
            if (response.DataAsText.Length < 3000)
            {
                HandleException(IVErrorCode.E105);
                return;
            }

            try
            {
                colorSize = BitConverter.ToInt32(response.Data, response.Data.Length - 16);
                waterSize = BitConverter.ToInt32(response.Data, response.Data.Length - 8);
                depthSize = BitConverter.ToInt32(response.Data, response.Data.Length - 4);

                // The sum is taken as long so it cannot wrap: 2,147,483,647 + 1 would overflow int
                // and pass the bound.
                if (colorSize < 0 || waterSize < 0 || depthSize < 0 ||
                    (long)colorSize + waterSize + depthSize > response.Data.Length)
                {
                    HandleException(IVErrorCode.E405);
                    return;
                }

                if (colorSize != 0)
                {
                    if (_colorBuffer[index] == null || _colorBuffer[index].Length < response.Data.Length)
                    {
                        _colorBuffer[index] = new byte[337856];
                    }

                    Array.Copy(response.Data, 0, _colorBuffer[index], 0, colorSize);
                }

                if (waterSize > 0)
                {
                    if (_waterBuffer[index] == null || _waterBuffer[index].Length < waterSize)
                    {
                        _waterBuffer[index] = new byte[waterSize];
                    }

                    // Water starts at colorSize and depth at colorSize + waterSize; sizes 300000
                    // and 20000 place depth at 320000.
                    Array.Copy(response.Data, colorSize, _waterBuffer[index], 0, waterSize);
                }
                else
                {
                    // With the slot cleared, Load sets _IsWater to 0 for this view.
                    _waterBuffer[index] = null;
                }

                if (depthSize != 0)
                {
                    if (_depthBuffer[index] == null || _depthBuffer[index].Length < waterSize)
                    {
                        _depthBuffer[index] = new byte[456960];
                    }

                    Array.Copy(response.Data, colorSize + waterSize, _depthBuffer[index], 0, depthSize);
                }

                _state = ImageState.Downloaded;

                if (IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>()
                    {
                        { "imageType", "360" },
                        { "url", request.Uri.ToString().Replace("\\", "/") ?? "" },
                        { "request", _requestTime.ToString("HH:mm:ss:fff") ?? "" },
                        { "response", _responseTime.ToString("HH:mm:ss:fff") ?? "" },
                        { "spent", $"{(_responseTime - _requestTime).TotalMilliseconds}ms"},
                        { "size", $"{response.Data.Length}" },
                        { "ip", IVConfig.UserPublicIP },
                        { "serverLocation", IVConfig.IV_MAP_CDN_ROOT}
                    };

                    _logs.Add(headers);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                HandleException(IVErrorCode.E405);
            }

            // A caught exception leaves Error instead of Downloaded, which skips decompression.
            if (_state == ImageState.Downloaded)
            {
                DecompressData(index);
            }
        }
        else
        {
            Debug.LogError("Image Download Error");
            HandleException(IVErrorCode.E104);
            return;
        }
    }
    
   /// <summary>
   /// Inflates each present buffer on a worker thread and replaces it through ref. As async void it
   /// cannot be awaited, so failures are caught here and reported as E406.
   /// </summary>
   private async void DecompressData(int index)
   {
       try
       {
            if (_colorBuffer[index].Length != 0)
            {
                if (_astcFormatSupport)
                {
                    await Task.Run(() =>
                    {
                        IVADLUtil.DecompressBuf(_colorBuffer[index], ref _colorBuffer[index],
                            IVADLUtil.CompressType.zip);
                        // Drops the first 16 bytes by shifting within the same array, and
                        // Array.Copy handles the overlap; the length is unchanged, so the last 16
                        // bytes keep their old values.
                        Array.Copy(_colorBuffer[index], 16, _colorBuffer[index], 0, _colorBuffer[index].Length - 16);
                    });
                }
                else
                {
                    await Task.Run(() =>
                    {
                        IVADLUtil.DecompressBuf(_colorBuffer[index], ref _colorBuffer[index],
                            IVADLUtil.CompressType.zip);
                    });
                }
            }

            if (_waterBuffer[index] != null)
            {
                await Task.Run(() =>
                {
                    IVADLUtil.DecompressBuf(_waterBuffer[index], ref _waterBuffer[index], IVADLUtil.CompressType.zip);
                });
            }

            if (_depthBuffer[index] != null)
            {
                await Task.Run(() =>
                {
                    IVADLUtil.DecompressBuf(_depthBuffer[index], ref _depthBuffer[index], IVADLUtil.CompressType.zip);
                });
            }

            Debug.Log("[##] Finish Decompress Image (" + System.DateTime.Now.ToString("hh-mm-ss-fff") + ")");
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);

            HandleException(IVErrorCode.E406);
        }

        // Also reached after a failure; by then HandleException has stopped the coroutines that
        // poll for this state.
        _state = ImageState.Decompressed;
   }

    public void UploadLogs()
    {
        // With an empty list, the counters and the activity manager are left untouched.
        if (_logs.Count == 0)
        {
            return;
        }

        for(int i = 0; i < _logs.Count; ++i)
        {
            // Parses back the size string written by OnRequestFinished, and clears the list
            // afterwards so each entry is sent once.
            downloadSize += long.Parse(_logs[i]["size"]);
            downloadCount++;
        }

        
        SingletonMonoBehaviour<IVUserActivityManager>.Instance.LogDownloadImages(_logs);
        _logs.Clear();
    }

    private void HandleException(IVErrorCode errorCode)
    {
        // Stopped first so no wait loop keeps polling, then the error is raised if a channel is
        // assigned.
        StopAllCoroutines();
        _loadingErrorChannel?.RaiseEvent(errorCode);
        ErrorCode = errorCode;
        _state = ImageState.Error;
    }
}
