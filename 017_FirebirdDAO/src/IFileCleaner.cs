/// <summary>
/// Finds files from a byte offset and a list of indexes, and removes files.
/// </summary>
interface IFileCleaner{
    void RemoveFile (ArchiveFile file);
    System.Collections.Generic.List<ArchiveFile> FindFiles (long offsetBytes, System.Collections.Generic.List<IArchiveIndex> drivesInfo);
}
