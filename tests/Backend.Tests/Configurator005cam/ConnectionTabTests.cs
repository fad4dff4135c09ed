using System;
using System.Linq;
using Configurator;
using Configurator.Common;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabConnection;
using Configurator.TabCameras.TabConnection.PtzTours;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;
using GUISDK;
using Xunit;
using OneChannelSettings = Configurator.TabCameras.CommonConfigLogic.ChannelSettings;

namespace Backend.Tests.Configurator005cam
{
    /// <summary>
    /// The camera editor's connection tab, over one channel of the config as the editor builds it: the stream
    /// settings' check of the alternative stream, and the PTZ tours that the tab's tour editor keeps on the channel.
    /// </summary>
    public class ConnectionTabTests : IDisposable
    {
        private readonly Guid _withAltStream = Guid.NewGuid();
        private readonly Guid _withoutAltStream = Guid.NewGuid();
        private readonly MediaStream_RegInfo _soundStream;

        public ConnectionTabTests()
        {
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo
            {
                DeviceTypeGuid = _withAltStream, DevTypeBrandName = "ACME", DevTypeModelName = "Cam 2",
                Capabilities = DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsAlternativeVideoStream
            });
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo
            {
                DeviceTypeGuid = _withoutAltStream, DevTypeBrandName = "ACME", DevTypeModelName = "Cam 1",
                Capabilities = DevType_Capabilities.SupportsCameras
            });
            _soundStream = new MediaStream_RegInfo
            {
                DeviceTypeGuid = _withAltStream, StreamFormat = VideoStreamFormats.H264, ConnectionType = NetworkConnectionTypes.RTPoverTCP,
                Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = ChannelStreamTypes.MainVideo | ChannelStreamTypes.MainSound }
            };
            PluginManager.Instance.RegisterMediaStreamInfo(_soundStream);
        }

        public void Dispose()
        {
            PluginManager.Instance.DeviceTypes.Remove(_withAltStream);
            PluginManager.Instance.DeviceTypes.Remove(_withoutAltStream);
            PluginManager.Instance.MediaStreams.Remove(_soundStream);
        }

        private static StreamSettingsValidationVm StreamValidation(SecChannel channel)
        {
            var config = new CommonConfig();
            config.ChannelsConfig.SecChannels.Add(channel);
            var settings = new OneChannelSettings(channel, config);
            var devices = new DeviceInfoProvider();
            var basic = new BasicCameraSettingsVm(false, settings.ChannelConnectionSettings, settings.ChannelMotionDetectionSettings,
                devices, new ChannelBasicSettings(channel));
            return new StreamSettingsValidationVm(devices, settings.ChannelConnectionSettings, basic);
        }

        [Fact]
        public void AltStream_TurningItOffWarnsOnlyWhereTheDeviceHasOne()
        {
            var vm = StreamValidation(new SecChannel { Id = Guid.NewGuid(), DevTypeId = _withAltStream, UseAlternativeStream = true });

            vm.UpdateAltStreamSettingsValidator(false);
            Assert.Equal(ValidationStatus.Warning, vm.AltStreamValidationResult.Status);

            vm.UpdateAltStreamSettingsValidator(true);
            Assert.NotEqual(ValidationStatus.Warning, vm.AltStreamValidationResult.Status);

            var single = StreamValidation(new SecChannel { Id = Guid.NewGuid(), DevTypeId = _withoutAltStream });
            single.UpdateAltStreamSettingsValidator(false);
            Assert.NotEqual(ValidationStatus.Warning, single.AltStreamValidationResult?.Status ?? ValidationStatus.None);
        }

        private static SoundSettingsVm Sound(SecChannel channel)
        {
            var settings = new OneChannelSettings(channel, new CommonConfig());
            var devices = new DeviceInfoProvider();
            var basic = new BasicCameraSettingsVm(false, settings.ChannelConnectionSettings, settings.ChannelMotionDetectionSettings,
                devices, new ChannelBasicSettings(channel));
            var connection = (ChannelConnectionSettings)settings.ChannelConnectionSettings;
            return new SoundSettingsVm(devices, connection.CameraFeaturesSettings, null, null, null, connection, basic);
        }

        [Fact]
        public void Sound_IsKeptOnlyWhereTheDeviceSendsIt()
        {
            var withSound = new SecChannel { Id = Guid.NewGuid(), DevTypeId = _withAltStream, IsSoundOn = true };
            var vm = Sound(withSound);
            Assert.True(vm.IsSoundEnabled);
            Assert.True(vm.IsSoundActive);
            vm.IsSoundActive = false;
            Assert.False(withSound.IsSoundOn);

            var withoutSound = new SecChannel { Id = Guid.NewGuid(), DevTypeId = _withoutAltStream, IsSoundOn = true };
            Assert.False(Sound(withoutSound).IsSoundEnabled);
            Assert.False(withoutSound.IsSoundOn);
        }

        [Fact]
        public void MainChannel_AnAddressAndALoginAreAskedFor()
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), DevTypeId = _withAltStream };
            var settings = new OneChannelSettings(channel, new CommonConfig());
            var basic = new BasicCameraSettingsVm(false, settings.ChannelConnectionSettings, settings.ChannelMotionDetectionSettings,
                new DeviceInfoProvider(), new ChannelBasicSettings(channel));
            var vm = new MainChannelSettingsValidationVm((ChannelConnectionSettings)settings.ChannelConnectionSettings, basic);

            vm.UpdateIpValidation();
            vm.UpdateLoginValidation();
            Assert.Equal(ValidationStatus.Error, vm.IpValidationResult.Status);
            Assert.Equal(ValidationStatus.Warning, vm.LoginValidationResult.Status);

            channel.Ip = "127.0.0.1";
            channel.Login = "admin";
            vm.UpdateIpValidation();
            vm.UpdateLoginValidation();
            Assert.Equal(ValidationStatus.Ok, vm.IpValidationResult.Status);
            Assert.Equal(ValidationStatus.Information, vm.LoginValidationResult.Status);
        }

        [Fact]
        public void PtzTours_TheEditorsToursAreKeptOnTheChannel()
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), IsPTZ = true };
            var provider = new PtzToursProvider(new ChannelConnectionSettings(channel).CameraFeaturesSettings);
            var presets = new PtzPresetsListEditorVm(new[] { new PtzPresetVm(1, 5000), new PtzPresetVm(3, 2000) });

            provider.SaveTours(new[] { new PtzTourVm("Gate", presets, true, ResumeTourFromPosition.FromPrevious, 45) });

            var stored = channel.PTZTours.Single();
            Assert.Equal("Gate", stored.Name);
            Assert.Equal(PtzTourContinueType.FromCurrent, stored.ContinueType);
            Assert.Equal(45, stored.ContinueAfterTime);
            Assert.Equal(new[] { 1, 3 }, stored.States.Select(s => s.PresetNum));

            var loaded = provider.LoadTours().Single();
            Assert.Equal(ResumeTourFromPosition.FromPrevious, loaded.ResumeTourFromPosition);
            Assert.Equal(new[] { 5000, 2000 }, loaded.PresetsListEditorVm.Presets.Select(p => p.PresetStayingIntervalMs));
        }
    }
}
