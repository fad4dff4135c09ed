namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.MonitoringGrid" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MonitoringGrid
    {
        public static string SelectChannelItem => LocalizationManager.Instance.Translate("GUI.MonitoringGrid.SelectChannelItem");
        public static string HideChannelItem => LocalizationManager.Instance.Translate("GUI.MonitoringGrid.HideChannelItem");
        public static string ExportArchiveItem => LocalizationManager.Instance.Translate("GUI.MonitoringGrid.ExportArchiveItem");
    }
}
