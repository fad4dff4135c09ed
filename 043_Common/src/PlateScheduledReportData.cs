using System.Collections.Generic;
using AutoVPRSPlugin;

/// <summary>The plate events of a scheduled report's period, with their cars (missing from the repository, written from its callers).</summary>
internal sealed class PlateScheduledReportData
{
    public PlateScheduledReportData(List<PlateRecognizedEvent> events)
    {
        EventsList = events ?? new List<PlateRecognizedEvent>();
    }

    public List<PlateRecognizedEvent> EventsList { get; }
}

/// <summary>The colours of the HTML reports (missing from the repository, written from its callers).</summary>
internal static class RMRes
{
    public static string ColorBlack() => "#000000";

    public static string ColorWhite() => "#FFFFFF";

    public static string ColorTableBorder() => "#000000";

    /// <summary>The light one of the alternating rows.</summary>
    public static string ColorMoveWhite() => "#FFFFFF";

    /// <summary>The dark one of the alternating rows.</summary>
    public static string ColorMoveBlack() => "#E6E6E6";
}
