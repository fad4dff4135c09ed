/*
 * A lockable database file with timed backup, restore and fixate attempts. It reports its path,
 * backups, version, size, checksum and validity.
 */
using System;
using System.Collections.Generic;

public interface IDatabaseFile
{
    bool IsLocked();
    bool TryLock(int timeoutMs = 0);
    bool TryUnlock(int timeoutMs = 0);
    bool TryFixate(int timeoutMs = 0);
    bool TryRestore(int timeoutMs = 0);
    bool TryBackup(int timeoutMs = 0);
    string GetPath();
    List<string> BackupNames();
    int Version();
    int Revision();
    DateTime LastModified();
    long Size();
    string Checksum();
    long JournalSize();
    bool IsReadOnly();
    bool IsValid();
}
