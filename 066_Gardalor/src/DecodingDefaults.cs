/*
 * Holds the default frame decoding kind, initially Partly, which PlainFrame reads.
 */
using Gardalor.Decoders.DecodingSystem;

/// <summary>Тип декодирования по умолчанию.</summary>
internal class DecodingDefaults : DecodingConstants
{
    public DecodingDefaults()
    {
    }

    public static FrameDecodings DefaultDecoding = FrameDecodings.Partly;
}
