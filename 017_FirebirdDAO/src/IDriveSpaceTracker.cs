/// <summary>
/// Reads a record from an index at an offset in sectors, and raises or lowers the used bytes of a
/// drive.
/// </summary>
interface IDriveSpaceTracker{
    ArchiveReadResult GetRecord (IArchiveIndex driveInfo, long offsetInSectors);
    void IncreaseUsedBytes (System.Guid driveId, long offset);
    void DecreaseUsedBytes (System.Guid driveId, long offset);
}
