namespace Gardalor.Common
{
    /// <summary>The names of the server's programs.</summary>
    public static class ServerConstants
    {
        /// <summary>The main server's executable (041).</summary>
        public const string ServerExeName = "041_ZenraRio.exe";
    }

    /// <summary>Where the programs beside the server find its service and the configurator.</summary>
    public static class Config
    {
        /// <summary>The file whose first line names the server's Windows service (the server's installer reads it too).</summary>
        public static string ServiceSettingsFilePath
        {
            get { return AppPaths.ServiceNameFilePath; }
        }

        /// <summary>The configurator's executable (005).</summary>
        public const string ConfiguratorExeName = "LtvGorizontConfigurator.exe";
    }
}
