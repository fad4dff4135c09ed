/*
 * Applies motion-detection options to a group of channels at once. Nullable properties store the
 * group's choice, and each setter calls a helper that, when the value is not null, writes to each
 * SecChannel after asking IOneChannelMotionDetectorFeatures what that channel allows.
 * ApplyIsMotionDetectorEnabledSettings takes the master on/off as an argument rather than a stored
 * field, and after switching each channel it reapplies the analysed stream, device detector,
 * start/end events and the analysis-type group. AnalyzeTemp is only stored by its setter and
 * reaches the channels through ApplyAnalyzeTemp. Most count methods count only channels whose
 * motion detector is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelMotionDetectionSettings : IChannelMotionDetectionSettings
    {
        private readonly List<SecChannel> _secChannels;
        private readonly IOneChannelMotionDetectorFeatures _channelMotionDetectorFeatures;

        /// <summary>
        /// Held here until ApplyAnalyzeTemp copies it to the channels.
        /// </summary>
        private int? _analyzeTemp;

        private bool? _isGeneratingMotionStartEndEventsActive;
        private bool? _isUsingOnlyIFrameActive;
        private bool? _isUsingOptimizedAnalyzeTempActive;
        /// <summary>
        /// Null means no group choice, and the matching helper then leaves every channel unchanged.
        /// </summary>
        private bool? _isAnalyzeTempActive;
        private bool? _isDeviceMotionDetectorActive;

        private StreamTypes? _analyseStreamType;

        public MultiChannelMotionDetectionSettings(List<SecChannel> secChannels, IOneChannelMotionDetectorFeatures channelMotionDetectorFeatures)
        {
            _secChannels = secChannels;
            _channelMotionDetectorFeatures = channelMotionDetectorFeatures;
            // Built over the same list reference, so general-setting edits reach the same channel
            // objects.
            ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);

            _analyzeTemp = null;
            _isAnalyzeTempActive = null;
            _isGeneratingMotionStartEndEventsActive = null;
            _isUsingOnlyIFrameActive = null;
            _isUsingOptimizedAnalyzeTempActive = null;
            _isDeviceMotionDetectorActive = null;

            _analyseStreamType = null;
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }

        public float MinObjHeight
        {
            get { throw new System.NotImplementedException(); }
        }

        public float MinObjWidth
        {
            get { throw new System.NotImplementedException(); }
        }

        public IEnumerable<MDZoneDef> Zones
        {
            get { throw new System.NotImplementedException(); }
        }

        public int? AnalyzeTemp
        {
            get { return _analyzeTemp; }
            // Stores only; nothing is written to the channels until ApplyAnalyzeTemp runs.
            set { _analyzeTemp = value; }
        }
        
        public bool? IsGeneratingMotionStartEndEventsActive
        {
            get { return _isGeneratingMotionStartEndEventsActive; }
            set
            {
                _isGeneratingMotionStartEndEventsActive = value;
                ApplyMotionStartEndEventEnabledSettings();
            }
        }

        public bool? IsUsingOnlyIFrameActive
        {
            get { return _isUsingOnlyIFrameActive; }
            set
            {
                _isUsingOnlyIFrameActive = value;
                ApplyAnalyseType();
            }
        }

        public bool? IsUsingOptimizedAnalyzeTempActive
        {
            get { return _isUsingOptimizedAnalyzeTempActive; }
            set
            {
                _isUsingOptimizedAnalyzeTempActive = value;
                ApplyAnalyseType();
            }
        }

        public bool? IsAnalyzeTempActive
        {
            get { return _isAnalyzeTempActive; }
            set
            {
                _isAnalyzeTempActive = value;
                ApplyIsUseAnalyzeTempSettings();
                // The analysis-type group that follows writes IsUseAnalyzeTemp again along with
                // the I-frame and optimized flags, so all three are reapplied together.
                ApplyAnalyseType();
            }
        }

        public bool? IsDeviceMotionDetectorActive
        {
            get { return _isDeviceMotionDetectorActive; }
            set
            {
                _isDeviceMotionDetectorActive = value;
                ApplyIsDeviceMotionDetectorEnabledSettings();
            }
        }

        public StreamTypes? AnalyseStreamType
        {
            get { return _analyseStreamType; }
            set
            {
                _analyseStreamType = value;
                ApplyAnalyseStreamTypeSettings();
                // The I-frame choice is written again after each channel's AnalyseStreamType has
                // been updated.
                ApplyUseOnlyIFrameSettings();
            }
        }
        
        public MdConfigModes MdConfigMode { get; set; }

        /// <summary>
        /// Always false here, even though the AnalyseStreamType setter can still select the
        /// alternative stream per channel.
        /// </summary>
        public bool CanChangeAnalyseStreamTypeToAlternative()
        {
            return false;
        }

        /// <summary>
        /// Always true, whatever the channels' state.
        /// </summary>
        public bool IsUsingOnlyIFrameEnabled()
        {
            return true;
        }

        public void AddZone(MDZoneDef zone)
        {
            throw new System.NotImplementedException();
        }

        public void RemoveZone(MDZoneDef zone)
        {
            throw new System.NotImplementedException();
        }

        public void ClearZones()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithDeviceMotionDetectorActive()
        {
            // Unlike the counts below, this one does not require the motion detector to be
            // enabled.
            return _secChannels.Count(secChannel => secChannel.IsCamMDEnabled);
        }

        public int GetCountOfChannelsWithUsingOptimizedAnalyzeTemp()
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled && secChannel.IsUseOprimizedAnalyzeTemp);
        }

        /// <summary>
        /// Uses the same condition as GetCountOfChannelsWithAnalyseTempIsActive, so both return the
        /// same number.
        /// </summary>
        public int GetCountOfChannelsWithUsingAnalyzeTempIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled && secChannel.IsUseAnalyzeTemp);
        }

        public int GetCountOfChannelsWithGeneratingMotionStartEndEventsIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled && secChannel.MotionStartEndEventEnabled);
        }

        public int GetCountOfChannelsWithSelectedStreamForAnalyse(StreamTypes streamType)
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled && secChannel.AnalyseStreamType == streamType);
        }

        public int GetCountOfChannelsWithAnalyseTempIsActive()
        {
            return _secChannels.Count(channel => channel.IsMotionDetectorEnabled && channel.IsUseAnalyzeTemp);
        }

        public int GetCountOfChannelsWithMotionDetectorIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled);
        }

        public int GetCountOfChannelsWithUsingOnlyIFrameIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.IsMotionDetectorEnabled && secChannel.UseOnlyIFrame);
        }

        /// <summary>
        /// On: each channel gets CanTurnOnMotionDetector's answer; off: the inverse of
        /// CanTurnOffMotionDetector, so a channel that cannot be switched off stays on. Null
        /// returns before anything, including the follow-up steps.
        /// </summary>
        public void ApplyIsMotionDetectorEnabledSettings(bool? isMotionDetectorActive)
        {
            if (isMotionDetectorActive == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                if (isMotionDetectorActive.Value)
                {
                    var canTurnOn = _channelMotionDetectorFeatures.CanTurnOnMotionDetector(channel);
                    channel.IsMotionDetectorEnabled = canTurnOn;
                }
                else
                {
                    var canTurnOff = _channelMotionDetectorFeatures.CanTurnOffMotionDetector(channel);
                    channel.IsMotionDetectorEnabled = !canTurnOff;
                }
            }
            // Runs after every channel has its new enabled state, so the dependent settings are
            // reapplied to the new set of channels.
            ApplyAnalyseStreamTypeSettings();
            ApplyIsDeviceMotionDetectorEnabledSettings();
            ApplyMotionStartEndEventEnabledSettings();
            ApplyAnalyseType();
        }

        public void ApplyAnalyzeTemp()
        {
            if (_analyzeTemp == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                // Only channels that use analyze temp get the value. Example: with a value of 5
                // and three channels, one of them not using it, two channels get 5 and the third
                // keeps its own.
                if (channel.IsUseAnalyzeTemp)
                {
                    channel.AnalyzeTemp = _analyzeTemp.Value;
                }
            }
        }

        private void ApplyIsUseAnalyzeTempSettings()
        {
            if (_isAnalyzeTempActive == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                if (!_isAnalyzeTempActive.Value)
                {
                    channel.IsUseAnalyzeTemp = false;
                }
                else
                {
                    var canUse = _channelMotionDetectorFeatures.CanUseAnalyzeTemp(channel);
                    channel.IsUseAnalyzeTemp = canUse;
                }
            }
        }

        private void ApplyIsUseOprimizedAnalyzeTempSettings()
        {
            if (_isUsingOptimizedAnalyzeTempActive == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                // Copied to each channel as it is, with no feature check.
                channel.IsUseOprimizedAnalyzeTemp = _isUsingOptimizedAnalyzeTempActive.Value;
            }
        }

        private void ApplyUseOnlyIFrameSettings()
        {
            if (_isUsingOnlyIFrameActive == null)
            {
                return;
            }           
            foreach (var channel in _secChannels)
            {
                if (!_isUsingOnlyIFrameActive.Value)
                {
                    // Off is applied everywhere; on follows CanUseOnlyIFrame per channel.
                    channel.UseOnlyIFrame = false;
                }
                else
                {
                    var canUse = _channelMotionDetectorFeatures.CanUseOnlyIFrame(channel);
                    channel.UseOnlyIFrame = canUse;
                }
            }
        }

        private void ApplyAnalyseType()
        {
            ApplyUseOnlyIFrameSettings();
            ApplyIsUseOprimizedAnalyzeTempSettings();
            ApplyIsUseAnalyzeTempSettings();
        }

        private void ApplyMotionStartEndEventEnabledSettings()
        {
            if (_isGeneratingMotionStartEndEventsActive == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                if (!_isGeneratingMotionStartEndEventsActive.Value)
                {
                    channel.MotionStartEndEventEnabled = false;
                }
                else
                {
                    var enabled = _channelMotionDetectorFeatures.IsMotionStartEndEventEnabled(channel);
                    channel.MotionStartEndEventEnabled = enabled;
                }
            }
        }

        private void ApplyAnalyseStreamTypeSettings()
        {
            if (_analyseStreamType == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                // The main stream is set without a check. The alternative stream is set only where
                // IsAltStreamTypeForAnalyseEnabled allows it, and other channels fall back to
                // main. Example: asking for alternative on two channels, one allowed, gives one
                // alternative and one main.
                if (_analyseStreamType.Value == StreamTypes.MainStream)
                {
                    channel.AnalyseStreamType = StreamTypes.MainStream;
                    continue;
                }

                if (_channelMotionDetectorFeatures.IsAltStreamTypeForAnalyseEnabled(channel))
                {
                    channel.AnalyseStreamType = StreamTypes.AlternativeStream;
                }
                else
                {
                    channel.AnalyseStreamType = StreamTypes.MainStream;
                }
            }
        }

        private void ApplyIsDeviceMotionDetectorEnabledSettings()
        {
            if (_isDeviceMotionDetectorActive == null)
            {
                return;
            }
            foreach (var channel in _secChannels)
            {
                // On: IsCamMDEnabled follows CanUseDeviceMotionDetector. Off: it becomes the
                // inverse of CanUseInternalMotionDetector, so a channel that cannot use the
                // internal detector stays on the device detector.
                if (_isDeviceMotionDetectorActive.Value)
                {
                    var userDeviceMd = _channelMotionDetectorFeatures.CanUseDeviceMotionDetector(channel);
                    channel.IsCamMDEnabled = userDeviceMd;
                }
                else
                {
                    var userInternalMd = _channelMotionDetectorFeatures.CanUseInternalMotionDetector(channel);
                    channel.IsCamMDEnabled = !userInternalMd;
                }
            }
        }
    }
}
