/// <summary>
/// Public contract for database files described by IDbFileInfo. Backup, restore, unlock and fixate
/// each take an optional timeout in milliseconds that defaults to zero. The other members check
/// lock state and validity, test whether backup or restore is possible, delete old files, finalize
/// a restore and resolve paths.
/// </summary>
public interface IDatabaseFileManager{
    void BackupFile (IDbFileInfo dbFile, int timeoutMs = 0);
    void RestoreFile (IDbFileInfo dbFile, int timeoutMs = 0);
    void UnlockFile (IDbFileInfo dbFile, int timeoutMs = 0);
    void FixateFile (IDbFileInfo dbFile, int timeoutMs = 0);
    bool IsLocked (IDbFileInfo dbFile);
    bool IsValid (IDbFileInfo dbFile);
    void DeleteOldFile (IDbFileInfo dbFile);
    bool FinalizeFileRestore (IDbFileInfo dbFile);
    bool TryResolvePath (string path, out string resolvedPath);
    bool CanRestore (IDbFileInfo dbFile);
    bool CanBackup (IDbFileInfo dbFile);
}
