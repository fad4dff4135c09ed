/*
 * Adds archive files and finds them by a long value across the given storages.
 */
using System.Collections.Generic;

internal interface IFileIndexer
    { // Методы
        void AddFile(ArchiveFile p0);
        List<ArchiveFile> FindFiles(long p0, List<IArchiveDriveStorage> p1);
    }
