using System;
using Configurator;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TestConnection;
using Gardalor.Config;
using GUISDK;
using Xunit;
using ErrorType = Configurator.Diagnostic.ConnectionStatus.ErrorType;

namespace Backend.Tests.Configurator005cam2
{
    /// <summary>
    /// The camera's connection test: its result becomes the camera's test state in the editor's shared storage, and the
    /// camera's validation (a failed or not yet run test is an error).
    /// </summary>
    public class ConnectionTestStatesTests
    {
        [Fact]
        public void TestResults_BecomeTheCamerasTestStateAndValidation()
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), ArchiveThinningSettings = new ArchiveThinningSettings() };
            var config = new CommonConfig();
            config.ChannelsConfig.SecChannels.Add(channel);
            var storage = new ChannelsTestingStatusStorage(config, new ChannelServerProvider(config, null));
            storage.AddNewChannel(channel.Id);
            var connection = new ChannelConnectionSettings(channel);
            var devices = new DeviceInfoProvider();
            var basic = new BasicCameraSettingsVm(false, connection, new ChannelMotionDetectionSettings(channel), devices, new ChannelBasicSettings(channel));
            var test = new ChannelConnectionTestingVm(new NetworkPortsDescriptionsProvider(), new NetworkPortAvailabilityCheckerFactory(), connection, devices,
                new ChannelTestValidator(), null, storage, null, basic);
            int changes = 0;
            test.ValidationResultChanged += () => changes++;
            Assert.Equal(ValidationStatus.Information, test.TestValidationResult.Status);

            test.ChangeTestResult(ErrorType.Error);
            Assert.Equal(ChannelConnectionTestStatus.Failed, storage.GetChannelTestingStatus(channel.Id));
            Assert.Equal(ValidationStatus.Error, test.TestValidationResult.Status);

            // No result yet: the state stays as it is.
            test.ChangeTestResult(ErrorType.None);
            Assert.Equal(ChannelConnectionTestStatus.Failed, storage.GetChannelTestingStatus(channel.Id));

            test.ChangeTestResult(ErrorType.Warning);
            Assert.Equal(ChannelConnectionTestStatus.Success, storage.GetChannelTestingStatus(channel.Id));
            Assert.Equal(ValidationStatus.Information, test.TestValidationResult.Status);
            Assert.NotEqual(0, changes);

            // Settings changed: the old result no longer holds.
            test.RefreshFieldsFromSecChannel();
            Assert.Equal(ChannelConnectionTestStatus.NotYetRun, storage.GetChannelTestingStatus(channel.Id));
        }
    }
}
