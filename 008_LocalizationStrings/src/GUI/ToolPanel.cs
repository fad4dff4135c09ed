namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.ToolPanel" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ToolPanel
    {
        public static string Channels => LocalizationManager.Instance.Translate("GUI.ToolPanel.Channels");
        public static string Exit => LocalizationManager.Instance.Translate("GUI.ToolPanel.Exit");
        public static string Help => LocalizationManager.Instance.Translate("GUI.ToolPanel.Help");
    }
}
