/*
 * Decoder kinds with explicit, non-contiguous codes. default(FrameDecoderTypes) is 0, which
 * matches no member, so an unset value is never a valid decoder.
 */
namespace Gardalor
{
    /// <summary>
    /// Коды декодеров
    /// </summary>
    public enum FrameDecoderTypes
    {
        IntelH264Ipp61 = 101,
        FFmpegH264Lav53 = 202,
        FFmpegH264Hw = 203,
        FFmpegH264Sw = 204,
        FFmpegHevc = 502,
        IntelMpeg4Ipp61 = 104,
        FFmpegMpeg4Lav53 = 205,
        NMjpegDecoder = 601,
        FFmpegMjpegDecoder = 602,
        IntelMjpegDecoder = 106,
        FFmpegMxPegDecoder = 702,
    }
}
