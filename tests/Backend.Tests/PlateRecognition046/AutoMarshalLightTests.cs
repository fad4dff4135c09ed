using System;
using System.IO;
using CommonTools.RegistryKey;
using Gardalor;
using Microsoft.Win32;
using PlateRecognition.Common.Settings.AutoMarshal;
using Backend.Tests.PlateRecognition048;
using Xunit;

namespace Backend.Tests.PlateRecognition046
{
    public class AutoMarshalLightTests
    {
        [Fact]
        public void The_analyst_is_registered_and_its_channel_is_refused_by_the_engine_licence()
        {
            var engine = Path.Combine(Path.GetTempPath(), "i11b-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(engine, "modules", "recar2"));
            var key = RegistryKeyUtil.GetComplexBrandKey("Auto\\").TrimEnd('\\');
            using (var k = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(key))
                k.SetValue("Path", engine);
            try
            {
                var host = new PlateTestHost(engine);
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
            finally
            {
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).DeleteSubKeyTree(key, false);
                Directory.Delete(engine, true);
            }
        }
    }
}
