using System.IO;

namespace Configurator
{
    /// <summary>The configurator's folders.</summary>
    internal static class PathHolder
    {
        /// <summary>Where the file dialogs of the camera tree and the channels' check open first (the user's temporary folder).</summary>
        public static string ConfiguratorTempPath => Path.Combine(Path.GetTempPath(), "Configurator");
    }
}
