/*
 * Disposable seeker that moves a reader to a given seek position.
 */
using System;

interface IReaderSeeker : IDisposable
{
    void Seek (SeekPosition position);
}
