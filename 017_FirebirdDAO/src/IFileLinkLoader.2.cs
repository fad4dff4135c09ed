/// <summary>
/// Loads the file links that belong to an archive file.
/// </summary>
internal interface IFileLinkLoader
{
    FileLink LoadFileLinks(ArchiveFile file);
}
