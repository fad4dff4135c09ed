/*
 * A disposable, seekable read stream that returns byte arrays by count.
 */
using System;

internal interface IArchiveReadStream : IDisposable
{
    long Position { get; set; }
    long Length { get; }
    byte[] ReadBytes(int count);
}
