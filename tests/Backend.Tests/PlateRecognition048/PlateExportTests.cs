using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoVPRSPlugin;
using Backend.Tests.CrowdCounter007;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using PlateRecognition.Common;
using PlateRecognition.Export;
using Xunit;

namespace Backend.Tests.PlateRecognition048
{
    public class PlateExportTests
    {
        [Fact]
        public void The_export_hands_out_each_plate_once_when_batches_break_inside_plates_of_one_time()
        {
            PlateRecognitionCommon.Logger = new PlateTestHost("");
            LocalizationManager.LocManager = Localization.LocalizationManager.Instance;
            var channel = Guid.NewGuid();
            var time = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            var archive = new TestArchive();
            // More plates of one time than two batches of 20 hold.
            for (int i = 0; i < 41; i++)
                archive.Add(channel, new PlateRecognizedEvent("P" + i, "", time, 0.4, 0.4, 0.6, 0.5, 0, 0.9, 1) { EventTime = time });
            var configReader = InterfaceFake<IPluginsConfigReader>.Create();
            var toolSet = InterfaceFake<IPluginClientToolSet>.Create((name, args) => name == "get_ConfigReader" ? configReader : null);

            var plates = new List<string>();
            using (var stop = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                new AutoVPRSExportHelper(toolSet, archive, new List<CarRecord>(), SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { channel }),
                    time.AddHours(-1), time.AddHours(1), new RawQueryOptions(), r => plates.Add(r.PlateText), null, stop.Token).ExportAsync().Wait();
                // It ends by itself once the archive has nothing more.
                Assert.False(stop.IsCancellationRequested);
            }
            Assert.Equal(Enumerable.Range(0, 41).Select(i => "P" + i), plates);
        }
    }
}
