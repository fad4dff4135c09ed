/*
 * Builds registry key paths as strings and never opens the registry itself. Each method gets its
 * root from the RegistryKeyExtensions.ToNode overloads, choosing the Software or System mode to
 * suit the target. It then appends fixed Windows key names or branded segments made from
 * LocalizedBrandName and BrandName. Every method that accepts caller text first rejects text
 * containing BrandName in any letter case, throwing InvalidOperationException. The BrandName
 * prefix therefore comes from these methods and is not taken from callers.
 */
using System;

namespace CommonTools.RegistryKey
{
    /// <summary>
    /// Вернуть полный роут для каждой конкретной папки в реестре.
    /// </summary>
    public static class RegistryKeyUtil
    {
        #region Константы.

        /// <summary>
        /// ЦСУ - Реестр запуска операционной системы.
        /// </summary>
        private const string CurrentVersionRunKey = @"Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// ЦСУ - Раздел регистрации в операционной системе.
        /// </summary>
        private const string CurrentVersionUnistallKey = @"Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Fixed Windows subkeys appended after the root fragment. The Services key is joined under
        /// the System mode; the Policies and Winlogon keys go under Software.
        /// </summary>
        private const string CurrentControlSetServicesKey = @"CurrentControlSet\Services";
        private const string CurrentVersionPoliciesKey = @"Microsoft\Windows\CurrentVersion\Policies";
        private const string CurrentVersionWinLogonKey = @"Microsoft\Windows NT\CurrentVersion\Winlogon";

        #endregion Константы.

        #region Переменные.

        /// <summary>
        /// Имя бренда без дефиса.
        /// </summary>
        private static string BrandName = "CallevelAlbetec";

        /// <summary>
        /// LocalizedBrandName is the folder placed under Software in the branded routes. BrandName
        /// is joined with no separator onto the application names below it, and it is the text that
        /// every input check rejects.
        /// </summary>
        private static string LocalizedBrandName = "Callevel-Albetec";
        #endregion Переменные.

        #region Методы.

        /// <summary>
        /// Вернуть полный роут для SOFTWARE\Callevel-Albetec.
        /// </summary>
        /// <param name="additionalPath">Дополнительный путь, который будет добавлен к обычному.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Полный путь до искомой ветки с добавлением дополнительного пути.</returns>
        public static string GetSimpleBrandKey(string additionalPath = "", RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // The match is case-insensitive because both sides go through ToLowerInvariant. A null
            // additionalPath raises NullReferenceException here, even though the parameter
            // defaults to an empty string.
            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            // ToNode without a mode uses Software. Default with an empty path gives Software\
            // followed by LocalizedBrandName. Hkcu with Logs gives HKCU\Software\, then
            // LocalizedBrandName, then \Logs.
            string location = registryKeyLocation.ToNode();
            string additionalRoute = !string.IsNullOrEmpty(additionalPath) ? $"\\{additionalPath}" : string.Empty;
            return $@"{location}\{LocalizedBrandName}{additionalRoute}";
        }

        /// <summary>
        /// Вернуть полный роут для искомой ветки реестра SOFTWARE\Callevel-Albetec\CallevelAppName.
        /// </summary>
        /// <param name="brandAppName">Имя ветки внутри реестра.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <param name="registryKeyLocationMode">Режим работы с реестром(rw/r).</param>
        /// <returns>Полный путь до искомой ветки.</returns>
        public static string GetComplexBrandKey(
            string brandAppName,
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
            RegistryKeyLocationMode registryKeyLocationMode = RegistryKeyLocationMode.Software)
        {
            // Null and empty both raise ArgumentException before the brand check, so
            // ToLowerInvariant below never receives null.
            if (string.IsNullOrEmpty(brandAppName))
            {
                throw new ArgumentException("brandAppName");
            }

            // BrandName is prepended to the name below, so rejecting a name that already contains
            // it keeps the prefix from appearing twice.
            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            string location = registryKeyLocation.ToNode(registryKeyLocationMode);
            // Example: brandAppName Server with Hklm and Software gives HKLM\Software\, then
            // LocalizedBrandName, then a backslash, then BrandName immediately followed by Server
            // with no backslash between them.
            return $@"{location}\{LocalizedBrandName}\{BrandName}{brandAppName}";
        }

        /// <summary>
        /// Вернуть полный роут для искомой ветки реестра SYSTEM\.
        /// </summary>
        /// <param name="additionalPath">Дополнительный путь, который будет добавлен к обычному.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Полный путь до искомой ветки.</returns>
        public static string GetSystemKey(string additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // Unlike the methods below, an empty additionalPath is allowed and returns only the
            // System root, for example HKLM\System. A null value still fails at ToLowerInvariant.
            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.System);
            string additionalRoute = !string.IsNullOrEmpty(additionalPath) ? $"\\{additionalPath}" : string.Empty;
            return $"{location}{additionalRoute}";
        }

        /// <summary>
        /// UI - Получить роут на раздел реестра запуска операционной системы в зависимости от разрядности ОС.
        /// </summary>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <param name="registryWowVersion">Версия битаности клиента.</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetWindowsRunKey(
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
            RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
        {
            // Example: Hklm with X6432 gives
            // HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run. The defaults give
            // the rootless Software\Microsoft\Windows\CurrentVersion\Run.
            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            string wow6432 = registryWowVersion.ToNode();
            return $@"{location}\{wow6432}{CurrentVersionRunKey}";
        }

        /// <summary>
        /// UI - Получить роут на раздел реестра регистрации в операционной системе в зависимости от разрядности ОС.
        /// </summary>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <param name="registryWowVersion">Версия битаности клиента.</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetWindowsUnistallKey(
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
            RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
        {
            // Same shape as the Run route, with the Uninstall subkey after the optional
            // Wow6432Node segment.
            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            string wow6432 = registryWowVersion.ToNode();
            return $@"{location}\{wow6432}{CurrentVersionUnistallKey}";
        }

        /// <summary>
        /// UI - Получить роут на ветку регистрации в операционной системе в зависимости от разрядности ОС.
        /// </summary>
        /// <param name="brandAppName">Имя ветки внутри реестра.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <param name="registryWowVersion">Версия битаности клиента.</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetWindowsUnistallKey(
            string brandAppName,
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
            RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
        {
            // Applies the same two input checks as GetComplexBrandKey before the base Uninstall
            // route is built.
            if (string.IsNullOrEmpty(brandAppName))
            {
                throw new ArgumentException(nameof(brandAppName));
            }

            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            // Reuses the overload without a name to build the root. Hklm with X6432 and Server
            // gives HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\ followed
            // by BrandName joined directly to Server.
            string uninstallPath = GetWindowsUnistallKey(registryKeyLocation, registryWowVersion);
            return $@"{uninstallPath}\{BrandName}{brandAppName}";
        }

        /// <summary>
        /// Получить роут на раздел реестра CurrentControlSet/Services.
        /// </summary>
        /// <param name="brandAppName">Имя ветки внутри реестра.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetControlSetServicesKey(
            string brandAppName,
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            if (string.IsNullOrEmpty(brandAppName))
            {
                throw new ArgumentException(nameof(brandAppName));
            }

            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            // Uses the System mode, so Hklm with Server gives
            // HKLM\System\CurrentControlSet\Services\ followed by BrandName joined to Server. No
            // Wow6432Node segment is added here.
            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.System);
            return $@"{location}\{CurrentControlSetServicesKey}\{BrandName}{brandAppName}";
        }

        /// <summary>
        /// Получить роут на раздел реестра HKLM\Microsoft\Windows\CurrentVersion\Policies\{PoliciesSubfolder}.
        /// </summary>
        /// <param name="additionalPath">Дополнительный путь, который будет добавлен к обычному.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetWindowsPoliciesKey(
            string additionalPath,
            RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // An empty subfolder is refused, so this route always ends in a named subkey below
            // Policies.
            if (string.IsNullOrEmpty(additionalPath))
            {
                throw new ArgumentException(nameof(additionalPath));
            }

            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            // The root follows registryKeyLocation. The default gives a rootless
            // Software\Microsoft\Windows\CurrentVersion\Policies\... path, and HKLM appears only
            // when Hklm is passed.
            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            return $@"{location}\{CurrentVersionPoliciesKey}\{additionalPath}";
        }

        /// <summary>
        /// Получить роут на раздел реестра HKLM\Microsoft\Windows NT\CurrentVersion\Winlogon.
        /// </summary>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Роут во внутренней иерархии реестра.</returns>
        public static string GetWinLogonKey(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // There is no Wow6432Node segment and no caller text, so only the root varies:
            // Software\... for Default and HKLM\Software\... for Hklm.
            string location = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            return $@"{location}\{CurrentVersionWinLogonKey}";
        }

        /// <summary>
        /// Вернуть полный роут для SOFTWARE\.
        /// </summary>
        /// <param name="additionalPath">Дополнительный путь, который будет добавлен к обычному.</param>
        /// <param name="registryKeyLocation">Тип расположения реестра(HKLM/HKCU/Default).</param>
        /// <returns>Полный путь до искомой ветки с добавлением дополнительного пути.</returns>
        public static string GetSoftwareKey(string additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // additionalPath must be non-empty, which keeps this method from returning the bare
            // Software root.
            if (string.IsNullOrEmpty(additionalPath))
            {
                throw new ArgumentException("additionalPath");
            }

            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
            {
                throw new InvalidOperationException(nameof(BrandName));
            }

            // Example: Classes with Hkcu gives HKCU\Software\Classes.
            string location = registryKeyLocation.ToNode();
            return $@"{location}\{additionalPath}";
        }

        #endregion Методы.
    }
}
