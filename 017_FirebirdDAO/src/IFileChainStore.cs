/// <summary>
/// Ordered file entries with add, remove and contains, lookup of the entry before or after a given
/// one, size updates, and a try-style last write time per drive.
/// </summary>
internal interface IFileChainStore
{
	void AddFile(ArchiveFileEntry file);

	void Remove(ArchiveFileEntry file);

	ArchiveFileEntry GetPrevious(ArchiveFileEntry file);

	ArchiveFileEntry GetNext(ArchiveFileEntry file);

	bool Contains(ArchiveFileEntry file);

	void SetSize(ArchiveFileEntry file, long size);

	bool TryGetLastWriteTime(System.Guid driveId, out System.DateTime time);
}
