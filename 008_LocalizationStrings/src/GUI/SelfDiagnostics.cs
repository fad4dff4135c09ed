namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.SelfDiagnostics" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class SelfDiagnostics
    {
        public static string ConfiguratorWindowTitle => LocalizationManager.Instance.Translate("GUI.SelfDiagnostics.ConfiguratorWindowTitle");
        public static string ServerHasIssuesStatus => LocalizationManager.Instance.Translate("GUI.SelfDiagnostics.ServerHasIssuesStatus");
    }
}
