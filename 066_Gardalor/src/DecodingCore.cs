using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

// The decoding core that the decoders of this part stand on, missing from the repository and written from
// its callers here (IppVideoDecoder, VideoDecoderBase, the FFmpeg decoders, FrameConversion).

/// <summary>
/// A decoder of frames of one stream, as the decoder service (IDecoderService) hands it out. The video decoders
/// derive from VideoDecoderBase; TryGetDecodedFrame copies the last picture out again.
/// </summary>
public abstract class DecoderBase
{
    /// <summary>Whether the decoder can take frames now.</summary>
    public virtual bool CanDecode
    {
        get { return true; }
    }

    /// <summary>Whether the decoder can write its pictures straight into a caller's buffer.</summary>
    public virtual bool SupportsDirectCopy
    {
        get { return false; }
    }

    /// <summary>The last decoded picture (BGR24) at the given size (empty: the decoded size) into the buffer.</summary>
    public abstract bool TryGetDecodedFrame(ref byte[] decodedBuffer, ref int decodedFrameNumber, Int32Size size);

    /// <summary>Forgets the stream: the next frame starts it anew.</summary>
    public abstract void Reset();
}

/// <summary>The frame that a video decoder works on with its state (the frame contexts of this copy stand out of the build).</summary>
public abstract class DecoderContext
{
}

/// <summary>Sampling of the colour planes of a JPEG picture.</summary>
public enum Ipp_JPEG_SAMPLING
{
    UnknownYCbCr = 0,
    YCbCr444 = 1,
    YCbCr422 = 2,
    YCbCr420 = 3,
    YCbCr411 = 4
}

internal static class BitMath
{
    /// <summary>value rounded up to a multiple of alignment: AlignUp(1366, 8) = 1368.</summary>
    public static int AlignUp(int value, int alignment)
    {
        return (value + alignment - 1) / alignment * alignment;
    }

    public static Int32Size AlignSizeUp(Int32Size size, int alignment)
    {
        return new Int32Size(AlignUp(size.Width, alignment), AlignUp(size.Height, alignment));
    }

    /// <summary>Bytes of a row of width pixels at bitsPerPixel, rounded up to whole 32-bit words.</summary>
    public static int GetStride(int width, int bitsPerPixel)
    {
        return (width * bitsPerPixel + 31) / 32 * 4;
    }
}

internal static class PixelFormatInfo
{
    public static int GetBitsPerPixel(McPixelFormats format)
    {
        switch (format)
        {
            case McPixelFormats.YUV420P:
                return 12;
            case McPixelFormats.BGR24:
            case McPixelFormats.NV12:
                return 24;
            default:
                throw new ArgumentOutOfRangeException("format", format, null);
        }
    }
}

internal static class PixelFormatMapper
{
    public static FFmpegPixelFormat ToFFmpeg(McPixelFormats format)
    {
        switch (format)
        {
            case McPixelFormats.YUV420P:
                return FFmpegPixelFormat.PIX_FMT_YUV420P;
            case McPixelFormats.BGR24:
                return FFmpegPixelFormat.PIX_FMT_BGR24;
            default:
                return FFmpegPixelFormat.PIX_FMT_NONE;
        }
    }

    public static McPixelFormats ToPublic(FFmpegPixelFormat format)
    {
        switch (format)
        {
            case FFmpegPixelFormat.PIX_FMT_YUV420P:
            case FFmpegPixelFormat.PIX_FMT_YUVJ420P:
                return McPixelFormats.YUV420P;
            case FFmpegPixelFormat.PIX_FMT_BGR24:
                return McPixelFormats.BGR24;
            default:
                return McPixelFormats.Unknown;
        }
    }
}

internal static class ScaleQualityMapper
{
    public static SwsFlags ToSwsFlags(IppScaleQuality quality)
    {
        return quality == IppScaleQuality.Nearest ? SwsFlags.SWS_POINT : SwsFlags.SWS_BILINEAR;
    }
}

internal static class ImageScaler
{
    /// <summary>
    /// Copies a picture into a larger buffer (offset into dst) and fills the margin from the picture's edge: each
    /// row's last byte is repeated to the right, the last row downwards.
    /// </summary>
    public static void CopyWithPadding(byte[] src, byte[] dst, int offset, int srcWidth, int srcHeight, int srcStride,
        int dstWidth, int dstHeight, int dstStride)
    {
        int rowBytes = Math.Min(srcStride, dstStride);
        for (int y = 0; y < dstHeight; y++)
        {
            int srcRow = Math.Min(y, srcHeight - 1) * srcStride;
            int dstRow = offset + y * dstStride;
            Buffer.BlockCopy(src, srcRow, dst, dstRow, rowBytes);
            for (int x = rowBytes; x < dstStride; x++)
                dst[dstRow + x] = src[srcRow + rowBytes - 1];
        }
    }
}

internal static class YuvToBgrConverter
{
    /// <summary>Planar YUV 4:2:0 (BT.601) to packed BGR24 rows of width * 3 bytes; -1 when a buffer is too small.</summary>
    public static int RawYuv420ToBgr(byte[] yuv, int width, int height, byte[] bgr)
    {
        int lumaLength = width * height, chromaWidth = width / 2, chromaLength = chromaWidth * (height / 2);
        if (yuv.Length < lumaLength + 2 * chromaLength || bgr.Length < lumaLength * 3)
            return -1;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int chroma = (y / 2) * chromaWidth + x / 2;
                YCbCr.ToBgr(yuv[y * width + x], yuv[lumaLength + chroma], yuv[lumaLength + chromaLength + chroma], bgr, (y * width + x) * 3);
            }
        return 0;
    }
}

/// <summary>BT.601 YCbCr (full range, as JPEG has it) to B, G, R.</summary>
internal static class YCbCr
{
    public static void ToBgr(byte y, byte cb, byte cr, byte[] bgr, int index)
    {
        double u = cb - 128, v = cr - 128;
        bgr[index] = Clamp(y + 1.772 * u);
        bgr[index + 1] = Clamp(y - 0.344136 * u - 0.714136 * v);
        bgr[index + 2] = Clamp(y + 1.402 * v);
    }

    private static byte Clamp(double value)
    {
        return (byte)(value < 0 ? 0 : value > 255 ? 255 : Math.Round(value));
    }
}

internal static class ErrorLog
{
    public static void LogException(Exception e, string message)
    {
        Logger.LogException(e, message);
    }

    public static void ReportConversionError(string format)
    {
        Logger.LogError("Could not convert a picture to " + format);
    }
}
