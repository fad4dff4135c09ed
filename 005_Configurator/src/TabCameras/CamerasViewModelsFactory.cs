/*
 * Builds the view models of the camera settings screen. Services that do not change per channel,
 * such as the common config, window presenter, frame decoding and server providers, are injected
 * once. Each Create call adds the channel's settings, its device info provider and usually the
 * shared BasicCameraSettingsVm, which keeps the child editors tied to one set of basic flags.
 * Several view models also receive this factory so they can build further editors themselves.
 * Nothing is cached: each call returns a new instance.
 */
using System;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCamerasForSecObject;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabCameras.TabArchive;
using Configurator.TabCameras.TabConnection;
using Configurator.TabCameras.TabMotionDetection;
using Configurator.TabCameras.TestConnection;
using Configurator.TabPermissions;
using GUISDK.GuiEngine;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.TabCameras
{
    /// <summary>
    /// Фабрика для создания вью-моделей [[UI.Настройка камер+@Configurator]].
    /// </summary>
    internal class CamerasViewModelsFactory : ICamerasViewModelsFactory
    {
        private readonly IChannelsTestingStatusStorage _channelsTestingStatusStorage;
        private readonly IAllDevicesInfo _allDevicesInfo;
        private readonly IServerForChannelResolver _serverForChannelResolver;
        private readonly IAnalystMapProvider _analystMapProvider;
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly IPluginSettings _pluginSettings;
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly IFrameDecodingService _frameDecodingService;
        /// <summary>
        /// Held as the concrete class because the view models built below take that type; the
        /// constructor casts the interface, so another implementation would fail there.
        /// </summary>
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly CommonConfig _commonConfig;
        /// <summary>
        /// Used only when building the channel settings editor.
        /// </summary>
        private readonly bool _isFakeConnect;

        public CamerasViewModelsFactory(CommonConfig commonConfig,
            IChannelsTestingStatusStorage channelsTestingStatusStorage,
            IAllDevicesInfo allDevicesInfo,
            IServerForChannelResolver serverForChannelResolver,
            IAnalystMapProvider analystMapProvider,
            ICommonConfigReader commonConfigReader,
            IPluginSettings pluginSettings,
            IChannelServerProvider channelServerProvider,
            IWindowPresenter windowPresenter,
            bool isFakeConnect,
            IRtChannelsProvider rtChannelsProvider,
            IFrameDecodingService frameDecodingService,
            IDisabledFeaturesInfo disabledFeaturesInfo,
            IUserInteractiveService userInteractiveService,
            ConfiguratorServerInfo configuratorServerInfo,
            IChannelsConfigReader channelsConfigReader)
        {
            _commonConfig = commonConfig;
            _channelsTestingStatusStorage = channelsTestingStatusStorage;
            _allDevicesInfo = allDevicesInfo;
            _serverForChannelResolver = serverForChannelResolver;
            _analystMapProvider = analystMapProvider;
            _commonConfigReader = commonConfigReader;
            _pluginSettings = pluginSettings;
            _channelServerProvider = channelServerProvider;
            _windowPresenter = windowPresenter;
            _isFakeConnect = isFakeConnect;
            _rtChannelsProvider = rtChannelsProvider;
            _frameDecodingService = frameDecodingService;
            _disabledFeaturesInfo = (DisabledFeaturesInfo)disabledFeaturesInfo;
            _userInteractiveService = userInteractiveService;
            _configuratorServerInfo = configuratorServerInfo;
            _channelsConfigReader = channelsConfigReader;
        }

        public GroupsPermissionsToOneChannelEditorVm CreateGroupsPermissionsToOneChannelEditorVm(bool applyChangesImmidiate,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IPermissionsToOneChannelSettings permissionsToOneChannelSettings)
        {
            // Only the per-call flag, the basic settings view model and the permissions settings
            // vary; the remaining arguments are fixed here.
            return new GroupsPermissionsToOneChannelEditorVm(
                Guid.Empty,
                _disabledFeaturesInfo,
                permissionsToOneChannelSettings,
                applyChangesImmidiate,
                string.Empty,
                basicCameraSettingsVm);
        }

        public ChannelConnectionTestingVm CreateChannelConnectionTestingVm(IChannelSettings channelSettings,
            ChannelTestValidator testingValidator,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IDeviceInfoProvider deviceInfoProvider)
        {
            // The port description provider and port checker factory are created fresh for each
            // testing view model rather than shared.
            return new ChannelConnectionTestingVm(
                new NetworkPortsDescriptionsProvider(),
                new NetworkPortAvailabilityCheckerFactory(),
                channelSettings.ChannelConnectionSettings,
                deviceInfoProvider,
                testingValidator,
                _channelsConfigReader,
                _channelsTestingStatusStorage,
                _windowPresenter,
                basicCameraSettingsVm);
        }

        public MotionDetectionSettingsVm CreateMotionDetectionSettingsVm(IChannelSettings channelSettings,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IDeviceInfoProvider deviceInfoProvider)
        {
            // Only the channel's motion-detection part of the settings is passed, together with
            // frame decoding for preview and the shared basic settings.
            return new MotionDetectionSettingsVm(
                deviceInfoProvider,
                channelSettings.ChannelMotionDetectionSettings,
                _channelsConfigReader,
                _windowPresenter,
                basicCameraSettingsVm,
                _frameDecodingService);
        }

        public ArchiveSettingsEditorVm CreateArchiveSettingsEditorVm(IChannelSettings channelSettings,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IDeviceInfoProvider deviceInfoProvider)
        {
            // Receives only the archive part of the channel settings; the server provider and user
            // interaction service are shared with the other editors.
            return new ArchiveSettingsEditorVm(
                channelSettings.ChannelArchiveSettings,
                deviceInfoProvider,
                _disabledFeaturesInfo,
                basicCameraSettingsVm,
                _windowPresenter,
                _userInteractiveService,
                _channelServerProvider);
        }


        public ConnectionSettingsVm CreateConnectionSettingsVm(IChannelSettings channelSettings,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IDeviceInfoProvider deviceInfoProvider)
        {
            // Both the provider and the connection settings are cast to concrete classes, so
            // callers must pass those implementations or the cast throws. The factory itself is
            // passed on for nested editors.
            return new ConnectionSettingsVm((DeviceInfoProvider)deviceInfoProvider,
                (ChannelConnectionSettings)channelSettings.ChannelConnectionSettings,
                channelSettings.ChannelToServersBinding,
                basicCameraSettingsVm,
                this);
        }

        public ChannelAnalyzeSettingsVm CreateChannelAnalyzeSettingsVm(IChannelSettings channelSettings,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IDeviceInfoProvider deviceInfoProvider)
        {
            // Analytics needs the widest set of services: live channels, frame decoding, plugin
            // settings, analyst map and common config reader. It also gets the server info used by
            // the channel settings editor.
            return new ChannelAnalyzeSettingsVm(
                channelSettings.ChannelAnalyticsSettings,
                deviceInfoProvider,
                _channelsConfigReader,
                _rtChannelsProvider,
                _frameDecodingService,
                _pluginSettings,
                _channelServerProvider,
                _analystMapProvider,
                _commonConfigReader,
                _windowPresenter,
                basicCameraSettingsVm,
                _configuratorServerInfo);
        }

        public ObjectInfoVm CreateObjectInfoVm(SecObject secObj, IDeviceInfoProvider channelDeviceInfoProvider, IAccessRightProvider accessProvider)
        {
            // The object view model gets the factory so it can create the editors of the channels
            // and groups it holds; the device info provider must be the concrete class.
            return new ObjectInfoVm(
                _commonConfig,
                secObj,
                (DeviceInfoProvider)channelDeviceInfoProvider,
                _analystMapProvider,
                accessProvider,
                _windowPresenter,
                this);
        }

        public ChannelsGroupEditorVm CreateChannelsGroupEditorVm(SecObject secObj, IAccessRightProvider accessProvider, IDeviceInfoProvider deviceInfoProvider, string title)
        {
            // Shares the testing status storage with the connection testing view models, so
            // channels in a group see the same test results.
            return new ChannelsGroupEditorVm(
                _commonConfig,
                secObj,
                accessProvider,
                deviceInfoProvider,
                title,
                _channelsTestingStatusStorage,
                this,
                _channelServerProvider);
        }


        public ChannelSettingsEditorVm CreateChannelSettingsEditorVm(BasicCameraSettingsVm basicCameraSettingsVm,
            IChannelSettings channelSettings,
            IPermissionsToOneChannelSettings permissionsToOneChannelSettings,
            IDeviceInfoProvider deviceInfoProvider,
            string channelsCountInfoText = null)
        {
            // The top-level editor of one channel receives the factory and the shared basic
            // settings so it can create the tab view models above. The optional count text stays
            // null unless a caller supplies it.
            return new ChannelSettingsEditorVm(_commonConfig,
                _configuratorServerInfo,
                _isFakeConnect,
                basicCameraSettingsVm,
                channelSettings,
                this,
                permissionsToOneChannelSettings,
                deviceInfoProvider,
                _disabledFeaturesInfo,
                channelsCountInfoText);
        }

        public WasherSettingsVm CreateWasherSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            // Washer, I/O, PTZ and sound editors all cast CameraFeaturesSettings from the
            // connection settings to the concrete class, so a different implementation causes an
            // invalid cast.
            return new WasherSettingsVm(
                deviceInfoProvider,
                (CameraFeaturesSettings)channelConnectionSettings.CameraFeaturesSettings,
                _windowPresenter,
                basicCameraSettingsVm);
        }

        public IoSettingsVm CreateIoSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            // I/O settings also need the connection settings as the concrete class and the live
            // channels provider.
            return new IoSettingsVm(deviceInfoProvider,
                (CameraFeaturesSettings)channelConnectionSettings.CameraFeaturesSettings,
                _rtChannelsProvider,
                _windowPresenter,
                (ChannelConnectionSettings)channelConnectionSettings,
                basicCameraSettingsVm);
        }

        public PtzSettingsVm CreatePtzSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            return new PtzSettingsVm(deviceInfoProvider,
                (CameraFeaturesSettings)channelConnectionSettings.CameraFeaturesSettings,
                _frameDecodingService,
                basicCameraSettingsVm,
                _windowPresenter);
        }

        public SoundSettingsVm CreateSoundSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            // Sound is the only editor that gets the server-for-channel resolver, and it also
            // receives the connection settings interface unchanged.
            return new SoundSettingsVm(deviceInfoProvider,
                (CameraFeaturesSettings)channelConnectionSettings.CameraFeaturesSettings,
                _frameDecodingService,
                _serverForChannelResolver,
                _rtChannelsProvider,
                channelConnectionSettings,
                basicCameraSettingsVm);
        }

        public MainChannelSettingsVm CreateMainChannelSettingsVm(IChannelToServersBinding channelToServersBinding,
            IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            // The main channel editor gets its own new port checker factory and description
            // provider, plus the list of all devices and the channel-to-server binding.
            return new MainChannelSettingsVm(
                deviceInfoProvider,
                (ChannelConnectionSettings)channelConnectionSettings,
                new NetworkPortAvailabilityCheckerFactory(),
                new NetworkPortsDescriptionsProvider(),
                channelToServersBinding,
                _allDevicesInfo,
                _channelServerProvider,
                _windowPresenter,
                basicCameraSettingsVm,
                _userInteractiveService);
        }
    }
}
