/*
 * Disposable writable stream with a settable Position, a Length and a Seek method.
 */
using System;

internal interface IArchiveStream : IDisposable
{
    long Position { get; set; }

    //
    // Summary:
    //     длина потока
    long Length { get; }

    void Write( byte[] data, int offset, int count );

    void Seek( long position );
}
