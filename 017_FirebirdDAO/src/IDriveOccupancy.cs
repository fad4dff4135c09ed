/// <summary>
/// Reports the number of bytes a drive occupies, as a long.
/// </summary>
interface IDriveOccupancy{
    long GetDriveOccupiedBytes ();
}
