/// <summary>
/// Tries to create archive file readers by time and search type, for a given file, or for the next
/// or previous file.
/// </summary>
interface IReaderFactory{
    IArchiveFileReader TryCreateReader (System.DateTime dateTime, Gardalor.NewArchive.SearchTypes searchType);
    IArchiveFileReader TryCreateReader (ArchiveFile file);
    IArchiveFileReader TryCreateNextReader (ArchiveFile file);
    IArchiveFileReader TryCreatePrevReader (ArchiveFile file);
}
