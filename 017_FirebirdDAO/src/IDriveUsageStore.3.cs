/*
 * Per-drive usage updates: removal, used-byte counts and last-use time.
 */
using System;

internal interface IDriveUsageStore
    { // Методы
        void RemoveDrive(System.Guid p0);
        void UpdateUsedBytes(System.Guid p0, long p1);
        void SetLastUsed(System.Guid p0, DateTime p1);
    }
