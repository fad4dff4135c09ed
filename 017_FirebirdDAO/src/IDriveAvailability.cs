/*
 * Tracks drive availability by Guid; the check can ask for an additional verification.
 */
using System;

internal interface IDriveAvailability
{
    bool IsDriveAvailable(Guid drive, bool needAdditionalCheck);
    void SetDriveAsUnavailable(Guid drive);
    void SetDriveAsAvailable(Guid drive);
}
