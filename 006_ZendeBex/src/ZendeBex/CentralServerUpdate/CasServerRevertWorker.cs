using System;
using System.IO;
using UpdaterCommon;

namespace ZendeBex.CentralServerUpdate
{
    /// <summary>
    /// Revert of a server to the version kept in the backup that holds this updater (-serverrevert): stops the
    /// server, copies the backup back and starts the server again.
    /// </summary>
    internal class CasServerRevertWorker : CasWorker
    {
        public CasServerRevertWorker(string[] args, IProcessService processService) : base(args, processService)
        {
        }

        protected override int Work()
        {
            var backupDirectory = SysPaths.ExecutablePath;
            if (!Directory.Exists(Path.Combine(backupDirectory, BinariesFolderName)))
            {
                Logger.WriteToLog("Рядом с программой обновления нет бэкапа сервера: " + backupDirectory);
                return (int)ErrorCodes.ExitCode.ErrorServerNotRevertable;
            }

            var installationPath = GetInstallationPath();
            if (!StopServer())
                return (int)ErrorCodes.ExitCode.ErrorUnknown;

            try
            {
                RestoreBackup(installationPath, backupDirectory);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Не удалось восстановить сервер из бэкапа.");
                StartServer();
                return (int)ErrorCodes.ExitCode.ErrorRevert;
            }

            return (int)(StartServer() ? ErrorCodes.ExitCode.Ok : ErrorCodes.ExitCode.ErrorServiceStart);
        }
    }
}
