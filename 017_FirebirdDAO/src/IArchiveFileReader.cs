/// <summary>
/// Disposable reader over one archive file that creates seek readers positioned by time and returns
/// the file's links.
/// </summary>
interface IArchiveFileReader : System.IDisposable{
    ArchiveFile File {
        get;
    }

    IReaderSeeker CreateSeekReader (System.DateTime dateTime, Gardalor.NewArchive.SearchTypes searchType, bool strict);
    FileLinks GetFileLinks ();
}
