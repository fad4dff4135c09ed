/*
 * A disposable session that processes each SessionItem passed to it.
 */
using System;

internal interface IArchiveSession : IDisposable
{
    void Process(SessionItem item);
}
