using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Gardalor.Decoders.DecodingServer.Common.SharedMemory;

/// <summary>
/// Общий интерфейс доступа к файлам разделенной памяти.
/// </summary>
internal interface ISharedMemoryFactory
{
    /// <summary>
    /// recordSize and recordCount set the layout of fixed-size records in the mapped file.
    /// </summary>
    SharedMemoryView CreateMappedFile(
        string name,
        SharedMemoryFileMode access,
        int recordSize,
        int recordCount);

    /// <summary>
    /// Must be called with the same recordSize and recordCount used to create the file, or the
    /// records will not line up.
    /// </summary>
    ISharedMemoryWriter OpenMemoryWriter(
        string name,
        SharedMemoryFileMode access,
        int recordSize,
        int recordCount);
}

/// <summary>
/// Интерфейс доступа к файлу разделенной памяти.
/// </summary>
internal interface ISharedMemoryWriter : IDisposable
{
    /// <summary>
    /// Записать данные в файл разделенной памяти.
    /// </summary>
    /// <param name="buffer">Буфер данных.</param>
    /// <param name="offset">Смещение к данным в буфере.</param>
    /// <param name="length">Длина данных.</param>
    /// <param name="beginLoadFrame">Номер первого кадра в записи файла разделенной памяти.</param>
    /// <param name="cancellationToken">Токен отмены действий над буфером.</param>
    void WriteBytes(
        byte[] buffer,
        int offset,
        int length,
        int beginLoadFrame,
        CancellationToken cancellationToken);

    /// <summary>
    /// Получить доступ к записанным данным видеозаписи.
    /// </summary>
    /// <param name="offset">Смещение от начала данных.</param>
    /// <param name="index">Индекс кадра.</param>
    /// <param name="cancellationToken">Токен отмены действий над буфером.</param>
    /// <returns>Доступ к данным.</returns>
    ISharedMemoryReader ReadRange(int offset, int index, CancellationToken cancellationToken);
}
