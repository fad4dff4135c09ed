namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.AviConverter" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class AviConverter
    {
        public static string WindowTitle => LocalizationManager.Instance.Translate("GUI.AviConverter.WindowTitle");
    }
}
