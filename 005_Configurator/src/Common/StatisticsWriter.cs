namespace Configurator
{
    /// <summary>
    /// Stand-in for the product's usage statistics (an outside service): the older shell's keys are written to the
    /// configurator's log, and nothing is sent anywhere.
    /// </summary>
    public static class StatisticsWriter
    {
        public static void WriteKey(string key)
        {
            LogManager.GetLogger("Statistics").LogInfo(key);
        }
    }

    /// <summary>The usage statistics' keys that the older shell writes.</summary>
    public static class StatisticsKeys
    {
        public static class Configurator
        {
            public const string Connected = "Configurator.Connected";
            public const string ConfigNotNull = "Configurator.ConfigNotNull";
        }
    }
}
