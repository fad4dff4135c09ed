/// <summary>
/// Disposable pool that hands out frame buffers for a requested size.
/// </summary>
interface IFrameBufferPool : System.IDisposable
{
    FrameBuffer AcquireBuffer(int size);
}
