/*
 * Exports a fixed set of branded and Windows registry keys to .reg files, restores every .reg file
 * found in a folder, and logs the values the backed-up keys hold. BackupRegistry walks
 * RegistryKeys and writes two files per key, one through the 64-bit export of WinRegistryHelper
 * and one through its 32-bit export. It then calls LogRegistry, which reads the same keys live
 * through RegistryLogger. Failures inside each export, import and read are caught and logged per
 * item, so one bad key or file does not stop the rest.
 */
using System;
using System.IO;
using CommonTools.RegistryKey;
using ZendeBex.Exceptions;
using ZendeBex.Utils;
using Microsoft.Win32;
using UpdaterCommon;

namespace ZendeBex.CentralServerUpdate
{
    internal class RegistryBackuper
    {
        /// <summary>
        /// Full paths with an explicit HKCU or HKLM root, because the export methods take the whole
        /// path as a string rather than a hive object. They are built once when the type is
        /// initialised. A key's index becomes the number in its file names: key 2, the Run key,
        /// goes to RegistryBackup2_x64.reg and RegistryBackup2_x32.reg.
        /// </summary>
        private static readonly string[] RegistryKeys =
        {
            RegistryKeyUtil.GetSimpleBrandKey(string.Empty, RegistryKeyLocation.Hkcu),
            RegistryKeyUtil.GetSimpleBrandKey(string.Empty, RegistryKeyLocation.Hklm),
            RegistryKeyUtil.GetWindowsRunKey(RegistryKeyLocation.Hklm, RegistryWowVersion.X32),
            RegistryKeyUtil.GetWindowsUnistallKey(RegistryKeyLocation.Hklm, RegistryWowVersion.X32),
            RegistryKeyUtil.GetControlSetServicesKey("Server", RegistryKeyLocation.Hklm),
        };

        private readonly WinRegistryHelper _registryHelper;

        public RegistryBackuper(IProcessService processService)
        {
            _registryHelper = new WinRegistryHelper(processService);
        }

        public void BackupRegistry(string outputDirectoryPath)
        {
            // With five keys this writes up to ten files. The 64-bit and 32-bit exports of a key
            // are attempted separately, so one can fail while the other succeeds.
            for (int i = 0; i < RegistryKeys.Length; i++)
            {
                string path = Path.Combine(outputDirectoryPath, $"RegistryBackup{i}_x64.reg");
                Logger.WriteToLog($"Бэкапим ветку реестра {RegistryKeys[i]} в {path}.");
                try
                {
                    // A false result is turned into RegistryBackuperException so that the same
                    // catch logs it as it would a thrown error.
                    if (!_registryHelper.Export64(RegistryKeys[i], path))
                    {
                        throw new RegistryBackuperException("Утилита вернула код ошибки != 0. Возможно разрядность не x64.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, $"Произошла ошибка при создании бекапа ветки реестра {RegistryKeys[i]} в '{path}'");
                }

                path = Path.Combine(outputDirectoryPath, $"RegistryBackup{i}_x32.reg");
                Logger.WriteToLog($"Бэкапим ветку реестра {RegistryKeys[i]} в {path}.");
                try
                {
                    if (!_registryHelper.Export32(RegistryKeys[i], path))
                    {
                        throw new RegistryBackuperException("Утилита вернула код ошибки != 0. Возможно разрядность не x32(x86).");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, $"Произошла ошибка при создании бекапа ветки реестра {RegistryKeys[i]} в '{path}'");
                }
            }

            // Runs after all exports, whatever their outcome, and logs the live keys rather than
            // the written files.
            LogRegistry();
        }

        public void RestoreRegistryFromBackup(string backupDirectoryPath)
        {
            // Takes every .reg file in the folder, not only the ones BackupRegistry wrote.
            // Directory.GetFiles throws if the folder is missing, and that exception is not caught
            // here.
            var files = Directory.GetFiles(backupDirectoryPath, "*.reg");
            foreach (string file in files)
            {
                // The x64 marker that BackupRegistry puts in its file names selects Import64; any
                // path without it goes to Import32.
                bool is64File = file.Contains("x64");
                Logger.WriteToLog($"Восстанавливаем ветку реестра из файла {file}.");
                if (is64File)
                {
                    try
                    {
                        if (!_registryHelper.Import64(file))
                        {
                            throw new RegistryBackuperException("Утилита вернула код ошибки != 0. Возможно разрядность не x64.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, $"Произошла ошибка при восстановлении из бекапа ветки реестра из файла '{file}'.");
                    }
                }
                else
                {
                    try
                    {
                        if (!_registryHelper.Import32(file))
                        {
                            throw new RegistryBackuperException("Утилита вернула код ошибки != 0. Возможно разрядность не x32(x86).");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, $"Произошла ошибка при восстановлении из бекапа ветки реестра из файла '{file}'.");
                    }
                }
            }
        }

        /// <summary>
        /// Passes rootless paths built with the default location, because RegistryLogger opens them
        /// under a hive object itself. The five calls match RegistryKeys in the same order.
        /// </summary>
        private void LogRegistry()
        {
            Logger.WriteToLog("Логируем забэкапленные ветки реестра.");
            RegistryLogger registryLogger = new RegistryLogger();

            registryLogger.LogRegistryHkcuBranch(RegistryKeyUtil.GetSimpleBrandKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetSimpleBrandKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetWindowsRunKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetWindowsUnistallKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetControlSetServicesKey("Server"));
        }
    }

    /// <summary>
    /// Writes a header line and then the value names of one key. It writes Null when the key cannot
    /// be opened and Empty when the key has no values. Subkeys and value data are not logged, and
    /// read errors are logged rather than thrown.
    /// </summary>
    internal class RegistryLogger
    {
        public void LogRegistryHkcuBranch(string registryBranch)
        {
            Logger.WriteToLog($"Ветка реестра {RegistryKeyLocation.Hkcu.ToNode()} {registryBranch}:");
            try
            {
                // OpenSubKey opens the key read-only and returns null for a missing key, which the
                // check below reports. The using block releases the handle on every return path.
                using (RegistryKey registryBranchKey = Registry.CurrentUser.OpenSubKey(registryBranch))
                {
                    if (registryBranchKey == null)
                    {
                        Logger.WriteToLog("Null");
                        return;
                    }
                    string[] valueNames = registryBranchKey.GetValueNames();
                    if (valueNames.Length == 0)
                    {
                        Logger.WriteToLog("Empty");
                        return;
                    }
                    foreach (string name in valueNames)
                    {
                        Logger.WriteToLog(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Ошибка при чтении ветки реестра.");
            }
        }

        /// <summary>
        /// Same as the HKCU method, but opens the branch under Registry.LocalMachine.
        /// </summary>
        public void LogRegistryHklmBranch(string registryBranch)
        {
            Logger.WriteToLog($"Ветка реестра {RegistryKeyLocation.Hklm.ToNode()} {registryBranch}:");
            try
            {
                using (RegistryKey registryBranchKey = Registry.LocalMachine.OpenSubKey(registryBranch))
                {
                    if (registryBranchKey == null)
                    {
                        Logger.WriteToLog("Null");
                        return;
                    }
                    string[] valueNames = registryBranchKey.GetValueNames();
                    if (valueNames.Length == 0)
                    {
                        Logger.WriteToLog("Empty");
                        return;
                    }
                    foreach (string name in valueNames)
                    {
                        Logger.WriteToLog(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Ошибка при чтении ветки реестра.");
            }
        }
    }
}
