using Gardalor;
using AutoVPRSPlugin;
using CommonTools.RegistryKey;
using Microsoft.Win32;
using System;
using System.IO;

namespace PlateRecognition.Common
{
    /// <summary>
    /// Хранит информацию, необходимую для доступа к библиотеке системы распознавания автономеров и к её конфигурационным файлам
    /// </summary>
    public static class EngineLibraryPaths
    {
        private const string CallevelGorizontAutoFolderName = "CallevelGorizontAuto";
        private const string ModulesFolderName = "modules";
        private const string PluginName = "AutoVPRS";
        /// <summary>
        /// An empty string means "not yet computed"; after the first read it holds the combined
        /// path.
        /// </summary>
        private static string _configPath = string.Empty;
        /// <summary>
        /// Null until the first lookup. After that it always holds a path, either from the registry
        /// or the default.
        /// </summary>
        private static string _engineSystemPath;
        private static bool? _isModuleExist;

        /// <summary>
        /// Путь, по которому установлена система распознавания автономеров
        /// </summary>
        public static string EngineSystemPath
        {
            get
            {
                if (_engineSystemPath != null)
                    return _engineSystemPath;

                // Caches the path even when the registry lookup fails, so later reads return the
                // Program Files default without checking again.
                IsModuleInstalled(out _engineSystemPath);
                return _engineSystemPath;
            }
        }

        /// <summary>
        /// Путь, по которому установлены библиотеки модулей системы распознавания номеров
        /// </summary>
        public static string EngineModulesPath => Path.Combine(EngineSystemPath, ModulesFolderName);

        /// <summary>
        /// Путь, по которому возможно сохранять файлы конфигурации системы распознавания автономеров
        /// </summary>
        public static string EngineConfigurationPath
        {
            get
            {
                if (_configPath != string.Empty)
                    return _configPath;

                // Creates the folder on first access, so callers can write into it straight away.
                _configPath = Path.Combine(PlateRecognitionCommon.AppInfo.CommonApplicationConfigPath, PluginName);

                if (!Directory.Exists(_configPath))
                    Directory.CreateDirectory(_configPath);

                return _configPath;
            }
        }

        /// <summary>
        /// Возвращает true, если установлена система распознавания автономеров. При первом запросе производится поиск в реестре
        /// и, если его результат положительный, производится поиск ПО на компьютере.
        /// В последующем результат запроса кэшируется
        /// </summary>
        public static bool CheckEngineLibraryExists()
        {
            if (_isModuleExist != null)
                return _isModuleExist.Value;

            bool result = IsModuleInstalled(out _engineSystemPath);
            // All three conditions must hold: a registry entry and both the system and modules
            // folders on disk.
            bool exist = Directory.Exists(EngineSystemPath) && Directory.Exists(EngineModulesPath) && result; //проверка на модули авто-номеров
            _isModuleExist = exist;
            return exist;
        }

        /// <summary>
        /// Returns true only if the product registry key exists. The out path always gets a value,
        /// falling back to the Program Files folder when the key or its "Path" value is missing or
        /// an exception occurs.
        /// </summary>
        private static bool IsModuleInstalled(out string engineSystemPath)
        {
            string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), CallevelGorizontAutoFolderName);
            engineSystemPath = defaultPath;

            RegistryKey localKey = null;
            RegistryKey productKey = null;
            bool result = false;
            try
            {
                // Opens the registry view that matches the bitness of the process.
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32);
                string productCode = "Auto\\";
                string productGuid = RegistryKeyUtil.GetComplexBrandKey(productCode);

                if ((productKey = localKey.OpenSubKey(productGuid, false)) != null)  //модуль установлен
                {
                    engineSystemPath = (string) productKey.GetValue("Path", defaultPath);
                    PlateRecognitionCommon.Logger.LogInfo("SDK Path: " + engineSystemPath);
                    result = true;
                }
                else
                {
                    engineSystemPath = defaultPath;
                }
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, string.Format("Ошибка при поиске пути модуля автономеров: {0}", engineSystemPath));
            }
            finally
            {
                productKey?.Close();
                productKey?.Dispose();
                localKey?.Close();
                localKey?.Dispose();
            }

            return result;
        }
    }
}
