using System;
using System.Linq;
using System.Runtime.InteropServices;
using Configurator.MainMenu;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005start
{
    /// <summary>
    /// The configurator's start updates the channels of a config it has just loaded (ConfigUpdater, called by the
    /// constructor before the editor gets the config): the analysts of the client's motion detectors leave the channels
    /// that do not run the server's motion detector, and the old motion-detection settings move to the "All" mode with
    /// one default zone, analysing only I-frames for the PVT H.264 formats.
    /// </summary>
    public class ConfigUpdaterTests
    {
        [Guid("6c0e4a57-21d3-4a8f-9f55-0b9d3f1e7a11")]
        private class OldMotionDetector
        {
        }

        [Fact]
        public void UpdateConfig_RemovesMotionDetectorAnalysts_AndMovesOldChannelsToAllMode()
        {
            var detectorId = typeof(OldMotionDetector).GUID;
            var otherAnalyst = Guid.NewGuid();
            // A plug-in registers its motion detector with the client's host as it loads.
            PluginManager.Instance.RegisterMotionDetector(typeof(OldMotionDetector));
            try
            {
                var cameraDetects = new SecChannel { IsCamMDEnabled = true, MdConfigMode = MdConfigModes.Normal, MinObjHeight = 0.2f, MinObjWidth = 0.1f };
                cameraDetects.AttachedAnalysts.AddRange(new[] { detectorId, otherAnalyst });
                cameraDetects.MainStreamSettings.StreamFormat = VideoStreamFormats.H264_CBR_PVT;
                cameraDetects.AddZone(new MDZoneDef());
                cameraDetects.AddZone(new MDZoneDef());

                var serverDetects = new SecChannel { IsMotionDetectorEnabled = true, MdConfigMode = MdConfigModes.Advance };
                serverDetects.AttachedAnalysts.Add(detectorId);
                serverDetects.MainStreamSettings.StreamFormat = VideoStreamFormats.H264;

                var alreadyAll = new SecChannel { MdConfigMode = MdConfigModes.All, UseOnlyIFrame = true };
                var keptZone = new MDZoneDef();
                alreadyAll.AddZone(keptZone);

                ConfigUpdater.UpdateConfig(new[] { cameraDetects, serverDetects, alreadyAll });

                Assert.Equal(new[] { otherAnalyst }, cameraDetects.AttachedAnalysts);
                Assert.Equal(new[] { detectorId }, serverDetects.AttachedAnalysts);

                Assert.Equal(MdConfigModes.All, cameraDetects.MdConfigMode);
                Assert.True(cameraDetects.UseOnlyIFrame);
                Assert.False(cameraDetects.IsUseOprimizedAnalyzeTemp);
                var zone = Assert.Single(cameraDetects.Zones);
                Assert.Equal(0.2f, zone.MinObjHeight);
                Assert.Equal(0.1f, zone.MinObjWidth);

                Assert.Equal(MdConfigModes.All, serverDetects.MdConfigMode);
                Assert.False(serverDetects.UseOnlyIFrame);
                Assert.True(serverDetects.IsUseOprimizedAnalyzeTemp);
                Assert.Single(serverDetects.Zones);

                Assert.Same(keptZone, alreadyAll.Zones.Single());
                Assert.True(alreadyAll.UseOnlyIFrame);
            }
            finally
            {
                PluginManager.Instance.AvailableMotionDetectPlugins.Remove(detectorId);
            }
        }
    }
}
