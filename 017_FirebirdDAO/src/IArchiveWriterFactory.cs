/*
 * Builds an IArchiveWriter from an IFileLinkUpdater and also returns the deferred channel handles
 * and time points.
 */
using System.Collections.Generic;

internal interface IArchiveWriterFactory
{
    IArchiveWriter LoadStartTimeData( IFileLinkUpdater storageData, out List<nint> deferredChannels, out ArchiveHandleSet continuesTimePoints );
}
