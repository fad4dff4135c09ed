/// <summary>
/// Disposable storage that opens segments by query and shrinks its file, reporting the bytes
/// shrunk.
/// </summary>
internal interface IShrinkableStorage : System.IDisposable
{
	StorageSegment OpenSegment(FileEntryQuery query);

	bool IsClosed();

	void ShrinkFile(out long shrinkedBytes);
}
