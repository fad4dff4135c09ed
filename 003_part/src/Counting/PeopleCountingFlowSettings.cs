using System;
using System.Globalization;
using System.IO;
using Gardalor;

/// <summary>
/// Expert parameters of the flow across the counting line, kept in a file beside the program ("Name=value" lines:
/// NumPoints, BackgroundThreshold, Sensitivity); when the file is there they replace those of the settings.
/// </summary>
public class PeopleCountingFlowSettings
{
    public static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PeopleCountingFlowSettings.txt");

    public int? NumPoints { get; private set; }

    public double? BackgroundThreshold { get; private set; }

    public double? Sensitivity { get; private set; }

    /// <summary>The file's parameters (those it does not name stay as the settings have them).</summary>
    public static PeopleCountingFlowSettings Instance(IPluginsConfigReader configReader, ChannelSettings channelSettings)
    {
        var settings = new PeopleCountingFlowSettings();
        foreach (var line in File.ReadAllLines(FilePath))
        {
            var parts = line.Split(new[] { '=' }, 2);
            if (parts.Length != 2)
                continue;
            var value = parts[1].Trim();
            switch (parts[0].Trim())
            {
                case "NumPoints": settings.NumPoints = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "BackgroundThreshold": settings.BackgroundThreshold = double.Parse(value, CultureInfo.InvariantCulture); break;
                case "Sensitivity": settings.Sensitivity = double.Parse(value, CultureInfo.InvariantCulture); break;
            }
        }
        return settings;
    }

    /// <summary>The given parameters with those of the file put in.</summary>
    public FlowParameters ToFlowParameters(FlowParameters current)
    {
        return new SearchFlowSettings
        {
            Point_1 = current.Point_1,
            Point_2 = current.Point_2,
            DesirableSize = current.DesirableSize,
            IsManual = current.IsManual,
            NumPoints = NumPoints ?? current.NumPoints,
            Sensitivity = Sensitivity ?? current.Sensitivity,
            BackgroundThreshold = BackgroundThreshold ?? (current as SearchFlowSettings)?.BackgroundThreshold
                ?? Analysis.Bricks.TrackerPluginNS.AlertTracker.DefaultBackgroundThreshold
        };
    }
}

/// <summary>
/// Whether the channel's flow parameters come from its settings (active) or from the flow-settings file (stopped).
/// </summary>
public class PeopleCountingController
{
    public PeopleCountingController(IPluginsConfigReader configReader, Gardalor.Archiving.IArchiveEventsReader archiveEventsReader,
        ChannelSettings channelSettings, Guid channelId)
    {
        IsActive = true;
    }

    public bool IsActive { get; set; }

    public void Stop()
    {
        IsActive = false;
    }
}
