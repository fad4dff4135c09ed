/// <summary>
/// Gets and sets the used bytes for each drive Guid, and clears usage.
/// </summary>
interface IDriveUsageStore{
    long GetUsedBytes (System.Guid driveId);
    void SetUsedBytes (System.Guid driveId, long usedBytes);
    void ClearUsage ();
}
