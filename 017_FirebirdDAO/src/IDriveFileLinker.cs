/// <summary>
/// Links a drive, given by its Guid, to a deletion callback.
/// </summary>
interface IDriveFileLinker{
    void LinkDriveFile (System.Guid driveId, DeletionCallback callback);
}
