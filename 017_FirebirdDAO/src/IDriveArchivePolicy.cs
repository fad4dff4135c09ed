/// <summary>
/// Decides for each drive entry whether deleting and archiving are allowed.
/// </summary>
internal interface IDriveArchivePolicy
{
	bool CanDelete(DriveEntry drive);

	bool CanArchive(DriveEntry drive);
}
