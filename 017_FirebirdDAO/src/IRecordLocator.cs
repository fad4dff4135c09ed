/*
 * Marks record start and end positions and finds records by storage position.
 */
using System;

internal interface IRecordLocator
{
    OffsetInfo FindRecord(IArchiveStorage storage, long position);
    void MarkRecordStart(Guid recordId, long position);
    void MarkRecordEnd(Guid recordId, long position);
}
