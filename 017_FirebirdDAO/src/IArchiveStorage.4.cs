/*
 * Contract for archive storage: adding drive records, drive locking, media readers, flushing,
 * reloading and rebuilding, plus drive states and root status.
 */
using Gardalor.NewArchive;
using System;
using System.Collections.Generic;

internal interface IArchiveStorage
    { // Методы
        void AddRecord(DriveRecord p0);

        bool TryLockDrive(Guid p0, int p1);

        IMediaReader<MediaDescription> CreateReader(MediaDescription p0, bool p1); // Метод получения читателя медиа-архива

        void Flush();
        void Reload();

        IEnumerable<DriveState> GetDriveStates();

        void Rebuild();

        ArchiveStatus GetRootStatus();
    }
