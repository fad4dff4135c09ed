/*
 * Coordinates the camera settings tab by holding the services and configuration given to
 * Initialize and relaying notifications. StageChanged from the common config editor is forwarded
 * to this class's own subscribers. UI commands are turned into the NeedDetachOldEvents and
 * NeedAddChannelFromHelp events. Initialize must run before Dispose or
 * NotifyConfigureArchiveExecuted, because both use the common config editor it stores; calling it
 * twice subscribes twice.
 */
using System;
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu;
using GUISDK.Helpers;

namespace Configurator.TabCameras
{
    class ChannelsConfigEditorVm : BaseViewModel, IDisposable
    {
        private CommonConfigEditorVm _commonConfigEditorVm;
        public event Action ConfigApplied;

        public IChannelServerProvider ChannelServerProvider { get; private set; }

        public IDeviceInfoProvider DeviceInfoProvider { get; private set; }

        public ICamerasViewModelsFactory CamerasViewModelsFactory { get; private set; }

        public bool IsFakeConnect { get; private set; }

        public DisabledFeaturesInfo DisabledFeaturesInfo { get; private set; }

        public ConfiguratorServerInfo ConfiguratorServerInfo { get; private set; }

        public IChannelsTestingStatusStorage ChannelsTestingStatusStorage { get; private set; }

        public CommonConfig CommonConfig { get; private set; }

        public Action FinishLoading { get; private set; }

        public Guid InitialCameraId { get; private set; }

        public event Action NeedDetachOldEvents, NeedAddChannelFromHelp, StageChanged;

        /// <summary>
        /// An initialization
        /// </summary>
        public void Initialize(IDeviceInfoProvider deviceInfoProvider,
            IDisabledFeaturesInfo disabledFeaturesInfo,
            ConfiguratorServerInfo configuratorServerInfo,
            CommonConfig commonConfig,
            CommonConfigEditorVm commonConfigEditorVm,
            IChannelsTestingStatusStorage channelsTestingStatusStorage,
            bool isFakeConnect,
            Action finishLoading,
            IChannelServerProvider channelServerProvider,
            ICamerasViewModelsFactory camerasViewModelsFactory)
        {
            _commonConfigEditorVm = commonConfigEditorVm;

            DeviceInfoProvider = deviceInfoProvider;
            CamerasViewModelsFactory = camerasViewModelsFactory;
            ChannelServerProvider = channelServerProvider;
            FinishLoading = finishLoading;
            IsFakeConnect = isFakeConnect;
            ChannelsTestingStatusStorage = channelsTestingStatusStorage;
            // The cast requires the concrete class; other implementations of the interface throw
            // here.
            DisabledFeaturesInfo = (DisabledFeaturesInfo)disabledFeaturesInfo;
            ConfiguratorServerInfo = configuratorServerInfo;
            CommonConfig = commonConfig;
            _commonConfigEditorVm.StageChanged += OnStageChanged;
            // Each initialization clears the remembered camera until OnCameraChanged records one.
            InitialCameraId = Guid.Empty;
        }

        public void Dispose()
        {
            // Detaching from the common config editor and clearing every subscriber list of the
            // events this class raises lets both sides be collected; ConfigApplied is not cleared
            // here.
            _commonConfigEditorVm.StageChanged -= OnStageChanged;
            StageChanged = null;
            NeedAddChannelFromHelp = null;
            NeedDetachOldEvents = null;
        }

        public void OnCameraChanged(Guid cameraId)
        {
            InitialCameraId = cameraId;
        }

        public bool IsSmallSize
        {
            get => NotifyPropertyGet(() => IsSmallSize);
            set => NotifyPropertySet(() => IsSmallSize, value);
        }

        internal void DetachOldEvents()
        {
            NeedDetachOldEvents?.Invoke();
        }

        /// <summary>
        /// The command parameter is ignored; the method only raises the event.
        /// </summary>
        public void AddChannelFromHelp(object o)
        {
            NeedAddChannelFromHelp?.Invoke();
        }

        public void NotifyConfigureArchiveExecuted(Guid serverId)
        {
            // Archive configuration is delegated to the common config editor for the given server.
            _commonConfigEditorVm.ConfigureArchive(serverId);
        }

        public void NotifyAboutConfigApplied()
        {
            ConfigApplied?.Invoke();
        }

        private void OnStageChanged()
        {
            StageChanged?.Invoke();
        }
    }
}
