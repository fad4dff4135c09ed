/// <summary>
/// Attaches a given set of file links to an archive file.
/// </summary>
interface IFileLinksUpdater{
    void AttachFileLinks (ArchiveFile file, FileLinks fileLinks);
}
