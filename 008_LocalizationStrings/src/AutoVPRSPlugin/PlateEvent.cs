namespace Localization.Strings.AutoVPRSPlugin
{
    /// <summary>
    /// Generated accessors for the "AutoVPRSPlugin.PlateEvent" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PlateEvent
    {
        public static string UnrecognizedPlateText => LocalizationManager.Instance.Translate("AutoVPRSPlugin.PlateEvent.UnrecognizedPlateText");
    }
}
