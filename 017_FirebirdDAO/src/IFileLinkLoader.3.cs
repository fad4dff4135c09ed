/// <summary>
/// Loads the file link that belongs to an archive file entry.
/// </summary>
internal interface IFileLinkLoader
{
	FileLink LoadFileLinks(ArchiveFileEntry file);
}
