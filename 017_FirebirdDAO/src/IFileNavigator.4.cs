/// <summary>
/// Steps from a file entry to the next or previous entry.
/// </summary>
internal interface IFileNavigator
{
	ArchiveFileEntry TryFindNextFile(ArchiveFileEntry file);

	ArchiveFileEntry TryFindPrevFile(ArchiveFileEntry file);
}
