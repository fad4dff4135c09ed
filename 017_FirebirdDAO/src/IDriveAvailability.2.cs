/// <summary>
/// Queries drive availability by Guid, optionally with an additional check, and marks drives as
/// available or unavailable.
/// </summary>
interface IDriveAvailability{
    bool IsDriveAvailable (System.Guid drive, bool needAdditionalCheck);
    void SetDriveAsUnavailable (System.Guid drive);
    void SetDriveAsAvailable (System.Guid drive);
}
