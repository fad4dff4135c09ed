/// <summary>
/// Stores, fetches and removes file links keyed by native-sized handle.
/// </summary>
internal interface IFileLinkStore
{
	void SetFileLink(nint handle, FileLink link);

	FileLink GetFileLink(nint handle);

	void RemoveFileLink(nint handle);
}
