/*
 * Declares a disposable session that runs SQL into a record block and opens a reader over its
 * fields.
 */
using System;
using Gardalor;

internal interface IDataSession : IDisposable
{
    RecordBlock ExecuteQuery(string sql, IBytesMemoryManager memoryManager);

    IRecordReader ReadRecords(RecordBlock block, System.Collections.ObjectModel.ReadOnlyCollection<RecordField> fields, IBytesMemoryManager memoryManager);
}
