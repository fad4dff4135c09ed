/*
 * Runs the Firebird nbackup tool as a child process to take leveled backups of a database file and
 * to restore the chain of backups into a separate file. CreateBackup takes its level from the
 * count of existing backups, so with none the first backup is level 0. RestoreBackup passes every
 * backup file, sorted, after -R. FinalizeRestore chains the two: it replaces the latest backup
 * with a fresh one, restores, waits, verifies the restored file and then deletes it. Tool failures
 * are thrown inside RunProcess and reach callers only as a logged false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

internal class FirebirdBackupService : BackupProviderBase
    {
        private string nbackupPath = string.Empty;

        public FirebirdBackupService(IArchiveManager archiveManager, Gardalor.Config.ArchiveConfig config)
            : base(archiveManager, config)
        {
        }


        /// <summary>
        /// timeout is in milliseconds and 0 waits without limit; a negative value throws in
        /// RunProcess, is caught here and gives false.
        /// </summary>
        public override bool CreateBackup(BackupFileSet fileSet, int timeout = 0)
        {
            // With no database file there is nothing to back up, so the tool is not started.
            if (!fileSet.DatabaseExists)
            {
                return false;
            }

            try
            {
                // This path is only logged; BuildBackupArguments asks the file set for the next
                // path again.
                string backupPath = fileSet.GetNextBackupPath();
                logger.LogDebug(string.Format("Делаем бэкап файла {0} ==> {1}",
                    fileSet.DatabasePath, backupPath));
                string arguments = BuildBackupArguments(fileSet);
                string toolPath = GetNbackupPath();
                // RunProcess returns true or throws, so a tool failure reaches the caller through
                // the catch below.
                return RunProcess(toolPath, arguments, timeout);
            }
            catch (Exception ex)
            {
                logger.LogException(ex,
                    string.Format("Не удалось создать бэкап файла {0}", fileSet.DatabasePath));
            }

            return false;
        }

        public override bool RestoreBackup(BackupFileSet fileSet, int timeout = 0)
        {
            try
            {
                // Only logged; the arguments list every backup, not just this one.
                string backupPath = fileSet.GetLatestBackupPath();
                logger.LogDebug(string.Format("Восстанавливаем файл {0} <== {1}",
                    fileSet.RestoreFilePath, backupPath));
                string arguments = BuildRestoreArguments(fileSet);
                string toolPath = GetNbackupPath();
                return RunProcess(toolPath, arguments, timeout);
            }
            catch (Exception ex)
            {
                logger.LogException(ex,
                    string.Format("Не удалось восстановить файл {0}", fileSet.RestoreFilePath));
            }

            return false;
        }

        /// <summary>
        /// After a successful restore, the restored file is deleted whether or not it verifies. A
        /// failed restore or a failed check also deletes the backup just taken.
        /// </summary>
        public override bool FinalizeRestore(BackupFileSet fileSet)
        {
            // If this delete succeeds, CountBackups falls by one, so the next backup's level is
            // one lower than it would otherwise be.
            fileSet.TryDeleteLatestBackup(0);
            // Default timeout 0: the tool runs without a time limit here and in the restore below.
            if (!CreateBackup(fileSet))
            {
                return false;
            }

            // A restore file left from an earlier call is removed before the tool writes to that
            // path.
            if (fileSet.RestoreFileExists)
            {
                fileSet.TryDeleteRestoreFile(0);
            }

            if (!RestoreBackup(fileSet))
            {
                fileSet.TryDeleteLatestBackup(0);
                return false;
            }

            Thread.Sleep(2000);
            // The check's result is the method's result; a failed check also drops the new backup.
            bool result = VerifyDatabaseFile(fileSet.RestoreFilePath);
            if (!result)
            {
                fileSet.TryDeleteLatestBackup(0);
            }

            // Deleted whether the check passed or not, so the restored copy is used only for the
            // check.
            fileSet.TryDeleteRestoreFile(0);
            return result;
        }
        
        
        /// <summary>
        /// Builds -B level "database" "backup". Example: with 3 backups GetLastBackupLevel gives 2,
        /// so the level is 3; with none, -1 + 1 gives level 0.
        /// </summary>
        private string BuildBackupArguments(BackupFileSet fileSet)
        {
            int level = GetLastBackupLevel(fileSet) + 1;
            string backupPath = fileSet.GetNextBackupPath();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Format("-B {0} \"{1}\" \"{2}\"", level, fileSet.DatabasePath, backupPath));
            logger.LogDebug(
                string.Format("Сформированы параметры бэкапа: {0}", stringBuilder.ToString()));
            return stringBuilder.ToString();
        }
        
        
        /// <summary>
        /// Builds -R "target" followed by every backup file in quotes, each with a trailing space.
        /// nbackup applies the files in the order given, so they are sorted with
        /// CompareBackupFileNames first.
        /// </summary>
        private string BuildRestoreArguments(BackupFileSet fileSet)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Format("-R \"{0}\" ", fileSet.RestoreFilePath));
            List<string> backupFiles = fileSet.ListBackupFiles();
            backupFiles.Sort(CompareBackupFileNames);
            foreach (string backupFile in backupFiles)
            {
                stringBuilder.Append("\"" + backupFile + "\" ");
            }

            logger.LogDebug(
                string.Format("Сформированы параметры восстановления: {0}", stringBuilder.ToString()));
            return stringBuilder.ToString();
        }
        
        
        /// <summary>
        /// Puts shorter names first and compares equal lengths ignoring case, so numbered names
        /// with a shared prefix sort numerically. Example: a.9 (3 chars) comes before a.10 (4
        /// chars), while a plain string compare would put a.10 first.
        /// </summary>
        private int CompareBackupFileNames(string first, string second)
        {
            if (first.Length > second.Length)
            {
                return 1;
            }

            if (first.Length < second.Length)
            {
                return -1;
            }

            return string.Compare(first, second, true);
        }


        /// <summary>
        /// Returns n - 1 for n backups and -1 when there are none, which BuildBackupArguments turns
        /// into level 0.
        /// </summary>
        private int GetLastBackupLevel(BackupFileSet fileSet)
        {
            return fileSet.CountBackups() - 1;
        }


        /// <summary>
        /// Starts the tool with no window, waits for it, and returns true only on exit code 0. Any
        /// other code throws with the code and the tool's standard output, and a timeout throws
        /// from WaitForProcess, so the method never returns false. The using block disposes the
        /// process on every path.
        /// </summary>
        private bool RunProcess(string fileName, string arguments, int timeout)
        {
            if (timeout < 0)
            {
                throw new ArgumentException("timeout не может быть отрицательным");
            }

            using (Process process = new Process())
            {
                // Shell execute must be off for output redirection and for the environment
                // variables to take effect.
                process.StartInfo = new ProcessStartInfo(fileName, arguments)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    // The tool reads the account from its environment, which stays off its command line.
                    EnvironmentVariables =
                    {
                        ["ISC_USER"] = archiveConfig.FirebirdConfig.User,
                        ["ISC_PASSWORD"] = archiveConfig.FirebirdConfig.Password
                    }
                };
                process.Start();
                WaitForProcess(process, timeout);
                // Reached only after WaitForProcess returned, so the process has exited and
                // ExitCode is available.
                if (process.ExitCode != 0)
                {
                    throw new Exception(string.Format("Процесс завершился с ошибкой. ExitCode:{0} {1}",
                        process.ExitCode, process.StandardOutput.ReadToEnd()));
                }
            }

            return true;
        }
        
        /// <summary>
        /// A timeout of 0 waits with no limit; a positive value waits that many milliseconds and
        /// throws TimeoutException if the tool is still running.
        /// </summary>
        private void WaitForProcess(Process process, int timeout)
        {
            if (timeout == 0)
            {
                process.WaitForExit();
                return;
            }

            if (!process.WaitForExit(timeout))
            {
                throw new TimeoutException(
                    string.Format("Не удалось выполнить процесс за указанное время {0} мс.", timeout));
            }
        }
        
        
        /// <summary>
        /// The path is the one in the settings, else looked up once (in the Windows registry) and
        /// cached. An empty result is looked up again on the next call.
        /// </summary>
        private string GetNbackupPath()
        {
            if (string.IsNullOrEmpty(nbackupPath))
            {
                nbackupPath = string.IsNullOrEmpty(archiveConfig.FirebirdConfig.NbackupPath)
                    ? NBackupLocator.FindNbackupPath()
                    : archiveConfig.FirebirdConfig.NbackupPath;
            }

            return nbackupPath;
        }
    }
