/*
 * Declares a disposable reader of record offsets, flags and per-index byte references.
 */
using System;
using Gardalor;

internal interface IRecordReader : IDisposable
{
    uint ReadOffset(RecordHandle handle);
    ushort ReadFlags(RecordHandle handle);
    ReferencedEnumerable<IReferencedBytes> GetReferences(int index);
}
