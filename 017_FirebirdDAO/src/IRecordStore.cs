/// <summary>
/// Counts indexes, checks whether a media description has a record, and gets its reader session.
/// </summary>
interface IRecordStore{
    int GetIndexCount ();
    ArchiveReaderSession GetRecord (MediaDescription mediaDescription);
    bool HasRecord (MediaDescription mediaDescription);
}
