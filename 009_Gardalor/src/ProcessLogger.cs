/// <summary>
/// Holds the single ApplyConfigs logger used by the config-apply request processors.
/// </summary>
internal static class ProcessLogger
{
    public static readonly Gardalor.IMcLogger Logger;

    static ProcessLogger()
    {
        Logger = global::Logger.CreateLogger("ApplyConfigs");
    }
}
