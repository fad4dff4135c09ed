/*
 * Applies settings to a drive given by Guid, writing through an IStatusPrinter.
 */
using System;

internal interface IDriveSettingsStore
{
    void Apply( Guid driveId, IStatusPrinter printer );
}
