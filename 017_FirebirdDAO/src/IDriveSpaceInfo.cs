/// <summary>
/// Returns the occupied space as a count of bytes.
/// </summary>
internal interface IDriveSpaceInfo
{
    //
    // Summary:
    //     получает информацию о занятых дисковых пространствах
    long GetDriveOccupiedBytes();
}
