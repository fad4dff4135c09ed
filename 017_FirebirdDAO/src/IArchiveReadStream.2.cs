using System;

/// <summary>
/// A disposable read stream; each Read returns the next run of bytes starting at Position.
/// </summary>
internal interface IArchiveReadStream : IDisposable
{ // Свойства
    long Position { get; set; } // Позиция
    long Length { get; } // Размер файла
    byte[] Read(int p0); // Считывание последовательного участка файла
}
