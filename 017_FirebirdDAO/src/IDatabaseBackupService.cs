/// <summary>
/// Backup handling for database files: backup, restore, unlock and fixate, each with an optional
/// millisecond timeout defaulting to zero. It also prepares and finalizes restores and checks
/// backups and locks.
/// </summary>
public interface IDatabaseBackupService
{
    void BackupFile(IDatabaseFile dbFile, int timeoutMs = 0);
    void RestoreFile(IDatabaseFile dbFile, int timeoutMs = 0);
    void UnlockFile(IDatabaseFile dbFile, int timeoutMs = 0);
    void FixateFile(IDatabaseFile dbFile, int timeoutMs = 0);
    bool IsBackupNeeded(IDatabaseFile dbFile);
    bool IsBackupValid(IDatabaseFile dbFile);
    void PrepareRestore(IDatabaseFile dbFile);
    bool FinalizeFileRestore(IDatabaseFile dbFile);
    string GetBackupPath(string path);
    bool HasBackup(IDatabaseFile dbFile);
    bool IsLocked(IDatabaseFile dbFile);
}
