using System;
using System.IO;
using AutoVPRSPlugin;
using Gardalor;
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
        public void The_analyst_answers_the_client_s_settings_window_with_the_installed_SDK_version()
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
            }
            finally
            {
                analyst.Dispose();
            }
        }

        [Fact]
        public void A_version_file_that_ends_in_a_line_break_holds_the_current_SDK()
        {
            _engine.InstallCalvaraSdk(new PlateTestHost(_engine.Folder));
            File.WriteAllText(SdkPaths.SdkVersionPath, SdkPaths.SdkVersion + "\r\n");
            try
            {
                Assert.True(SdkPaths.IsSdkVersionCurrent());
            }
            finally
            {
                File.WriteAllText(SdkPaths.SdkVersionPath, SdkPaths.SdkVersion);
            }
        }
    }
}
