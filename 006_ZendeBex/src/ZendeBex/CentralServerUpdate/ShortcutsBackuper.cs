/*
 * Copies shortcut folders into a backup folder and back again, reporting what was copied. Each
 * method replaces one target folder per source folder through FileSystem.ReplaceDirectory. It
 * returns the full paths of the top-level files now in the targets as a single string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZendeBex.Utils;

namespace ZendeBex.CentralServerUpdate
{
    internal class ShortcutsBackuper
    {
        public string BackupShortcuts(string outputDirectoryPath)
        {
            List<string> shortcutFiles = new List<string>();
            // Each backup subfolder takes the last segment of its source path, so a source ending
            // in Desktop is copied to outputDirectoryPath\Desktop.
            foreach (string shortcutPath in SysPaths.ShortcutsPath)
            {
                DirectoryInfo shortcutDirectoryInfo = new DirectoryInfo(shortcutPath);
                string shortcutOutputPath = Path.Combine(outputDirectoryPath, shortcutDirectoryInfo.Name);
                FileSystem.ReplaceDirectory(shortcutPath, shortcutOutputPath, true);
                var shortcutBackupDirectoryInfo = new DirectoryInfo(shortcutOutputPath);
                shortcutFiles.AddRange(shortcutBackupDirectoryInfo.EnumerateFiles().Select(info => info.FullName));
            }

            // Each path is preceded by Environment.NewLine, so two files give NewLine, first path,
            // NewLine, second path, with a leading line break. No files give an empty string.
            return shortcutFiles.Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }

        public string RestoreBackupShortcuts(string backupShortcutsDirectory)
        {
            List<string> shortcutFiles = new List<string>();
            DirectoryInfo backupShortcutsDirectoryInfo = new DirectoryInfo(backupShortcutsDirectory);
            var backupshortcuts = backupShortcutsDirectoryInfo.GetDirectories();
            foreach (var backupshortcut in backupshortcuts)
            {
                // Every backed-up folder is restored under SysPaths.SystemShortcutsPath, whichever
                // entry of SysPaths.ShortcutsPath it came from.
                string shortcutPath = Path.Combine(SysPaths.SystemShortcutsPath, backupshortcut.Name);
                FileSystem.ReplaceDirectory(backupshortcut.FullName, shortcutPath, true);
                var shortcutBackupShortcut = new DirectoryInfo(shortcutPath);
                shortcutFiles.AddRange(shortcutBackupShortcut.EnumerateFiles().Select(info => info.FullName));
            }

            return shortcutFiles.Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }
    }
}
