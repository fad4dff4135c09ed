/*
 * Waits for a named process running from the destination folder to exit, then checks the
 * destination and backup folders for locked files. If none are locked, it copies a new server
 * build from the source folder over the destination. After a successful copy it may mirror a
 * Filesystem folder into the root on Unix, records the client update folder and version in the
 * registry, and runs the player installer before launching the target program. After a failed copy
 * it restores from the backup folder and launches the old build. The constructor must parse its
 * arguments successfully before UpdateServerOld is called.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using ZendeBex.Utils;
using Microsoft.Win32;

namespace ZendeBex.Updaters
{
    /// <summary>
    /// Updates a server by copying the source folder over the destination folder and using the
    /// backup folder to restore on failure, then launches -pname. Every outcome is returned as a
    /// CallevelGorizontUpdateExitCodes value cast to int.
    /// </summary>
    class OldServerUpdatater
    {
        /// <summary>
        /// HKLM key that receives the Path and Version values written after a successful copy.
        /// </summary>
        private const string RegirstryKeyPath = @"SOFTWARE\CallevelGorizont\CallevelGorizontClientUpdate";
        private const string ClientAutoUpdatePackagePathRegParameter = @"Path";
        private const string ClientAutoUpdatePackageVersionRegParameter = @"Version";

        /// <summary>
        /// Subfolder of the destination folder that must exist for the package path to be
        /// registered.
        /// </summary>
        private const string ClientUpdateSubFolderName = @"CallevelGorizontClientUpdate";

        private readonly string _sourcefolder;
        private readonly string _destinationfolder;
        private readonly string _backupfolder;
        private readonly string _pname;
        private readonly string _pargs;
        /// <summary>
        /// Process name to wait for before copying; when it is null or empty, no waiting happens.
        /// </summary>
        private readonly string _pwait;

        public OldServerUpdatater(string[] args)
        {
            if (args != null)
            {
                // Unlike Updater, scanning starts at index 0. Each flag takes the following
                // element as its value. A flag in the last position is ignored, and a repeated
                // flag overwrites the earlier value.
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "-sourcefolder")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _sourcefolder = args[i];
                            Logger.WriteToLog(@"-sourcefolder=" + _sourcefolder);
                        }
                    }
                    else if (args[i] == "-backupfolder")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _backupfolder = args[i];
                            Logger.WriteToLog(@"-backupfolder=" + _backupfolder);
                        }
                    }
                    else if (args[i] == "-destinationfolder")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _destinationfolder = args[i];
                            Logger.WriteToLog(@"-destinationfolder=" + _destinationfolder);
                        }
                    }
                    else if (args[i] == "-pname")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _pname = args[i];
                            Logger.WriteToLog(@"-pname=" + _pname);
                        }
                    }
                    else if (args[i] == "-pargs")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _pargs = args[i];
                            Logger.WriteToLog(@"-pargs=" + _pargs);
                        }
                    }
                    else if (args[i] == "-pwait")
                    {
                        i++;
                        if (i < args.Length)
                        {
                            _pwait = args[i];
                            Logger.WriteToLog(@"-pwait=" + _pwait);
                        }
                    }
                }
            }

            // -sourcefolder, -destinationfolder, -backupfolder and -pname are required, while
            // -pargs and -pwait are optional. A null args array also ends here with
            // ArgumentException.
            if (string.IsNullOrEmpty(_sourcefolder) || string.IsNullOrEmpty(_destinationfolder) || string.IsNullOrEmpty(_backupfolder) || string.IsNullOrEmpty(_pname))
            {
                throw new ArgumentException(@"Недостаточно параметров передано программе обновления. Обновление произведено не будет. Завершаем программу.");
            }
        }

        /// <summary>
        /// Every branch returns an exit code. Exceptions that the inner handlers do not catch are
        /// turned into UnknownProblem by the outer catch.
        /// </summary>
        public int UpdateServerOld()
        {
            try
            {
                var resultOfwaiting = false;

                if (!string.IsNullOrEmpty(_pwait))
                {
                    var waitcount = 0;

                    // Looks up processes named _pwait for the destination folder, and the loop
                    // repeats while any are found.
                    Process[] procs = Program.GetProcessesByNameForCustomFolder(_destinationfolder, _pwait);

                    while (procs != null && procs.Length > 0)
                    {
                        Logger.WriteToLog(string.Format("Обнаружено работающее приложение ({0}). Производим ожидание 1 секунду.", _pwait));
                        // Four 250 ms sleeps make up the one-second pause announced in the log
                        // message above.
                        Thread.Sleep(250);
                        Thread.Sleep(250);
                        Thread.Sleep(250);
                        Thread.Sleep(250);
                        if (procs.Length > 0)
                        {
                            // The previous Process objects are disposed before each new query, so
                            // their handles are not held during the wait.
                            foreach (var p in procs)
                            {
                                p.Dispose();
                            }
                        }

                        procs = Program.GetProcessesByNameForCustomFolder(_destinationfolder, _pwait);
                        waitcount++;

                        // waitcount rises by one for each pass of about one second, and the break
                        // happens when it reaches 181, so the wait gives up after roughly three
                        // minutes.
                        if (waitcount > 180)
                        {
                            // Более 3 минут ожидание - это аномалия
                            resultOfwaiting = true;
                            break;
                        }
                    }

                    // The last query's processes are non-empty only when the loop ended by
                    // timeout, and they are disposed here.
                    if (procs != null)
                    {
                        foreach (var p in procs)
                        {
                            p.Dispose();
                        }
                    }
                }

                // On timeout nothing is copied and the target program is not launched.
                if (resultOfwaiting)
                {
                    Logger.WriteToLog(string.Format("Ошибка. Превышено время ожидания завершения работающего приложения ({0}). Обновление произведено не будет.", _pname));
                    return (int)CallevelGorizontUpdateExitCodes.ExitProcessWaitTimeExpired; // Превышен интервал времени на закрытие запущенной программы. Обновление будет произведено без копирования файлов. Целевая программа запущена не будет.
                }

                // Обязательная задержка, для того чтобы все файлы попали в листинг
                Thread.Sleep(250);
                Thread.Sleep(250);
                Thread.Sleep(250);
                Thread.Sleep(250);

                // Set when either folder has locked files. Both folders are always checked, so
                // each result is logged.
                var lockPreflightCheck = false;

                Logger.WriteToLog(@"Начинаем проверку файлов новой версии программы на блокировку.");

                Logger.WriteToLog(@"Начинаем проверку файлов резервной версии программы на блокировку.");
                // The backup folder is checked because it is the restore source if the copy fails.
                if (!Program.IsFolderContainsLockedFiles(_backupfolder))
                {
                    Logger.WriteToLog(@"Файлы резервной версии программы не заблокированы.");
                }
                else
                {
                    Logger.WriteToLog(@"Файлы резервной версии программы заблокированы. Завершаем обновление.");
                    lockPreflightCheck = true;
                }

                Logger.WriteToLog(@"Начинаем проверку файлов текущей версии программы на блокировку.");
                if (!Program.IsFolderContainsLockedFiles(_destinationfolder))
                {
                    Logger.WriteToLog(@"Файлы текущей версии программы не заблокированы.");
                }
                else
                {
                    Logger.WriteToLog(@"Файлы текущей версии программы заблокированы. Завершаем обновление.");
                    lockPreflightCheck = true;
                }

                if (lockPreflightCheck)
                {
                    Logger.WriteToLog(@"Ошибка. Обнаружены заблокированные файлы. Запускаем программу без обновления.");
                    // The launch result is ignored, and the exit code is FilesBlocked either way.
                    Program.LaunchProgramm(_pname, _pargs);
                    return (int)CallevelGorizontUpdateExitCodes.FilesBlocked;
                }
                
                Logger.WriteToLog(string.Format(@"Начинаем копирование файлов новой версии."));

                // On Unix only, output.yuv is deleted from the destination before the copy. A
                // failed delete is logged and does not stop the update.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    try
                    {
                        var filepath = Path.Combine(_destinationfolder, "output.yuv");

                        if (File.Exists(filepath))
                        {
                            Logger.WriteToLog(@"Начинаем удалять файл output.yuv");

                            File.Delete(filepath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(@"Ошибка при удалении файла output.yuv : " + ex.Message);
                    }
                }

                // CopyFolder's boolean result chooses the branch. True continues to the post-copy
                // steps and the launch, while false falls through to the restore path below.
                if (Program.CopyFolder(_sourcefolder, _destinationfolder))
                {
                    Logger.WriteToLog(string.Format(@"Копирование файлов новой версии успешно завершено."));

                    // Обязательная задержка, для того чтобы все файлы попали в листинг
                    Thread.Sleep(250);
                    Thread.Sleep(250);
                    Thread.Sleep(250);
                    Thread.Sleep(250);

                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        // Если в папке обновления обнаружена папка Filesystem, содержимое его можно скопировать в корень системы.
                        try
                        {
                            // The Filesystem folder is looked for beside this updater's
                            // executable, not inside the source or destination folder.
                            var folderWithVersionFileSystemFolder = Path.GetDirectoryName(Application.ExecutablePath);
                            if (string.IsNullOrEmpty(folderWithVersionFileSystemFolder))
                            {
                                throw new Exception(@"Не удалось получить имя дирректории");
                            }

                            var pathToVersionFileSystemFolder = Path.Combine(folderWithVersionFileSystemFolder, @"Filesystem");
                            if (Directory.Exists(pathToVersionFileSystemFolder))
                            {
                                Logger.WriteToLog(string.Format(@"Обнаружена папка Filesystem ({0}), начинаем копирование файловой системы", pathToVersionFileSystemFolder));
                                // Each top-level subfolder is copied recursively into "/" with its
                                // own cp -R run; for example, Filesystem/etc is merged into /etc.
                                var rootSubFolders = Directory.GetDirectories(pathToVersionFileSystemFolder);
                                if (rootSubFolders.Length > 0)
                                {
                                    foreach (var rootSubFolder in rootSubFolders)
                                    {
                                        // cp's result is not checked, so a failed copy does not
                                        // stop the loop or change the exit code.
                                        Program.LaunchProgramm(@"cp", string.Format("-R \"{0}\" /", rootSubFolder), true);
                                    }
                                    Logger.WriteToLog(string.Format(@"Копирование файловой системы завершено."));
                                }
                            }
                        }
                        catch (Exception)
                        {
                            Logger.WriteToLog(string.Format(@"Ошибка при копировании файловой системы: {0} {1}", _pname, _pargs));
                        }
                    }

                    try
                    {
                        // Registry failures, including a missing update subfolder, are logged and
                        // do not change the exit code.
                        RegisterClientUpdatePackageInregistry();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog("Ошибка при регистрации обновления для клиента в реестре \n" + ex.Message);
                    }

                    try
                    {
                        // Player installer failures are likewise only logged.
                        UpdateCalviRa();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog("Ошибка при попытке обновления CallevelGorizont Player \n" + ex.Message);
                    }

                    Logger.WriteToLog(string.Format(@"Запускаем программу: {0} {1}", _pname, _pargs));

                    // From here the exit code depends only on whether the launch reported success:
                    // Success if it did, LaunchProgrammError if not.
                    if (Program.LaunchProgramm(_pname, _pargs))
                    {
                        Logger.WriteToLog(string.Format(@"Удачно запустили программу: {0} {1}", _pname, _pargs));
                        return (int)CallevelGorizontUpdateExitCodes.Success;
                    }

                    Logger.WriteToLog(string.Format(@"Неудачный запуск программы: {0} {1}", _pname, _pargs));
                    return (int)CallevelGorizontUpdateExitCodes.LaunchProgrammError;
                }

                Logger.WriteToLog(string.Format(@"Произошла ошибка при копировании файлов новой версии. Сейчас будет произведена попытка восстановления старых файлов."));

                // The restore result is only logged, and the method returns CopyError whether or
                // not the restore worked.
                Logger.WriteToLog(Program.CopyFolder(_backupfolder, _destinationfolder)
                                      ? string.Format(@"Удачная попытка восстановления старых файлов.")
                                      : string.Format(@"Неудачная попытка восстановления старых файлов."));

                // Обязательная задержка, для того чтобы все файлы попали в листинг
                Thread.Sleep(250);
                Thread.Sleep(250);
                Thread.Sleep(250);
                Thread.Sleep(250);

                Logger.WriteToLog(string.Format(@"Пытаемся запустить сервер (версия до обновления)."));

                // The old build is launched regardless of the restore outcome, and the launch
                // result only changes the log line.
                Logger.WriteToLog(Program.LaunchProgramm(_pname, _pargs)
                                      ? string.Format(@"Удачно запустили программу: {0} {1}", _pname, _pargs)
                                      : string.Format(@"Неудачный запуск программы: {0} {1}", _pname, _pargs));

                return (int)CallevelGorizontUpdateExitCodes.CopyError;
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged here, not the stack trace.
                Logger.WriteToLog(@"Произошла ошибка во время обновления: " + ex.Message);
                return (int)CallevelGorizontUpdateExitCodes.UnknownProblem;
            }
        }

        private void UpdateCalviRa()
        {
            // Started by bare file name with "/verysilent", and its return value is ignored.
            Program.LaunchProgramm(@"CalviRa Installer.exe", "/verysilent");
        }

        private void RegisterClientUpdatePackageInregistry()
        {
            // The path is written first. When the update subfolder is missing, the exception is
            // thrown before the version step, so neither value is stored.
            WriteClientUpdatePathToRegistry();
            WriteVersionToregistry();
        }

        /// <summary>
        /// If CallevelGorizont.exe is not in the destination, no version is written. Otherwise its
        /// ProductVersion string is stored.
        /// </summary>
        private void WriteVersionToregistry()
        {
            var pathToCallevelGorizontExe = Path.Combine(_destinationfolder, "CallevelGorizont.exe");

            if (!File.Exists(pathToCallevelGorizontExe))
            {
                return;
            }

            var callevelGorizontVersionInfo = FileVersionInfo.GetVersionInfo(pathToCallevelGorizontExe);
            var callevelGorizontVersion = callevelGorizontVersionInfo.ProductVersion;

            WinRegistryHelper.WriteHklm32RegKeyValue(RegirstryKeyPath, ClientAutoUpdatePackageVersionRegParameter, callevelGorizontVersion);
        }

        /// <summary>
        /// Stores destination\CallevelGorizontClientUpdate. A missing folder throws
        /// DirectoryNotFoundException, which the caller logs.
        /// </summary>
        private void WriteClientUpdatePathToRegistry()
        {
            var clientUpdateFolderPath = Path.Combine(_destinationfolder, ClientUpdateSubFolderName);

            if (!Directory.Exists(clientUpdateFolderPath))
            {
                throw new DirectoryNotFoundException("No client update folder found");
            }

            WinRegistryHelper.WriteHklm32RegKeyValue(RegirstryKeyPath, ClientAutoUpdatePackagePathRegParameter, clientUpdateFolderPath);
        }
    }
}
