/// <summary>
/// Handles an event for one drive Guid, given an archive listener.
/// </summary>
internal interface IDriveEventHandler
{
	void HandleDriveEvent(System.Guid driveId, ArchiveListener listener);
}
