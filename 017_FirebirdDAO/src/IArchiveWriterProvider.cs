/*
 * Creates an archive writer and also returns its handles and index entry.
 */
using System;
using System.Collections.Generic;

internal interface IArchiveWriterProvider
{
    IArchiveWriter CreateWriter(IFileLinkWriter linkWriter, out List<IntPtr> handles, out IndexEntry indexEntry);
}
