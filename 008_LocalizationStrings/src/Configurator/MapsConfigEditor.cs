namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.MapsConfigEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class MapsConfigEditor
    {
        public static string Delete => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.Delete");
        public static string Rename => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.Rename");
        public static string DeleteMapFromTemplate => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.DeleteMapFromTemplate");
        public static string MoveDown => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.MoveDown");
        public static string MoveUp => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.MoveUp");
        public static string NewProfileDefaultName => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.NewProfileDefaultName");
        public static string NewTemplateDefaultName => LocalizationManager.Instance.Translate("Configurator.MapsConfigEditor.NewTemplateDefaultName");
    }
}
