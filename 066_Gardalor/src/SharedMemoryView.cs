/// <summary>
/// Reads frames from shared memory either with a timeout and cancellation token, or once through a
/// try pattern.
/// </summary>
interface SharedMemoryView : System.IDisposable
{
    ISharedMemoryReader ReadFrame(int timeout, System.Threading.CancellationToken cancellationToken);

    bool TryReadFrame(out ISharedMemoryReader reader);
}
