/*
 * Holds the shared side of the Firebird backup work: finding the database file for an extension in
 * the current archive, checking that a file opens and answers a query, and deciding from a
 * BackupFileSet whether it must be restored. Settings are read from the ArchiveConfig passed in on
 * each call, so the provider holds no state beyond its services and logger. DatabaseBackupManager
 * and DatabaseRestorer hold one instance and call GetArchivePath, then NeedsRestore or
 * VerifyDatabaseFile, then the abstract CreateBackup, RestoreBackup and FinalizeRestore that a
 * subclass such as DatabaseBackupper supplies.
 */
using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using Gardalor;
using Gardalor.NewArchive;
using Gardalor.Archiving;
using Gardalor.Config;
using System.Data.Common;

internal abstract class BackupProviderBase
{
    protected readonly IArchiveManager archiveService;
    protected readonly ArchiveConfig archiveConfig;
    protected readonly IMcLogger logger;

    protected BackupProviderBase(IArchiveManager archiveProvider, ArchiveConfig archiveConfig)
    {
        this.archiveService = archiveProvider;
        this.archiveConfig = archiveConfig;
        this.logger = Logger.CreateLogger("DatabaseBackup");
    }

    /// <summary>
    /// Name of the Firebird server's service, from the settings; the restorer restarts it.
    /// </summary>
    public string FirebirdServiceName
    {
        get { return this.archiveConfig.FirebirdConfig.ServiceName; }
    }

    /// <summary>
    /// Each call asks the archive service to create an archive for the current UTC time, then
    /// builds the name from that archive's drive base directory, its id and the extension; an
    /// archive with no drive config yields an empty string, which callers pass straight into
    /// BackupFileSet.
    /// </summary>
    public string GetArchivePath(string dbExtension)
    {
        System.Guid archiveFolder = archiveService.CreateArchive(DateTime.UtcNow, false, ArchiveTypes.Database);
        ArchiveLogicDriveConfig devByArchiveFolder = archiveService.GetDriveConfig(archiveFolder);
        if (devByArchiveFolder == null) return string.Empty;
        return ArchivePathBuilder.GenerateDatabaseArchiveFileName(devByArchiveFolder.ArchiveBaseDirectory, archiveFolder, dbExtension);
    }

    /// <summary>
    /// Returns true only when a connection opens and the first column of the first row reads
    /// "success"; no row, another value, or any exception except the one Firebird error code
    /// checked below gives false.
    /// </summary>
    public bool VerifyDatabaseFile(string fileName)
    {
        try
        {
            this.logger.LogDebug(string.Format("Проверяем файл {0}", (object) fileName));
            using (FbConnection fbConnection = new FbConnection(this.BuildFirebirdConnectionString(fileName, true)))
            {
                using (FbCommand fbCommand = new FbCommand("select 'success' from RDB$DATABASE", fbConnection))
                {
                    fbConnection.Open();
                    using (FbDataReader fbDataReader = fbCommand.ExecuteReader())
                    {
                        if (!fbDataReader.Read())
                            return false;
                        if (fbDataReader[0].ToString() != "success")
                            return false;
                    }
                }
            }
            return true;
        }
        catch (FbException ex)
        {
            this.logger.LogDebug(string.Format("Проверка файла провалилась из-за firebird: {0}", (object) ex.Message));
            // A Firebird failure with this single error code counts as a valid file; every other
            // Firebird error falls through to false.
            if (ex.ErrorCode == 335544721)
                return true;
        }
        catch (Exception ex)
        {
            this.logger.LogDebug(string.Format("Проверка файла провалилась из-за ошибки: {0}", (object) ex.Message));
        }
        return false;
    }

    public bool NeedsRestore(BackupFileSet file)
    {
        bool databaseExists = file.DatabaseExists;
        bool markedAsPerfectly = file.MarkedAsPerfectly;
        bool hasLevelZeroBackup = file.HasLevelZeroBackup;
        bool allPresent = databaseExists & markedAsPerfectly & hasLevelZeroBackup;
        // None of the set's parts exist, so there is nothing to restore from.
        if (!databaseExists && !markedAsPerfectly && !hasLevelZeroBackup)
            return false;
        if (allPresent)
        {
            // With database, mark and level-zero backup all present, a database smaller than the
            // crypted file returns true without the database being opened.
            long databaseSize = file.GetDatabaseSize();
            long cryptedFileSize = file.GetCryptedFileSize();
            if (databaseSize < cryptedFileSize)
                return true;
        }
        // Verification runs even when the database is missing; its result is then unused and the
        // answer reduces to whether a level-zero backup exists. Example: database missing, marked,
        // no level-zero backup gives false; database missing, unmarked, with a level-zero backup
        // gives true.
        bool isValid = this.VerifyDatabaseFile(file.DatabasePath);
        if (databaseExists & isValid)
            return false;
        if (databaseExists && !isValid)
            return true;
        if (markedAsPerfectly & hasLevelZeroBackup)
            return true;
        return !markedAsPerfectly & hasLevelZeroBackup;
    }

    /// <summary>
    /// Embedded or local storage uses the path as given; otherwise only the file name is kept and
    /// put under DatabaseStoragePath, so "D:\arch\db.fdb" with storage "E:\store" becomes
    /// "E:\store\db.fdb". With pooled false, pooling is off and the pool sizes from settings are
    /// not applied.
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

    /// <summary>
    /// DatabaseBackupManager treats false as a failed backup; on true it restores the new backup
    /// into the restore file to test it.
    /// </summary>
    public abstract bool CreateBackup(BackupFileSet file, int timeoutMilliseconds = 0);

    public abstract bool RestoreBackup(BackupFileSet file, int timeoutMilliseconds = 0);

    public abstract bool FinalizeRestore(BackupFileSet file);
}
