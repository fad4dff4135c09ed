using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActivityMonitoring.Common;
using Gardalor;

/// <summary>
/// What the activity report's views show: the zones of the channels that run the activity analyst (from their
/// settings) to choose from, the days of the report, and the report last built (which may be saved to Excel).
/// </summary>
public class ActivityReportViewModel : INotifyPropertyChanged
{
    public ActivityReportViewModel(IPluginsConfigReader configReader)
    {
        foreach (var channel in configReader.GetChannels().Where(c => c.AttachedAnalysts.Contains(ActivityReport.AnalystId)))
        {
            var settings = configReader.GetFullPluginSettingsForChannel(ActivityReport.AnalystId, channel.Id).channelSpecificSettings as ActivityMonitoringSettings;
            if (settings == null)
                continue;
            foreach (var zone in settings.MonitoringZones)
                Zones.Add(new ReportZoneChoice { ChannelId = channel.Id, ZoneId = zone.Id, Name = channel.Name + " / " + zone.Name });
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public List<ReportZoneChoice> Zones { get; } = new List<ReportZoneChoice>();

    /// <summary>The first day of the report (local time).</summary>
    public DateTime DateFrom { get; set; } = DateTime.Today;

    /// <summary>The last day of the report, whole (local time).</summary>
    public DateTime DateTo { get; set; } = DateTime.Today;

    /// <summary>The report last built; null before the first.</summary>
    internal ActivityReportData Data { get; private set; }

    /// <summary>The chosen zones and their channels over the chosen days, in UTC.</summary>
    internal ActivityReportState CreateReportState()
    {
        var chosen = Zones.Where(z => z.IsChecked).ToList();
        var state = new ActivityReportState { DateTimeFrom = DateFrom.Date.ToUniversalTime(), DateTimeTo = DateTo.Date.AddDays(1).ToUniversalTime() };
        state.Devices.AddRange(chosen.Select(z => z.ChannelId).Distinct());
        state.Zones.AddRange(chosen.Select(z => new ReportZone { Id = z.ZoneId, Name = z.Name }));
        return state;
    }

    internal void ShowReport(ActivityReportData data)
    {
        Data = data;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));
    }

    public void SaveReport(string fileName)
    {
        new ActivityReportExporter(Data).SaveReportToXls(fileName);
    }
}

/// <summary>A zone that the report may show: its channel's and its own name.</summary>
public class ReportZoneChoice
{
    public Guid ChannelId { get; set; }

    public Guid ZoneId { get; set; }

    public string Name { get; set; }

    public bool IsChecked { get; set; }
}
