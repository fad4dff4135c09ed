/*
 * Runs a background thread that once a minute checks each archived database type and, when none
 * needs restoring, makes new backups and test-restores them. The extension list comes from
 * BackupFileSource on every pass, and the provider resolves each extension to a file set and does
 * the Firebird work. If any file needs restoring, or any backup step fails, BackupFailed is raised
 * and the thread ends, so Start must be called again to resume. Start, Stop and WaitForExit share
 * only the _terminate flag and the thread reference.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.Util.ThreadUtility;
using FirebirdSql.Data.FirebirdClient;

internal class DatabaseBackupManager
{
    /// <summary>
    /// These equal the literals 60000 and 86400000 used in the thread loop and in BrunUpFiles.
    /// </summary>
    public const int MinuteInMilliseconds = 60000;
    public const int DayInMilliseconds = 86400000;
    /// <summary>
    /// The loop reads it only between passes, so Stop takes effect after the current sleep of up to
    /// 5 s and any pass already under way.
    /// </summary>
    private bool _terminate;
    private Thread _managerThread;
    private readonly BackupProviderBase _backupper;
    private readonly BackupFileSource _provider;
    private readonly IMcLogger _logger;

    public event ProgressChangedHandler BackupFailed;

    public DatabaseBackupManager(BackupProviderBase backupper, BackupFileSource provider) {
        this._provider = provider;
        this._backupper = backupper;
        this._logger = Logger.CreateLogger("DatabaseBackup");
    }

    /// <summary>
    /// Creates the thread on the first call and again once the previous thread has ended.
    /// </summary>
    public void Start() {
        // Cleared first, so a Start soon after Stop lets a thread that is still alive keep looping
        // instead of leaving it to exit.
        this._terminate = false;
        try {
            if (this._managerThread == null || !this._managerThread.IsAlive) {
                this._managerThread = new Thread(new ThreadStart(
                    this.BackupManagerThreadWork)) {
                     Name         = "DbBackup",
                     IsBackground = true
                };
                this._managerThread.Start();
            }
        } catch (DatabaseException ex) {
            this._logger.LogException((Exception)ex, "Ошибка при запуске менеджера бекапов");
            throw;
        } catch (Exception ex) {
            // Any other failure is logged, the flag is set so the loop will not run, and the error
            // is wrapped as DatabaseException; a DatabaseException passes up unchanged without
            // setting the flag.
            this._terminate = true;
            this._logger.LogException(ex, "Ошибка при запуске менеджера бекапов");
            throw new DatabaseException("Не удалось запустить менеджер бекапов.", ex);
        }
    }

    public void Stop() {
        this._terminate = true;
    }

    /// <summary>
    /// Clears the thread reference once the thread has ended. When the join times out the
    /// reference is kept, so a later Start lets that thread go on instead of starting a second one.
    /// </summary>
    public bool WaitForExit(int timeout) {
        this._terminate = true;
        bool exited = true;
        if (this._managerThread != null) {
            exited = this._managerThread.Join(timeout);
            if (exited)
                this._managerThread = (Thread) null;
        }
        return exited;
    }

    private void BackupManagerThreadWork() {
        try {
            ThreadUtility.EnterBackgroundProcessingMode();
            this._logger.LogInfo("Менеджер бекапов запущен.");
            // Backdated by the same 60000 ms that CheckTimeoutExpired is given, so the first pass
            // does not wait a full minute after the thread starts.
            DateTime timeFromLastBackup = DateTime.UtcNow.AddMilliseconds(-60000.0);
            while (!this._terminate) {
                // Waking every 5 s but working only once a minute keeps Stop responsive between
                // passes.
                Thread.Sleep(5000);
                if (!TimeHelper.CheckTimeoutExpired(DateTime.UtcNow, timeFromLastBackup, 60000.0, true))
                    continue;
                timeFromLastBackup = DateTime.UtcNow;
                List<string> checkingArchiveExtensions
                    = this._provider.GetBackupFileTypes().Select<BackupFileType, string>(
                        (Func<BackupFileType, string>) (x => x.Extension)).ToList<string>();
                // Returning here ends the thread without the stop message; IsAlive is then false,
                // so the next Start creates a new thread.
                if (!this.CheckAllFilesIntegrity(checkingArchiveExtensions)) {
                    this.OnRestoreFailed();
                    return;
                }
                if (!this.BrunUpFiles(checkingArchiveExtensions)) {
                    this.OnRestoreFailed();
                    return;
                }
            }
            this._logger.LogInfo("Менеджер бекапов остановлен.");
        } catch (Exception ex) {
            this._logger.LogException(ex, "Поток менеджера бэкапов был неожидано прерван");
        }
    }

    /// <summary>
    /// Returns false at the first file that needs restoring; an extension whose check throws is
    /// logged and treated as passing, so an empty list or checks that all throw give true.
    /// </summary>
    private bool CheckAllFilesIntegrity(List<string> checkingArchiveExtensions) {
        this._logger.LogDebug("Начинаем проверку файлов БД");
        foreach (string checkingArchiveExtension in checkingArchiveExtensions) {
            try {
                string checkingFilePath = this._backupper.GetArchivePath(
                    checkingArchiveExtension);
                
                if (!this._backupper.NeedsRestore(new BackupFileSet(checkingFilePath)))
                    continue;
                
                this._logger.LogError(string.Format(
                    "Проверка файлов БД завершена. Файл нуждается в восстановление: {0}",
                    (object) checkingFilePath));
                return false;
            } catch (Exception ex) {
                this._logger.LogException(ex, string.Format(
                    "Произошла ошибка при проверке файлов с расширением {0}",
                    (object) checkingArchiveExtension));
            }
        }
        this._logger.LogDebug("Проверка файлов БД завершена успешно");
        return true;
    }

    private bool BrunUpFiles(List<string> checkingArchiveExtensions)
    {
        bool brunUpFailed = false;
        foreach (string checkingArchiveExtension in checkingArchiveExtensions)
        {
            BackupFileSet dbFile = null;
            try {
                dbFile = new BackupFileSet(this._backupper.GetArchivePath(checkingArchiveExtension));
                if (!dbFile.DatabaseExists)
                    continue;
                DateTime backupCreationTime = dbFile.GetBackupCreationTimeUtc();
                // A backup is due when there are fewer backups than whole gigabytes of database,
                // or the last one is over a day old. Example: a 3 GB database with 2 backups is
                // due even if backed up an hour ago; a 1 GB database with 1 backup from two hours
                // ago is skipped.
                bool lastBackupLongTimeAgo = TimeHelper.CheckTimeoutExpired(DateTime.UtcNow, backupCreationTime, Convert.ToDouble(86400000), true);
                int sizeInGigabytes = dbFile.GetDatabaseSizeInGigabytes();
                if (!(dbFile.CountBackups() < sizeInGigabytes | lastBackupLongTimeAgo))
                    continue;
                // A failed prune is only logged; the backup still goes ahead.
                if (!dbFile.TryDeleteObsoleteBackups())
                    this._logger.LogInfo(string.Format("Не удалось удалить старые бекапы. Текущий файл: {0}", (object) dbFile.DatabasePath));
                if (!this._backupper.CreateBackup(dbFile))
                    brunUpFailed = true;
                else {
                    // Clears any earlier restore file so the test restore starts from nothing.
                    dbFile.TryDeleteRestoreFile(0);
                    if (!this._backupper.RestoreBackup(dbFile)) {
                        // A backup that cannot be restored is deleted, so it is not kept as the
                        // latest backup.
                        dbFile.TryDeleteLatestBackup(0);
                        brunUpFailed = true;
                    }
                    else {
                        Thread.Sleep(2000);
                        // The restored copy is checked after a 2 s pause; if it fails, the backup
                        // it came from is deleted, and the test copy is removed either way.
                        if (!this._backupper.VerifyDatabaseFile(dbFile.RestoreFilePath)) {
                            dbFile.TryDeleteLatestBackup(0);
                            brunUpFailed = true;
                        }
                        dbFile.TryDeleteRestoreFile(0);
                    }
                }
            }
            catch (Exception ex) {
                this._logger.LogException(ex, string.Format("Не удалось выполнить процедуру бэкапа для расширения {0}", (object) checkingArchiveExtension));
                // A failure on one extension is recorded, but the loop goes on to the rest, so
                // other types are still backed up.
                brunUpFailed = true;
            }
        }
        return !brunUpFailed;
    }

    /// <summary>
    /// The handler is copied to a local first, so a subscriber removed between the null check and
    /// the call cannot cause a null invocation.
    /// </summary>
    private void OnRestoreFailed() {
        ProgressChangedHandler databaseRestorFailed = this.BackupFailed;
        if (databaseRestorFailed == null)
            return;
        databaseRestorFailed();
    }
}
