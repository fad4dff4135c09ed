/// <summary>
/// Backup, restore and locking of database files, each with an optional timeout.
/// </summary>
public interface IDatabaseFileManager
{
    //
    // Summary:
    //     делает резервную копию файла
    //
    // Parameters:
    //   timeoutMs:
    //     таймаут создание резервной копии
    void BackupFile( ILogicalFile dbFile, int timeoutMs = 0 );

    //
    // Summary:
    //     восстанавливает файл
    void RestoreFile( ILogicalFile dbFile, int timeoutMs = 0 );

    //
    // Summary:
    //     снять блокировку с файла базы данных
    void UnlockFile( ILogicalFile dbFile, int timeoutMs = 0 );

    //
    // Summary:
    //     зафиксировать файл базы данных
    void FixateFile( ILogicalFile dbFile, int timeoutMs = 0 );

    bool IsLocked( ILogicalFile dbFile );

    bool IsBackedUp( ILogicalFile dbFile );

    /// <summary>
    /// Call Prepare before the other operations on the same file.
    /// </summary>
    void Prepare( ILogicalFile dbFile );

    /// <summary>
    /// Returns false when restoring did not complete; the file must not be used then.
    /// </summary>
    bool FinalizeFileRestore( ILogicalFile dbFile );

    /// <summary>
    /// Returns false when the connection name is unknown; connectionString is then not valid.
    /// </summary>
    bool TryResolvePath( string connectionName, out string connectionString );

    bool IsReady( ILogicalFile dbFile );

    bool IsConnectionLocked( ILogicalFile dbFile );
}
