/*
 * Unregisters indexes, updates index end time points and sets the last time per file, all keyed by
 * Guid.
 */
using System;

internal interface IArchiveRecordLog
{
    void Unregister( Guid indexId );

    void UpdateArchiveIndexEndTimePoint( Guid reportPeriodId, long timePointId );

    void SetLastTime( Guid fileId, DateTime lastTime );
}
