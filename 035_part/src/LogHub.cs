using Gardalor;

/// <summary>
/// The input controllers' log, taken from the host's log manager when the plug-in starts.
/// </summary>
internal static class LogHub
{
    public const string LoggerName = "InputControllers";

    public static IMcLogger Logger { get; set; }
}
