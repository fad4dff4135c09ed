using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using HeatMaps.Logic;

namespace HeatMaps
{
    /// <summary>
    /// Writes the heat maps' data as CSV files (the analyst's channel setting IsSaveHMData): every period of the
    /// general settings (SaveHMDataUnloadPeriod), for each channel of the heat-map analyst, the sum of the analyst's
    /// dumps (HeatMapDbDumpEvent) of that period in the archive, one line per row of the map, into the folder of the
    /// general settings (PathToSavedHMData), as HeatMap_&lt;channel&gt;_&lt;start of the period&gt;.csv.
    /// </summary>
    public class HeatMapDataStore
    {
        private static readonly Guid HeatMapAnalystId = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");
        private const int EventsInOnePackage = 600;

        private readonly IPluginsConfigReader _configReader;
        private readonly IArchiveEventsReader _archiveEventsReader;
        private readonly Timer _timer;
        private DateTime _periodStart;

        public HeatMapDataStore(IPluginsConfigReader configReader, IArchiveEventsReader archiveEventsReader)
        {
            _configReader = configReader;
            _archiveEventsReader = archiveEventsReader;
            _periodStart = DateTime.UtcNow;
            var period = GetPeriod(GetSettings());
            _timer = new Timer(o => Unload(DateTime.UtcNow), null, period, period);
        }

        /// <summary>Stops the writing.</summary>
        public void Shutdown()
        {
            _timer.Dispose();
        }

        /// <summary>Writes the files of the period that ends now and starts the next one.</summary>
        public void Unload(DateTime now)
        {
            var from = _periodStart;
            _periodStart = now;
            try
            {
                var settings = GetSettings();
                if (settings == null || string.IsNullOrEmpty(settings.PathToSavedHMData) || _configReader == null || _archiveEventsReader == null)
                    return;
                Directory.CreateDirectory(settings.PathToSavedHMData);
                foreach (var channel in _configReader.GetChannels().Where(c => c.AttachedAnalysts.Contains(HeatMapAnalystId)))
                {
                    var sum = SumDumps(channel.Id, from, now);
                    if (sum == null)
                        continue;
                    var path = Path.Combine(settings.PathToSavedHMData, "HeatMap_" + channel.Id + "_" + from.ToString("yyyyMMdd_HHmmss") + ".csv");
                    File.WriteAllText(path, sum, Encoding.UTF8);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Writing the heat maps' data");
            }
        }

        private HeatMapGeneralSettings GetSettings()
        {
            return _configReader == null ? null : _configReader.FindGeneralPluginSettings(HeatMapAnalystId) as HeatMapGeneralSettings;
        }

        /// <summary>The channel's dumps of the period summed cell by cell, as CSV; null when it has none.</summary>
        private string SumDumps(Guid channelId, DateTime from, DateTime to)
        {
            int[] cells = null;
            int width = 0, height = 0;
            DateTime? start = from;
            while (true)
            {
                var found = _archiveEventsReader.FindSpecialEvents(new SpecialEventsSearchParams(new List<Guid> { channelId }.ToSelectedItemsStrict(),
                    typeof(HeatMapDbDumpEvent).GUID, SelectedItems<EventCategories>.CreateAll(), start, to, true, 0, EventsInOnePackage, null,
                    new RawQueryOptions()));
                var events = found == null || found.Events == null ? new List<IArchiveEvent>() : found.Events.ToList();
                foreach (var dump in events.Select(e => e.RawEvent).OfType<HeatMapDbDumpEvent>())
                {
                    if (dump.SerializedAggregator == null)
                        continue;
                    if (cells == null)
                    {
                        width = dump.Width;
                        height = dump.Height;
                        cells = new int[width * height];
                    }
                    if (dump.Width != width || dump.Height != height)
                        continue;
                    for (var i = 0; i < cells.Length && i < dump.SerializedAggregator.Length; i++)
                        cells[i] += dump.SerializedAggregator[i];
                }
                if (events.Count != EventsInOnePackage)
                    break;
                start = events.Last().RawEvent.EventTime + TimeSpan.FromMilliseconds(1);
            }
            if (cells == null)
                return null;
            var csv = new StringBuilder();
            for (var row = 0; row < height; row++)
                csv.AppendLine(string.Join(";", cells.Skip(row * width).Take(width)));
            return csv.ToString();
        }

        private static TimeSpan GetPeriod(HeatMapGeneralSettings settings)
        {
            switch (settings == null ? PeopleCountingReportPeriodDuration.Day : settings.SaveHMDataUnloadPeriod)
            {
                case PeopleCountingReportPeriodDuration.Minute: return TimeSpan.FromMinutes(1);
                case PeopleCountingReportPeriodDuration.Hour: return TimeSpan.FromHours(1);
                case PeopleCountingReportPeriodDuration.Week: return TimeSpan.FromDays(7);
                case PeopleCountingReportPeriodDuration.Month: return TimeSpan.FromDays(30);
                default: return TimeSpan.FromDays(1);
            }
        }
    }
}
