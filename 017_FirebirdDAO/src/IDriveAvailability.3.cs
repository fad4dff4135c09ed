/*
 * Tracks which drives are available, with an optional additional check.
 */
using System;

internal interface IDriveAvailability
{
    bool IsDriveAvailable(Guid drive, bool needAdditionalCheck);
    void SetDriveAsUnavailable(Guid drive);
    void SetDriveAsAvailable(Guid drive);
}
