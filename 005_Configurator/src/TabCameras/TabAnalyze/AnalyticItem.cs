/*
 * Keeps the display and activation state of one analytics entry on the camera analyze tab, as a
 * bindable view model whose properties raise change notifications through the base class. At
 * construction, SetActivity picks one of four visibility, enablement and activation states. It
 * bases the choice on the camera settings, the plugin type and the channel's analytics settings.
 * Each change to IsActive calls the OnActivated or OnDeactivated hook, which subclasses override
 * to write their flags into the shared channel settings.
 */
using System;
using System.Windows.Input;
using Gardalor.GUI;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class AnalyticItem : BaseViewModel
    {
        /// <summary>
        /// Camera-level flags read by SetActivity: Persee mode, the special recorder licence and
        /// the camera's motion detector state.
        /// </summary>
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        /// <summary>
        /// True only while SetActive runs, so the IsActive setter can tell a programmatic change
        /// from one made through a binding.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// Shared per-channel analytics settings that subclasses update from their activation
        /// hooks.
        /// </summary>
        protected readonly IChannelAnalyticsSettings ChannelAnalyticsSettings;

        public ICommand ClearSettingsCommand
        {
            get { return NotifyPropertyGet(() => ClearSettingsCommand); }
            set { NotifyPropertySet(() => ClearSettingsCommand, value); }
        }

        public ICommand OpenSettingsCommand
        {
            get { return NotifyPropertyGet(() => OpenSettingsCommand); }
            set { NotifyPropertySet(() => OpenSettingsCommand, value); }
        }

        public bool IsSettingsWasOpen
        {
            get { return NotifyPropertyGet(() => IsSettingsWasOpen); }
            set { NotifyPropertySet(() => IsSettingsWasOpen, value); }
        }

        public bool AreSettingsEnabled
        {
            get { return NotifyPropertyGet(() => AreSettingsEnabled); }
            set { NotifyPropertySet(() => AreSettingsEnabled, value); }
        }

        public bool IsSoundRequired
        {
            get { return NotifyPropertyGet(() => IsSoundRequired); }
            set { NotifyPropertySet(() => IsSoundRequired, value); }
        }

        public bool IsActive
        {
            get { return NotifyPropertyGet(() => IsActive); }
            set
            {
                NotifyPropertySet(() => IsActive, value);

                // The hook runs on every set, whether or not the value changed.
                if (value)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }

                // Only activations made through SetActive mark the settings as opened:
                // SetActive(true) sets IsSettingsWasOpen, but a direct IsActive = true from the
                // view leaves it unchanged.
                if (_isInit && value)
                {
                    IsSettingsWasOpen = true;
                }
            }
        }

        public void SetActive(bool isActive)
        {
            _isInit = true;
            IsActive = isActive;
            _isInit = false;
        }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set { NotifyPropertySet(() => Name, value); }
        }

        public bool IsSettingsRequired
        {
            get { return NotifyPropertyGet(() => IsSettingsRequired); }
            set { NotifyPropertySet(() => IsSettingsRequired, value); }
        }

        public string HelpText
        {
            get { return NotifyPropertyGet(() => HelpText); }
            set { NotifyPropertySet(() => HelpText, value); }
        }

        public bool IsEnabled
        {
            get { return NotifyPropertyGet(() => IsEnabled); }
            set { NotifyPropertySet(() => IsEnabled, value); }
        }

        public string PluginId
        {
            get { return NotifyPropertyGet(() => PluginId); }
            set { NotifyPropertySet(() => PluginId, value); }
        }

        public bool IsVisible
        {
            get { return NotifyPropertyGet(() => IsVisible); }
            set { NotifyPropertySet(() => IsVisible, value); }
        }

        public bool IsPerspectiveRequired
        {
            get { return NotifyPropertyGet(() => IsPerspectiveRequired); }
            set { NotifyPropertySet(() => IsPerspectiveRequired, value); }
        }

        public bool IsInternalMotionDetectorRequired
        {
            get { return NotifyPropertyGet(() => IsInternalMotionDetectorRequired); }
            set { NotifyPropertySet(() => IsInternalMotionDetectorRequired, value); }
        }

        public PluginDefinition PluginDefinition { get; }

        /// <summary>
        /// pluginDefinition may be null for built-in items. The constructor and SetActivity allow
        /// for a null here.
        /// </summary>
        public AnalyticItem(PluginDefinition pluginDefinition, IChannelAnalyticsSettings channelAnalyticsSettings, BasicCameraSettingsVm basicCameraSettingsVm, bool isPerspectiveRequired, bool isInternalMotionDetectorRequired)
        {
            PluginDefinition = pluginDefinition;
            ChannelAnalyticsSettings = channelAnalyticsSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
            IsPerspectiveRequired = isPerspectiveRequired;
            IsInternalMotionDetectorRequired = isInternalMotionDetectorRequired;
            // A null definition gives false, so built-in items start with settings editing off
            // until their own constructor sets it.
            AreSettingsEnabled = PluginDefinition?.ShowProperties == true;
            // Runs inside the base constructor, so a subclass's OnActivated or OnDeactivated
            // override runs before the subclass constructor body, while its event handlers are
            // still unattached.
            SetActivity();
        }

        /// <summary>
        /// The first matching rule wins, checked in this order: Persee mode, the special recorder
        /// licence, the fixed plugin GUID, the motion detector requirement and the perspective
        /// requirement. An item that passes all of them is visible and enabled.
        /// </summary>
        private void SetActivity()
        {
            if (_basicCameraSettingsVm.IsPersee)
            {
                // Under Persee, only the plugin with this GUID stays shown and active, but locked.
                // Every other item is hidden and deactivated.
                if (PluginDefinition?.PluginType != null && PluginDefinition.PluginType.GUID == Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B"))
                {
                    SetVisibleAndActiveButDisabled();
                    return;
                }

                SetFullDisabled();
                return;
            }

            if (_basicCameraSettingsVm.IsSpecialRecorderLicenseActive)
            {
                SetFullDisabled();
                return;
            }

            // Outside Persee, the same plugin is hidden and deactivated.
            if (PluginDefinition?.PluginType != null && PluginDefinition.PluginType.GUID == Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B"))
            {
                SetFullDisabled();
                return;
            }

            if (IsInternalMotionDetectorRequired)
            {
                // Both the device motion detector and the camera's motion detector must report
                // true. Anything else on either one leaves the item shown, disabled and inactive.
                if (ChannelAnalyticsSettings.IsDeviceMotionDetectorActive != true || _basicCameraSettingsVm.MotionDetectorIsActive != true)
                {
                    SetVisibleButDisabled();
                    return;
                }
            }
            if (IsPerspectiveRequired && ChannelAnalyticsSettings.IsPerspectiveActive == false)
            {
                SetVisibleButDisabled();
                return;
            }
            SetVisibleAndEnabled();
        }

        private void SetVisibleAndEnabled()
        {
            IsEnabled = true;
            IsVisible = true;
        }

        private void SetFullDisabled()
        {
            IsEnabled = false;
            SetActive(false);
            IsVisible = false;
        }

        private void SetVisibleButDisabled()
        {
            IsEnabled = false;
            SetActive(false);
            IsVisible = true;
        }

        /// <summary>
        /// Called only for the Persee plugin, which is shown and switched on but cannot be toggled.
        /// </summary>
        private void SetVisibleAndActiveButDisabled()
        {
            IsEnabled = false;
            SetActive(true);
            IsVisible = true;
        }

        /// <summary>
        /// Empty by default. Subclasses override these hooks to mirror IsActive into the channel
        /// settings.
        /// </summary>
        protected virtual void OnDeactivated()
        {
            
        }

        protected virtual void OnActivated()
        {
            
        }
    }
}
