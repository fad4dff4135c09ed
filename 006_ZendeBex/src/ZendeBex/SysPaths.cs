using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonTools.RegistryKey;
using ZendeBex.Utils;
using UpdaterCommon;

namespace ZendeBex
{
    /// <summary>
    /// Central place for paths built from the brand name; most of them live under ProgramData.
    /// </summary>
    internal static class SysPaths
    {
        private static string _commonApplicationConfigPath = String.Empty;
        public const string ProgramDataConfigFolderName = @"Config";
        public const string Brand = "CallevelGorizont";
        public static bool IsTestingMode { get; set; }
        public static string TestingInstallationPath { get; set; }
        public static string ExecutablePathWithName
        {
            get
            {
                // Example: a folder of C:\App gives C:\App\ZendeBex.exe, the
                // command written to RunOnce before a reboot.
                return Path.Combine(ExecutablePath, AppName);
            }
        }

        public static string AppName
        {
            get { return string.Format(@"{0}Updater.exe", Brand); }
        }

        public static string TestingPath
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TEST");
            }
        }

		public static string ExecutablePath
        {
            get
            {
                // Cached after first use, so IsTestingMode must be set before the first read or
                // the TEST subfolder is never added.
                if (!String.IsNullOrWhiteSpace(_executablePath))
                {
                    return _executablePath;
                }
                _executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (IsTestingMode)
                {
                    _executablePath = Path.Combine(_executablePath, "TEST");
                }
                return _executablePath;
            }
        }
		
        /// <summary>
        /// Путь к папке с шаблонами для новых серверов.
        /// </summary>
        public static string AppConfigsPath
        {
            get { return Path.Combine(CommonApplicationDataPath, string.Format(@"{0}ServerConfigs", Brand)); }
        }

        /// <summary>
        /// путь к папке с инсталлятором для отката клиента до минимальной совместимой версии с сервером (cas_version)
        /// </summary>
        public static string RevertVersionInstallerPath
        {
            get { return Path.Combine(CommonApplicationConfigPath, "ServerRevert"); }
        }

        /// <summary>
        /// Файл с кодом завершения работы обновления клиентов через ЦАС
        /// </summary>
        public static string UpdaterExitCodeFilePath
        {
            get { return Path.Combine(CommonApplicationConfigPath, "UpdaterExitCode"); }
        }

		/// <summary>
        /// путь к папке в системных ярлыках (Сервер и Клиент)
        /// </summary>
        public static string SystemShortcutsPath
        {
            get { return Path.Combine(CommonApplicationDataPath, @"Microsoft\Windows\Start Menu\Programs"); }
        }

        /// <summary>
        /// пути к папкам с ярлыками (Сервер и Клиент)
        /// </summary>
        public static string[] ShortcutsPath
        {
            // Returns every top-level Start Menu folder whose name starts with the brand; none
            // when the Programs folder is missing.
            get { return Directory.Exists(SystemShortcutsPath) ? Directory.GetDirectories(SystemShortcutsPath, string.Format("{0}*", Brand), SearchOption.TopDirectoryOnly) : new string[0]; }
        }

        /// <summary>
        /// В данной версии возможен только такой вариант (попытался загуглить и не нашел правильный вариант для .net 4.0):
        /// http://msdn.microsoft.com/ru-ru/library/system.environment.specialfolder.aspx%20
        /// </summary>
        public static string CommonApplicationDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        /// <summary>
        /// Путь к папке с конфигурационными файлами (там лежат файлы Common.CmnConf & Server.SrvConf & ServerId).
        /// </summary>
        public static string CommonApplicationConfigPath
        {
            get
            {
                // Cached after the first read; the folder is created on that first read, so
                // getters that use this path can touch the disk.
                if (_commonApplicationConfigPath != String.Empty) return _commonApplicationConfigPath;

                _commonApplicationConfigPath = Path.Combine(
                        CommonApplicationDataPath,
                        string.Format("{0}{1}", Brand, ProgramDataConfigFolderName));
                if (!Directory.Exists(_commonApplicationConfigPath))
                {
                    Directory.CreateDirectory(_commonApplicationConfigPath);
                }
                return _commonApplicationConfigPath;
            }
        }

        public static readonly List<string> ConfigFiles = new List<string>
        {
            "Current.CmnConf",
            "Server.SrvConf.Backup",
            "ServerId",
            "Server.SrvConf",
            "ServerState.SrvConf",
            "ArchiveSystem.state",
            "ArchiveSystem.ver",
            "ArchiveSystem.xml"
        };


        /// <summary>
        /// Путь к папке с установленным копом (ПОЛНЫЙ) для запуска сервера и других приложений
        /// </summary>
        public static string InstallationPath
        {
            // Uninstall keys are tried in a fixed order and the first non-empty InstallLocation
            // wins; the 32-bit Server key comes first.
            get
            {
                // Тестовый путь
                if (IsTestingMode)
                {
                    return TestingInstallationPath;
                }

                // Values come back lower-cased from the registry helper, so compare them without
                // regard to case.
                var regKey = WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil.GetWindowsUnistallKey("Server_is1"), @"InstallLocation");
                if (string.IsNullOrEmpty(regKey))
                {
                    // проверка на 64-битный регистр
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Server(x64)_is1"), @"InstallLocation");
                }

                if (string.IsNullOrEmpty(regKey))
                {
                    // проверка на сервер с клиентом
                    regKey = WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil.GetWindowsUnistallKey("Standalone_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    // Проверка сервер с клиентом
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Standalone(x64)_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    // Проверка ULTRA клиент с ФЗ
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Standalone_Ultra_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    // Проверка ULTRA клиент с ФЗ
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Standalone(x64)_Ultra_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    // Проверка ULTRA сервер с ФЗ
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Server_Ultra_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    // Проверка сервера с ФЗ
                    regKey = WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil.GetWindowsUnistallKey("Server(x64)_Ultra_is1"), @"InstallLocation");
                }
                if (string.IsNullOrEmpty(regKey))
                {
                    Logger.WriteToLog("ERROR: Не найдено место установки обновляемого приложения.");
                }
                // Can be null when no key matches; an error is logged, but callers must still
                // handle null.
                return regKey;
            }
        }
        private static string _executablePath;
    }
}
