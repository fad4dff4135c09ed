/// <summary>
/// Adds and removes file entries, saves the archive index together with file links, looks files up
/// by entry reference, saves links with an index, and either stops with a bounded wait or closes.
/// </summary>
internal interface IArchiveWorker
{
	void AddFileEntry(ArchiveFileEntry file);

	void RemoveFileEntry(ArchiveFileEntry file);

	bool TerminateAndWait(int waitMs);

	bool TrySaveArchiveIndex(ArchiveIndex index, FileLink[] fileLinkses);

	bool TryGetFile(ArchiveEntryRef entry, out ArchiveFile file);

	void Close();

	void SaveLinks(System.Collections.Generic.List<Gardalor.NewArchive.ValueWithTime<ArchiveFileEntry>> files, System.Collections.Generic.List<FileLink> links, ArchiveIndex index);
}
