/// <summary>
/// Disposable writer that takes one frame batch per call.
/// </summary>
internal interface IFrameBatchWriter : System.IDisposable
{
	void WriteFrame(FrameBatch batch);
}
