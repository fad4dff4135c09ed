namespace Gardalor
{
    /// <summary>
    /// Pixel formats of decoded pictures. The decoders name some formats twice (planar YUV 4:2:0 as YUV420P and,
    /// where it is to be converted for display, YCbCr420_To_BGR_Safe; BGR24 / Bgr24): the names share a value.
    /// </summary>
    public enum McPixelFormats
    {
        Unknown = 0,

        /// <summary>Planar YUV 4:2:0: the Y plane, then the U and V planes at half width and height.</summary>
        YUV420P = 1,
        YCbCr420_To_BGR_Safe = YUV420P,

        /// <summary>Packed 24-bit B, G, R.</summary>
        BGR24 = 2,
        Bgr24 = BGR24,

        /// <summary>Y, U and V as three full planes (4:2:0 chroma upsampled, FrameConversion.UpsampleYuv420Planar).</summary>
        NV12 = 3
    }
}
