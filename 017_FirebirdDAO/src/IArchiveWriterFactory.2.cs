/*
 * Prepares writing for a drive context, returning an index worker and two out values.
 */
using System;
using System.Collections.Generic;

internal interface IArchiveWriterFactory
    { // Метод
        IIndexWorker PrepareArchiveWrite(ArchiveDriveContext p0, out List<nint> p1, out IndexTable p2);
    }
