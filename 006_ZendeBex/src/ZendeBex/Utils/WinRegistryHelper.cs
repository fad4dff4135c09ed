using System;
using Microsoft.Win32;
using UpdaterCommon;

namespace ZendeBex.Utils
{
    /// <summary>
    /// Обертка для записи/чтения для реестра в разных его вариациях.
    /// </summary>
    internal class WinRegistryHelper
    {
        private readonly IProcessService _processService;

        private static string RegExUtilPath
        {
            // Uses reg.exe from the system directory; the /reg:32 and /reg:64 switches pick the
            // registry view.
            get { return System.IO.Path.Combine(Environment.SystemDirectory, @"reg.exe"); }

        }

        public  WinRegistryHelper(IProcessService processService)
        {
            _processService = processService;
        }

        /// <summary>
        /// Метод для чтения значений из реестра 
        /// </summary>
        /// <param name="baseKey">Раздел реестра (HKLM; HKCU64 и т.д.)</param>
        /// <param name="subKeyPath">Путь к разделу реестра (Software\Microsoft...)</param>
        /// <param name="valueVariableName">Название переменной в разделе реестра (Install_Dir)</param>
        /// <returns></returns>
        private static string ReadRegValue(RegistryKey baseKey, string subKeyPath, string valueVariableName)
        {
            // Opened read-only; a missing key or an empty value both give null.
            using (var key = baseKey.OpenSubKey(subKeyPath, false))
            {
                if (key == null)
                {
                    return null;
                }
                var value = key.GetValue(valueVariableName)?.ToString();
                if (String.IsNullOrEmpty(value)) return null;
                // Lower-cased, so path values lose their original casing.
                return value.ToLower();
            }
        }

        /// <summary>
        /// Получение параметра установки из Windows Registry.
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="valueVariableName"></param>
        /// <returns></returns>
        public static string ReadRegHklmValue(string subKey, string valueVariableName)
        {
            // Default view: for a 32-bit process on 64-bit Windows, this reads the WOW6432Node
            // view.
            return ReadRegKeyValue(RegistryHive.LocalMachine, subKey, valueVariableName);
        }

        /// <summary>
        /// Получение параметра из Windows Registry по пользователю.
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="valueVariableName"></param>
        /// <returns></returns>
        public static string ReadHkcuValue(string subKey, string valueVariableName)
        {
            return ReadRegKeyValue(RegistryHive.CurrentUser, subKey, valueVariableName);
        }



        private static string ReadRegKeyValue(RegistryHive registryPartKey, string subKey, string valueVariableName
            ,RegistryView registryView = RegistryView.Default)
        {            
            using (var hklm = RegistryKey.OpenBaseKey(registryPartKey, registryView))
            {
                return ReadRegValue(hklm, subKey, valueVariableName);
            }
        }

        private static RegistryKey OpenOrCreateSubKey(RegistryHive registryPartKey, string subKeyName
            , RegistryView registryView= RegistryView.Default)
        {
            using (var hklm = RegistryKey.OpenBaseKey(registryPartKey, registryView))
            {
                // Opens for writing, or creates the key when it is missing; the caller disposes
                // the returned key.
                return hklm.OpenSubKey(subKeyName, true) ?? hklm.CreateSubKey(subKeyName);
            }
        }
        /// <summary>
        /// Установка параметра. Всегда работает с 32 bit registry.
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="valueVariableName"></param>
        /// <param name="value"></param>
        public static void WriteHklm32RegKeyValue(string subKey, string valueVariableName, string value)
        {
            // Always the 32-bit view, whatever the process bitness, so reads must use the same
            // view.
            using (var key = OpenOrCreateSubKey(RegistryHive.LocalMachine, subKey, RegistryView.Registry32))
            {
                key.SetValue(valueVariableName, value);
            }
        }

        /// <summary>
        /// Получение параметра установки из Windows Registry.
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="valueVariableName"></param>
        /// <returns></returns>
        public static string ReadRegHklm64Value(string subKey, string valueVariableName)
        {
            return ReadRegKeyValue(RegistryHive.LocalMachine, subKey, valueVariableName, RegistryView.Registry64);
        }

        /// <summary>
        /// Экспорт x32 ветки реестра Windows
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="exportFilePath"></param>
        /// <returns></returns>
        public bool Export32(string regName, string exportFilePath)
        {
            try
            {
                // Returns the result of the launch; launch failures are rethrown with a message
                // naming the view.
                return _processService.LaunchManagedProgram(RegExUtilPath, string.Format(@"export ""{0}"" ""{1}"" /reg:32", regName, exportFilePath), true);
            }
            catch (Exception e)
            {
                throw new Exception("Не удалось запустить regex x32 для экспорта ветки реестра.", e);
            }
        }
        /// <summary>
        /// Экспорт x64 ветки реестра Windows
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="exportFilePath"></param>
        /// <returns></returns>
        public bool Export64(string regName, string exportFilePath)
        {
            try
            {
                return _processService.LaunchManagedProgram(RegExUtilPath, string.Format(@"export ""{0}"" ""{1}"" /reg:64", regName, exportFilePath), true);
            }
            catch (Exception e)
            {
                throw new Exception("Не удалось запустить regex x64 для экспорта ветки реестра.", e);
            }
        }

        /// <summary>
        /// Импорт x32 ветки реестра Windows
        /// </summary>
        /// <param name="importFilePath"></param>
        /// <returns></returns>
        public bool Import32(string importFilePath)
        {
            try
            {                              
                return _processService.LaunchManagedProgram(RegExUtilPath, string.Format(@"import ""{0}"" /reg:32", importFilePath), true);
            }
            catch (Exception e)
            {
                throw new Exception("Не удалось запустить regex x32 для импорта ветки реестра.", e);
            }
        }

        /// <summary>
        /// Импорт x64 ветки реестра Windows
        /// </summary>
        /// <param name="importFilePath"></param>
        /// <returns></returns>
        public bool Import64(string importFilePath)
        {
            try
            {
                return _processService.LaunchManagedProgram(RegExUtilPath, string.Format(@"import ""{0}"" /reg:64", importFilePath), true);
            }
            catch (Exception e)
            {
                throw new Exception("Не удалось запустить regex x64 для импорта ветки реестра.", e);
            }
        }
    }
}
