namespace Configurator
{
    /// <summary>
    /// Stand-in for the licence's alternative-stream feature that the older apply page asks before it advises a
    /// channel to use its camera's alternative stream: no field of the licence or of the feature flags tells it, so,
    /// like the other licence stand-ins, it refuses (the advice is shown).
    /// </summary>
    public static class AlternativeStreamLicenseHelper
    {
        public static bool IsAlternativeStreamSupported()
        {
            return false;
        }
    }
}
