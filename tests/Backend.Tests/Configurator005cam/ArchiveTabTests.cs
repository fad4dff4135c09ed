using System;
using Configurator;
using Configurator.Common;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabArchive;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using GUISDK;
using Xunit;
using OneChannelSettings = Configurator.TabCameras.CommonConfigLogic.ChannelSettings;

namespace Backend.Tests.Configurator005cam
{
    /// <summary>
    /// The camera editor's archive tab: its validation view model, over one channel of the config as the editor
    /// builds it, warns when the archive waits for motion that the channel does not detect, and when the channel
    /// has no server whose archive settings it could use.
    /// </summary>
    public class ArchiveTabTests
    {
        private static ArchiveSettingsEditorValidationVm Validate(SecChannel channel, bool bound)
        {
            var config = new CommonConfig();
            var server = new SecServer { Id = Guid.NewGuid(), Name = "A", Ip = "127.0.0.1" };
            config.Servers.Add(server);
            config.ChannelsConfig.SecChannels.Add(channel);
            config.ChannelsBindings[channel.Id] = new ChannelBindings();
            if (bound)
                config.BindChannelToServer(channel.Id, server.Id);
            var settings = new OneChannelSettings(channel, config);
            var basic = new BasicCameraSettingsVm(false, settings.ChannelConnectionSettings, settings.ChannelMotionDetectionSettings,
                new DeviceInfoProvider(), new ChannelBasicSettings(channel));
            return new ArchiveSettingsEditorValidationVm(settings.ChannelArchiveSettings, basic, new ChannelServerProvider(config, null));
        }

        private static WeekIntervals Week(SelectedStatus status)
        {
            var week = new WeekIntervals();
            week.GetDay(0).AddInterval(DayIntervals.StandartDay, DayIntervals.StandartDay.AddHours(12), SelectedStatus.Active);
            week.GetDay(0).AddInterval(DayIntervals.StandartDay.AddHours(12), DayIntervals.StandartDay.AddHours(24), status);
            return week;
        }

        [Fact]
        public void ArchiveTab_RecordingOnMotionWithoutTheDetectorIsFlagged()
        {
            var vm = Validate(new SecChannel { Id = Guid.NewGuid(), ArchiveMode = ChannelArchiveModes.MdOn }, true);

            Assert.Equal(ValidationStatus.Attention, vm.ArchiveModeValidationResult.Status);
            Assert.Equal(ValidationStatus.Information, vm.ServerArchiveSettingsAvailabilityValidationResult.Status);
        }

        [Theory]
        [InlineData(ChannelArchiveModes.AlwaysOn, false, SelectedStatus.Active, ValidationStatus.Ok)]
        [InlineData(ChannelArchiveModes.Manual, false, SelectedStatus.Event, ValidationStatus.Ok)]
        [InlineData(ChannelArchiveModes.MdOn, true, SelectedStatus.Active, ValidationStatus.Ok)]
        [InlineData(ChannelArchiveModes.Schedule, false, SelectedStatus.Event, ValidationStatus.Attention)]
        [InlineData(ChannelArchiveModes.Schedule, false, SelectedStatus.ActiveOnlyMaxResolution, ValidationStatus.Ok)]
        public void ArchiveMode_OnlyAWaitForMotionThatIsNotDetectedIsFlagged(ChannelArchiveModes mode, bool detector, SelectedStatus slot, ValidationStatus expected)
        {
            var channel = new SecChannel
            {
                Id = Guid.NewGuid(), ArchiveMode = mode, IsMotionDetectorEnabled = detector, ArchiveSheduleWeekIntervals = Week(slot)
            };

            Assert.Equal(expected, Validate(channel, true).ArchiveModeValidationResult.Status);
        }

        [Theory]
        [InlineData(DeviceStorageType.SD, true)]
        [InlineData(DeviceStorageType.DVR, false)]
        [InlineData(DeviceStorageType.SD | DeviceStorageType.DVR, false)]
        public void DeviceArchive_TheDevicesStorageIsTakenFromItsType(DeviceStorageType storage, bool isSd)
        {
            var camera = Guid.NewGuid();
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo
            {
                DeviceTypeGuid = camera, DevTypeBrandName = "ACME", DevTypeModelName = "Cam SD", StorageType = storage,
                Capabilities = DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsArchive
            });
            try
            {
                var channel = new SecChannel { Id = Guid.NewGuid(), DevTypeId = camera };
                var settings = new OneChannelSettings(channel, new CommonConfig());
                var devices = new DeviceInfoProvider();
                var basic = new BasicCameraSettingsVm(false, settings.ChannelConnectionSettings, settings.ChannelMotionDetectionSettings,
                    devices, new ChannelBasicSettings(channel));

                var vm = new SdArchiveSyncParamsVm(devices, settings.ChannelArchiveSettings, basic, null);

                Assert.True(vm.SupportDeviceArchive);
                Assert.Equal(isSd, vm.IsStorageTypeSd);
                Assert.Equal(storage, settings.ChannelArchiveSettings.DeviceArchiveSettings.DeviceStorageType);
            }
            finally
            {
                PluginManager.Instance.DeviceTypes.Remove(camera);
            }
        }

        [Fact]
        public void ServerArchiveSettings_AChannelWithoutAServerIsWarned()
        {
            var vm = Validate(new SecChannel { Id = Guid.NewGuid(), ArchiveMode = ChannelArchiveModes.AlwaysOn }, false);

            Assert.Equal(ValidationStatus.Warning, vm.ServerArchiveSettingsAvailabilityValidationResult.Status);
        }
    }
}
