/*
 * Copies the files of an installation folder into a backup folder and back again, logging each
 * direction before copying. After copying, each method lists the files now in the target folder
 * and returns their full paths as one newline-joined string.
 */
using System;
using System.IO;
using System.Linq;
using ZendeBex.Utils;
using UpdaterCommon;

namespace ZendeBex.CentralServerUpdate
{
    class BinariesBackuper
    {
        private readonly string _installationPath;

        public BinariesBackuper(string installationPath)
        {
            _installationPath = installationPath;
        }

        public string BackupBinaries(string outputDirectoryPath)
        {
            Logger.WriteToLog($"Копируем бинарники из {_installationPath} в {outputDirectoryPath}.");
            FileSystem.CopyFiles(_installationPath, outputDirectoryPath);
            var backupedBinariesDir = new DirectoryInfo(outputDirectoryPath);
            // Only files directly in the folder are listed. The seed is empty and every path is
            // prefixed with a newline, so the result starts with a newline, and an empty folder
            // gives an empty string.
            return backupedBinariesDir.EnumerateFiles().Select(info => info.FullName).Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }

        public string RestoreBackupBinaries(string backupBinariesDirectory)
        {
            Logger.WriteToLog($"Восстанавливаем бинарники из {backupBinariesDirectory} в {_installationPath}.");
            FileSystem.CopyFiles(backupBinariesDirectory, _installationPath);
            var destinationDir = new DirectoryInfo(_installationPath);
            return destinationDir.EnumerateFiles().Select(info => info.FullName).Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }
    }
}
