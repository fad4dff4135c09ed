/// <summary>
/// Inserts file entries and finds the entries at a position across the given repositories.
/// </summary>
internal interface IFileChainIndex
{
	void Insert(ArchiveFileEntry file);

	System.Collections.Generic.List<ArchiveFileEntry> FindFiles(long position, System.Collections.Generic.List<IDriveFileRepository> repositories);
}
