using System;

/// <summary>
/// A disposable write stream whose Position can be set directly or moved with Seek.
/// </summary>
internal interface IArchiveWriteStream : IDisposable
{ // Свойства
    long Position { get; set; } // Позиция
    long Length { get; } // Размер файла
    void Write(byte[] p0, int p1, int p2); // Write
    void Seek(long p0);
}
