namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.GUIcommon" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class GUIcommon
    {
        public static string InformationTitle => LocalizationManager.Instance.Translate("GUI.GUIcommon.InformationTitle");
    }
}
