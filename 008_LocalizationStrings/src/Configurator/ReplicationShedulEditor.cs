namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ReplicationShedulEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ReplicationShedulEditor
    {
        public static string ReplicationSettings => LocalizationManager.Instance.Translate("Configurator.ReplicationShedulEditor.ReplicationSettings");
    }
}
