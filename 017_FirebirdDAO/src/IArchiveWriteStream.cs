/*
 * A disposable, seekable write stream whose length can be set explicitly.
 */
using System;

internal interface IArchiveWriteStream : IDisposable
{
    long Position { get; set; }
    long Length { get; }
    void WriteBytes(byte[] buffer, int offset, int count);
    void SetLength(long length);
}
