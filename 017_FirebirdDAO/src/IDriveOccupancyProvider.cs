/// <summary>
/// Reports the occupied size in bytes.
/// </summary>
internal interface IDriveOccupancyProvider
    {
        long GetDriveOccupiedBytes(); // Занятый объём драйва
    }
