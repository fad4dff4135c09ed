/*
 * Disposable read stream with a settable position and a length that reads a given number of bytes
 * per call.
 */
using System;

interface IArchiveStream : IDisposable
{
    long Position { get; set; }

    long Length {
        get;
    }

    byte[] ReadBytes(int count);
}
