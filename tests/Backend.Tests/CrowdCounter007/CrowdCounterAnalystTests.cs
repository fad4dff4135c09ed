using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CrowdCounter.Common;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Xunit;

using static Backend.Tests.CrowdCounter007.MotionMaps;

namespace Backend.Tests.CrowdCounter007
{
    public class CrowdCounterAnalystTests
    {
        [Fact]
        public void Analyst_loaded_through_its_plugins_counts_a_crowded_zone_and_raises_the_alarm()
        {
            var host = InterfaceFake<IPluginHost>.Create((name, args) =>
                name == "GetAppInfo" ? InterfaceFake<IPluginAppInfo>.Create((n, a) => n == "get_AppPath" ? AppDomain.CurrentDomain.BaseDirectory : null) : null,
                out var hostCalls);
            new CrowdCounterCommonPlugin().Initialize(host);
            new CrowdCounterServerPlugin().Initialize(host);
            var analystType = (Type)hostCalls.Calls.Single(c => c.Key == "RegisterAnalyst").Value[0];
            Assert.Contains(hostCalls.Calls, c => c.Key == "RegisterExternalEvent" && (Type)c.Value[0] == typeof(CrowdCountAlertEvent));

            var analyst = (VideoAnalyst)Activator.CreateInstance(analystType);
            var events = new List<Tuple<RawEvent, bool>>();
            analyst.GenerateEvent += (e, alarm) => events.Add(Tuple.Create(e, alarm));
            var settings = new CrowdCounterSettings
            {
                DetectionAreas = new List<DetectZoneDef>
                {
                    new DetectZoneDef { Name = "left", Zone = new Rect(0, 0, 0.5, 1), CntMed = 2, CntMax = 5 },
                    new DetectZoneDef { Name = "right", Zone = new Rect(0.5, 0, 0.5, 1), CntMed = 2, CntMax = 5 },
                }
            };
            analyst.Initialize(Guid.NewGuid(), InterfaceFake<IPluginAnalystToolSet>.Create(),
                new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } });

            // At most one frame in 3 s is counted, from the analyst's start on.
            analyst.Process(Frame(), Map(new System.Drawing.Rectangle(5, 10, 20, 30)), null);
            Assert.Empty(events);
            Thread.Sleep(3100);
            analyst.Process(Frame(), Map(new System.Drawing.Rectangle(5, 10, 20, 30)), null);

            var count = (CrowdCountEvent)events.First().Item1;
            Assert.StartsWith("0:", count.Comment);
            Assert.EndsWith(";1:0;", count.Comment);
            var alert = events.Select(e => e.Item1).OfType<CrowdCountAlertEvent>().Single();
            Assert.Equal("left", alert.ZoneName);
            Assert.True(alert.ZoneCnt > 5);
            Assert.True(events.Single(e => e.Item1 is CrowdCountAlertEvent).Item2);
            Assert.DoesNotContain(events, e => e.Item1 is CrowdCountCalmEvent);
            var vis = events.Select(e => e.Item1).OfType<CrowdCountVisEvent>().Single();
            Assert.Equal(new[] { alert.ZoneCnt, 0 }, vis.Data.Select(d => d.Cnt));

            events.Clear();
            analyst.Process(Frame(), Map(), null);
            Assert.Empty(events);

            // The next counted frame comes before the zones' alarms are checked again: it still shows the zones, and no calm.
            Thread.Sleep(3100);
            analyst.Process(Frame(), Map(), null);
            Assert.Single(events.Select(e => e.Item1).OfType<CrowdCountVisEvent>());
            Assert.DoesNotContain(events, e => e.Item1 is CrowdCountCalmEvent);
        }
    }
}
