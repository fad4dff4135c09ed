/*
 * Byte-backed decoding kinds; Count equals 6, the number of members declared before it.
 */
namespace Gardalor.Decoders.DecodingSystem
{
    public enum FrameDecodings : byte
    {
        Full = 0,
        Partly = 1,
        OnlyDetection = 2,
        PartlyIntersected = 3,
        PartlyIncluded = 4,
        Another = 5,
        Count = 6,
    }
}
