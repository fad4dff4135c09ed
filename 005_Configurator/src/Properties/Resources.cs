namespace Configurator.Properties
{
    /// <summary>The configurator's fixed texts that are not translated: the formats its screens write times with.</summary>
    internal static class Resources
    {
        public const string LongTime_format = "HH:mm:ss";

        public const string DateAndTime_format = "dd.MM.yyyy HH:mm:ss";
    }
}
