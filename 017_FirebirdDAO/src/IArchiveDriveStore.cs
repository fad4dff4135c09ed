/// <summary>
/// Store of archive drives that lists the drives and their part collection, creates media readers,
/// registers deletion callbacks and checks drive state. It also clears pending items, resets its
/// index and releases locks.
/// </summary>
interface IArchiveDriveStore{
    void RegisterCallback (DeletionCallback callback);
    bool CheckDriveState (System.Guid driveId, int state);
    Gardalor.NewArchive.IMediaReader<MediaDescription> CreateMediaReader (MediaDescription media, bool strict);
    void ClearPending ();
    void ResetIndex ();
    System.Collections.Generic.IEnumerable<DriveInfoEntry> GetDrives ();
    void ReleaseLocks ();
    PartCollection GetPartCollection ();
}
