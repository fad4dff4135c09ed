/*
 * Supplies the Firebird services side of backups: CreateBackup writes the database to the next
 * backup path of a BackupFileSet, and RestoreBackup rebuilds the latest backup into the set's
 * restore file. Both log and return false on any exception, which DatabaseBackupManager and
 * DatabaseRestorer read as a failed step. FinalizeRestore has nothing to do here and always
 * succeeds.
 */
using System;
using System.Data.Common;
using System.IO;
using System.ServiceProcess;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.Util.ThreadUtility;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;

internal class DatabaseBackupper : BackupProviderBase
{
    public DatabaseBackupper(IArchiveManager archiveProvider, ArchiveConfig archiveConfig)
        : base(archiveProvider, archiveConfig) {
    }

    /// <summary>
    /// Reads from DatabasePath and writes to GetNextBackupPath; returns true only when Execute
    /// comes back without throwing.
    /// </summary>
    public override bool CreateBackup(BackupFileSet file, int backupExecutionTimeoutMilliseconds = 0)
    {
        try
        {
            string databaseBackupArchiveFile = file.GetNextBackupPath();
            this.logger.LogDebug(string.Format("Делаем бэкап файла {0} ==> {1}", (object) file.DatabasePath, (object) databaseBackupArchiveFile));
            FbBackup fbBackup = new FbBackup();
            fbBackup.BackupFiles.Add(new FbBackupFile(databaseBackupArchiveFile));
            // Under non-local storage the path is rewritten to DatabaseStoragePath plus the file
            // name, so the server reads the file from its own storage folder rather than from the
            // caller's path.
            fbBackup.ConnectionString = this.BuildFirebirdConnectionString(file.DatabasePath);
            fbBackup.Verbose = true;
            fbBackup.Execute();
            return true;
        }
        catch (Exception ex)
        {
            this.logger.LogException(ex, string.Format("Не удалось создать бэкап файла {0}", (object) file.DatabasePath));
        }
        return false;
    }

    /// <summary>
    /// Restores from GetLatestBackupPath, so a backup must already be on disk; the target is
    /// RestoreFilePath, not the live database, which the manager then verifies and the restorer
    /// hands to TryRestoreFromRestoreFile.
    /// </summary>
    public override bool RestoreBackup(BackupFileSet file, int restoreExecutionTimeoutMilliseconds = 0)
    {
        try
        {
            string databaseBackupArchiveFile = file.GetLatestBackupPath();
            this.logger.LogDebug(string.Format("Восстанавливаем файл {0} <== {1}", (object) file.RestoreFilePath, (object) databaseBackupArchiveFile));
            FbRestore fbRestore = new FbRestore();
            string connectionString = this.BuildFirebirdConnectionString(file.RestoreFilePath, true);
            fbRestore.ConnectionString = connectionString;
            fbRestore.BackupFiles.Add(new FbBackupFile(databaseBackupArchiveFile));
            fbRestore.Verbose = true;
            // Create together with Replace lets the restore make a new database and overwrite a
            // restore file already at that path.
            fbRestore.Options = FbRestoreFlags.Replace | FbRestoreFlags.Create;
            fbRestore.Execute();
            return true;
        }
        catch (Exception ex)
        {
            this.logger.LogException(ex, string.Format("Не удалось восстановить файл {0}", (object) file.RestoreFilePath));
        }
        return false;
    }

    public override bool FinalizeRestore(BackupFileSet file)
    {
        // No step follows the restore here, so the restorer's final check always passes.
        return true;
    }

    /// <summary>
    /// Same body as the base class's builder, which is private and so not callable here; keeping
    /// both alike keeps backup, restore and verification pointed at the same database paths.
    /// </summary>
    private string BuildFirebirdConnectionString(string file, bool pooled = true) {
        FbConnectionStringBuilder connectionStringBuilder = new FbConnectionStringBuilder() {
             ServerType = FbServerType.Default,
             Port       = this.archiveConfig.FirebirdConfig.Port,
             DataSource = this.archiveConfig.FirebirdConfig.Ip,
             UserID     = this.archiveConfig.FirebirdConfig.User,
             Password   = this.archiveConfig.FirebirdConfig.Password
        };
        if (this.archiveConfig.FirebirdConfig.IsEmbedded || this.archiveConfig.FirebirdConfig.IsLocalDatabaseStorage)
            connectionStringBuilder.Database = file;
        else
            connectionStringBuilder.Database = Path.Combine(this.archiveConfig.FirebirdConfig.DatabaseStoragePath, Path.GetFileName(file));
        connectionStringBuilder.Charset = "UTF8";
        connectionStringBuilder.ConnectionTimeout = this.archiveConfig.FirebirdConfig.ConnectionTimeoutSeconds;
        connectionStringBuilder.ConnectionLifeTime = this.archiveConfig.FirebirdConfig.ConnectionLifeTimeSeconds;
        connectionStringBuilder.Dialect = 3;
        if (pooled) {
            connectionStringBuilder.Pooling = this.archiveConfig.FirebirdConfig.Pooling;
            connectionStringBuilder.MinPoolSize = this.archiveConfig.FirebirdConfig.MinPoolSize;
            connectionStringBuilder.MaxPoolSize = this.archiveConfig.FirebirdConfig.MaxPoolSize;
        } else
            connectionStringBuilder.Pooling = false;
        connectionStringBuilder.PacketSize = 16384;
        return connectionStringBuilder.ToString();
    }
}
