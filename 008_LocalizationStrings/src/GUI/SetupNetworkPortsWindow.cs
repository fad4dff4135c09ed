namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.SetupNetworkPortsWindow" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SetupNetworkPortsWindow
    {
        public static string PortNotVerified => LocalizationManager.Instance.Translate("GUI.SetupNetworkPortsWindow.PortNotVerified");
        public static string PortUnavailable => LocalizationManager.Instance.Translate("GUI.SetupNetworkPortsWindow.PortUnavailable");
        public static string Title => LocalizationManager.Instance.Translate("GUI.SetupNetworkPortsWindow.Title");
    }
}
