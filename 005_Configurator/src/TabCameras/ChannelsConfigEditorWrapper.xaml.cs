/*
 * Code-behind that connects a ChannelsConfigEditor control to the ChannelsConfigEditorVm set as
 * its DataContext. On each non-null DataContext change, it rewires view model events to the
 * control and passes the view model's services to ChannelsConfigEditor.Initialize. It then stops
 * channel testing, selects the initial camera if one is given and signals that loading finished.
 * Archive configuration requests from the control travel back to the current view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.TabCameras.TestConnection;

namespace Configurator.TabCameras
{
    /// <summary>
    /// Логика взаимодействия для ChannelsConfigEditorWrapper.xaml
    /// </summary>
    public partial class ChannelsConfigEditorWrapper
    {
        private ChannelsConfigEditorVm _channelsConfigEditorVm;

        public ChannelsConfigEditorWrapper()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            // Subscribed once for the control's lifetime; the handler uses whichever view model is
            // current and does nothing while none is set.
            ChannelsConfigEditor.ConfigureArchiveExecuted += ChannelsConfigEditorOnConfigureArchiveExecuted;
        }
        
        private void NotifyConfigApplied()
        {
            ChannelsConfigEditor.NotifyConfigApplyed();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared DataContext leaves the current view model and its subscriptions in place.
            if (DataContext == null)
            {
                return;
            }

            // Detaches the stage-change and help handlers from the previous view model before
            // replacing it.
            if (_channelsConfigEditorVm != null)
            {
                _channelsConfigEditorVm.StageChanged -= ChannelsConfigEditor.StopChannelTesting;
                _channelsConfigEditorVm.NeedAddChannelFromHelp -= ChannelsConfigEditor.AddChannelFromHelp;
            }

            // The cast throws InvalidCastException if DataContext holds any other type.
            _channelsConfigEditorVm = (ChannelsConfigEditorVm)DataContext;
            _channelsConfigEditorVm.ConfigApplied += NotifyConfigApplied;
            _channelsConfigEditorVm.NeedAddChannelFromHelp += ChannelsConfigEditor.AddChannelFromHelp;
            _channelsConfigEditorVm.StageChanged += ChannelsConfigEditor.StopChannelTesting;

            ConfiguratorServerInfo configuratorServerInfo = _channelsConfigEditorVm.ConfiguratorServerInfo;
            IDeviceInfoProvider deviceInfoProvider = _channelsConfigEditorVm.DeviceInfoProvider;
            CommonConfig commonConfig = _channelsConfigEditorVm.CommonConfig;
            bool isFakeConnect = _channelsConfigEditorVm.IsFakeConnect;
            DisabledFeaturesInfo disabledFeaturesInfo = _channelsConfigEditorVm.DisabledFeaturesInfo;
            IChannelsTestingStatusStorage channelsTestingStatusStorage =
                _channelsConfigEditorVm.ChannelsTestingStatusStorage;
            IChannelServerProvider channelServerProvider = _channelsConfigEditorVm.ChannelServerProvider;
            var camerasViewModelsFactory = _channelsConfigEditorVm.CamerasViewModelsFactory;
            ChannelsConfigEditor.Initialize(camerasViewModelsFactory, configuratorServerInfo, commonConfig, isFakeConnect, disabledFeaturesInfo, channelsTestingStatusStorage, channelServerProvider, deviceInfoProvider);
            // Stops channel testing right after initialization, using the same handler that runs
            // on StageChanged.
            ChannelsConfigEditor.StopChannelTesting();

            // Guid.Empty means there is no camera to preselect.
            if (_channelsConfigEditorVm.InitialCameraId != Guid.Empty)
            {
                ChannelsConfigEditor.ChangeSelection(_channelsConfigEditorVm.InitialCameraId);
            }

            // Invoked last, after initialization and selection, and skipped when no FinishLoading
            // callback is set.
            _channelsConfigEditorVm.FinishLoading?.Invoke();
        }

        private void ChannelsConfigEditorOnConfigureArchiveExecuted(Guid serverId)
        {
            _channelsConfigEditorVm?.NotifyConfigureArchiveExecuted(serverId);
        }
    }
}
