/*
 * Supplies the eight Windows, non-NVR server configurations the configurator handles, split into a
 * Lite set and an Ultra set. The configurations differ only in installation type (Server or
 * Standalone), platform (X64 or X86) and edition. Every getter, the two list getters included,
 * builds new objects on each read. A caller may therefore change a returned ServerType or list
 * without affecting later reads or other callers. Both lists use the same order: Server X64,
 * Server X86, Standalone X64, Standalone X86.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Server;

namespace Configurator.ServerUpdate
{
    internal static class AvailableServerTypes
    {
        #region свойства
        /// <summary>
        /// Each read builds a new list from the Lite getters below, so adding to or removing from
        /// it never changes what the next read returns.
        /// </summary>
        public static IList<ServerType> LiteServerTypes
        {
            get
            {
                return new List<ServerType>
                       {
                           ServerX64Lite,
                           ServerX86Lite,
                           StandaloneX64Lite,
                           StandaloneX86Lite
                       };
            }
        }

        /// <summary>
        /// Uses the same order as LiteServerTypes, so the entries at one index in the two lists
        /// differ only in ServerEdition.
        /// </summary>
        public static IList<ServerType> UltraServerTypes
        {
            get
            {
                return new List<ServerType>
                       {
                           ServerX64Ultra,
                           ServerX86Ultra,
                           StandaloneX64Ultra,
                           StandaloneX86Ultra
                       };
            }
        }

        /// <summary>
        /// CommonInstallerMetadataFileReader matches installers only on InstallationType and
        /// Platform, so this entry and ServerX64Ultra select the same installer names.
        /// </summary>
        public static ServerType ServerX64Lite
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Server,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X64,
                           ServerEdition = ServerEditions.Lite
                       };
            }
        }

        /// <summary>
        /// Differs from ServerX64Lite only in Platform.
        /// </summary>
        public static ServerType ServerX86Lite
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Server,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X86,
                           ServerEdition = ServerEditions.Lite
                       };
            }
        }

        /// <summary>
        /// Differs from ServerX64Lite only in InstallationType.
        /// </summary>
        public static ServerType StandaloneX64Lite
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Standalone,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X64,
                           ServerEdition = ServerEditions.Lite
                       };
            }
        }
        
        /// <summary>
        /// Last entry of LiteServerTypes, combining Standalone with X86.
        /// </summary>
        public static ServerType StandaloneX86Lite
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Standalone,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X86,
                           ServerEdition = ServerEditions.Lite
                       };
            }
        }
        
        /// <summary>
        /// Same as ServerX64Lite except for the edition; the installer lookup ignores the edition,
        /// while UpdateUnpacker checks it against the unpacked script's package type.
        /// </summary>
        public static ServerType ServerX64Ultra
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Server,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X64,
                           ServerEdition = ServerEditions.Ultra
                       };
            }
        }

        /// <summary>
        /// Ultra counterpart of ServerX86Lite.
        /// </summary>
        public static ServerType ServerX86Ultra
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Server,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X86,
                           ServerEdition = ServerEditions.Ultra
                       };
            }
        }

        /// <summary>
        /// Ultra counterpart of StandaloneX64Lite.
        /// </summary>
        public static ServerType StandaloneX64Ultra
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Standalone,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X64,
                           ServerEdition = ServerEditions.Ultra
                       };
            }
        }
        
        /// <summary>
        /// Ultra counterpart of StandaloneX86Lite and last entry of UltraServerTypes.
        /// </summary>
        public static ServerType StandaloneX86Ultra
        {
            get
            {
                return new ServerType
                       {
                           InstallationType = InstallationTypes.Standalone,
                           IsNvrMode = false,
                           OsType = OSType.Windows,
                           Platform = Platforms.X86,
                           ServerEdition = ServerEditions.Ultra
                       };
            }
        }
        #endregion
    }
}
