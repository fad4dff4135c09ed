namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.StreamVideoOptions" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class StreamVideoOptions
    {
        public static string Profile => LocalizationManager.Instance.Translate("Configurator.StreamVideoOptions.Profile");
    }
}
