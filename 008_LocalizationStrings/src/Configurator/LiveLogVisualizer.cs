namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.LiveLogVisualizer" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class LiveLogVisualizer
    {
        public static string CameraConnectionLogDialogTitle => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.CameraConnectionLogDialogTitle");
        public static string UnauthorizedError => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.UnauthorizedError");
    }
}
