/*
 * Backs up a Firebird database with an external command-line tool and restores it to a target
 * path, taking paths and the duration estimate from an ArchiveJob. CreateBackup and RestoreBackup
 * each build an argument string, get the tool path through a cached lookup and pass both to
 * RunProcess. RunProcess waits for the tool and throws on a timeout or a non-zero exit code; the
 * public methods catch that, log it and return false. RunBackupRestoreCycle chains the two: it
 * takes the job offline, backs up, restores, and brings the job online only once the restored file
 * is found on disk.
 */
using System;
using System.Diagnostics;
using System.Text;
using Gardalor.Archiving;

class FirebirdBackupTask : BackupTaskBase // Класс для работы с бд Firebird
{
    /// <summary>
    /// The account goes to the tool in its environment, which stays off its command line.
    /// </summary>
    const string User = "SYSDBA";
    const string Password = "YOUR_PASSWORD";

    /// <summary>
    /// Cached tool path, empty until GetToolPath first resolves it; it is looked up again on each
    /// call while the lookup returns null or empty.
    /// </summary>
    string _toolPath = string.Empty;

    /// <summary>
    /// The constructor only forwards the archive manager and config to BackupTaskBase.
    /// </summary>
    public FirebirdBackupTask(IArchiveManager driveProvider, ArchiveConfig setting) : base(driveProvider, setting)
    {
    }

    /// <summary>
    /// A timeout of 0 waits for the tool without limit; a negative one makes RunProcess throw,
    /// which is logged here and becomes false.
    /// </summary>
    public override bool CreateBackup(ArchiveJob filePart, int timeout = 0)
    {
        // A missing source returns false before anything is logged or started.
        if (!filePart.SourceExists) //  если бд основного архива существует
        {
            return false;
        }

        try
        {
            // Used only for the log line; BuildBackupArguments asks the job for the same path
            // again.
            string destinationFile = filePart.GetBackupFilePath();
            AppLog.LogDebug(string.Format("Делаем бэкап файла {0} ==> {1}", filePart.SourceFilePath,
                destinationFile));

            string arguments = BuildBackupArguments(filePart);
            string processPath = GetToolPath();
            bool isBackedUp = RunProcess(processPath, arguments, timeout);

            return isBackedUp;
        }
        catch (Exception ex)
        {
            AppLog.LogException(ex, string.Format("Не удалось создать бэкап файла {0}", filePart.SourceFilePath));
        }

        return false;
    }

    public override bool RestoreBackup(ArchiveJob filePart, int timeout = 0)
    {
        try
        {
            // Unlike CreateBackup, nothing is checked before the tool runs; this path only feeds
            // the log line.
            string destinationFile = filePart.GetRestoreSourcePath();
            AppLog.LogDebug(string.Format("Восстанавливаем файл {0} <== {1}", filePart.TargetFilePath, destinationFile));

            string arguments = BuildRestoreArguments(filePart);
            string processPath = GetToolPath();
            bool isRestored = RunProcess(processPath, arguments, timeout);

            return isRestored;
        }
        catch (Exception ex)
        {
            AppLog.LogException(ex, string.Format("Не удалось восстановить файл {0}", filePart.TargetFilePath));
        }

        return false;
    }

    /// <summary>
    /// Calls CreateBackup and RestoreBackup with their default timeout of 0, so each tool run may
    /// wait without limit. Every failure leaves the job offline so the cycle can be run again from
    /// the start.
    /// </summary>
    public override bool RunBackupRestoreCycle(ArchiveJob filePart)
    {
        filePart.SetOffline(0);

        if (!CreateBackup(filePart))
        {
            return false;
        }

        if (filePart.IsTargetOnline) //  оффлайн или онлайн, для корректного считывания бд
        {
            filePart.SetOnline(0);
        }

        if (!RestoreBackup(filePart))
        {
            filePart.SetOffline(0); //  если не восстаноавили вернемся в оффлайн, чтобы можно было начать с начала
            return false;
        }

        // Waits two seconds after the tool exits before DatabaseFileExists looks for the restored
        // file.
        System.Threading.Thread.Sleep(2000);
        bool result = DatabaseFileExists(filePart.TargetFilePath); //  проверка наличия бд на диске

        if (!result)
        {
            filePart.SetOffline(0);
            return false;
        }

        filePart.SetOnline(0);
        return result;
    }

    string BuildBackupArguments(ArchiveJob filePart)
    {
        // EstimateBackupMinutes subtracts one and this line adds it back, so the value passed
        // equals GetBackupDurationEstimate: an estimate of 10 gives 9, then 10.
        int timeoutBackupForMinutes = EstimateBackupMinutes(filePart) + 1; //  добавляем минуту сверх оценки
        string destinationFile = filePart.GetBackupFilePath();

        StringBuilder param = new StringBuilder();

        // Gives -B, the number, then the quoted source and destination paths, so spaces inside the
        // paths survive.
        param.Append(string.Format("-B {0} \"{1}\" \"{2}\"", timeoutBackupForMinutes, filePart.SourceFilePath, destinationFile));
        AppLog.LogDebug(string.Format("Сформированы параметры бэкапа: {0}", param.ToString()));

        return param.ToString();
    }

    string BuildRestoreArguments(ArchiveJob filePart)
    {
        StringBuilder param = new StringBuilder();
        // The target path comes first, then every backup file, each quoted and followed by a
        // space; with no backup files only the -R part is passed.
        param.Append(string.Format("-R \"{0}\" ", filePart.TargetFilePath));

        var backupPathFileList = filePart.GetBackupFiles();
        // Sorting by CompareBackupFileNames puts b.fbk, b.fbk2, b.fbk10 in that order, where a
        // plain string sort would put b.fbk10 before b.fbk2.
        backupPathFileList.Sort(CompareBackupFileNames);

        foreach (string backupFile in backupPathFileList)
        {
            param.Append("\"" + backupFile + "\" ");
        }

        AppLog.LogDebug(string.Format("Сформированы параметры восстановления: {0}", param.ToString()));

        return param.ToString();
    }

    /// <summary>
    /// Shorter names sort first; names of equal length are compared case-insensitively with
    /// String.Compare, so x.2 precedes x.10 and X.1 ties with x.1.
    /// </summary>
    int CompareBackupFileNames (string a, string b)
    {
        if (a.Length > b.Length) return 1;
        if (a.Length < b.Length) return -1;

        return String.Compare(a, b, true);
    }


    /// <summary>
    /// Returns the job's estimate minus one; BuildBackupArguments adds the one back.
    /// </summary>
    int EstimateBackupMinutes(ArchiveJob filePart)
    {
        int secForBackup = filePart.GetBackupDurationEstimate();
        int minForBackup = secForBackup - 1;

        return minForBackup;
    }

    /// <summary>
    /// Returns true only when the tool exits with code 0; anything else throws: ArgumentException
    /// for a negative timeout, TimeoutException from WaitForProcess, or an Exception carrying the
    /// exit code and the tool's standard output.
    /// </summary>
    bool RunProcess(string processPath, string arguments, int timeout)
    {
        if (timeout < 0)
        {
            throw new ArgumentException("timeout не может быть отрицательным");
        }

        using (var process = new Process())
        {
            // Standard output is redirected so its text can go into the error message;
            // UseShellExecute must be false both for redirection and for EnvironmentVariables to
            // take effect.
            process.StartInfo = new ProcessStartInfo(processPath, arguments)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true, // скрытый процесс
                EnvironmentVariables = { ["ISC_USER"] = User, ["ISC_PASSWORD"] = Password }
            };

            process.Start();
            WaitForProcess(process, timeout);

            if (process.ExitCode != 0)
            {
                throw new Exception(string.Format("Процесс завершился с ошибкой. ExitCode:{0} {1}", process.ExitCode, process.StandardOutput.ReadToEnd()));
            }
        }

        return true;
    }

    /// <summary>
    /// Zero means wait with no limit; any other value is a limit in milliseconds, and going past it
    /// throws TimeoutException.
    /// </summary>
    void WaitForProcess(Process process, int waitFromMilliseconds)
    {
        if (waitFromMilliseconds == 0)
        {
            process.WaitForExit();
            return;
        }

        if (!process.WaitForExit(waitFromMilliseconds))
        {
            throw new TimeoutException(string.Format("Не удалось выполнить процесс за указанное время {0} мс.", waitFromMilliseconds));
        }
    }

    /// <summary>
    /// Resolves the tool path on first use and keeps it in _toolPath for later calls.
    /// </summary>
    string GetToolPath()
    {
        if (string.IsNullOrEmpty(this._toolPath))
        {
            this._toolPath = FirebirdToolPaths.GetBackupToolPath();
        }

        return this._toolPath;
    }
}
