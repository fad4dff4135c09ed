namespace Configurator.DisconnectModule
{
    /// <summary>The product's names that its installers and updater carry.</summary>
    internal static class ProductManager
    {
        public const string ProductName = "CallevelGorizont";

        /// <summary>The updater's program name (006_ZendeBex builds CallevelGorizontUpdater.exe).</summary>
        public const string UpdaterName = ProductName + "Updater";
    }
}
