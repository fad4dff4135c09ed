/// <summary>
/// Archive-wide operations, mostly keyed by drive Guid: whether archiving is running, try-style
/// reads of used bytes and last archive time, retention by a day count, refresh, and archive
/// creation that returns a Guid. It also sets a cutoff time and reads drive parts (all of them or
/// of one type), drive config and a nullable archive time per drive.
/// </summary>
public interface IArchiveManager
{
	bool IsArchiving();

	bool TryGetDriveUsedBytes(System.Guid driveId, out long usedBytes);

	void ApplyRetention(double days);

	void Refresh();

	System.Guid CreateArchive(System.DateTime time, bool flag, Gardalor.NewArchive.ArchiveTypes type);

	void SetCutoffTime(System.DateTime time);

	bool TryGetLastArchiveTime(System.Guid driveId, out System.DateTime time);

	System.Collections.Generic.List<Gardalor.Archiving.ArchiveLogicDrivePart> GetDriveParts();

	System.Collections.Generic.List<Gardalor.Archiving.ArchiveLogicDrivePart> GetDriveParts(Gardalor.NewArchive.ArchiveTypes type);

	Gardalor.Archiving.ArchiveLogicDriveConfig GetDriveConfig(System.Guid driveId);

	System.Nullable<System.DateTime> GetDriveArchiveTime(System.Guid driveId);
}
