/*
 * Gets and sets a used-byte count per Guid, and can be reset.
 */
using System;

internal interface IDriveSpaceLedger
    { // Методы
        long GetUsedBytes(Guid p0);
        void SetUsedBytes(Guid p0, long p1);
        void Reset();
    }
