/*
 * Presents one channel's motion-detection settings as bindable properties. Most setters write
 * straight back to the channel settings and then ask MotionDetectionSettingsValidationVm to
 * re-check the affected rules. The three frequency modes UseOnlyIFrame, DetectFps and
 * UseOptimizeFrequency reset one another through their setters, so setting one can cascade into
 * the others. The constructor loads every property from the settings unless the channel has no
 * device type, and creates the command that opens MdZoneEditorVm in an OK/Cancel window.
 * ValidationResultChanged relays the validation view model's event, and SettingsForAnalyzeChanged
 * fires when the analysed stream or the device detector flag changes.
 */
using System;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCameras.TabMotionDetection
{
    class MotionDetectionSettingsVm : BaseViewModel, IValidationResultProvider
    {
        private readonly IWindowPresenter _windowPresenter;

        public MotionDetectionSettingsVm(ISecChannelDeviceInformer deviceInfoProvider, IChannelMotionDetectionSettings channelMotionDetectionSettings,
            IChannelsConfigReader channelsConfigReader, IWindowPresenter windowPresenter, BasicCameraSettingsVm basicCameraSettingsVm, IFrameDecodingService frameDecodingService)
        {
            _windowPresenter = windowPresenter;
            ChannelMotionDetectionSettings = channelMotionDetectionSettings;
            ChannelsConfigReader = channelsConfigReader;
            FrameDecodingService = frameDecodingService;
            BasicCameraSettingsVm = basicCameraSettingsVm;
            // A change to the basic camera settings re-checks the motion detector rules, which
            // also depend on those settings.
            BasicCameraSettingsVm.BasicCameraSettingsChanged += OnBasicCameraSettingsChanged;
            MotionDetectionSettingsValidationVm = new MotionDetectionSettingsValidationVm(channelMotionDetectionSettings, basicCameraSettingsVm);
            MotionDetectionSettingsValidationVm.ValidationResultChanged += MotionDetectionSettingsValidationVmOnValidationResultChanged;
            // A channel with an empty device type id is marked unsupported and the constructor
            // stops here. Its settings are not loaded, frequency validation is not updated, and
            // SetZonesAndSizesCommand stays null.
            if (channelMotionDetectionSettings.ChannelGeneralSettings.DevTypeId == Guid.Empty)
            {
                DeviceSupportsMotionDetection = false;
                return;
            }

            // The settings must be loaded before the detect-frequency rule is validated, because
            // that check reads the values set here.
            FillSettingsFromSecChannel(deviceInfoProvider);

            MotionDetectionSettingsValidationVm.UpdateDetectFrequencyValidationObject();

            SetZonesAndSizesCommand = new RelayCommand((Action<object>)SetZonesAndSizes);
        }

        public event Action SettingsForAnalyzeChanged;
        public event Action ValidationResultChanged;

        public IChannelMotionDetectionSettings ChannelMotionDetectionSettings { get; }
        public IFrameDecodingService FrameDecodingService { get; }

        public BasicCameraSettingsVm BasicCameraSettingsVm { get; }

        public StreamTypes? AnalyseStreamType
        {
            get => NotifyPropertyGet(() => AnalyseStreamType);
            set
            {
                NotifyPropertySet(() => AnalyseStreamType, value);

                // The stream type is written to the settings before UseOnlyIFrameIsEnabled is
                // recomputed from them, so the recomputation sees the new stream.
                ChannelMotionDetectionSettings.AnalyseStreamType = value;
                UseOnlyIFrameIsEnabled = ChannelMotionDetectionSettings.IsUsingOnlyIFrameEnabled();
                SettingsForAnalyzeChanged?.Invoke();
                MotionDetectionSettingsValidationVm.UpdateAnalyseStreamTypeValidator();
            }
        }


        /// <summary>
        /// Disabling this clears UseOnlyIFrame. If that mode was on, UseOptimizeFrequency is
        /// switched on so that a frequency mode stays selected. For example, with UseOnlyIFrame
        /// true, setting this to false makes UseOnlyIFrame false and UseOptimizeFrequency true,
        /// which then also clears DetectFps.
        /// </summary>
        public bool UseOnlyIFrameIsEnabled
        {
            get => NotifyPropertyGet(() => UseOnlyIFrameIsEnabled);
            set
            {
                NotifyPropertySet(() => UseOnlyIFrameIsEnabled, value);
                // The value is captured before UseOnlyIFrame is cleared below, since afterwards it
                // would always read false.
                var tempUseOnlyIFrame = UseOnlyIFrame; // save state to comparing later

                if (!value)
                {
                    UseOnlyIFrame = false;
                    if (tempUseOnlyIFrame == true)
                    {
                        UseOptimizeFrequency = true;
                    }

                }
                
            }
        }

        public int? AnalyzeTemp
        {
            get => NotifyPropertyGet(() => AnalyzeTemp);
            set
            {
                NotifyPropertySet(() => AnalyzeTemp, value);
                ChannelMotionDetectionSettings.AnalyzeTemp = value;
                MotionDetectionSettingsValidationVm.UpdateAnalyseTempValidationObject();
            }
        }

        public ICommand SetZonesAndSizesCommand
        {
            get => NotifyPropertyGet(() => SetZonesAndSizesCommand);
            set => NotifyPropertySet(() => SetZonesAndSizesCommand, value);
        }

        public bool? UseOnlyIFrame
        {
            get => NotifyPropertyGet(() => UseOnlyIFrame);
            set
            {
                NotifyPropertySet(() => UseOnlyIFrame, value);
                ChannelMotionDetectionSettings.IsUsingOnlyIFrameActive = value;
                // Turning on I-frame-only analysis switches DetectFps off, and the DetectFps
                // setter then marks the optimized analysis frequency active. False or null leave
                // the other modes unchanged.
                if (value == true)
                {
                   DetectFps = false;
                }
                MotionDetectionSettingsValidationVm.UpdateAnalyseTempValidationObject();
                MotionDetectionSettingsValidationVm.UpdateDetectFrequencyValidationObject();
                

            }
        }

        public bool? DetectFps
        {
            get => NotifyPropertyGet(() => DetectFps);
            set
            {
                NotifyPropertySet(() => DetectFps, value);
                // True makes the fixed analysis frequency active, turns the optimized one off and
                // clears UseOnlyIFrame. False does the reverse in the settings. Null leaves the
                // settings untouched. The cascade ends because UseOnlyIFrame set to false does not
                // touch DetectFps.
                if (value == true)
                {
                    ChannelMotionDetectionSettings.IsAnalyzeTempActive = true;
                    ChannelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive = false;
                    UseOnlyIFrame = false;
                }
                else if (value == false)
                {
                    ChannelMotionDetectionSettings.IsAnalyzeTempActive = false;
                    ChannelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive = true;
                   
                }

                MotionDetectionSettingsValidationVm.UpdateAnalyseTempValidationObject();
                MotionDetectionSettingsValidationVm.UpdateDetectFrequencyValidationObject();
                
            }
        }

        public bool? UseOptimizeFrequency
        {
            get => NotifyPropertyGet(() => UseOptimizeFrequency);
            set
            {
                NotifyPropertySet(() => UseOptimizeFrequency, value);

                // This mode is not stored itself; selecting it clears the other two, and DetectFps
                // set to false is what writes the optimized flags into the settings.
                if (value == true)
                {
                    DetectFps = false;
                    UseOnlyIFrame = false;
                   
                }
                MotionDetectionSettingsValidationVm.UpdateAnalyseTempValidationObject();
                MotionDetectionSettingsValidationVm.UpdateDetectFrequencyValidationObject();
              
            }
        }

        public bool? UseAlternativeStream
        {
            get => NotifyPropertyGet(() => UseAlternativeStream);
            // Set only while loading from BasicCameraSettingsVm. Turning the alternate stream off
            // moves an AltStream analysis back to MainStream, which in turn updates the settings
            // and the I-frame enablement.
            private set
            {
                NotifyPropertySet(() => UseAlternativeStream, value);
                if (value == false)
                {
                    if (AnalyseStreamType == StreamTypes.AltStream)
                    {
                        AnalyseStreamType = StreamTypes.MainStream;
                    }
                }
            }
        }

        public bool? MotionStartEndEventEnabled
        {
            get => NotifyPropertyGet(() => MotionStartEndEventEnabled);
            set
            {
                NotifyPropertySet(() => MotionStartEndEventEnabled, value);
                ChannelMotionDetectionSettings.IsGeneratingMotionStartEndEventsActive = value;
                MotionDetectionSettingsValidationVm.UpdateMotionStartEndSettingsValidator();
            }
        }

        public bool DeviceSupportsMotionDetection
        {
            get => NotifyPropertyGet(() => DeviceSupportsMotionDetection);
            private set => NotifyPropertySet(() => DeviceSupportsMotionDetection, value);
        }

        public bool? DeviceMotionDetectorIsActive
        {
            get => NotifyPropertyGet(() => DeviceMotionDetectorIsActive);
            set
            {
                NotifyPropertySet(() => DeviceMotionDetectorIsActive, value);
                ChannelMotionDetectionSettings.IsDeviceMotionDetectorActive = value;
                SettingsForAnalyzeChanged?.Invoke();
                MotionDetectionSettingsValidationVm.UpdateMotionDetectorSettingsValidator();
            }
        }

        public bool AreSettingsCorrect()
        {
            // Inverts the validation view model's flag, so true means no rule is currently
            // violated.
            return !MotionDetectionSettingsValidationVm.AreSettingsIncorrect;
        }

        public IChannelsConfigReader ChannelsConfigReader { get; }

        public MotionDetectionSettingsValidationVm MotionDetectionSettingsValidationVm
        {
            get => NotifyPropertyGet(() => MotionDetectionSettingsValidationVm);
            private set => NotifyPropertySet(() => MotionDetectionSettingsValidationVm, value);
        }

        public System.Collections.Generic.List<ValidationResult> GetValidationResults()
        {
            var result = new System.Collections.Generic.List<ValidationResult>();

            var resultFromMotionDetectionValidationVm = MotionDetectionSettingsValidationVm.GetValidationResults();
            result.AddRange(resultFromMotionDetectionValidationVm);
           
            return result;
        }

        public void NotifySelectedVideoStreamFormatChanged(VideoStreamFormats videoStreamFormats)
        {
            // H264 and Hevc force I-frame-only analysis on, which also clears DetectFps through
            // its setter. Other formats leave the current mode as it is.
            if (videoStreamFormats == VideoStreamFormats.H264 || videoStreamFormats == VideoStreamFormats.Hevc)
                UseOnlyIFrame = true;
        }

        private void FillSettingsFromSecChannel(ISecChannelDeviceInformer deviceInfoProvider)
        {
            DeviceMotionDetectorIsActive = ChannelMotionDetectionSettings.IsDeviceMotionDetectorActive;
            MotionStartEndEventEnabled = ChannelMotionDetectionSettings.IsGeneratingMotionStartEndEventsActive;
            AnalyzeTemp = ChannelMotionDetectionSettings.AnalyzeTemp;

            // AnalyseStreamType is loaded before UseOnlyIFrame. Its setter recomputes
            // UseOnlyIFrameIsEnabled, which can reset UseOnlyIFrame, and loading afterwards keeps
            // that reset from overwriting the stored value.
            AnalyseStreamType = ChannelMotionDetectionSettings.AnalyseStreamType;
            UseOnlyIFrame = ChannelMotionDetectionSettings.IsUsingOnlyIFrameActive;
            // DetectFps is derived as the inverse of the optimized-frequency flag, and its setter
            // writes both analysis flags back to the settings.
            DetectFps = !ChannelMotionDetectionSettings.IsUsingOptimizedAnalyzeTempActive;
            UseAlternativeStream = BasicCameraSettingsVm.IsAlternativeStreamActive;
            // Optimized frequency is selected only when both other modes are explicitly false. A
            // null in either of them leaves it false.
            UseOptimizeFrequency = UseOnlyIFrame == false && DetectFps == false;

            // If the device type lacks motion detection while the stored settings say its detector
            // is active, the detector is switched off here and in the basic settings. This is
            // skipped when BasicCameraSettingsVm.IsGroupSettings is true.
            DeviceSupportsMotionDetection = deviceInfoProvider.MotionDetectionIsSupported(ChannelMotionDetectionSettings.ChannelGeneralSettings.DevTypeId);
            if (!DeviceSupportsMotionDetection)
            {
                bool isDeviceMotionDetectorActive = ChannelMotionDetectionSettings.IsDeviceMotionDetectorActive == true;
                if (isDeviceMotionDetectorActive && !BasicCameraSettingsVm.IsGroupSettings)
                {
                    DeviceMotionDetectorIsActive = false;
                    BasicCameraSettingsVm.MotionDetectorIsActive = false;
                }
            }
        }

        private void MotionDetectionSettingsValidationVmOnValidationResultChanged()
        {
            ValidationResultChanged?.Invoke();
        }

        private void SetZonesAndSizes(object o)
        {
            // With no analysed stream chosen, the zone editor shows the alternate stream. The
            // editor edits ChannelMotionDetectionSettings directly and restores its own snapshot
            // on Cancel.
            var zonesViewModel = new MdZoneEditorVm(ChannelMotionDetectionSettings, ChannelsConfigReader, Strings.Configurator.ChannelTab.ZonesAndSizes)
            {
                AnalyseStreamType = AnalyseStreamType ?? StreamTypes.AltStream
            };

           
            var options = new WindowPresenterOptions(false, default(WindowBottomButtons), true);
            _windowPresenter.ShowOkCancel(zonesViewModel, options);
        }

        private void OnBasicCameraSettingsChanged()
        {
            MotionDetectionSettingsValidationVm.UpdateMotionDetectorSettingsValidator();
        }
    }
}
