/// <summary>
/// Adds a set of file links for an archive file.
/// </summary>
internal interface IFileLinkWriter
{
    void AddLinks(ArchiveFile file, FileLink links);
}
