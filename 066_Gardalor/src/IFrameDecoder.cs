/// <summary>
/// Disposable decoder: FillBuffer loads data into a buffer handle, and DecodeFrame returns an int
/// for a handle.
/// </summary>
interface IFrameDecoder : System.IDisposable
{
    int DecodeFrame(FrameBufferHandle buffer);

    void FillBuffer(FrameBufferHandle buffer, Gardalor.IUnsafeBytes data);
}
