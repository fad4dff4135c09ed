namespace Localization.Strings.GUI
{
    /// <summary>
    /// Generated accessors for the "GUI.AutoUpdate" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class AutoUpdate
    {
        public static string ClientIncorrectProtocolVersion => LocalizationManager.Instance.Translate("GUI.AutoUpdate.ClientIncorrectProtocolVersion");
    }
}
