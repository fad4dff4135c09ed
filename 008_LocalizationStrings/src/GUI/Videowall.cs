namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.Videowall" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Videowall
    {
        public static string VideowallLicDisabled => LocalizationManager.Instance.Translate("GUI.Videowall.VideowallLicDisabled");
        public static string VideowallLicEnabled => LocalizationManager.Instance.Translate("GUI.Videowall.VideowallLicEnabled");
    }
}
