using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ActivityMonitoring.Client;
using ActivityMonitoring.Common;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Backend.Tests.FaceRecognition031;
using Xunit;

namespace Backend.Tests.ActivityClient015
{
    /// <summary>
    /// Activity monitoring's client half: the client's plug-in host loads its entry, which registers the analyst's
    /// client (the configurator's settings of the analyst's zones); its report attaches to the same analyst and offers
    /// the zones of the channels that run it.
    /// </summary>
    public class ActivityClientTests
    {
        private static readonly Guid AnalystId = new Guid(SDKCommon.AnalystActivityMonitoringId);

        private static ActivityMonitoringSettings TwoZones()
        {
            var settings = ActivityMonitoringSettings.DefaultSettings();
            settings.MonitoringZones.Add(new MonitoringZone { Name = "Till", InactiveTime = TimeSpan.FromMinutes(1) });
            return settings;
        }

        [Fact]
        public void ClientHostRegistersTheAnalystClientAndTheReportAttachesToIt()
        {
            var manager = new PluginManager();
            var assembly = typeof(ActivityMonitoringClientPlugin).Assembly;
            manager.LoadPlugins(assembly);

            Assert.True(manager.Plugins.ContainsKey(new ActivityMonitoringClientPlugin().Id));
            var client = manager.AvailableClientPlugins[AnalystId];
            Assert.True(client.ShowProperties);
            Assert.Equal(Localization.Strings.Plugins.ActivityMonitoring.PluginName, client.PluginName);
            var settings = TwoZones();
            var zones = ((IVideoAnalystClient)Activator.CreateInstance(client.PluginType)).GetZones(settings);
            Assert.Equal(settings.MonitoringZones.Select(z => z.Id), zones.Select(z => z.Id));
            Assert.Equal("Till", zones[1].Name);

            // Its views are WPF classes, which do not load here; the report itself does.
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var report = types.Single(t => t.GetCustomAttributes<ReportAttachToPluginAttribute>().Any(a => new Guid(a.Value) == AnalystId));
            Assert.Equal(AnalystId, ((IPluginReport)Activator.CreateInstance(report, true)).PluginId);
        }

        [Fact]
        public void AZoneDrawnAfterEveryZoneWasRemovedGetsTheDefaultInactiveTime()
        {
            var viewModel = new ActivityMonitoring.Client.GUI.AnalystSettingsViewModel(new ActivityMonitoringSettings(), Guid.NewGuid());
            var zone = new GUISDK.ZoneBase();

            viewModel.OnAddNewZoneAction(zone);

            Assert.Equal(ActivityMonitoringSettings.DefaultInactiveTime, viewModel.GetSettings().MonitoringZones.Single(z => z.Id == zone.Id).InactiveTime);
        }

        [Fact]
        public void TheReportReadsEachEventOnceWhereItsPagesEndAmongEventsOfOneTime()
        {
            var zoneId = Guid.NewGuid();
            var t0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            // Two events a second (the first page of a thousand ends with both of one second), then 1001 of one time.
            var saved = Enumerable.Range(0, 1500).Select(i => t0.AddSeconds(i / 2)).Concat(Enumerable.Repeat(t0.AddMinutes(30), 1001))
                .Select((time, i) => new ActivityMonitoringReportEvent(zoneId, i % 2 == 0 ? Activity.Active : Activity.NotActive) { EventTime = time }).ToList();
            int queries = 0;
            var archive = Recorder<IArchiveEventsReader>.Create((name, args) =>
            {
                var query = (SpecialEventsSearchParams)args[0];
                if (++queries > 10)
                    throw new InvalidOperationException("The same page is asked for again and again.");
                return new FindSpecialEventsResult(null, saved.Where(e => e.EventTime >= query.StartTime && e.EventTime <= query.FinishTime)
                    .Skip(query.Offset).Take(query.Limit).Select(e => Recorder<IArchiveEvent>.Create((n, a) => e).Object).ToArray());
            });
            var state = new ActivityReportState { DateTimeFrom = t0, DateTimeTo = t0.AddHours(1) };
            state.Devices.Add(Guid.NewGuid());
            state.Zones.Add(new ReportZone { Id = zoneId, Name = "Till" });

            var data = ActivityReportBuilder.BuildGraphHandler(state, archive.Object, Recorder<GUISDK.Reports.IReportBuildingContext>.Create().Object);

            Assert.Equal(saved.Count, data.Zones[zoneId].TimeMarks.Count);
        }

        [Fact]
        public void ReportOffersTheZonesOfTheAnalystsChannelsAndAsksForTheChosenOnesOverWholeDays()
        {
            var config = new CommonConfig();
            var site = new SecObject { Name = "Shop" };
            config.ChannelsConfig.AddSingleSecObject(config.ChannelsConfig.RootSecObject, site);
            var settings = TwoZones();
            var watched = new SecChannel { Id = Guid.NewGuid(), Name = "Hall", AttachedAnalysts = { AnalystId } };
            watched.AnalystsSettings[AnalystId] = SerializationHelper.Serialize(settings);
            var other = new SecChannel { Id = Guid.NewGuid(), Name = "Yard" };
            other.AnalystsSettings[AnalystId] = SerializationHelper.Serialize(TwoZones());
            site.channels.AddRange(new[] { watched, other });
            config.ChannelsConfig.SecChannels.AddRange(site.channels);

            var viewModel = new ActivityReportViewModel(new ClientPluginsConfigReader(new CommonConfigHolder(config)));
            Assert.Equal(new[] { "Hall / " + settings.MonitoringZones[0].Name, "Hall / Till" }, viewModel.Zones.Select(z => z.Name));

            viewModel.Zones[1].IsChecked = true;
            viewModel.DateFrom = new DateTime(2024, 3, 1);
            viewModel.DateTo = new DateTime(2024, 3, 2);
            var state = viewModel.CreateReportState();
            Assert.Equal(new List<Guid> { watched.Id }, state.Devices);
            Assert.Equal(settings.MonitoringZones[1].Id, state.Zones.Single().Id);
            Assert.Equal(new DateTime(2024, 3, 1).ToUniversalTime(), state.DateTimeFrom);
            Assert.Equal(new DateTime(2024, 3, 3).ToUniversalTime(), state.DateTimeTo);
        }
    }
}
