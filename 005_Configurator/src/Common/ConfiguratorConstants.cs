namespace Configurator
{
    /// <summary>The process names of the client programs that the configurator looks for after an apply.</summary>
    internal static class ConfiguratorConstants
    {
        /// <summary>The client (the program that the updater starts again: MelneDor.exe).</summary>
        public const string Client = "MelneDor";

        /// <summary>The standalone server host with its status window (021_DordeTec.exe here).</summary>
        public const string Standalone = "021_DordeTec";
    }
}
