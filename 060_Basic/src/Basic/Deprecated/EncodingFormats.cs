/*
 * Obsolete with a warning only, since the error flag is false. Members are numbered implicitly
 * from Undefined = 0, so reordering them changes stored values.
 */
using System;
using System.Runtime.CompilerServices;

namespace Basic.Deprecated
{
    /// <summary>
    /// Формат сжатия данных
    /// </summary>
    [Obsolete("Оставлено для совместимости со старыми плагинами", false)]
    public enum EncodingFormats
    {
        Undefined,
        MJPEG,
        MPEG4_I,
        MPEG4_P,
        AAC,
        BMP,
        H264_I,
        H264_P,
        PCM,
        G711A,
        G711U,
        G7221,
        G726,
        G729A,
        GSMAMR,
        IMA,
        MSADPCM,
        RTPAAC,
        MPEGAudio
    }
}
