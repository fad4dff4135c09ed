/*
 * Updates the drive record kept under a drive Guid.
 */
using System;

internal interface IDriveRecordRegistry
    { // Методы
        void UpdateRecord(Guid p0, DriveRecord p1);
    }
