// Stand-in for the colour conversions of the IPP JPEG library (JpegNativeMethods) that 066_Gardalor's
// FrameConversion calls: planar YCbCr (or grey) pictures to packed BGR24 rows of width * 3 bytes, computed
// here in managed code. Compiled into 066_Gardalor. 0 = done, -1 = a buffer too small.
internal static class JpegNativeMethods
{
    public static int YCbCr444ToBgr(byte[] src, int width, int height, byte[] dst)
    {
        return Convert(src, width, height, dst, width, 1);
    }

    public static int YCbCr422ToBgr(byte[] src, int width, int height, byte[] dst)
    {
        return Convert(src, width, height, dst, width / 2, 2);
    }

    public static int GrayToBgr(byte[] src, int width, int height, byte[] dst)
    {
        int length = width * height;
        if (src.Length < length || dst.Length < length * 3)
            return -1;
        for (int i = 0; i < length; i++)
            dst[3 * i] = dst[3 * i + 1] = dst[3 * i + 2] = src[i];
        return 0;
    }

    /// <summary>Y plane, then Cb and Cr planes of chromaWidth x height (each chroma sample covering step pixels of a row).</summary>
    private static int Convert(byte[] src, int width, int height, byte[] dst, int chromaWidth, int step)
    {
        int length = width * height, chromaLength = chromaWidth * height;
        if (src.Length < length + 2 * chromaLength || dst.Length < length * 3)
            return -1;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int chroma = y * chromaWidth + x / step;
                YCbCr.ToBgr(src[y * width + x], src[length + chroma], src[length + chromaLength + chroma], dst, (y * width + x) * 3);
            }
        return 0;
    }
}
