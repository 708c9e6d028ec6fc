/*
 * Provides the Buffer holder used by every frame and StreamFrame, which owns the Unity textures a
 * frame is shown with and copies buffers into them. The constructor sizes the textures from the
 * frame type and uses R16 for depth, or an RGB24 fallback where R16 is unsupported. Load then
 * uploads the color, water (360 only) and depth bytes, repacking depth for the fallback format.
 * RotatingStreamFrame and EmptyFrame add nothing to the base Frame.
 */
using System;
using LightBuzz.Jpeg;
using UnityEngine;

namespace Velsalio
{
    /// <summary>
    /// Pairs a byte array with the size given at construction; SetData replaces the array but not
    /// the size, so GetSize keeps returning the original value.
    /// </summary>
    public class Buffer
    {
        private byte[] _buffer;
        private int _size;

        public Buffer(byte[] buffer, int size)
        {
            _buffer = buffer;
            _size = size;
        }

        ~Buffer()
        {
        }

        public byte[] GetData()
        {
            return _buffer;
        }

        public void SetData(byte[] data)
        {
            _buffer = data;
        }

        public int GetSize()
        {
            return _size;
        }
    }

    public class RotatingStreamFrame : Frame
    {
        public RotatingStreamFrame() 
        {
            
        }
    }

    public class EmptyFrame : Frame
    {
        public EmptyFrame() { }

        ~EmptyFrame() { }
    }
    
    public class StreamFrame : Frame
    {
        private Texture2D _colorTexture;
        private Texture2D _alphaTexture;
        private Texture2D _waterTexture;
        private Texture2D _depthTexture;

        /// <summary>
        /// Color and alpha use width by height, while water and depth use a quarter of the original
        /// size in each direction: 4096x2048 gives 1024x512. Integer division drops remainders.
        /// </summary>
        public StreamFrame(int originalWidth, int originalHeight, int width, int height, FrameType frameType)
        {
            Debug.Log($"StreamFrame constructor.");
            _width = width;
            _height = height;
            _frameType = frameType;

            if (SystemInfo.SupportsTextureFormat(TextureFormat.R16))
            {
                Debug.Log($" :::::: Frame.cs :: R16 Support !!!!!!!!!!!!!!!!!!!! ");
            }
            else
            {
                Debug.Log($" :::::: Frame.cs :: R16 not Support !!!!!!!!!!!!!!!!!!!! ");
            }

            if (SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_10x10))
            {
                Debug.Log($" :::::: Frame.cs :: ASTC Support !!!!!!!!!!!!!!!!!!!! ");
            }
            else
            {
                Debug.Log($" :::::: Frame.cs :: ASTC not Support !!!!!!!!!!!!!!!!!!!! ");
            }

            if (_frameType == FrameType.Image360)
            {
                _colorTexture = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
            }
            else
            {
                _colorTexture = new Texture2D(_width, _height, TextureFormat.RGBA32, false);
            }

            _colorTexture.filterMode = FilterMode.Trilinear;
            _colorTexture.wrapMode = TextureWrapMode.Clamp;

            if (_frameType == FrameType.Image360)
            {
                _alphaTexture = new Texture2D(_width, _height, TextureFormat.R8, false);
                _alphaTexture.filterMode = FilterMode.Trilinear;
                _alphaTexture.wrapMode = TextureWrapMode.Clamp;
                
                _waterTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.R8, false);
                _waterTexture.filterMode = FilterMode.Trilinear;
                _waterTexture.wrapMode = TextureWrapMode.Clamp;
            }
            else
            {
                _waterTexture = null;
                _alphaBuffer = null;
            }

            // R16 holds each depth value in one 16-bit channel; the fallback stores the same two
            // bytes in the first two RGB24 channels, and the flag tells Load which layout to
            // write.
            if (!SystemInfo.SupportsTextureFormat(TextureFormat.R16))
            {
                _depthTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.RGB24, false);
                _supportsDepthTextureFormats = false;
            }
            else
            {
                _depthTexture = new Texture2D(originalWidth / 4, originalHeight / 4, TextureFormat.R16, false);
                _supportsDepthTextureFormats = true;
            }

            _depthTexture.filterMode = FilterMode.Trilinear;
            _depthTexture.wrapMode = TextureWrapMode.Clamp;
        }

        ~StreamFrame()
        {
            Debug.Log($"StreamFrame Deconstructor.");
        }

        /// <summary>
        /// Color and Depth are returned for both frame types; Alpha and Water throw for 4K frames,
        /// where those textures are not created.
        /// </summary>
        public Texture2D GetTexture(TextureType type)
        {
            if (type == TextureType.Color)
            {
                return _colorTexture;
            }
            else if (type == TextureType.Alpha)
            {
                if (_frameType == FrameType.Image4K)
                {
                    throw new Exception(" 4K Images do not support ALPHA texture.");
                }

                return _alphaTexture;
            }
            else if (type == TextureType.Water)
            {
                if (_frameType == FrameType.Image4K)
                {
                    throw new Exception(" 4K Images do not support ALPHA texture.");
                }

                return _waterTexture;
            }
            else if (type == TextureType.Depth)
            {
                return _depthTexture;
            }
            else
            {
                throw new Exception("Requesting unknown TextureType");
            }
        }

        /// <summary>
        /// Uploads each buffer whose recorded size is nonzero into its texture and calls Apply,
        /// which must happen on the Unity main thread. LoadRawTextureData throws when the array is
        /// smaller than the texture needs, as does a null buffer; every exception is caught and
        /// logged and leaves _loadSuccessful false.
        /// </summary>
        public override void Load()
        {
            _loadSuccessful = false;
            try
            {
                // load color
                if (_colorBuffer.GetSize() != 0)
                {
                    _colorTexture.LoadRawTextureData(_colorBuffer.GetData());
                    _colorTexture.Apply();
                }

                // For 4K frames the condition is false without touching _waterBuffer, which 4K
                // downloads never set.
                if (_frameType == FrameType.Image360
                        ? _waterBuffer.GetSize() != 0
                        : false)
                {
                    _waterTexture.LoadRawTextureData(_waterBuffer.GetData());
                    _waterTexture.Apply();

                }

                // load depth
                if (_depthBuffer.GetSize() != 0)
                {
                    // Each depth pixel takes 2 bytes in the buffer and 3 in the RGB24 texture,
                    // with the third byte zero. For 1024x512 it reads 1,048,576 bytes and writes
                    // 1,572,864; tempIdx always equals 3 * tempPos because tempPos advances row by
                    // row.
                    if (!_supportsDepthTextureFormats)
                    {
                        int width = _depthTexture.width;
                        int height = _depthTexture.height;
                        byte[] temp = new byte[3 * width * height];
                        int tempPos = 0;
                        byte[] encodedBytes = _depthBuffer.GetData();
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                var encodedIdx = 2 * tempPos;
                                var tempIdx = y * width * 3 + 3 * x;
                                temp[tempIdx + 0] = encodedBytes[encodedIdx + 0];
                                temp[tempIdx + 1] = encodedBytes[encodedIdx + 1];
                                temp[tempIdx + 2] = (byte)0;
                                tempPos++;
                            }
                        }

                        _depthTexture.LoadRawTextureData(temp);
                        _depthTexture.Apply();
                    }
                    else
                    {
                        // With R16 the buffer's 2-bytes-per-pixel data already matches the texture
                        // layout and is uploaded unchanged.
                        _depthTexture.LoadRawTextureData(_depthBuffer.GetData());
                        _depthTexture.Apply();
                    }
                }

                _loadSuccessful = true;
            }
            catch (Exception e)
            {
                Debug.LogError($"error while loading texture data: {e.Message}");
                _loadSuccessful = false;
            }
        }
    }
}
