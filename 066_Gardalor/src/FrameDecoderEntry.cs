/// <summary>
/// Pairs a frame id with a decoder handle in two public mutable fields.
/// </summary>
struct FrameDecoderEntry
{
    public Gardalor.RealTimeFrameProviding.FrameId frameId;
    public DecoderHandle Decoder;
}
