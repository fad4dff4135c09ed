/// <summary>
/// Tries to find the next or previous archive file from a given one.
/// </summary>
interface IFileNavigator{
    ArchiveFile TryFindNextFile (ArchiveFile file);
    ArchiveFile TryFindPrevFile (ArchiveFile file);
}
