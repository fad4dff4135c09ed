/*
 * Public contract for a database file. It has lifecycle steps (backup, restore, unlock, fixate)
 * and reports the path, file names, version, revision, write time, size and free space.
 */
using System;
using System.Collections.Generic;

public interface ILogicalFile
{
    bool IsClosed();

    /// <summary>
    /// TryBackup, TryRestore, TryUnlock, TryFixate and IsFinalized take an optional timeout in
    /// milliseconds that defaults to 0.
    /// </summary>
    bool TryBackup( int timeoutMs = 0 );

    bool TryRestore( int timeoutMs = 0 );

    bool TryUnlock( int timeoutMs = 0 );

    bool TryFixate( int timeoutMs = 0 );

    bool IsFinalized( int timeoutMs = 0 );

    string GetPath();

    List<string> GetFileNames();

    int GetVersion();

    int GetRevision();

    DateTime GetWriteTime();

    long GetFileSize();

    string GetName();

    long GetFreeBytes();

    bool IsReadOnly();

    bool IsAvailable();
}
