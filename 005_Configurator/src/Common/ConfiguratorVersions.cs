using System;

namespace Configurator
{
    /// <summary>Where the running configurator is installed.</summary>
    internal static class ConfiguratorVersions
    {
        /// <summary>The folder of the program (its resources lie beside it).</summary>
        public static string GetCurrentExeDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
