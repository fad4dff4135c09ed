using System;
using Gardalor;
using PlateRecognition.Common.Settings.AutoMarshal;
using Backend.Tests.PlateRecognition048;
using Xunit;

namespace Backend.Tests.PlateRecognition046
{
    [Collection("Plate engine")]
    public class AutoMarshalLightTests
    {
        private readonly PlateEngineInstall _engine;

        public AutoMarshalLightTests(PlateEngineInstall engine)
        {
            _engine = engine;
        }

        [Fact]
        public void The_analyst_is_registered_and_its_channel_is_refused_by_the_engine_licence()
        {
            var host = new PlateTestHost(_engine.Folder);
            var plugin = host.Load("046_part");
            Assert.Equal("LtvGorizont", plugin.Manufacturer);
            var settings = new PluginSettings
            {
                channelSpecificSettings = new AutoMarshalChannelSettings(),
                generalSettings = new AutoMarshalGeneralSettings(),
            };

            // The engine's protection finds no dongle: the analyst's start fails with the plug-in's error.
            var error = Assert.ThrowsAny<Exception>(() => host.CreateAnalyst(Guid.NewGuid(), settings));
            Assert.Equal("PlateRecognition.CarException", error.GetType().FullName);
            var refusal = Assert.IsType<Recar2.Protection.ProtectionException>(error.InnerException);
            Assert.Equal(Recar2.Protection.ProtectionErrorCode.GuardantNotDetected, refusal.ErrorCode);
        }
    }
}
