using System;
using System.IO;

namespace Configurator.ServerUpdate
{
    /// <summary>Where the configurator keeps the update packages it unpacks and prepares.</summary>
    internal static class SettingsProvider
    {
        public static string GetPathToUpdatesFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LtvGorizontConfigurator", "Updates");
        }
    }
}
