/// <summary>
/// Loads the FileLink for a given archive file.
/// </summary>
internal interface IFileLinkLoader
{
    FileLink LoadFileLinks(ArchiveFile file);
}
