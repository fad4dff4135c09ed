/*
 * View model for a camera channel's basic options: device kind flags, alternative stream, motion
 * detector and whether a device model is chosen. Values are read once from the injected basic,
 * connection and motion-detection settings. Each setter ignores unchanged values and coerces the
 * new one against the others. It writes the result back into the basic settings and raises
 * BasicCameraSettingsChanged so dependent editors can refresh. Turning the motion detector on or
 * off also adjusts the channel's motion-detection settings, except in group mode. That path raises
 * MotionDetectorSettingsChanged before BasicCameraSettingsChanged.
 */
using System;
using System.Linq.Expressions;
using Gardalor;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabConnection;
using GUISDK.Helpers;

namespace Configurator.TabCameras
{
    /// <summary>
    ///  ВМ базовых настроек камеры
    /// </summary>
    class BasicCameraSettingsVm : BaseViewModel
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Backing store that every setter writes its accepted value into, so the channel
        /// configuration follows the view model.
        /// </summary>
        private readonly IChannelBasicSettings _channelBasicSettings;

        /// <summary>
        /// Subscribers can attach only after construction, so the setter calls made inside the
        /// constructor raise these events with no handlers attached.
        /// </summary>
        public event Action BasicCameraSettingsChanged;
        public event Action MotionDetectorSettingsChanged;

        public BasicCameraSettingsVm(bool isGroupSettings,
            IChannelConnectionSettings channelConnectionSettings,
            IChannelMotionDetectionSettings channelMotionDetectionSettings,
            IDeviceInfoProvider deviceInfoProvider,
            IChannelBasicSettings channelBasicSettings)
        {
            // The fields are assigned before any property is set because the setters below read
            // the device info, connection and motion-detection objects.
            IsGroupSettings = isGroupSettings;
            _channelBasicSettings = channelBasicSettings;
            _deviceInfoProvider = deviceInfoProvider;
            _channelConnectionSettings = channelConnectionSettings;
            _channelMotionDetectionSettings = channelMotionDetectionSettings;

            // The licence flag is set before the motion detector, so a stored "on" for the
            // detector is forced to false when the licence is active.
            IsSpecialRecorderLicenseActive = channelBasicSettings.IsSpecialRecorderLicenseActive;

            IsDoorphone = channelBasicSettings.IsDoorphone;

            IsAlternativeStreamActive = channelBasicSettings.IsAlternativeStreamActive;

            MotionDetectorIsActive = channelBasicSettings.IsMotionDetectorActive;

            // IsPersee is a snapshot taken here and in CreateNewParamsForSelectedDevice, while
            // DevTypeId below always reads the current device type.
            IsPersee = channelConnectionSettings.ChannelGeneralSettings.DevTypeId == DeviceHelper.PerseeDeviceGuid;
        }

        public Guid DevTypeId => _channelConnectionSettings.ChannelGeneralSettings.DevTypeId;

        public bool ModelNotSelected
        {
            get => NotifyPropertyGet(() => ModelNotSelected);

            set
            {
                if (ModelNotSelected == value)
                {
                    return;
                }

                // Unlike the other flags, this one is kept only in the view model and is not
                // written to the basic settings.
                NotifyPropertySet(() => ModelNotSelected, value);
                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool IsSpecialRecorderLicenseActive
        {
            get => NotifyPropertyGet(() => IsSpecialRecorderLicenseActive);

            set
            {
                if (IsSpecialRecorderLicenseActive == value)
                {
                    return;
                }

                NotifyPropertySet(() => IsSpecialRecorderLicenseActive, value);

                // Setting the motion detector after the new licence value is stored matters: its
                // setter re-reads this flag and forces false, and it raises
                // BasicCameraSettingsChanged itself, so a switch to true raises that event twice.
                if (IsSpecialRecorderLicenseActive)
                {
                    MotionDetectorIsActive = false;
                }

                _channelBasicSettings.IsSpecialRecorderLicenseActive = value;

                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool? IsDoorphone
        {
            get => NotifyPropertyGet(() => IsDoorphone);

            set
            {
                if (IsDoorphone == value)
                {
                    return;
                }

                NotifyPropertySet(() => IsDoorphone, value);

                _channelBasicSettings.IsDoorphone = value;

                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool IsPersee
        {
            get => NotifyPropertyGet(() => IsPersee );

            set
            {
                if (IsPersee == value)
                {
                    return;
                }

                NotifyPropertySet(() => IsPersee, value);

                // Switching to true fills in the connection defaults; switching back to false
                // leaves the address and login as they are.
                if (value)
                {
                    SetDefaultPerseeParams();
                }

                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool? IsAlternativeStreamActive
        {
            get => NotifyPropertyGet(() => IsAlternativeStreamActive);

            set
            {
                var isAlternativeStreamActive = value;
                // The request is overridden to false only when the device type reports no
                // alternative stream, a model is selected and this is a single-channel editor;
                // group editors and an unselected model keep the requested value.
                if (!_deviceInfoProvider.AlternativeStreamIsSupported(
                        _channelConnectionSettings.ChannelGeneralSettings.DevTypeId) &&
                    !ModelNotSelected && !IsGroupSettings)
                {
                    isAlternativeStreamActive = false;
                }

                if (IsAlternativeStreamActive == isAlternativeStreamActive)
                {
                    return;
                }

                NotifyPropertySet(() => IsAlternativeStreamActive, isAlternativeStreamActive);
                // The coerced value is written back, so the stored setting may differ from what
                // the caller passed.
                _channelBasicSettings.IsAlternativeStreamActive = IsAlternativeStreamActive;

                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool? MotionDetectorIsActive
        {
            get => NotifyPropertyGet(() => MotionDetectorIsActive);

            set
            {
                // While the recorder licence is active, any request, including null, becomes
                // false, so the detector cannot be switched on.
                bool? motionDetectorIsActive = value;
                if (IsSpecialRecorderLicenseActive)
                {
                    motionDetectorIsActive = false;
                }

                if (motionDetectorIsActive == MotionDetectorIsActive)
                {
                    return;
                }

                NotifyPropertySet(() => MotionDetectorIsActive, motionDetectorIsActive);
                _channelBasicSettings.IsMotionDetectorActive = MotionDetectorIsActive;

                // Motion-detection details belong to one channel, so group editing only records
                // the flag.
                if (!IsGroupSettings)
                {
                    SetMotionDetectionSettings();
                    SetIsUsingOnlyIFrameActive();
                }

                MotionDetectorSettingsChanged?.Invoke();
                BasicCameraSettingsChanged?.Invoke();
            }
        }

        public bool IsGroupSettings { get; }

        public void CreateNewParamsForSelectedDevice(DeviceItemType itemType, Guid devTypeId)
        {
            // For a Recorder item the licence turns on, which also switches the motion detector
            // off. The alternative stream is requested as true, but ModelNotSelected is cleared
            // only after that request, so the support check sees its previous value.
            IsSpecialRecorderLicenseActive = itemType == DeviceItemType.Recorder;
            IsDoorphone = itemType == DeviceItemType.Doorphone;
            IsPersee = devTypeId == DeviceHelper.PerseeDeviceGuid;

            IsAlternativeStreamActive = true;
            ModelNotSelected = false;

            BasicCameraSettingsChanged?.Invoke();
        }

        public void InitParamsFromSettings()
        {
            // The stored value is passed back through the setter so the support check runs for the
            // current device type and may store false.
            IsAlternativeStreamActive = _channelBasicSettings.IsAlternativeStreamActive;
        }

        private void SetMotionDetectionSettings()
        {
            // Only an explicit true skips the adjustments; null or false lets them run.
            if (_channelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive == true)
            {
                return;
            }

            var mainStreamIsJpgeAnalyzed = _channelMotionDetectionSettings.AnalyseStreamType == StreamTypes.Main &&
                                           _channelMotionDetectionSettings.ChannelGeneralSettings.MainStreamFormat == VideoStreamFormats.MJPEG;
            var altStreamIsJpgeAnalyzed = _channelMotionDetectionSettings.AnalyseStreamType == StreamTypes.Alternative &&
                                          _channelMotionDetectionSettings.ChannelGeneralSettings.AltStreamFormat == VideoStreamFormats.MJPEG;

            // Example: analysing the main stream while its format is MJPEG forces the only-I-frame
            // option on; the option is never switched off here.
            if (mainStreamIsJpgeAnalyzed || altStreamIsJpgeAnalyzed)
            {
                _channelMotionDetectionSettings.IsUsingOnlyIFrameActive = true;
            }

            if (IsAlternativeStreamActive == true && 
                !_channelMotionDetectionSettings.CanChangeAnalyseStreamTypeToAlternative())
            {
                _channelMotionDetectionSettings.AnalyseStreamType = StreamTypes.Alternative;
            }
        }

        private void SetIsUsingOnlyIFrameActive()
        {
            // False or null for the detector turns off the device-side detector and skips the
            // I-frame check.
            if (MotionDetectorIsActive != true && !IsGroupSettings)
            {
                _channelMotionDetectionSettings.IsDeviceMotionDetectorActive = false;
                return;
            }

            var mainStreamIsJpeg =
                _channelMotionDetectionSettings.ChannelGeneralSettings.MainStreamFormat == VideoStreamFormats.MJPEG;
            var altStreamIsJpeg =
                _channelMotionDetectionSettings.ChannelGeneralSettings.AltStreamFormat == VideoStreamFormats.MJPEG;
            var analyzingStreamIsJpeg = (_channelMotionDetectionSettings.AnalyseStreamType == StreamTypes.Main &&
                                         mainStreamIsJpeg) ||
                                        (_channelMotionDetectionSettings.AnalyseStreamType == StreamTypes.Alternative &&
                                         altStreamIsJpeg);

            var onlyIframeIsActive = _channelMotionDetectionSettings.IsUsingOnlyIFrameEnabled();
            // The only-I-frame option is set only when all three hold: optimized analysis is
            // explicitly on, the analysed stream is MJPEG and the settings report the option as
            // enabled.
            if (_channelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive == true && analyzingStreamIsJpeg &&
                onlyIframeIsActive)
            {
                _channelMotionDetectionSettings.IsUsingOnlyIFrameActive = true;
            }
        }

        private void SetDefaultPerseeParams()
        {
            const string defaultPerseeIp = "192.168.100.201";
            const string defaultPerseeLogin = "root";

            var ip = _channelConnectionSettings.Ip;
            var login = _channelConnectionSettings.Login;

            // Defaults replace only empty values or the loopback value for the address and the
            // generic admin name for the login, so user-entered values are kept.
            if (ip == "127.0.0.1" || string.IsNullOrEmpty(ip))
            {
                _channelConnectionSettings.Ip = defaultPerseeIp;
            }

            if (string.IsNullOrEmpty(login) || login == "admin")
            {
                _channelConnectionSettings.Login = defaultPerseeLogin;
            }
        }
    }
}
