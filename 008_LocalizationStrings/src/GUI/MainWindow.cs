namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.MainWindow" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MainWindow
    {
        public static string ChannelSelectionDialogTitle => LocalizationManager.Instance.Translate("GUI.MainWindow.ChannelSelectionDialogTitle");
        public static string UserHaveNoRightsToCloseClient => LocalizationManager.Instance.Translate("GUI.MainWindow.UserHaveNoRightsToCloseClient");
    }
}
