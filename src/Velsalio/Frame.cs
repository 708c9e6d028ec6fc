/*
 * Downloads one packed image file, splits it into compressed segments, decompresses them into
 * Buffer objects, and then decodes the color data on a worker thread. A caller sets the frame type
 * and the rotate flag, runs Download (a BestHTTP coroutine) or Download2 (an async
 * UnityWebRequest), then the Decode coroutine, and finally Load, which subclasses override to move
 * buffers into textures. For 360 frames the rotate flag sends both the download and the decode to
 * the _temp_ buffers instead of the main ones, so it must keep the same value across both steps.
 * Callers learn the outcome only through the public success flags, which each step clears on
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections;
using System.IO.Compression;
using BestHTTP;

namespace Velsalio
{
    /// <summary>
    /// Base frame holding the segment buffers and status flags; its GetWidth, GetHeight and Load
    /// are stubs that return 0 or do nothing.
    /// </summary>
    public class Frame
    {
        /// <summary>
        /// Image360 files carry color, water and depth segments and decode with the screen decoder;
        /// Image4K files carry only color and depth and decode with the cube decoder.
        /// </summary>
        public enum FrameType
        {
            Image360,
            Image4K
        }

        /// <summary>
        /// Selects the texture that StreamFrame.GetTexture returns; no download path here fills an
        /// alpha buffer, so Alpha has a texture but nothing loads into it.
        /// </summary>
        public enum TextureType
        {
            Color,
            Alpha,
            Water,
            Depth
        }

        /// <summary>
        /// Each step sets its own flag to false before it starts, so a caller polling a flag sees
        /// false until that step finishes successfully.
        /// </summary>
        public bool _downloadSuccessful;
        public bool _decodeSuccessful;
        public bool _loadSuccessful;
        public bool _isValidated;
        /// <summary>
        /// When true, 360 downloads and decodes read and write the _temp_ buffers and leave the
        /// main buffers as they are; 4K frames ignore it.
        /// </summary>
        public bool _isRoate;
        /// <summary>
        /// Set by the StreamFrame constructor: true when the device supports R16 textures, which
        /// decides how Load uploads depth.
        /// </summary>
        public bool _supportsDepthTextureFormats;

        protected string _url;
        /// <summary>
        /// A successful download replaces these Buffer objects wholesale; after that, only Decode
        /// changes the color buffer, by swapping in its decoded array.
        /// </summary>
        public Buffer _colorBuffer;
        public Buffer _alphaBuffer;
        public Buffer _waterBuffer;
        public Buffer _depthBuffer;

        /// <summary>
        /// Filled instead of the main buffers for 360 frames when _isRoate is set; Copy does not
        /// carry them over.
        /// </summary>
        public Buffer _temp_colorBuffer;
        public Buffer _temp_alphaBuffer;
        public Buffer _temp_waterBuffer;
        public Buffer _temp_depthBuffer;

        /// <summary>
        /// Set by the StreamFrame constructor and by Copy; the base GetWidth and GetHeight return 0
        /// whatever these hold.
        /// </summary>
        protected int _width;
        protected int _height;
        protected FrameType _frameType;
        /// <summary>
        /// Start time of the current request; Download2's 360 branch logs the elapsed time after a
        /// successful response.
        /// </summary>
        private DateTime _startTime;

        public Frame()
        {
            Debug.Log($"Frame constructor.");
        }

        ~Frame()
        {
            _colorBuffer = null;
            _alphaBuffer = null;
            _waterBuffer = null;
            _depthBuffer = null;
            Debug.Log($"Frame deconstructor.");

        }

        /// <summary>
        /// Returns 0 in the base class; StreamFrame does not override it.
        /// </summary>
        public virtual int GetWidth()
        {
            return 0;
        }
        public virtual int GetHeight()
        {
            return 0;
        }

        public string GetUrl()
        {
            return _url;
        }

        /// <summary>
        /// Must be set before Download, Download2 and Decode, since each branches on the frame
        /// type.
        /// </summary>
        public void SetType(FrameType type)
        {
            _frameType = type;
        }

        /// <summary>
        /// Reads the four segment sizes from the trailer and checks that the segments it will cut
        /// out fit inside the data. Returns false, with any sizes read so far, for null or
        /// under-16-byte input. Example: length 5000, csize 2000, wsize 1000, dsize 1500 gives end
        /// offsets 2000, 3000 and 4500, all within 5000, so it returns true; with dsize 2500 the
        /// end reaches 5500 and it returns false.
        /// </summary>
        private static bool TryReadSegmentSizes(byte[] data, bool hasWater, out int csize, out int asize, out int wsize, out int dsize)
        {
            csize = asize = wsize = dsize = 0;
            if (data == null || data.Length < 16)
                return false;

            // The last 16 bytes hold four Int32 values in platform byte order: color, alpha, water
            // and depth sizes.
            csize = BitConverter.ToInt32(data, data.Length - 16);
            asize = BitConverter.ToInt32(data, data.Length - 12);
            wsize = BitConverter.ToInt32(data, data.Length - 8);
            dsize = BitConverter.ToInt32(data, data.Length - 4);

            // Segments lie back to back from offset 0 in the order checked, so the running sum is
            // each segment's end offset; the alpha size is neither checked nor added.
            long end = 0;
            foreach (int size in hasWater ? new[] { csize, wsize, dsize } : new[] { csize, dsize })
            {
                // A nonzero size must cover the per-segment header, because callers copy size
                // minus HEADER_SIZE bytes, and a negative count would make Array.Copy throw.
                if (size < 0 || (size != 0 && size < IVADLUtil.HEADER_SIZE))
                    return false;
                end += size;
                if (end > data.Length)
                    return false;
            }
            return true;
        }

        #region 이미지 디코드 실행하는 코루틴
        /// <summary>
        /// Decodes the color buffer's data to RGBA on a new thread and yields once per Unity frame
        /// until the thread ends, so the main thread is not blocked. The matching buffer must
        /// already be filled by a download.
        /// </summary>
        public IEnumerator Decode()
        {
            _decodeSuccessful = false;
            
            if (_frameType == FrameType.Image360) // 360인 경우 쓰레드 호출, 쓰레드로 넘어간 함수에서는 complete 값을 체크하면서 데이터 전달
            {
                if( _isRoate == true ) // 회전용 프레임에서 실행하는 문구 : for 백그라운드로 이미지 ios에서 다운로드, decomp, decode 하기 위해서 
                {
                    Thread workerThread = new Thread(() =>
                    {
                        // The callback swaps the buffer's array for the decoded bytes; GetSize
                        // keeps reporting the trailer size.
                        IVUtil.ImageDecodeScreen_RGBA_astc(_temp_colorBuffer.GetData(), (callback) =>
                        {
                            if (callback != null)
                            {
                                // byte[] 값 할당
                                _temp_colorBuffer.SetData(callback);
                            }
                        });
                    });
                    workerThread.Start();

                    // Polls IsAlive instead of calling Join, because Join would stall the Unity
                    // main thread for the whole decode.
                    while (workerThread.IsAlive)
                    {
                        yield return null;
                    }
                }
                else
                {
                    Thread workerThread = new Thread(() =>
                    {
                        IVUtil.ImageDecodeScreen_RGBA_astc(_colorBuffer.GetData(), (callback) =>
                        {
                            if (callback != null)
                            {
                                // byte[] 값 할당
                                _colorBuffer.SetData(callback);
                            }
                        });
                    });
                    workerThread.Start();

                    while (workerThread.IsAlive)
                    {
                        yield return null;
                    }
                }
            }
            else // 4k 이미지인 경우 쓰레드 호출, 쓰레드로 넘어간 함수에서는 complete 값을 체크하면서 데이터 전달
            {
                Thread workerThread = new Thread(() =>
                {
                    IVUtil.ImageDecodeCUBE_RGBA_astc(_colorBuffer.GetData(), (callback) => {
                        if (callback != null)
                        {
                            _colorBuffer.SetData(callback);
                        }
                    });
                });
                workerThread.Start();

                while (workerThread.IsAlive)
                {
                    yield return null;
                }
            }
            // Set as soon as the worker thread ends, even if the decoder passed null and the
            // buffer kept its input data.
            _decodeSuccessful = true;
        }
        #endregion

        #region 다운로드 함수
        /// <summary>
        /// Async counterpart of Download that uses UnityWebRequest and awaits Task.Yield in a loop
        /// until the request completes. A bad layout logs an error and returns with
        /// _downloadSuccessful still false; a missing 360 segment throws out of the returned task.
        /// The finally block disposes the request on every path, including early returns and
        /// throws.
        /// </summary>
        public async Task Download2(string url)
        {
            _url = url;
            Debug.Log($" @@@@@@@@@@@@@@@@ URL : {url}");

            _downloadSuccessful = false;
            

            if (_frameType == FrameType.Image360) // 360인 경우 파일 한개에서 버퍼 3개 생성
            {
                byte[] cdata = null;
                byte[] wdata = null;
                byte[] ddata = null;

                int csize = 0;
                int asize = 0;
                int dsize = 0;
                int wsize = 0;

                _startTime = DateTime.Now;
                UnityWebRequest webRequest = UnityWebRequest.Get(url);

                try
                {
                    await Task.Yield();

                    UnityWebRequestAsyncOperation op = webRequest.SendWebRequest();

                    while (!op.isDone)
                    {
                        await Task.Yield();
                    }

                    if (webRequest.result == UnityWebRequest.Result.Success)
                    {
                        TimeSpan duration = DateTime.Now - _startTime;
                        Debug.Log(string.Format("이미지 다운로드 요청 완료!! {0}, {1}, {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), duration.TotalSeconds, duration.TotalMilliseconds));

                        // hasWater true makes the check include the water segment between color
                        // and depth.
                        if (!TryReadSegmentSizes(webRequest.downloadHandler.data, true, out csize, out asize, out wsize, out dsize))
                        {
                            Debug.LogError("Invalid image data layout.");
                            return;
                        }

                        // The color segment starts at offset 0; its first HEADER_SIZE bytes are
                        // skipped and the remaining csize - HEADER_SIZE bytes are
                        // LZMA-decompressed. tempdata is csize long, so HEADER_SIZE zero bytes
                        // follow the payload.
                        if (csize != 0)
                        {
                            cdata = new byte[csize];
                            byte[] tempdata = new byte[csize];
                            Array.Copy(webRequest.downloadHandler.data, IVADLUtil.HEADER_SIZE, tempdata, 0, csize - IVADLUtil.HEADER_SIZE);
                            cdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }
                        
                        if (wsize != 0)
                        {
                            wdata = new byte[wsize];
                            byte[] tempdata = new byte[wsize];
                            // Water starts where color ends and depth after water: with csize 2000
                            // and wsize 1000, water's payload is read from 2000 + HEADER_SIZE and
                            // depth's from 3000 + HEADER_SIZE.
                            Array.Copy(webRequest.downloadHandler.data, IVADLUtil.HEADER_SIZE + csize, tempdata, 0, wsize - IVADLUtil.HEADER_SIZE);
                            wdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }
                        if (dsize != 0)
                        {
                            ddata = new byte[dsize];
                            byte[] tempdata = new byte[dsize];
                            Array.Copy(webRequest.downloadHandler.data, IVADLUtil.HEADER_SIZE + csize + wsize, tempdata, 0, dsize - IVADLUtil.HEADER_SIZE);
                            ddata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }

                        // A 360 frame needs all three segments; a zero size leaves its array null
                        // and takes the throw branch.
                        if (cdata != null && wdata != null && ddata != null)
                        {
                            if (_isRoate == true)
                            {
                                // Each Buffer records the compressed segment size from the
                                // trailer, not the decompressed length; Load only checks that size
                                // against zero.
                                _temp_colorBuffer = new Buffer(cdata, csize);
                                _temp_waterBuffer = new Buffer(wdata, wsize);
                                _temp_depthBuffer = new Buffer(ddata, dsize);
                            }
                            else
                            {
                                _colorBuffer = new Buffer(cdata, csize);
                                _waterBuffer = new Buffer(wdata, wsize);
                                _depthBuffer = new Buffer(ddata, dsize);
                            }

                            _downloadSuccessful = true;
                        }
                        else
                        {
                            // The exception leaves the task after the finally block disposes the
                            // request.
                            throw new Exception("Unknown error while downloading image.");
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Error: " + webRequest.error);
                    }
                }
                finally
                {
                    webRequest?.Dispose();
                }

            }
            else // 4k 이미지인 경우 파일 한개에서 버퍼 2개 생성
            {
                // A 4K file carries only color and depth, so depth starts directly at csize.
                byte[] cdata = null;
                byte[] ddata = null;

                int csize = 0;
                int asize = 0;
                int dsize = 0;
                int wsize = 0;

                _startTime = DateTime.Now;
                UnityWebRequest webRequest = UnityWebRequest.Get(url);

                try
                {
                    UnityWebRequestAsyncOperation op = webRequest.SendWebRequest();

                    while (!op.isDone)
                    {
                        await Task.Yield();
                    }

                    if (webRequest.result == UnityWebRequest.Result.Success)
                    {
                        TimeSpan duration = _startTime - DateTime.Now;

                        if (!TryReadSegmentSizes(webRequest.downloadHandler.data, false, out csize, out asize, out wsize, out dsize))
                        {
                            Debug.LogError("Invalid image data layout.");
                            return;
                        }

                        if (csize != 0)
                        {
                            cdata = new byte[csize];
                            byte[] tempdata = new byte[csize];
                            Array.Copy(webRequest.downloadHandler.data, IVADLUtil.HEADER_SIZE, tempdata, 0, csize - IVADLUtil.HEADER_SIZE);
                            cdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }
                        if (dsize != 0)
                        {
                            ddata = new byte[dsize];
                            byte[] tempdata = new byte[dsize];
                            Array.Copy(webRequest.downloadHandler.data, IVADLUtil.HEADER_SIZE + csize, tempdata, 0, dsize - IVADLUtil.HEADER_SIZE);
                            ddata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }

                        // Unlike the 360 branch, a missing segment here does not throw; the flag
                        // simply stays false.
                        if (cdata != null && ddata != null)
                        {
                            _colorBuffer = new Buffer(cdata, csize);
                            _depthBuffer = new Buffer(ddata, dsize);

                            _downloadSuccessful = true;
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Error: " + webRequest.error);
                    }
                }
                finally
                {
                    webRequest?.Dispose();
                }
            }

        }


        /// <summary>
        /// Coroutine variant using BestHTTP: the response callback parses the body and sets
        /// httpRequestFinished, while the loop below yields once per Unity frame until then. The
        /// sizes and arrays are locals captured by the callback. Every callback path sets
        /// httpRequestFinished, so the wait always ends once the callback runs.
        /// </summary>
        public IEnumerator Download(string url)
        {
            _url = url;
            Debug.Log($" @@@@@@@@@@@@@@@@ URL : {url}");

            _downloadSuccessful = false;
            bool httpRequestFinished = false;
            
            if (_frameType == FrameType.Image360) // 360인 경우 파일 한개에서 버퍼 3개 생성 
            {
                byte[] cdata = null;
                byte[] wdata = null;
                byte[] ddata = null;

                int csize = 0;
                int asize = 0;
                int dsize = 0;
                int wsize = 0;

                _startTime = DateTime.Now;
                HTTPRequest request = new HTTPRequest(new Uri(url), (req, resp) =>
                {
                    // The status code is not checked, so any finished response body is parsed as a
                    // frame file; every other request state only ends the wait, and
                    // _downloadSuccessful stays false.
                    if (req.State == HTTPRequestStates.Finished)
                    {
                        TimeSpan duration = _startTime - DateTime.Now;
                        // httpRequestFinished is set before the early return so the waiting loop
                        // can exit.
                        if (!TryReadSegmentSizes(resp.Data, true, out csize, out asize, out wsize, out dsize))
                        {
                            Debug.LogError("Invalid image data layout.");
                            httpRequestFinished = true;
                            return;
                        }
                        if (csize != 0)
                        {
                            cdata = new byte[csize];
                            byte[] tempdata = new byte[csize];
                            Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE, tempdata, 0, csize - IVADLUtil.HEADER_SIZE);
                            cdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }

                        if (wsize != 0)
                        {
                            wdata = new byte[wsize];
                            byte[] tempdata = new byte[wsize];
                            Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE + csize, tempdata, 0, wsize - IVADLUtil.HEADER_SIZE);
                            wdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }
                        if (dsize != 0)
                        {
                            ddata = new byte[dsize];
                            byte[] tempdata = new byte[dsize];
                            Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE + csize + wsize, tempdata, 0, dsize - IVADLUtil.HEADER_SIZE);
                            ddata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }

                        if (cdata != null && wdata != null && ddata != null)
                        {
                            if( _isRoate == true )
                            {
                                _temp_colorBuffer = new Buffer(cdata, csize);
                                _temp_waterBuffer = new Buffer(wdata, wsize);
                                _temp_depthBuffer = new Buffer(ddata, dsize);
                            }
                            else
                            {
                                _colorBuffer = new Buffer(cdata, csize);
                                _waterBuffer = new Buffer(wdata, wsize);
                                _depthBuffer = new Buffer(ddata, dsize);
                            }

                            _downloadSuccessful = true;
                            httpRequestFinished = true;
                        }
                        else
                        {
                            // httpRequestFinished is set before the throw, so the waiting loop
                            // below still ends for this frame.
                            httpRequestFinished = true;
                            throw new Exception("Unknown error while downloading image.");
                        }
                    }
                    else
                    {
                        httpRequestFinished = true;
                    }
                });

                // Send returns at once; completion is signalled only through the callback's flag.
                request.Send();
                while (!httpRequestFinished)
                {
                    yield return null;
                }
            }
            else // 4k 이미지인 경우 파일 한개에서 버퍼 2개 생성
            {
                byte[] cdata = null;
                byte[] ddata = null;

                int csize = 0;
                int asize = 0;
                int dsize = 0;
                int wsize = 0;

                _startTime = DateTime.Now;
                // Same flow as the 360 branch, but only color and depth are read, and _isRoate is
                // ignored.
                HTTPRequest request = new HTTPRequest(new Uri(url), (req, resp) =>
                {
                    if (req.State == HTTPRequestStates.Finished)
                    {
                        TimeSpan duration = _startTime - DateTime.Now;

                        if (!TryReadSegmentSizes(resp.Data, false, out csize, out asize, out wsize, out dsize))
                        {
                            Debug.LogError("Invalid image data layout.");
                            httpRequestFinished = true;
                            return;
                        }

                        if (csize != 0)
                        {
                            cdata = new byte[csize];
                            byte[] tempdata = new byte[csize];
                            Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE, tempdata, 0, csize - IVADLUtil.HEADER_SIZE);
                            cdata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }
                        if (dsize != 0)
                        {
                            ddata = new byte[dsize];
                            byte[] tempdata = new byte[dsize];
                            Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE + csize, tempdata, 0, dsize - IVADLUtil.HEADER_SIZE);
                            ddata = IVADLUtil.Decompress(tempdata, IVADLUtil.CompressType.lzma);
                        }

                        // If either segment is missing, httpRequestFinished is still set, and
                        // _downloadSuccessful stays false.
                        if (cdata != null && ddata != null)
                        {
                            _colorBuffer = new Buffer(cdata, csize);
                            _depthBuffer = new Buffer(ddata, dsize);

                            _downloadSuccessful = true;
                            httpRequestFinished = true;
                        }
                        else
                        {
                            httpRequestFinished = true;
                        }
                    }
                    else
                    {
                        httpRequestFinished = true;
                    }
                });

                request.Send();
                while (!httpRequestFinished)
                {
                    yield return null;
                }
            }
            // One more frame passes after the callback before the coroutine ends.
            yield return null;
        }
        #endregion

        #region 프레임 로드

        /// <summary>
        /// Does nothing in the base class; StreamFrame overrides it to upload buffers into
        /// textures.
        /// </summary>
        public virtual void Load()
        {

        }
        #endregion
        /// <summary>
        /// Copies status flags, the main buffers, URL, type and size from another frame. Buffer is
        /// a class, so both frames share the same Buffer objects, and a later Decode on one changes
        /// the other's data. _isRoate, the _temp_ buffers, _supportsDepthTextureFormats and
        /// _startTime are not copied.
        /// </summary>
        public virtual void Copy(Frame other)
        {
            _downloadSuccessful = other._downloadSuccessful;
            _decodeSuccessful = other._decodeSuccessful;
            _loadSuccessful = other._loadSuccessful;
            _colorBuffer = other._colorBuffer;
            _alphaBuffer = other._alphaBuffer;
            _waterBuffer = other._waterBuffer;
            _depthBuffer = other._depthBuffer;
            _url = other._url;
            _isValidated = other._isValidated;
            _frameType = other._frameType;
            _width = other._width;
            _height = other._height;
        }
    }
}
