using System;
using System.Linq;
using System.Threading;
using AutoVPRSPlugin;
using Gardalor;
using Gardalor.Analysis;
using Backend.Tests.PlateRecognition048;
using Xunit;

namespace Backend.Tests.PlateRecognition052
{
    [Collection("Plate engine")]
    public class CalvaraAnalystTests
    {
        private readonly PlateEngineInstall _engine;

        public CalvaraAnalystTests(PlateEngineInstall engine)
        {
            _engine = engine;
        }

        [Fact]
        public void The_analyst_answers_the_client_and_its_engine_is_refused_by_the_HASP_licence()
        {
            var host = new PlateTestHost(_engine.Folder);
            _engine.InstallCalvaraSdk(host);

            var plugin = host.Load("052_AutoVPRSPlugin");
            Assert.Equal("LtvGorizont", plugin.Manufacturer);
            var analyst = host.CreateAnalyst(Guid.NewGuid(), new PluginSettings { channelSpecificSettings = AutoVPRSPlugin.ChannelSettings.Default() });
            try
            {
                // The client's settings window gets the server's settings with the installed SDK version.
                var answer = Assert.IsType<SettingsWithAllowedCountries>(analyst.GetAdditionalInfo());
                Assert.Equal("2.5.26", answer.GeneralSettings.Version);
                Assert.True(answer.ChannelSettings.PluginPlateAnaliseEnabled);

                // Frames go to the worker, which opens the engine (after 10 s) under a HASP key that is not there.
                var frame = new ImageData(64, 48, DateTime.UtcNow, 24, 0);
                analyst.Process(frame, new MotionMap(new short[48, 64], new System.Collections.Generic.List<MotionObject>()), null);
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (DateTime.UtcNow < deadline && !host.Log.ToArray().Any(l => l.Contains("HASP key not found")))
                    Thread.Sleep(200);
                Assert.Contains(host.Log.ToArray(), l => l.Contains("HASP key not found"));
                Assert.Empty(host.Raised);
            }
            finally
            {
                analyst.Dispose();
            }
        }
    }
}
