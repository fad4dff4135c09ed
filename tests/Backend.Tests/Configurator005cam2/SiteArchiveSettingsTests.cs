using System.Collections.Generic;
using Configurator;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005cam2
{
    /// <summary>
    /// The site's bulk archive settings: a value typed once goes to each camera of the site whose archive may take it;
    /// a mixed (unset) value leaves every camera its own.
    /// </summary>
    public class SiteArchiveSettingsTests
    {
        private static MultiChannelArchiveSettings Site(List<SecChannel> channels)
        {
            return new MultiChannelArchiveSettings(channels, new OneChannelArchiveFeatures(new DeviceInfoProvider()));
        }

        [Fact]
        public void ArchiveSetForTheSite_ReachesTheCamerasThatMayRecord()
        {
            var recording = new SecChannel { ArchiveEnabled = false, ArchiveMode = ChannelArchiveModes.Manual };
            var recorderOnly = new SecChannel { IsOnlyRegistratorChannel = true, ArchiveEnabled = false, ArchiveMode = ChannelArchiveModes.Manual };
            var site = Site(new List<SecChannel> { recording, recorderOnly });

            site.IsArchiveActive = true;
            site.ArchiveMode = ChannelArchiveModes.MdOn;
            site.ArcPreMotionDetectorRecTime = 5;
            site.ArcPostMotionDetectorRecTime = 12;

            Assert.True(recording.ArchiveEnabled);
            Assert.Equal(ChannelArchiveModes.MdOn, recording.ArchiveMode);
            Assert.Equal(5, recording.ArcPreMDRecTime);
            Assert.Equal(12, recording.ArcPostMDRecTime);
            // A recorder-only channel has no archive of its own: nothing of it changes.
            Assert.False(recorderOnly.ArchiveEnabled);
            Assert.Equal(ChannelArchiveModes.Manual, recorderOnly.ArchiveMode);
            Assert.Equal(1, recorderOnly.ArcPreMDRecTime);
        }

        [Fact]
        public void ArchiveTurnedOnWithAltStreamAndAllowChange_SetsBothOnTheCamera()
        {
            var camera = new SecChannel { ArchiveEnabled = false, UseAlternativeStream = true, ArchiveStreamType = StreamTypes.Main };
            var site = Site(new List<SecChannel> { camera });

            site.ArchiveStreamType = StreamTypes.Alternative;
            site.IsAllowingChangeArchiveStreamActive = true;
            site.IsArchiveActive = true;

            Assert.Equal(StreamTypes.Alternative, camera.ArchiveStreamType);
            Assert.True(camera.AllowChangeArchiveStream);
        }

        [Fact]
        public void MixedValues_ReadAsNoCommonValueAndAreNeverWritten()
        {
            var a = new SecChannel { ArchiveEnabled = true, ArchiveMode = ChannelArchiveModes.AlwaysOn, ArcPreMDRecTime = 3, ArchivePlaybackSpeeds = new List<double> { 1, 2 } };
            var b = new SecChannel { ArchiveEnabled = true, ArchiveMode = ChannelArchiveModes.Manual, ArcPreMDRecTime = 4, ArchivePlaybackSpeeds = new List<double> { 1, 4 } };
            var site = Site(new List<SecChannel> { a, b });

            Assert.Equal(0, site.ArcPreMotionDetectorRecTime);
            Assert.Null(site.ArchivePlaybackSpeeds);

            site.ArchiveMode = ChannelArchiveModes.Undefined;
            site.ArchivePlaybackSpeeds = null;
            Assert.Equal(ChannelArchiveModes.AlwaysOn, a.ArchiveMode);
            Assert.Equal(ChannelArchiveModes.Manual, b.ArchiveMode);
            Assert.Equal(new List<double> { 1, 4 }, b.ArchivePlaybackSpeeds);

            // A list set for the site: each camera gets its own copy.
            site.ArchivePlaybackSpeeds = new List<double> { 0.5, 8 };
            a.ArchivePlaybackSpeeds.Add(16);
            Assert.Equal(new List<double> { 0.5, 8 }, b.ArchivePlaybackSpeeds);
        }
    }
}
