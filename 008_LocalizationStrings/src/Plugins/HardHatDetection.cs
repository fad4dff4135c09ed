namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.HardHatDetection" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class HardHatDetection
    {
        public static string DetectorTitle => LocalizationManager.Instance.Translate("Plugins.HardHatDetection.DetectorTitle");
        public static string NoHardhat => LocalizationManager.Instance.Translate("Plugins.HardHatDetection.NoHardhat");
        public static string ShowObjRects => LocalizationManager.Instance.Translate("Plugins.HardHatDetection.ShowObjRects");
    }
}
