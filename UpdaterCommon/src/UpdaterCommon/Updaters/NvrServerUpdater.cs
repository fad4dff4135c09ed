using System;
using System.Linq;
using System.Threading;

namespace UpdaterCommon.Updaters
{
    /// <summary>
    /// Update of an NVR box's server: waits for the server (-pwait) to leave the destination folder, copies the new
    /// version (-sourcefolder) over it (-destinationfolder), restores the backup (-backupfolder) when the copy fails,
    /// and starts the server (-pname with -pargs). The platform supplies the OS check, the extra installs, the
    /// client update registration and the reboots.
    /// </summary>
    public abstract class NvrServerUpdater
    {
        /// <summary>One check a second for three minutes.</summary>
        private const int MaxWaitSeconds = 180;

        private readonly string _sourcefolder;
        private readonly string _backupfolder;
        private readonly string _pname;
        private readonly string _pargs;
        private readonly string _pwait;

        protected string[] Args { get; }
        protected string Destinationfolder { get; }
        protected IProcessService ProcessService { get; }

        protected NvrServerUpdater(string[] args, IProcessService processService)
        {
            Args = args;
            ProcessService = processService;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-sourcefolder":
                        _sourcefolder = args[++i];
                        break;
                    case "-backupfolder":
                        _backupfolder = args[++i];
                        break;
                    case "-destinationfolder":
                        Destinationfolder = args[++i];
                        break;
                    case "-pname":
                        _pname = args[++i];
                        break;
                    case "-pargs":
                        _pargs = args[++i];
                        break;
                    case "-pwait":
                        _pwait = args[++i];
                        break;
                    default:
                        continue;
                }
                Logger.WriteToLog(args[i - 1] + "=" + args[i]);
            }

            if (string.IsNullOrEmpty(_sourcefolder) || string.IsNullOrEmpty(Destinationfolder) || string.IsNullOrEmpty(_backupfolder) || string.IsNullOrEmpty(_pname))
            {
                throw new ArgumentException("Недостаточно параметров передано программе обновления. Обновление произведено не будет. Завершаем программу.");
            }
        }

        protected abstract bool IsOsSupported();
        protected abstract void PlatformSpecificUpdate();
        protected abstract void RegisterClientUpdatePackages();
        protected abstract void PlatformSpecificRebootOsIfRequired();
        protected abstract int RebootMachineAndReRunApp();

        /// <summary>Runs the update and gives the exit code of the updater (ErrorCodes.ExitCode).</summary>
        public int UpdateNvrServer()
        {
            try
            {
                if (!IsOsSupported())
                    return (int)ErrorCodes.ExitCode.ErrorUnknown;

                if (!WaitForServerExit())
                {
                    Logger.WriteToLog(string.Format("Ошибка. Превышено время ожидания завершения работающего приложения ({0}). Обновление произведено не будет.", _pwait));
                    return (int)ErrorCodes.ExitCode.ErrorWaitTimeExpired;
                }

                // Обязательная задержка, для того чтобы все файлы попали в листинг
                Thread.Sleep(1000);

                if (FileUtils.IsFolderContainsLockedFiles(_backupfolder) || FileUtils.IsFolderContainsLockedFiles(Destinationfolder))
                {
                    // A reboot frees the files; the updater then runs again with the same arguments.
                    Logger.WriteToLog("Обнаружены заблокированные файлы. Перезагружаем машину и повторяем обновление после нее.");
                    return RebootMachineAndReRunApp();
                }

                Logger.WriteToLog("Начинаем копирование файлов новой версии.");
                if (!FileUtils.CopyFolder(_sourcefolder, Destinationfolder))
                {
                    Logger.WriteToLog("Произошла ошибка при копировании файлов новой версии. Восстанавливаем старые файлы.");
                    Logger.WriteToLog(FileUtils.CopyFolder(_backupfolder, Destinationfolder)
                        ? "Удачная попытка восстановления старых файлов."
                        : "Неудачная попытка восстановления старых файлов.");
                    LaunchServer();
                    return (int)ErrorCodes.ExitCode.ErrorInstall;
                }
                Logger.WriteToLog("Копирование файлов новой версии успешно завершено.");

                try
                {
                    RegisterClientUpdatePackages();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Ошибка при регистрации обновления для клиента в реестре");
                }

                PlatformSpecificUpdate();

                var launched = LaunchServer();
                PlatformSpecificRebootOsIfRequired();
                return (int)(launched ? ErrorCodes.ExitCode.Ok : ErrorCodes.ExitCode.ErrorServiceStart);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Произошла ошибка во время обновления");
                return (int)ErrorCodes.ExitCode.ErrorUnknown;
            }
        }

        /// <summary>False when a -pwait process still runs from the destination folder after three minutes.</summary>
        private bool WaitForServerExit()
        {
            if (string.IsNullOrEmpty(_pwait))
                return true;

            for (int second = 0; second <= MaxWaitSeconds; second++)
            {
                var procs = ProcessService.GetProcessesByPath(Destinationfolder);
                var running = procs.Any(p => string.Equals(p.ProcessName, _pwait, StringComparison.InvariantCultureIgnoreCase));
                foreach (var p in procs)
                    p.Dispose();
                if (!running)
                    return true;

                Logger.WriteToLog(string.Format("Обнаружено работающее приложение ({0}). Производим ожидание 1 секунду.", _pwait));
                Thread.Sleep(1000);
            }
            return false;
        }

        private bool LaunchServer()
        {
            Logger.WriteToLog(string.Format("Запускаем программу: {0} {1}", _pname, _pargs));
            var launched = ProcessService.LaunchManagedProgram(_pname, _pargs, false);
            Logger.WriteToLog(string.Format(launched ? "Удачно запустили программу: {0} {1}" : "Неудачный запуск программы: {0} {1}", _pname, _pargs));
            return launched;
        }
    }
}
