using System;
using Backend.Tests.MainServer041;
using Configurator.TabCameras.TabAnalyze;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Analysts14
{
    /// <summary>
    /// The TensorFlow analysts (hard hats of 028 with 034's events, the queue counter of 042) loaded by the main server's
    /// plug-in host and run on channels of the stand-in camera, where their neural-network module is not installed.
    /// </summary>
    public class NeuralNetworkHostTests
    {
        private static readonly Guid HardHatAnalyst = new Guid("AC4507D5-3F91-43B2-BD43-7832E7A984AD");
        private static readonly Guid QueueAnalyst = new Guid("35FC4843-AE5F-4954-8C38-B899224ED576");

        [Fact]
        public void Without_their_module_the_analysts_on_channels_tell_the_archive_of_events_so()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "HardHatDetection.Common.dll", "034_part.dll", "028_Server.dll", "QueueCounter.Common.dll", "042_part.dll",
                             "TensorFlowSharp.dll", "062_part.dll", "047_Bricks.dll" })
                    folder.AddPlugin(file);
                var hats = folder.AddChannel(string.Empty, HardHatAnalyst);
                hats.AnalystsSettings[HardHatAnalyst] = SerializationHelper.Serialize(HardHatDetection.Common.ChannelSpecificSettings.GetDefaultSettings());
                var queue = folder.AddChannel(string.Empty, QueueAnalyst);
                queue.AnalystsSettings[QueueAnalyst] = SerializationHelper.Serialize(QueueCounter.Common.ChannelSpecificSettings.GetDefaultSettings());
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "HardHatDetectionAnalyst" }, server.Server.Analysts(hats.Id));
                    Assert.Equal(new[] { "QueueCounterAnalyst" }, server.Server.Analysts(queue.Id));
                    Assert.True(HostRun.WaitForEvent(server, hats.Id, "ModuleNotInstalled"));
                    Assert.True(HostRun.WaitForEvent(server, queue.Id, "ModuleNotInstalledEvent"));
                }
            }
        }

        [Fact]
        public void The_hard_hat_settings_ask_the_server_whether_its_module_is_installed()
        {
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "HardHatDetection.Common.dll", "034_part.dll", "028_Server.dll", "TensorFlowSharp.dll", "062_part.dll", "047_Bricks.dll" })
                    folder.AddPlugin(file);
                using (var server = new LicensedServer(folder))
                {
                    var auth = new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password));
                    Assert.Equal(false, new SettingsHost(server.ServerUrl, auth, HardHatAnalyst, null, null).GetAdditionalInfoFromServer());
                    Assert.ThrowsAny<Exception>(() => new SettingsHost(server.ServerUrl, auth, Guid.NewGuid(), null, null).GetAdditionalInfoFromServer());
                }
            }
        }
    }
}
