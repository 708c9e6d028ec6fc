// Replacement for the LightBuzz.Jpeg library (a JPEG decoder) over StbImageSharp: JpegDecoder.Decode gives the
// pixels of a JPEG image, rows top to bottom, in the pixel format asked for.
using System;
using StbImageSharp;

namespace LightBuzz.Jpeg
{
    public enum PixelFormat
    {
        RGB,
        Gray8bit
    }

    [Flags]
    public enum Flag
    {
        NONE = 0
    }

    public class JpegDecoder
    {
        /// <summary>The decoded pixels (3 bytes each for RGB, 1 for Gray8bit), or null with width and height 0 when the
        /// data is not an image.</summary>
        public byte[] Decode(byte[] data, PixelFormat format, Flag flags, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length == 0) return null;
            ColorComponents components = format == PixelFormat.Gray8bit ? ColorComponents.Grey : ColorComponents.RedGreenBlue;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, components);
            }
            catch (Exception)
            {
                return null;
            }
            if (image?.Data == null) return null;
            width = image.Width;
            height = image.Height;
            return image.Data;
        }
    }
}
