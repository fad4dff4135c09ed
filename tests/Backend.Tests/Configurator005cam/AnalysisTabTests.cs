using System;
using Configurator;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabAnalyze;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005cam
{
    /// <summary>The camera editor's analysis tab: the rows of its built-in analysts.</summary>
    public class AnalysisTabTests
    {
        [Fact]
        public void BuiltInRow_WithoutAPluginDefinition_IsBuilt()
        {
            var channel = new SecChannel { Id = Guid.NewGuid() };
            var basic = new BasicCameraSettingsVm(false, new ChannelConnectionSettings(channel), new ChannelMotionDetectionSettings(channel),
                new DeviceInfoProvider(), new ChannelBasicSettings(channel));

            var row = new FaceDetectorAnalyticItem(new ChannelAnalyticsSettings(channel), null, basic);

            Assert.Null(row.PluginDefinition);
            Assert.True(row.AreSettingsEnabled);
        }
    }
}
