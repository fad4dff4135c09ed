namespace Localization.Strings
{
    /// <summary>
    /// Generated accessors for the "GardalorServer" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class GardalorServer
    {
        public static string ArchiveCriticalProblemFound => LocalizationManager.Instance.Translate("GardalorServer.ArchiveCriticalProblemFound");
    }
}
