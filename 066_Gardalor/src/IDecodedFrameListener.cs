/// <summary>
/// Callback that receives a decoding status together with the decoded frame's info.
/// </summary>
interface IDecodedFrameListener
{
    void OnFrameDecoded(Gardalor.DecodingSystem.DecodedFrameStatus status, DecodedFrameInfo frameInfo);
}
