using System;
using System.IO;
using UpdaterCommon;

namespace ZendeBex.CentralServerUpdate
{
    /// <summary>
    /// Update of a server from the package that holds the updater (-safeserverupdate): stops the server, backs it up
    /// beside the updater, runs the package's server installer, restores the backup when the installer fails, and
    /// starts the server again.
    /// </summary>
    internal class CasServerUpdateWorker : CasWorker
    {
        private const string ServerInstallerNameRe = "*server *installer*.exe";
        private const int InstallerTimeOut = 60 * 60 * 1000;

        public CasServerUpdateWorker(string[] args, IProcessService processService) : base(args, processService)
        {
        }

        protected override int Work()
        {
            var installers = Directory.GetFiles(SysPaths.ExecutablePath, ServerInstallerNameRe);
            if (installers.Length != 1)
            {
                Logger.WriteToLog(string.Format("В пакете обновления должен быть один инсталлятор сервера ({0}), найдено: {1}.", ServerInstallerNameRe, installers.Length));
                return (int)ErrorCodes.ExitCode.ErrorUpdatePackageInvalid;
            }

            var installationPath = GetInstallationPath();
            if (!StopServer())
                return (int)ErrorCodes.ExitCode.ErrorUnknown;

            var backupDirectory = Path.Combine(SysPaths.ExecutablePath, BackupFolderName);
            Logger.WriteToLog("Создаем бэкап в " + backupDirectory);
            try
            {
                CreateBackup(installationPath, backupDirectory);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Не удалось создать бэкап. Обновление произведено не будет.");
                StartServer();
                return (int)ErrorCodes.ExitCode.ErrorUnknown;
            }

            Logger.WriteToLog("Запускаем инсталлятор " + installers[0]);
            if (!ProcessService.LaunchManagedProgram(installers[0], "/verysilent", true, InstallerTimeOut))
            {
                Logger.WriteToLog("Инсталлятор не отработал. Восстанавливаем бэкап.");
                RestoreBackup(installationPath, backupDirectory);
                StartServer();
                return (int)ErrorCodes.ExitCode.ErrorInstall;
            }
            Logger.WriteToLog("Инсталлятор успешно отработал.");

            return (int)(StartServer() ? ErrorCodes.ExitCode.Ok : ErrorCodes.ExitCode.ErrorServiceStart);
        }
    }
}
