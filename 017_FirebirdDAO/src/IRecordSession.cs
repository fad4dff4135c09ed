/*
 * Disposable session, returned by IArchiveReader.SeekTo, that accepts a RecordFilter.
 */
using System;

internal interface IRecordSession : IDisposable
{
    void ApplyFilter( RecordFilter filter );
}
