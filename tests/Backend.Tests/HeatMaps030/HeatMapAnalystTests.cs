using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Backend.Tests.MainServer041;
using Backend.Tests.PlatePlugins;
using HeatMaps;
using Xunit;

namespace Backend.Tests.HeatMaps030
{
    /// <summary>The heat-map analyst in the main server: loaded by its plug-in host, run on a channel of the stand-in camera.</summary>
    public class HeatMapAnalystTests
    {
        private static readonly Guid HeatMapAnalyst = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");

        [Fact]
        public void The_analyst_on_a_channel_sends_its_heat_map_once_the_client_asks_to_show_it()
        {
            using (var folder = new ServerFolder())
            {
                ServerPlugins.AddPlugins(folder, "HeatMaps.dll", "HeatMaps.Logic.dll");
                var channel = folder.AddChannel(string.Empty, HeatMapAnalyst);
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "HeatMapPlugin" }, server.Server.Analysts(channel.Id));
                    Assert.True(WaitFor(() => server.Server.AnalysedFrames(channel.Id) > 5), "frames analysed");
                    // Until the client asks for it, the analyst shows nothing.
                    Assert.DoesNotContain("HeatMapShowOnScreenEvent", server.Server.ArchivedEvents(channel.Id));
                    var answers = ServerPlugins.ClientToolSet(server).SendChannelsCommand(HeatMapAnalyst, new List<Guid> { channel.Id }, new HeatMapChangeShowCommand(true));
                    Assert.NotNull(answers);
                    Assert.True(WaitFor(() => server.Server.ArchivedEvents(channel.Id).Contains("HeatMapShowOnScreenEvent")), folder.ReadLog());
                }
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(200);
            return condition();
        }
    }
}
