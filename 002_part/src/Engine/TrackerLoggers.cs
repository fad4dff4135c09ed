using System;

/// <summary>The tracker analyst's log ("Tracker") over the program's Logger facade.</summary>
internal static class PluginLogger
{
    private static readonly Gardalor.IMcLogger Log = Logger.CreateLogger("Tracker");

    public static void ExceptionError(Exception e, string message)
    {
        Log.LogException(e, message);
    }
}

/// <summary>The log of the tracker's frame processing ("TrackerFrames"), apart so that per-frame errors do not flood the analyst's log.</summary>
internal static class FrameLogger
{
    private static readonly Gardalor.IMcLogger Log = Logger.CreateLogger("TrackerFrames");

    public static void ExceptionError(Exception e, string message)
    {
        Log.LogException(e, message);
    }
}
