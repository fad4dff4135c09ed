using System;
using System.IO;
using System.Linq;
using ZendeBex.Exceptions;
using ZendeBex.Updaters;
using UpdaterCommon;

namespace ZendeBex.CentralServerUpdate
{
    /// <summary>
    /// What the update and the revert of a server share: the installation folder, stopping and starting the server,
    /// and the backup (binaries, registry, shortcuts, config files and the updater itself) in one folder.
    /// </summary>
    internal abstract class CasWorker : ICasWorker
    {
        protected const string BackupFolderName = "Backup";
        protected const string BinariesFolderName = "Binaries";
        private const string RegistryFolderName = "Registry";
        private const string ShortcutsFolderName = "Shortcuts";
        private const string ConfigFolderName = "Config";

        private readonly string[] _args;
        private readonly IAppKiller _appKiller;
        protected readonly IProcessService ProcessService;

        protected CasWorker(string[] args, IProcessService processService)
        {
            _args = args;
            ProcessService = processService;
            _appKiller = new AppKillerWindows(processService);
        }

        public int Run()
        {
            try
            {
                return Work();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Ошибка при централизованном обновлении сервера");
                return (int)ErrorCodes.ExitCode.ErrorUnknown;
            }
        }

        protected abstract int Work();

        protected static string GetInstallationPath()
        {
            var installationPath = SysPaths.InstallationPath;
            if (string.IsNullOrEmpty(installationPath))
                throw new CasUpdaterException("Не найдено место установки сервера.");
            Logger.WriteToLog("Место установки сервера: " + installationPath);
            return installationPath;
        }

        /// <summary>
        /// Stops the server's service and processes. When some survive, the machine reboots and the updater runs
        /// again after it with the same arguments; false then.
        /// </summary>
        protected bool StopServer()
        {
            if (_appKiller.KillAll())
                return true;
            Logger.WriteToLog("Не удалось остановить все процессы сервера.");
            _appKiller.RebootMachine(string.Join(" ", _args));
            return false;
        }

        protected bool StartServer()
        {
            var serviceName = string.Format(@"{0}Server", SysPaths.Brand);
            Logger.WriteToLog(string.Format("Запускаем службу {0}", serviceName));
            return ProcessService.LaunchManagedProgram("sc", string.Format("start {0}", serviceName), true);
        }

        protected void CreateBackup(string installationPath, string backupDirectory)
        {
            Directory.CreateDirectory(backupDirectory);
            Logger.WriteToLog("Бинарники в бэкапе:" + new BinariesBackuper(installationPath).BackupBinaries(Path.Combine(backupDirectory, BinariesFolderName)));

            var registryDirectory = Path.Combine(backupDirectory, RegistryFolderName);
            Directory.CreateDirectory(registryDirectory);
            new RegistryBackuper(ProcessService).BackupRegistry(registryDirectory);

            // Made even when there is no shortcut folder to back up, so that the restore finds it.
            var shortcutsDirectory = Path.Combine(backupDirectory, ShortcutsFolderName);
            Directory.CreateDirectory(shortcutsDirectory);
            Logger.WriteToLog("Ярлыки в бэкапе:" + new ShortcutsBackuper().BackupShortcuts(shortcutsDirectory));
            CopyConfigFiles(SysPaths.CommonApplicationConfigPath, Path.Combine(backupDirectory, ConfigFolderName));

            // The updater goes with the backup: the server starts it from there with -serverrevert.
            foreach (var file in Directory.GetFiles(SysPaths.ExecutablePath).Where(f => f == SysPaths.ExecutablePathWithName || f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
            {
                File.Copy(file, Path.Combine(backupDirectory, Path.GetFileName(file)), true);
            }
        }

        protected void RestoreBackup(string installationPath, string backupDirectory)
        {
            Logger.WriteToLog("Восстановленные бинарники:" + new BinariesBackuper(installationPath).RestoreBackupBinaries(Path.Combine(backupDirectory, BinariesFolderName)));
            new RegistryBackuper(ProcessService).RestoreRegistryFromBackup(Path.Combine(backupDirectory, RegistryFolderName));
            Logger.WriteToLog("Восстановленные ярлыки:" + new ShortcutsBackuper().RestoreBackupShortcuts(Path.Combine(backupDirectory, ShortcutsFolderName)));
            CopyConfigFiles(Path.Combine(backupDirectory, ConfigFolderName), SysPaths.CommonApplicationConfigPath);
        }

        private static void CopyConfigFiles(string fromDirectory, string toDirectory)
        {
            Directory.CreateDirectory(toDirectory);
            foreach (var name in SysPaths.ConfigFiles.Where(name => File.Exists(Path.Combine(fromDirectory, name))))
            {
                File.Copy(Path.Combine(fromDirectory, name), Path.Combine(toDirectory, name), true);
                Logger.WriteToLog(string.Format("Скопирован файл настроек {0} в {1}", name, toDirectory));
            }
        }
    }
}
