/// <summary>
/// Frees space on a drive and reports the bytes deleted, deletes files by a maximum deepness in
/// days, and gets a drive's earliest archive time.
/// </summary>
interface IArchiveCleaner{
    bool CanFreeSpace ();
    bool TryFreeSpace (System.Guid driveId, out long deletedBytes);
    void DeleteFilesByMaxDeepness (double maxDeepnessInDays);
    bool TryGetMinArchiveTime (System.Guid driveId, out System.DateTime result);
}
