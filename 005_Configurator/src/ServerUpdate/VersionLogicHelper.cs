namespace Configurator.ServerUpdate
{
    using System;

    internal static class VersionLogicHelper
    {
        /// <summary>
        /// Проверяет является ли версия обновления более новой для данной версии сервера.
        /// </summary>
        /// <param name="serverVersion">
        /// Версия сервера.
        /// </param>
        /// <param name="updateVersion">
        /// Версия обновления.
        /// </param>
        /// <returns>
        /// Возвращает значение <code>true</code>, если обновить сервер версии <code>serverVersion</code>
        /// до версии <code>updateVersion</code> можно (к примеру, если это обновление между патчами);
        /// возвращает <code>false</code> в противном случае.
        /// </returns>
        public static bool CanUpdateToVersion(Version serverVersion, Version updateVersion)
        {
            // Major is checked first, then Minor, and Build and Revision never count. Example:
            // from server 2.3, update 2.3.5 is allowed; 2.2 is not, while 3.1 is, because
            // Major 3 > 2.
            return updateVersion.Major > serverVersion.Major
                || (updateVersion.Major == serverVersion.Major && updateVersion.Minor >= serverVersion.Minor);
        }

        /// <summary>
        /// Проверяет является ли версия обновления более новой для данной версии сервера.
        /// </summary>
        /// <param name="serverVersion">
        /// Версия сервера в текстовом формате.
        /// </param>
        /// <param name="updateVersion">
        /// Версия обновления в текстовом формате.
        /// </param>
        /// <returns>
        /// Возвращает значение <code>true</code>, если обновить сервер версии <code>serverVersion</code>
        /// до версии <code>updateVersion</code> можно (к примеру, если это обновление между патчами);
        /// возвращает <code>false</code> в противном случае.
        /// </returns>
        public static bool CanUpdateToVersion(string serverVersion, string updateVersion)
        {
            // If either version is missing, the update is allowed.
            if (string.IsNullOrWhiteSpace(updateVersion) || string.IsNullOrWhiteSpace(serverVersion))
            {
                return true;
            }

            // Throws on text that is not a valid version, for example "2" without a minor part.
            var updateUlVersion = new Version(updateVersion);
            return CanUpdateToVersion(new Version(serverVersion), updateUlVersion);
        }

        /// <summary>
        /// Проверяет являются ли версии одинковыми.
        /// </summary>
        /// <param name="version1">
        /// Версия в текстовом формате.
        /// </param>
        /// <param name="version2">
        /// Версия для сравнения в текстовом формате.
        /// </param>
        /// <returns>
        /// Возвращает значание <code>true</code>, если версии равны;
        /// возвращает <code>false</code> в противном случае.
        /// </returns>
        public static bool VersionsAreEqual(string version1, string version2)
        {
            // An empty or null version on either side counts as unequal. CanUpdateToVersion treats
            // a missing version the other way.
            if (string.IsNullOrEmpty(version1))
            {
                return false;
            }

            if (string.IsNullOrEmpty(version2))
            {
                return false;
            }

            var currentVersion = new Version(version1);
            var packegeVersion = new Version(version2);

            // Compares all parts: "1.2" and "1.2.0" are unequal, because Build is -1 in one and 0
            // in the other.
            return currentVersion == packegeVersion;
        }
    }
}
