/// <summary>
/// Reports how many bytes the drive currently has occupied.
/// </summary>
internal interface IDriveUsage
{
    long GetDriveOccupiedBytes();
}
