/// <summary>
/// Supplies record batches, either with no argument or given an int.
/// </summary>
internal interface IRecordSource
    { // Методы
        RecordBatch GetRecords();
        RecordBatch GetRecords(int p0);
    }
