using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using SharpCompress.Compressors.LZMA;

/// <summary>
/// Decompression of downloaded image sections (colour, alpha, water, depth).
/// A compressed section starts with a HEADER_SIZE-byte header that only names its compression:
/// the type's name in ASCII ("zip" or "lzma"), padded with zero bytes. A section without such a
/// header is raw. The body after the header is, for zip, a zip archive whose first entry holds the
/// data (stored or deflated), and for lzma, an LZMA stream in the .lzma (LZMA-alone) layout:
/// 5 property bytes, the little-endian int64 uncompressed size (-1 when unknown, the stream then
/// ends with an end marker), then the compressed data. Bytes after the end of either stream are
/// ignored, so a body may sit in a larger buffer.
/// </summary>
public static class IVADLUtil
{
    public enum CompressType
    {
        raw,
        zip,
        lzma
    }

    public const int HEADER_SIZE = 16;

    /// <summary>
    /// The compression named by the section's header; raw when it has none.
    /// </summary>
    public static CompressType CheckDataHeader(byte[] data)
    {
        if (data == null || data.Length < HEADER_SIZE)
            return CompressType.raw;

        foreach (CompressType type in new[] { CompressType.zip, CompressType.lzma })
        {
            byte[] name = Encoding.ASCII.GetBytes(type.ToString());
            bool match = true;
            for (int i = 0; i < HEADER_SIZE; i++)
            {
                byte expected = i < name.Length ? name[i] : (byte)0;
                if (data[i] != expected)
                {
                    match = false;
                    break;
                }
            }
            if (match)
                return type;
        }
        return CompressType.raw;
    }

    /// <summary>
    /// Decompresses a body (the section without its header). raw returns the body itself.
    /// Throws InvalidDataException when the body is not of the given type.
    /// </summary>
    public static byte[] Decompress(byte[] body, CompressType type)
    {
        switch (type)
        {
            case CompressType.zip:
                return DecompressZip(body);
            case CompressType.lzma:
                return DecompressLzma(body);
            default:
                return body;
        }
    }

    /// <summary>
    /// Decompresses the section in src (its header, if any, is skipped) into dst. dst is reused when
    /// it can hold the result (its tail is left as it was), else replaced by a new array; dst may be
    /// src itself.
    /// </summary>
    public static void DecompressBuf(byte[] src, ref byte[] dst, CompressType type)
    {
        int offset = CheckDataHeader(src) == CompressType.raw ? 0 : HEADER_SIZE;
        byte[] body = new byte[src.Length - offset];
        Array.Copy(src, offset, body, 0, body.Length);

        byte[] data = Decompress(body, type);

        if (dst != null && dst.Length >= data.Length)
            Array.Copy(data, 0, dst, 0, data.Length);
        else
            dst = data;
    }

    static byte[] DecompressZip(byte[] body)
    {
        // Reads the first local file entry, so data after the archive does not matter.
        const int LocalHeaderSize = 30;
        if (body.Length < LocalHeaderSize || BitConverter.ToUInt32(body, 0) != 0x04034b50)
            throw new InvalidDataException("zip: no local file header");

        ushort method = BitConverter.ToUInt16(body, 8);
        int compressedSize = BitConverter.ToInt32(body, 18);
        int nameLength = BitConverter.ToUInt16(body, 26);
        int extraLength = BitConverter.ToUInt16(body, 28);
        int start = LocalHeaderSize + nameLength + extraLength;
        if (start > body.Length)
            throw new InvalidDataException("zip: truncated entry");

        if (method == 0)
        {
            if (compressedSize < 0 || start + compressedSize > body.Length)
                throw new InvalidDataException("zip: truncated entry");
            byte[] stored = new byte[compressedSize];
            Array.Copy(body, start, stored, 0, compressedSize);
            return stored;
        }
        if (method != 8)
            throw new InvalidDataException("zip: unsupported method " + method);

        using (MemoryStream input = new MemoryStream(body, start, body.Length - start))
        using (DeflateStream deflate = new DeflateStream(input, CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            deflate.CopyTo(output);
            return output.ToArray();
        }
    }

    static byte[] DecompressLzma(byte[] body)
    {
        const int PropertiesSize = 5;
        const int LzmaHeaderSize = PropertiesSize + 8;
        if (body.Length < LzmaHeaderSize)
            throw new InvalidDataException("lzma: truncated header");

        byte[] properties = new byte[PropertiesSize];
        Array.Copy(body, properties, PropertiesSize);
        long outputSize = BitConverter.ToInt64(body, PropertiesSize);

        using (MemoryStream input = new MemoryStream(body, LzmaHeaderSize, body.Length - LzmaHeaderSize))
        using (LzmaStream lzma = new LzmaStream(properties, input, -1, outputSize))
        using (MemoryStream output = new MemoryStream())
        {
            lzma.CopyTo(output);
            if (outputSize >= 0 && output.Length != outputSize)
                throw new InvalidDataException("lzma: truncated data");
            return output.ToArray();
        }
    }
}
