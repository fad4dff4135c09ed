namespace Localization.Strings.GUI.Tracker
{
    /// <summary>
    /// Generated accessors for the "GUI.Tracker.BindingUtils" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class BindingUtils
    {
        public static string Rename => LocalizationManager.Instance.Translate("GUI.Tracker.BindingUtils.Rename");
    }
}
