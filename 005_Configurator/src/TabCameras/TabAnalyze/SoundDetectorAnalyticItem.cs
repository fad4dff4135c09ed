/*
 * Presents the sound detector as an entry in a channel's analytics list and keeps its on/off state
 * in the channel's analytics settings. The entry is enabled only when the channel's sound is on.
 * Its commands open a settings editor for the detector parameters, or reset them to defaults after
 * confirmation. Activation and deactivation write IsSoundDetectorActive back.
 */
using System.Windows;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class SoundDetectorAnalyticItem : AnalyticItem
    {
        private readonly IDevInfoProviderSettings _deviceInfoProvider;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IWindowPresenter _windowPresenter;

        public SoundDetectorAnalyticItem(IChannelAnalyticsSettings channelAnalyticsSettings,
            IDevInfoProviderSettings deviceInfoProvider, IRtChannelsProvider rtChannelsProvider,
            IFrameDecodingService frameDecodingService, IWindowPresenter windowPresenter, BasicCameraSettingsVm basicCameraSettingsVm)
            : base(null, channelAnalyticsSettings, basicCameraSettingsVm, false, false)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _rtChannelsProvider = rtChannelsProvider;
            _frameDecodingService = frameDecodingService;
            _windowPresenter = windowPresenter;
            // The stored active state is restored first, then forced off below when the channel's
            // sound is not exactly true.
            SetActive(ChannelAnalyticsSettings.IsSoundDetectorActive);
            IsEnabled = ChannelAnalyticsSettings.IsSoundActive == true;
            Name = Strings.Configurator.ChannelTab.SoundDetector;
            if (!IsEnabled) 
                SetActive(false);
            

            PluginId = "07EA4B56-559B-4AB7-B8A7-80EB116BF56D";
            IsSoundRequired = true;
            AreSettingsEnabled = true;

            // Settings can be opened only while the entry is active. Clearing has no such
            // condition.
            OpenSettingsCommand = new RelayCommand(OpenSettings, o => IsActive);
            ClearSettingsCommand = new RelayCommand(ClearSettings);
            HelpText = Strings.Configurator.ChannelTab.SoundMustBeActive;
        }

        private void ClearSettings(object o)
        {
            if (!GUIcommon.ConfirmDlg(Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText))
                return;

            // Clearing replaces the stored parameters with a new default instance rather than
            // resetting fields of the old one.
            ChannelAnalyticsSettings.SoundDetectorSettings = new Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters();
            GUIcommon.ShowInfo(Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
        }

        private void OpenSettings(object o)
        {
            Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters setts = null;
            if (ChannelAnalyticsSettings.SoundDetectorSettings != null)
                setts = ChannelAnalyticsSettings.SoundDetectorSettings;
            // A channel without stored settings gets the defaults, which the editor then edits in place.
            if (setts == null)
                ChannelAnalyticsSettings.SoundDetectorSettings = setts = new Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters();

            var vm = new SoundDetectorSettigsEditorVm(Strings.Configurator.ChannelTab.SoundDetectorSettings,
                ChannelAnalyticsSettings, _rtChannelsProvider, _frameDecodingService, _deviceInfoProvider, setts);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.Custom, false);
            _windowPresenter.ShowOkCancel(vm, options);
        }

        protected override void OnDeactivated()
        {
            ChannelAnalyticsSettings.IsSoundDetectorActive = false;
        }

        protected override void OnActivated()
        {
            ChannelAnalyticsSettings.IsSoundDetectorActive = true;
        }
    }
}
