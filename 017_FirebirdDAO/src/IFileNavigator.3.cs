/// <summary>
/// Finds the archive file that comes after or before a given file.
/// </summary>
internal interface IFileNavigator
{
    ArchiveFile TryFindNextFile(ArchiveFile file);
    ArchiveFile TryFindPrevFile(ArchiveFile file);
}
