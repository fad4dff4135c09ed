/// <summary>
/// Public contract for managing archive drives. It checks whether space is available and gets used
/// bytes per drive, deletes files older than a deepness in days, reloads, creates a drive for a
/// time and archive type and returns its Guid, removes data before a time, and reads drive parts,
/// configuration and times. The Try methods report success through their bool result and pass the
/// value out; GetLastRecordTime returns a nullable time instead.
/// </summary>
public interface IArchiveDriveManager{
    bool IsSpaceAvailable ();
    bool TryGetUsedBytes (System.Guid driveId, out long usedBytes);
    void DeleteOldFiles (double maxDeepnessInDays);
    void Reload ();
    System.Guid CreateArchiveDrive (System.DateTime time, bool moveTimeIfExists, Gardalor.NewArchive.ArchiveTypes archiveType);
    void RemoveBefore (System.DateTime time);
    bool TryGetMinTime (System.Guid driveId, out System.DateTime time);
    System.Collections.Generic.List<Gardalor.Archiving.ArchiveLogicDrivePart> GetLogicDriveParts ();
    System.Collections.Generic.List<Gardalor.Archiving.ArchiveLogicDrivePart> GetLogicDriveParts (Gardalor.NewArchive.ArchiveTypes archiveType);
    Gardalor.Archiving.ArchiveLogicDriveConfig GetDriveConfig (System.Guid driveId);
    System.Nullable<System.DateTime> GetLastRecordTime (System.Guid driveId);
}
