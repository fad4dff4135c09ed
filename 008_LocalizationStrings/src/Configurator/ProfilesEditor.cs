namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ProfilesEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ProfilesEditor
    {
        public static string NewProfileTourDefaultName => LocalizationManager.Instance.Translate("Configurator.ProfilesEditor.NewProfileTourDefaultName");
    }
}
