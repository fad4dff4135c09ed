/*
 * Built-in face detection entry with no plugin definition that mirrors its activation into
 * ChannelAnalyticsSettings.IsFaceDetectorActive and raises TreeSettingsChanged on every change.
 * The constructor restores the saved flag, computes enablement from the motion detector states,
 * and deactivates the item when it is disabled.
 */
using System;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class FaceDetectorAnalyticItem : AnalyticItem
    {
        private readonly IWindowPresenter _windowPresenter;
        public event Action TreeSettingsChanged;

        public FaceDetectorAnalyticItem(IChannelAnalyticsSettings channelAnalyticsSettings, IWindowPresenter windowPresenter, BasicCameraSettingsVm basicCameraSettingsVm)
            : base(null, channelAnalyticsSettings, basicCameraSettingsVm, false, false)
        {
            _windowPresenter = windowPresenter;
            // Restores the saved flag. Because this goes through SetActive, a true value also sets
            // IsSettingsWasOpen.
            SetActive(ChannelAnalyticsSettings.IsFaceDetectorActive);
            // Overrides the enablement chosen by the base constructor: the camera motion detector
            // must be on and the device motion detector must not be. IsVisible stays as the base
            // constructor set it.
            IsEnabled = basicCameraSettingsVm.MotionDetectorIsActive == true && ChannelAnalyticsSettings.IsDeviceMotionDetectorActive != true;
            // Set after the base constructor has run, so SetActivity did not apply its motion
            // detector rule to this item.
            IsInternalMotionDetectorRequired = true;
            Name = Strings.Configurator.ChannelTab.FaceDetector;
            if (IsEnabled == false)
            {
                SetActive(false);
            }
            PluginId = "57EA4B56-559B-4AB7-B8A7-80EB116BF56D";
            AreSettingsEnabled = true;
            // The settings editor can open only while the item is active.
            OpenSettingsCommand = new RelayCommand(EditFaceDetectorSettings, o => IsActive);
            ClearSettingsCommand = new RelayCommand(ClearSettings);
            HelpText = Strings.Configurator.ChannelTab.MotionDetectorMustBeActive;
        }

        private void ClearSettings(object o)
        {
            // Returns without changes if the user declines. Clearing resets only the mode and
            // leaves the active flag untouched.
            if (Gardalor.GUI.GUIcommon.ConfirmDlg(Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText) == false) return;
            ChannelAnalyticsSettings.FaceDetectorMode = FdModes.No;
            GUIcommon.ShowInfo(Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
        }

        private void EditFaceDetectorSettings(object o)
        {
            var vm = new FaceDetectorSettingsEditorVm(Strings.Configurator.ChannelTab.FaceDetectorSettings, ChannelAnalyticsSettings);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.Ok, false);
            _windowPresenter.ShowOkCancel(vm, options);
        }

        protected override void OnActivated()
        {
            ChannelAnalyticsSettings.IsFaceDetectorActive = true;
            TreeSettingsChanged?.Invoke();
        }

        protected override void OnDeactivated()
        {
            ChannelAnalyticsSettings.IsFaceDetectorActive = false;
            TreeSettingsChanged?.Invoke();
        }
    }
}
