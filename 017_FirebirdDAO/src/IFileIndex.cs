/*
 * Removes indexed files and finds files by byte amount across given storages.
 */
using System.Collections.Generic;

internal interface IFileIndex
{
    void RemoveFile(ArchiveFile file);
    List<ArchiveFile> FindFiles(long bytes, List<IArchiveStorage> storages);
}
