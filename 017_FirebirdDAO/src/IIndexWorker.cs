/*
 * Works on an archive index: adds and removes files, saves and writes index data, opens files,
 * processes pending work and stops within a wait in milliseconds.
 */
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IIndexWorker
{
    void AddFile(ArchiveFile p0);
    void RemoveFile(ArchiveFile p0);
    bool TerminateAndWait(int waitMs);
    bool TrySaveArchiveIndex(ArchiveIndex index, FileLink[] fileLinkses);
    bool TryOpenFile(ArchiveFileHandle p0, out ArchiveReadFile p1);
    void ProcessPending();
    void WriteIndexFiles(List<ValueWithTime<ArchiveFile>> p0, List<FileLink> p1, ArchiveIndex p2);
}
