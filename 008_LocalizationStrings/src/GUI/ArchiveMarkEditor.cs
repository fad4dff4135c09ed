namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.ArchiveMarkEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ArchiveMarkEditor
    {
        public static string Category => LocalizationManager.Instance.Translate("GUI.ArchiveMarkEditor.Category");
    }
}
