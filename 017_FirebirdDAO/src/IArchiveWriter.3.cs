/*
 * Archive writing: writing and deleting files, saving the index with its file links, looking up
 * record segments, flushing, and terminating with a wait limit.
 */
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IArchiveWriter
{
    void WriteFile(ArchiveFile file);
    void DeleteFile(ArchiveFile file);
    bool TerminateAndWait(int waitMs);
    bool TrySaveArchiveIndex(ArchiveIndex index, FileLink[] fileLinkses);
    bool TryGetRecord(ArchiveRecord record, out ArchiveSegment segment);
    void Flush();
    void SaveFileLinks(List<ValueWithTime<ArchiveFile>> files, List<FileLink> links, ArchiveIndex index);
}
