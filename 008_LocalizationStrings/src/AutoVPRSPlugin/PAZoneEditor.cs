namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.PAZoneEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PAZoneEditor
    {
        public static string Zones => LocalizationManager.Instance.Translate("AutoVPRSPlugin.PAZoneEditor.Zones");
        public static string TbPAZone => LocalizationManager.Instance.Translate("AutoVPRSPlugin.PAZoneEditor.TbPAZone");
    }
}
