namespace Gardalor
{
    /// <summary>
    /// Enumeration that specifies the encoding method of frames sent by the device.
    /// </summary>
    public enum FrameEncodingFormats
    {
        /// <summary>
        /// The encoding method is undefined. Don't use this value.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// The numeric values identify formats, so existing numbers must not be changed.
        /// </summary>
        MJPEG = 1,
        MPEG4_I = 2,
        MPEG4_P = 3,
        AAC = 4,
        BMP = 5,
        H264_I = 6,
        H264_P = 7,
        PCM = 8,
        G711A = 9,
        G711U = 10,
        G72221 = 11,
        G726 = 12,
        G729A = 13,
        GSMAMR = 14,
        IMA = 15,
        MSADPCM = 16
    }
}
