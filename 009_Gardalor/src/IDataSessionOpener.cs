/*
 * Declares query execution and record reading against a session passed in, matching the two
 * IDataSession methods.
 */
using System.Collections.ObjectModel;
using Gardalor;

internal interface IDataSessionOpener
{
    RecordBlock ExecuteQuery(IDataSession session, string sql, IBytesMemoryManager memoryManager);

    IRecordReader ReadRecords(IDataSession session, RecordBlock block, ReadOnlyCollection<RecordField> fields, IBytesMemoryManager memoryManager);
}
