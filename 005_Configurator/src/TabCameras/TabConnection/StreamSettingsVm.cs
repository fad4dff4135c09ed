/*
 * Backs the stream part of a camera connection page. It builds the lists of video formats that a
 * channel's main and alternative streams can use, picks a starting format for each, and writes
 * every choice back into the shared IChannelConnectionSettings. The format lists come from ONVIF
 * device capabilities when those are present, and otherwise from the device-type lookup in
 * IDeviceInfoProvider. Changing a format re-matches the ONVIF resolution token, updates
 * StreamSettingsValidationVm, and raises SelectedVideoStreamFormatChanged and
 * TestableSettingsChanged. The decoder and DXVA flags are checked by two
 * ApplyingChannelsCountValidator instances, whose results are republished as bindable properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabConnection
{
    internal class StreamSettingsVm : BaseViewModel
    {
        /// <summary>
        /// Checks the alternative decoder flag. Each IsUseAlternativeDecoder set hands it a new
        /// validation object, and its status callback feeds IsUseAltDecoderValidationResult.
        /// </summary>
        private readonly ApplyingChannelsCountValidator _isUseAltDecoderValidator;
        /// <summary>
        /// Same arrangement for the DXVA flag, feeding IsUseDxvaValidationResult.
        /// </summary>
        private readonly ApplyingChannelsCountValidator _isUseDxvaValidator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        /// <summary>
        /// Raised when a format is picked that is not NotSelected, when basic camera settings
        /// change, or when StreamVideoOptionsSettingsChanged is called from outside.
        /// </summary>
        public event Action TestableSettingsChanged;
        /// <summary>
        /// Carries the newly chosen format of either stream, so the argument alone does not tell
        /// main from alternative.
        /// </summary>
        public event Action<VideoStreamFormats> SelectedVideoStreamFormatChanged;

        public StreamSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicChameraSettingsVm)
        {
            _deviceInfoProvider = deviceInfoProvider;
            ChannelConnectionSettings = channelConnectionSettings;

            _isUseAltDecoderValidator = new ApplyingChannelsCountValidator();
            // The status handlers are attached once, for the lifetime of the view model; results
            // reach the view only through the matching ValidationResult property.
            _isUseAltDecoderValidator.ValidationStatusChanged += IsUseAltDecoderOnValidationStatusChanged;

            _isUseDxvaValidator = new ApplyingChannelsCountValidator();
            _isUseDxvaValidator.ValidationStatusChanged += IsUseDxvaOnValidationStatusChanged;

            BasicCameraSettingsVm = basicChameraSettingsVm;
            // This subscription re-runs the alternative stream validators and raises
            // TestableSettingsChanged whenever basic camera settings change.
            BasicCameraSettingsVm.BasicCameraSettingsChanged += OnBasicCameraSettingsChanged;

            // Must exist before the selection calls below, because the format setters call into
            // it.
            StreamSettingsValidationVm = new StreamSettingsValidationVm(deviceInfoProvider, channelConnectionSettings, BasicCameraSettingsVm);

            StreamMainFormatsList = new ObservableCollection<VideoStreamFormats>();
            StreamAltFormatsList = new ObservableCollection<VideoStreamFormats>();
            // Assigned through the setter, which reads BasicCameraSettingsVm. For non-group
            // settings an unsupported alternative stream is switched off here, and the alternative
            // stream validator is updated.
            IsAlternativeStreamSupported = _deviceInfoProvider.AlternativeStreamIsSupported(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);

            // Order matters: the selection helpers look for the stored formats in the filled lists
            // and choose a default when a stored format is missing.
            FillStreamsList();
            SetSelectedMainFormat();
            SetSelectedAlternativeFormat();
        }

        /// <summary>
        /// Looked up from the channel's device type id on every read; the value is not cached.
        /// </summary>
        public string BrandName => _deviceInfoProvider.GetDeviceBrandName(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);

        public IChannelConnectionSettings ChannelConnectionSettings { get; }

        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get => NotifyPropertyGet(() => BasicCameraSettingsVm);
            set => NotifyPropertySet(() => BasicCameraSettingsVm, value);
        }

        public ObservableCollection<VideoStreamFormats> StreamMainFormatsList
        {
            get => NotifyPropertyGet(() => StreamMainFormatsList);
            set => NotifyPropertySet(() => StreamMainFormatsList, value);
        }

        public VideoStreamFormats SelectedStreamMainFormat
        {
            get => NotifyPropertyGet(() => SelectedStreamMainFormat);
            set
            {
                // Assigning the same format does nothing, so ONVIF token matching and the change
                // events run only on a real change.
                if (SelectedStreamMainFormat == value)
                    return;
                NotifyPropertySet(() => SelectedStreamMainFormat, value);
                // Runs after the value is stored, so the getter returns the new format. It records
                // the format in MainStreamSettings, re-matches the ONVIF resolution token and
                // raises the format events, before MainStreamFormat and the validator are updated.
                OnSelectedStreamFormatChanged(SelectedStreamMainFormat, true);
                ChannelConnectionSettings.MainStreamFormat = value;
                StreamSettingsValidationVm.UpdateMainStreamFormatValidator(SelectedStreamMainFormat);
            }
        }

        public ObservableCollection<VideoStreamFormats> StreamAltFormatsList
        {
            get => NotifyPropertyGet(() => StreamAltFormatsList);
            set => NotifyPropertySet(() => StreamAltFormatsList, value);
        }

        public VideoStreamFormats SelectedStreamAltFormat
        {
            get => NotifyPropertyGet(() => SelectedStreamAltFormat);
            set
            {
                if (SelectedStreamAltFormat == value)
                    return;

                NotifyPropertySet(() => SelectedStreamAltFormat, value);
                // Same sequence as the main stream setter, applied to AlternativeStreamSettings
                // and the alternative token.
                OnSelectedStreamFormatChanged(SelectedStreamAltFormat, false);
                ChannelConnectionSettings.AltStreamFormat = value;
                StreamSettingsValidationVm.UpdateAltStreamFormatValidator(SelectedStreamAltFormat);
            }
        }

        public StreamSettingsValidationVm StreamSettingsValidationVm
        {
            get => NotifyPropertyGet(() => StreamSettingsValidationVm);
            private set => NotifyPropertySet(() => StreamSettingsValidationVm, value);
        }

        public bool IsAlternativeStreamSupported
        {
            get => NotifyPropertyGet(() => IsAlternativeStreamSupported);
            set
            {
                NotifyPropertySet(() => IsAlternativeStreamSupported, value);
                // Group settings keep their alternative stream flag even when the device type
                // lacks support; only individual channels are forced off.
                if (!IsAlternativeStreamSupported && !BasicCameraSettingsVm.IsGroupSettings)
                    BasicCameraSettingsVm.IsAlternativeStreamActive = false;

                // Runs on every set, including the first assignment in the constructor.
                StreamSettingsValidationVm.UpdateAltStreamSettingsValidator(BasicCameraSettingsVm.IsAlternativeStreamActive);
            }
        }

        public bool? IsUseAlternativeDecoder
        {
            get
            {
                return NotifyPropertyGet(() => IsUseAlternativeDecoder);
            }
            set
            {
                // The nullable flag is stored, copied unchanged into the channel settings, and
                // then re-validated.
                NotifyPropertySet(() => IsUseAlternativeDecoder, value);
                ChannelConnectionSettings.IsUseAlternativeDecoder = value;
                UpdateAltDecoderValidator();
            }
        }
        
        public bool? IsUseDxva
        {
            get
            {
                return NotifyPropertyGet(() => IsUseDxva);
            }
            set
            {
                NotifyPropertySet(() => IsUseDxva, value);
                ChannelConnectionSettings.IsUseDXVA = value;
                UpdateDxvaValidator();
            }
        }

        public ValidationResult IsUseAltDecoderValidationResult
        {
            get => NotifyPropertyGet(() => IsUseAltDecoderValidationResult);
            private set => NotifyPropertySet(() => IsUseAltDecoderValidationResult, value);
        }
        
        public ValidationResult IsUseDxvaValidationResult
        {
            get => NotifyPropertyGet(() => IsUseDxvaValidationResult);
            private set => NotifyPropertySet(() => IsUseDxvaValidationResult, value);
        }
       
        /// <summary>
        /// Lets other views report option changes as a testable-settings change; it does no
        /// validation itself.
        /// </summary>
        public void StreamVideoOptionsSettingsChanged()
        {
            TestableSettingsChanged?.Invoke();
        }

        private void UpdateAltDecoderValidator()
        {
            // A new feature validator and EnabledFeatureSettings are built on each call, so the
            // check sees the current flag and basic camera state. The long-lived channel-count
            // validator only swaps its validation object.
            var altDecoderValidator = new AlternativeDecoderValidator(ChannelConnectionSettings);
            var validationObject = new EnabledFeatureSettings(IsUseAlternativeDecoder, BasicCameraSettingsVm, altDecoderValidator);
            _isUseAltDecoderValidator.UpdateValidationObject(validationObject);
        }

        private void UpdateDxvaValidator()
        {
            var dxvaValidator = new DXVAValidator(ChannelConnectionSettings);
            var validationObject = new EnabledFeatureSettings(IsUseDxva, BasicCameraSettingsVm, dxvaValidator);
            _isUseDxvaValidator.UpdateValidationObject(validationObject);
        }

        private void IsUseAltDecoderOnValidationStatusChanged(ValidationResult validationResult)
        {
            // Copies the validator's status into a bindable property for the view.
            IsUseAltDecoderValidationResult = validationResult;
        }

        private void IsUseDxvaOnValidationStatusChanged(ValidationResult validationResult)
        {
            IsUseDxvaValidationResult = validationResult;
        }

        private void SetSelectedAlternativeFormat()
        {
            // The stored alternative format is kept only if it is set and the list still offers
            // it; otherwise a default is chosen.
            var isStreamFormatWasSelected = ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.NotSelected;
            var altStreamFormatListContainsSelectedValue = StreamAltFormatsList.Contains(ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat);
            if (isStreamFormatWasSelected && altStreamFormatListContainsSelectedValue)
            {
                SelectedStreamAltFormat = ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat;
            }
            else
            {
                // For group settings a missing or unoffered stored format is left as it is, and
                // nothing is selected.
                if (BasicCameraSettingsVm.IsGroupSettings) return;
                if (StreamAltFormatsList.Count > 0)
                {
                    // The format is written directly first. This keeps AlternativeStreamSettings
                    // set even when the setter sees no change and returns early.
                    ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat = StreamAltFormatsList[0];
                    SelectedStreamAltFormat = StreamAltFormatsList[0];
                }
                else
                {
                    // When no formats are offered, the stored format is reset to NotSelected and
                    // the selected property is left unchanged.
                    ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat = VideoStreamFormats.NotSelected;
                }
            }
        }

        private void SetSelectedMainFormat()
        {
            var isStreamFormatWasSelected = ChannelConnectionSettings.MainStreamSettings.StreamFormat != VideoStreamFormats.NotSelected;
            var mainStreamFormatListContainsSelectedValue = StreamMainFormatsList.Contains(ChannelConnectionSettings.MainStreamSettings.StreamFormat);
            if (isStreamFormatWasSelected && mainStreamFormatListContainsSelectedValue)
            {
                SelectedStreamMainFormat = ChannelConnectionSettings.MainStreamSettings.StreamFormat;
            }
            else
            {
                if (BasicCameraSettingsVm.IsGroupSettings) return;
                if (StreamMainFormatsList.Count > 0)
                {
                    // The main stream prefers H264 when it is offered. For example, a list of
                    // [MJPEG, H264] selects H264, and a list of [MJPEG, MPEG4_Part2] selects
                    // MJPEG.
                    if (StreamMainFormatsList.Contains(VideoStreamFormats.H264))
                    {
                        ChannelConnectionSettings.MainStreamSettings.StreamFormat = VideoStreamFormats.H264;
                        // Looking up H264 by its index yields H264 itself, so this is the same as
                        // assigning H264.
                        SelectedStreamMainFormat = StreamMainFormatsList[StreamMainFormatsList.IndexOf(VideoStreamFormats.H264)];
                    }
                    else
                    {
                        ChannelConnectionSettings.MainStreamSettings.StreamFormat = StreamMainFormatsList[0];
                        SelectedStreamMainFormat = StreamMainFormatsList[0];
                    }
                }
                else
                {
                    ChannelConnectionSettings.MainStreamSettings.StreamFormat = VideoStreamFormats.NotSelected;
                }
            }
        }

        private void FillStreamsList()
        {
            // ONVIF capabilities come first. Each codec that has a configuration is added to both
            // lists in the fixed order H264, MJPEG, MPEG4_Part2. For example, H264 and MPEG4
            // configurations give [H264, MPEG4_Part2] for both streams.
            if (ChannelConnectionSettings.OnvifSettings?.DeviceCaps != null)
            {
                if (ChannelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration != null)
                {
                    StreamMainFormatsList.Add(VideoStreamFormats.H264);
                    StreamAltFormatsList.Add(VideoStreamFormats.H264);
                }
                if (ChannelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration != null)
                {
                    StreamMainFormatsList.Add(VideoStreamFormats.MJPEG);
                    StreamAltFormatsList.Add(VideoStreamFormats.MJPEG);
                }
                if (ChannelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration != null)
                {
                    StreamMainFormatsList.Add(VideoStreamFormats.MPEG4_Part2);
                    StreamAltFormatsList.Add(VideoStreamFormats.MPEG4_Part2);
                }
            }
            else
            {
                var mainStreams = _deviceInfoProvider.GetMainVideoStreamFormats(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
                // Without ONVIF capabilities the lists come from the device type. A null main list
                // ends the filling and leaves both lists empty.
                if (mainStreams == null) return;
                foreach (var stream in mainStreams)
                    StreamMainFormatsList.Add(stream);
                var altStreams = _deviceInfoProvider.GetAltVideoStreamFormats(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
                foreach (var stream in altStreams)
                    StreamAltFormatsList.Add(stream);
            }
        }

        private void OnSelectedStreamFormatChanged(VideoStreamFormats videoStream, bool isMainStream)
        {
            // Without channel settings the method returns before any event is raised.
            if (ChannelConnectionSettings == null) return;
            // Picks the settings of the stream being changed; the new format is recorded on it
            // before token matching reads it back.
            var streamParams = isMainStream ? ChannelConnectionSettings.MainStreamSettings : ChannelConnectionSettings.AlternativeStreamSettings;
            streamParams.StreamFormat = videoStream;

            OnvifVideoSourceResolution streamResolution = null;
            if (ChannelConnectionSettings.OnvifSettings != null)
            {
                streamResolution = isMainStream ? ChannelConnectionSettings.OnvifSettings.MainStreamResolution :
                    ChannelConnectionSettings.OnvifSettings.AlternativeStreamResolution;
            }

            // Token fixing runs only for ONVIF channels that already have a resolution for this
            // stream and known device capabilities. Other channels skip to the events.
            if (ChannelConnectionSettings.OnvifSettings != null && streamResolution != null &&
                ChannelConnectionSettings.OnvifSettings.DeviceCaps != null)
            {
                string newAvailableResolutionToken = null;
                Dictionary<string, List<OnvifVideoSourceResolution>> codecResolutions = null;

                // The codec of the new format selects which encoder resolution map to search.
                // NotSelected leaves the map null, which leads to the fallback below.
                if (streamParams.StreamFormat == VideoStreamFormats.H264)
                {
                    codecResolutions = ChannelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration.VideoEncoderResolutionsMap;
                }
                else if (streamParams.StreamFormat == VideoStreamFormats.MJPEG)
                {
                    codecResolutions = ChannelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration.VideoEncoderResolutionsMap;
                }
                else if (streamParams.StreamFormat == VideoStreamFormats.MPEG4_Part2)
                {
                    codecResolutions = ChannelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration.VideoEncoderResolutionsMap;
                }

                // The token held by the other stream is excluded from the search, so the new token
                // never equals it.
                var otherStreamResolutiuonToken = isMainStream ? ChannelConnectionSettings.OnvifSettings.AlternativeStreamResolutionToken :
                    ChannelConnectionSettings.OnvifSettings.MainStreamResolutionToken;

                if (codecResolutions != null)
                {
                    // Takes the first token, in dictionary order, whose list has an entry with the
                    // current width and height. For example, with a 1920x1080 resolution, the
                    // other stream on "A", and a map of {A:[1920x1080], B:[1920x1080, 1280x720]},
                    // the result is "B". With no match, FirstOrDefault returns a default pair
                    // whose Key is null.
                    var availableResolutionsList = codecResolutions.FirstOrDefault(x => x.Key != otherStreamResolutiuonToken && x.Value
                        .Any(y => y.Wdith == streamResolution.Wdith && y.Height == streamResolution.Height));
                    newAvailableResolutionToken = availableResolutionsList.Key;
                }

                // With no usable token, this stream's stored resolution and token are cleared, and
                // the stream falls back to the camera's own resolution setting.
                if (string.IsNullOrEmpty(newAvailableResolutionToken))
                {
                    if (isMainStream)
                    {
                        ChannelConnectionSettings.OnvifSettings.MainStreamResolution = null;
                        ChannelConnectionSettings.OnvifSettings.MainStreamResolutionToken = null;
                    }
                    else
                    {
                        ChannelConnectionSettings.OnvifSettings.AlternativeStreamResolution = null;
                        ChannelConnectionSettings.OnvifSettings.AlternativeStreamResolutionToken = null;
                    }
                    streamParams.IsUsingCamResolutionSetting = true;
                }
                else
                {
                    // A match keeps the current resolution and only replaces the token.
                    if (isMainStream)
                        ChannelConnectionSettings.OnvifSettings.MainStreamResolutionToken = newAvailableResolutionToken;
                    else
                        ChannelConnectionSettings.OnvifSettings.AlternativeStreamResolutionToken = newAvailableResolutionToken;
                }
            }

            // Raised on every change, including NotSelected; the testable-settings event follows
            // only for a real format.
            SelectedVideoStreamFormatChanged?.Invoke(streamParams.StreamFormat);

            if (streamParams.StreamFormat != VideoStreamFormats.NotSelected)
                TestableSettingsChanged?.Invoke();
        }

        private void OnBasicCameraSettingsChanged()
        {
            // Basic settings can turn the alternative stream on or off, so both its active-state
            // check and its format check are refreshed.
            TestableSettingsChanged?.Invoke();
            StreamSettingsValidationVm.UpdateAltStreamSettingsValidator(BasicCameraSettingsVm.IsAlternativeStreamActive);
            StreamSettingsValidationVm.UpdateAltStreamFormatValidator(SelectedStreamAltFormat);
        }
    }
}
