/// <summary>
/// Reports occupied bytes as one long, taking no drive argument.
/// </summary>
internal interface IDriveSpaceInfo
{
	long GetDriveOccupiedBytes();
}
