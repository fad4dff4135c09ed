/*
 * Disposable writable stream with a settable position, a length that can be set, and writes of
 * byte ranges from a buffer.
 */
using System;

interface IStreamWriter : IDisposable
{
    long Position {
        get;
        set;
    }

    long Length {
        get;
    }

    void Write (byte[] buffer, int offset, int count);
    void SetLength (long length);
}
