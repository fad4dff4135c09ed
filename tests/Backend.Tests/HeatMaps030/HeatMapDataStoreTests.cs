using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend.Tests.CrowdCounter007;
using Backend.Tests.PeopleCounting044;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Config;
using HeatMaps;
using HeatMaps.Logic;
using Xunit;

namespace Backend.Tests.HeatMaps030
{
    /// <summary>
    /// The analyst's data store (its channel setting IsSaveHMData): each period, the heat-map channels' dumps of the period
    /// summed cell by cell into a CSV file of the general settings' folder.
    /// </summary>
    public class HeatMapDataStoreTests
    {
        private static readonly Guid HeatMapAnalyst = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");

        private static HeatMapDbDumpEvent Dump(byte left, byte right, DateTime time)
        {
            var activity = new MotionActivity<byte> { Field = new[] { left, right }, Width = 2, Height = 1, Period = 10 };
            return new HeatMapDbDumpEvent(activity) { EventTime = time };
        }

        [Fact]
        public void The_dumps_of_the_period_of_each_heat_map_channel_are_written_as_a_csv_file()
        {
            var folder = Path.Combine(Path.GetTempPath(), "heatmaps-" + Guid.NewGuid().ToString("N"));
            var hall = new SecChannel { Id = Guid.NewGuid(), Name = "Hall" };
            hall.AttachedAnalysts.Add(HeatMapAnalyst);
            var door = new SecChannel { Id = Guid.NewGuid(), Name = "Door" };
            var settings = new HeatMapGeneralSettings { PathToSavedHMData = folder, SaveHMDataUnloadPeriod = PeopleCountingReportPeriodDuration.Day };
            var config = InterfaceFake<IPluginsConfigReader>.Create((name, args) =>
                name == "FindGeneralPluginSettings" && (Guid)args[0] == HeatMapAnalyst ? settings
                : name == "GetChannels" ? new List<IChannelDescription> { hall, door } : (object)null);
            var archive = new ArchiveFake();
            var store = new HeatMapDataStore(config, archive.Reader);
            try
            {
                var now = DateTime.UtcNow;
                archive.Add(hall.Id, Dump(10, 4, now));
                archive.Add(hall.Id, Dump(5, 0, now.AddMilliseconds(500)));
                archive.Add(door.Id, Dump(9, 9, now));
                // After the period.
                archive.Add(hall.Id, Dump(100, 100, now.AddHours(1)));

                store.Unload(now.AddSeconds(1));

                var file = Assert.Single(Directory.GetFiles(folder));
                Assert.Contains(hall.Id.ToString(), Path.GetFileName(file));
                Assert.Equal(new[] { "15;4" }, File.ReadAllLines(file).Where(l => l.Length > 0).ToArray());
            }
            finally
            {
                store.Shutdown();
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
