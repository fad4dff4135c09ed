/*
 * Repairs archived databases: it restarts the Firebird service, then for each backup file type
 * asks the provider whether the current file needs restoring and, if so, switches it to the
 * crypted file, restores the latest backup, calls TryRestoreFromRestoreFile and verifies the
 * result. One time budget covers the whole run and is checked before each restore. A single file's
 * failure is logged and skipped; only a failed service restart, an exceeded budget or a
 * System.TimeoutException makes the run return false.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;

internal class DatabaseRestorer
{
    private readonly BackupFileSource _provider;

    private readonly BackupProviderBase _backupper;

    private readonly IMcLogger _logger;

    public DatabaseRestorer(BackupProviderBase backupper, BackupFileSource provider) {
        this._provider = provider;
        this._backupper = backupper;
        this._logger = Logger.CreateLogger("DatabaseBackup");
    }

    public bool RestoreDatabaseFiles(int restoreExecutionTimeoutMilliseconds) {
        // Start of the whole run; the budget check and the time left for each restore are both
        // measured from here, service restart included.
        DateTime utcNow = DateTime.UtcNow;
        this._logger.LogInfo("Начинаем восстановление файлов БД");
        if (!this.RestartFirebirdService())
            return false;
        foreach (string restoreArchiveExtension in this._provider.GetBackupFileTypes().Select<BackupFileType, string>((Func<BackupFileType, string>) (x => x.Extension)).ToList<string>()) {
            try {
                string databasePath = this._backupper.GetArchivePath(restoreArchiveExtension);
                BackupFileSet file = new BackupFileSet(databasePath);
                if (!this._backupper.NeedsRestore(file)) {
                    this._logger.LogInfo(string.Format("Файл не требует восстановления: {0}", (object) databasePath));
                    continue;
                }
                // Skips only when the switch fails and a database is still present; with no
                // database, the restore goes ahead even though the switch failed.
                if (!file.TrySwitchToCryptedFile() && file.DatabaseExists) {
                    this._logger.LogInfo(string.Format("Не удалось отметить файл как поврежденный: {0}", (object) databasePath));
                    continue;
                }
                if (TimeHelper.CheckTimeoutExpired(DateTime.UtcNow, utcNow, Convert.ToDouble(restoreExecutionTimeoutMilliseconds), true))
                {
                    this._logger.LogError(string.Format("Не успели пройти весь цикл проверки. Остановились на {0}", (object) databasePath));
                    return false;
                }
                // Example: a 300000 ms budget with 120000 ms already gone passes 180000 ms to
                // RestoreBackup.
                int ms = this.CalculateTimeoutExpiry(restoreExecutionTimeoutMilliseconds, utcNow);
                if (!this._backupper.RestoreBackup(file, ms)) {
                    this._logger.LogInfo(string.Format("Не удалось восстановить файл: {0}", (object) databasePath));
                    // A failed restore resets the attempts counter and moves on to the next type,
                    // leaving the crypted file in place.
                    file.ResetRestoreAttemptsCounter(0);
                    continue;
                }
                file.TryRestoreFromRestoreFile();
                // Checks the path from GetArchivePath, not the restore file, so it tests the
                // database as it stands after TryRestoreFromRestoreFile.
                if (!this._backupper.VerifyDatabaseFile(databasePath)) {
                    this._logger.LogInfo(string.Format("Файл восстановлен с повреждениями: {0}", (object) databasePath));
                    file.ResetRestoreAttemptsCounter(0);
                    continue;
                }
                // The crypted file is deleted only once the restored database has passed
                // verification.
                file.TryDeleteCryptedFile(0);
                if (!this._backupper.FinalizeRestore(file)) {
                    this._logger.LogInfo(string.Format("Не удалось финализировать востановление для файла {0}", (object) databasePath));
                    continue;
                }
                this._logger.LogInfo(string.Format("Файл успешно восстановлен: {0}", (object) databasePath));
            }
            catch (System.TimeoutException) {
                this._logger.LogError("Нe успели восстановить файлы БД за время таймаута.");
                return false;
            }
            catch (Exception ex) {
                this._logger.LogException(ex, string.Format("Произошла ошибка при восстановление файлов с расширением {0}", (object) restoreArchiveExtension));
            }
        }
        this._logger.LogInfo("Восстановление файлов БД завершено");
        // Returns true even when some files could not be restored; those failures show only in the
        // log.
        return true;
    }

    private bool RestartFirebirdService() {
        try {
            // The Firebird service by the name in the settings (on Windows by default
            // FirebirdServerDefaultInstance). A missing service raises ArgumentException below.
            ServiceController serviceController = new ServiceController(this._backupper.FirebirdServiceName);
            // Stop runs only for a running service; in another state, such as still stopping,
            // Start may throw, and the last handler logs it.
            if (serviceController.Status == ServiceControllerStatus.Running) {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10.0));
            }
            serviceController.Start();
            // Each wait allows 10 s; overrunning it raises System.ServiceProcess.TimeoutException,
            // caught below, and the restore run ends before any file is touched.
            serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10.0));
            return true;
        }
        catch (ArgumentException ex) {
            this._logger.LogException((Exception)ex, "Не удалось найти службу firebird");
        }
        catch (System.ServiceProcess.TimeoutException ex) {
            this._logger.LogException((Exception)ex, "Служба firebird не перезапустилась за отведеное время.");
        }
        catch (Exception ex) {
            this._logger.LogException(ex, "Не удалось перезапустить firebird");
        }
        return false;
    }

    /// <summary>
    /// Budget minus time elapsed since the run began; Duration keeps the elapsed time positive even
    /// if the clock moved back, and Convert.ToInt32 rounds the difference to a whole millisecond.
    /// </summary>
    private int CalculateTimeoutExpiry(int restoreExecutionTimeoutMilliseconds, DateTime startWorkProcess) {
        return Convert.ToInt32((double) restoreExecutionTimeoutMilliseconds - (DateTime.UtcNow - startWorkProcess).Duration().TotalMilliseconds);
    }
}
