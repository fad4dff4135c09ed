/*
 * Maps the registry enums to the path fragments that RegistryKeyUtil joins into key routes. The
 * location overload puts the hive root, if any, in front of the Software or System fragment that
 * the mode overload returns. The Wow overload returns an optional segment that already ends in a
 * backslash. Any enum value outside the listed cases throws ArgumentOutOfRangeException.
 */
using System;

namespace CommonTools.RegistryKey
{
    public static class RegistryKeyExtensions
    {
        #region Методы.

        /// <summary>
        /// Вернуть ветку реестра, соответствующий данному типу расположения реестра(HKLM/HKCU/Default).
        /// </summary>
        /// <param name="registryKeyLocation">Тип расположения реестра.</param>
        /// <param name="registryKeyLocationMode">Режим работы с реестром(rw/r).</param>
        /// <returns>Ветка реестра, соответствующий данному типу расположения реестра.</returns>
        public static string ToNode(this RegistryKeyLocation registryKeyLocation, RegistryKeyLocationMode registryKeyLocationMode = RegistryKeyLocationMode.Software)
        {
            // The hive prefix and the mode fragment combine: Hklm with System gives HKLM\System,
            // and Hkcu with the default Software gives HKCU\Software.
            switch (registryKeyLocation)
            {
                // Default gives a path with no hive root, such as Software, which a caller can
                // open under a hive object like Registry.LocalMachine.
                case RegistryKeyLocation.Default:
                    return $"{ToNode(registryKeyLocationMode)}";
                case RegistryKeyLocation.Hkcu:
                    return $"HKCU\\{ToNode(registryKeyLocationMode)}";
                case RegistryKeyLocation.Hklm:
                    return $"HKLM\\{ToNode(registryKeyLocationMode)}";
                default:
                    throw new ArgumentOutOfRangeException(nameof(registryKeyLocation), registryKeyLocation, null);
            }
        }

        /// <summary>
        /// Вернуть ветку реестра по режиму работы с реестром 32/64
        /// </summary>
        /// <param name="registryKeyLocationMode">Режим работы с реестром(rw/r).</param>
        /// <returns>ветка реестра по режиму работы с реестром</returns>
        public static string ToNode(this RegistryKeyLocationMode registryKeyLocationMode)
        {
            switch (registryKeyLocationMode)
            {
                case RegistryKeyLocationMode.Software:
                    return "Software";
                case RegistryKeyLocationMode.System:
                    return "System";
                default:
                    throw new ArgumentOutOfRangeException(nameof(registryKeyLocationMode), registryKeyLocationMode, null);
            }
        }

        /// <summary>
        /// Вернуть ветку реестра по разрядности
        /// </summary>
        /// <param name="registryWowVersion">Версия битаности клиента.</param>
        /// <returns>Ветка реестра по разрядности</returns>
        public static string ToNode(this RegistryWowVersion registryWowVersion)
        {
            // X32 adds nothing, and X6432 ends in a backslash, so callers write the next segment
            // right after it. The result is either Microsoft\... or Wow6432Node\Microsoft\....
            switch (registryWowVersion)
            {
                case RegistryWowVersion.X32:
                    return string.Empty;
                case RegistryWowVersion.X6432:
                    return "Wow6432Node\\";
                default:
                    throw new ArgumentOutOfRangeException(nameof(registryWowVersion), registryWowVersion, null);
            }
        }

        #endregion
    }
}
