// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and their enums (TextureFormat,
// RenderTextureFormat, FilterMode, TextureWrapMode): sizes, settings and pixel data are kept (mip level 0 only);
// nothing is drawn on a GPU.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4, R16 = 9, RHalf = 15, RGHalf = 16, RG16 = 62, R8 = 63, ASTC_6x6 = 50, ASTC_10x10 = 52
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Default = 7,
        RG16 = 25
    }

    public class Texture : Object
    {
        protected int m_Width, m_Height;

        protected Texture() { }

        public int width => m_Width;
        public int height => m_Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public sealed class Texture2D : Texture
    {
        byte[] _data;

        Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// mipChain and linear are ignored here. Unity keeps mip levels when mipChain is true and
        /// treats the data as linear rather than sRGB when linear is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            format = textureFormat;
            _data = new byte[DataSize(format, m_Width, m_Height)];
        }


        public TextureFormat format { get; private set; }

        // Bytes per pixel of the uncompressed formats; 0 for block-compressed ones.
        static int BytesPerPixel(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.R8: return 1;
                case TextureFormat.R16: case TextureFormat.RHalf: case TextureFormat.RG16: return 2;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.RGBA32: case TextureFormat.RGHalf: return 4;
                default: return 0;
            }
        }

        static int DataSize(TextureFormat f, int w, int h)
        {
            int bpp = BytesPerPixel(f);
            if (bpp > 0) return w * h * bpp;
            int b = f == TextureFormat.ASTC_6x6 ? 6 : 10; // ASTC blocks of 16 bytes
            return ((w + b - 1) / b) * ((h + b - 1) / b) * 16;
        }

        static float Half(byte[] d, int o) => (float)BitConverter.ToHalf(d, o);
        static void PutHalf(byte[] d, int o, float v) { byte[] b = BitConverter.GetBytes((Half)v); d[o] = b[0]; d[o + 1] = b[1]; }

        Color ReadPixel(int i)
        {
            int bpp = BytesPerPixel(format);
            if (bpp == 0) return new Color(0f, 0f, 0f, 1f);
            int o = i * bpp;
            byte[] d = _data;
            switch (format)
            {
                case TextureFormat.R8: return new Color(d[o] / 255f, 0f, 0f, 1f);
                case TextureFormat.R16: return new Color(BitConverter.ToUInt16(d, o) / 65535f, 0f, 0f, 1f);
                case TextureFormat.RG16: return new Color(d[o] / 255f, d[o + 1] / 255f, 0f, 1f);
                case TextureFormat.RHalf: return new Color(Half(d, o), 0f, 0f, 1f);
                case TextureFormat.RGHalf: return new Color(Half(d, o), Half(d, o + 2), 0f, 1f);
                case TextureFormat.RGB24: return new Color32(d[o], d[o + 1], d[o + 2], 255);
                case TextureFormat.RGBA32: return new Color32(d[o], d[o + 1], d[o + 2], d[o + 3]);
                default: return new Color(0f, 0f, 0f, 1f);
            }
        }

        static byte B(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
        static int N(float v, int max) => (int)Math.Round(Mathf.Clamp01(v) * max);

        void WritePixel(int i, Color c)
        {
            int bpp = BytesPerPixel(format);
            if (bpp == 0) return;
            int o = i * bpp;
            byte[] d = _data;
            switch (format)
            {
                case TextureFormat.R8: d[o] = B(c.r); break;
                case TextureFormat.R16: { ushort v = (ushort)N(c.r, 65535); d[o] = (byte)v; d[o + 1] = (byte)(v >> 8); break; }
                case TextureFormat.RG16: d[o] = B(c.r); d[o + 1] = B(c.g); break;
                case TextureFormat.RHalf: PutHalf(d, o, c.r); break;
                case TextureFormat.RGHalf: PutHalf(d, o, c.r); PutHalf(d, o + 2, c.g); break;
                case TextureFormat.RGB24: d[o] = B(c.r); d[o + 1] = B(c.g); d[o + 2] = B(c.b); break;
                case TextureFormat.RGBA32: d[o] = B(c.r); d[o + 1] = B(c.g); d[o + 2] = B(c.b); d[o + 3] = B(c.a); break;
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Wrap(x, m_Width); y = Wrap(y, m_Height);
            return ReadPixel(y * m_Width + x);
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) { v %= size; return v < 0 ? v + size : v; }
            return v < 0 ? 0 : v >= size ? size - 1 : v;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            WritePixel(y * m_Width + x, color);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        // The bytes are kept as given, in the texture's format (mip level 0).
        public void LoadRawTextureData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            int size = DataSize(format, m_Width, m_Height);
            if (data.Length < size) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            _data = new byte[size];
            Buffer.BlockCopy(data, 0, _data, 0, size);
        }

        /// <summary>
        /// Apply does nothing in this stub. In Unity it copies the CPU pixel data to the GPU. Here
        /// there is no GPU copy, so pixels set are readable at once.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Copies from the active render texture (what Graphics.Blit put there); with none active the screen is read,
        // and nothing is ever drawn on the screen, so that reads as black.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        /// <summary>
        /// recalculateMipMaps is ignored here.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    Color c = rt != null ? rt.PixelAt(sx + i, sy + j) : new Color(0f, 0f, 0f, 1f);
                    SetPixel(destX + i, destY + j, c);
                }
        }

        // Colour at texture coordinates (u, v) in 0..1: nearest pixel for Point filtering, else bilinear.
        internal Color Sample(float u, float v)
        {
            if (filterMode == FilterMode.Point)
                return GetPixel((int)Math.Floor(u * m_Width), (int)Math.Floor(v * m_Height));
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_active;

        RenderTexture() : this(256, 256, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get => s_active; set => s_active = value; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        Color[] _pixels;

        // The render texture's pixels, bottom row first (only Graphics.Blit writes them).
        internal Color[] Pixels
        {
            get
            {
                int n = Math.Max(0, m_Width) * Math.Max(0, m_Height);
                if (_pixels == null || _pixels.Length != n) _pixels = new Color[n];
                return _pixels;
            }
        }

        internal Color PixelAt(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color(0f, 0f, 0f, 0f);
            return Pixels[y * m_Width + x];
        }

        /// <summary>
        /// Create always reports success and Release frees nothing, since there is no GPU surface
        /// to allocate or free, as Unity does.
        /// </summary>
        public bool Create() => true;
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);

        /// <summary>
        /// Each call makes a new texture. Unity instead reuses a released temporary of matching
        /// size and format when its pool holds one.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            temp.Release();
            if (s_active == temp) s_active = null;
        }
    }
}
