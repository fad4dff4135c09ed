using System;

/// <summary>
/// Readable archive stream; Read takes a byte count and returns the bytes read.
/// </summary>
internal interface IReadableStream : IDisposable
{
    long Position { get; set; }

    //
    // Summary:
    //     длина потока
    long Length { get; }

    //
    // Summary:
    //     читает данные из файла
    byte[] Read( int length );
}
