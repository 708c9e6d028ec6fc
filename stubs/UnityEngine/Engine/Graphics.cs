// Stand-in for Unity's UnityEngine.GL and Graphics: nothing is drawn on a screen; Graphics.Blit copies a texture's
// pixels, scaled, into a render texture (the material's shader is not run), so that ReadPixels reads them back.
namespace UnityEngine
{
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { Copy(source, dest); }

        static void Copy(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null || dest.width <= 0 || dest.height <= 0) return;
            RenderTexture srcRt = source as RenderTexture;
            Texture2D src2D = source as Texture2D;
            if (srcRt == null && src2D == null) return;
            int w = dest.width, h = dest.height;
            Color[] px = dest.Pixels;
            Color[] copy = srcRt != null ? (Color[])srcRt.Pixels.Clone() : null;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float u = (x + 0.5f) / w, v = (y + 0.5f) / h;
                    if (src2D != null) px[y * w + x] = src2D.Sample(u, v);
                    else
                    {
                        int sx = Mathf.Clamp((int)(u * srcRt.width), 0, srcRt.width - 1);
                        int sy = Mathf.Clamp((int)(v * srcRt.height), 0, srcRt.height - 1);
                        px[y * w + x] = copy.Length > 0 ? copy[sy * srcRt.width + sx] : new Color(0f, 0f, 0f, 0f);
                    }
                }
        }
    }
}
