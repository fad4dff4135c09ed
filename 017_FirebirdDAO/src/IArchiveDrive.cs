/// <summary>
/// Represents one archive drive, identified by a Guid. It exposes the drive's file catalog and
/// creates readers for archive files, registers deletion callbacks, checks drive state, and loads,
/// resets or refreshes its index and descriptions.
/// </summary>
interface IArchiveDrive{
    System.Guid DriveId {
        get;
    }

    IFileCatalog Catalog {
        get;
    }

    IArchiveFileReader CreateFileReader (ArchiveFile file);
    void RegisterCallback (DeletionCallback callback);
    bool CheckDriveState (System.Guid driveId, int state);
    void LoadAchive ();
    void ResetIndex ();
    void UpdateDescriptionsFiles ();
    PartCollection GetPartCollection ();
}
