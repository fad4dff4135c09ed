using System;

using Gardalor.ArchiveFileTools.Interface;

/// <summary>
/// Disposable; each call writes one record.
/// </summary>
internal interface IRecordWriteSession : IDisposable
{ // Методы
    void WriteRecord(RecordData p0); // Метод записи данных
}
