namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.SetupNetworkPorts" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SetupNetworkPorts
    {
        public static string CheckPortsAvailibility => LocalizationManager.Instance.Translate("GUI.SetupNetworkPorts.CheckPortsAvailibility");
    }
}
