/*
 * Wraps one SecChannel so that editors can read and change its settings through per-area
 * interfaces. ChannelMotionDetectionSettings keeps no values of its own: each getter reads the
 * channel and each setter writes to it at once. Nullable setters turn null into a fixed default
 * before storing it. ChannelSettings builds one wrapper per settings area over the same
 * SecChannel, plus a server binding keyed by the channel's Id. An edit made through one wrapper
 * therefore changes the shared channel object rather than a private copy.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System.Collections.Generic;

    using Gardalor;
    using Gardalor.Config;

    internal class ChannelMotionDetectionSettings : IChannelMotionDetectionSettings
    {
        /// <summary>
        /// The channel every property and zone method reads and writes; set once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly SecChannel _secChannel;

        public ChannelMotionDetectionSettings(SecChannel secChannel)
        {
            _secChannel = secChannel;
            // This object makes its own general-settings wrapper. A ChannelSettings for the same
            // channel ends up with two ChannelGeneralSettings instances, both over one SecChannel.
            ChannelGeneralSettings = new ChannelGeneralSettings(secChannel);
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }
        /// <summary>
        /// Hands out the channel's own zone sequence, so it reflects the changes made by AddZone,
        /// RemoveZone and ClearZones.
        /// </summary>
        public IEnumerable<MDZoneDef> Zones
        {
            get
            {
                return _secChannel.Zones;
            }
        }
        public float MinObjHeight
        {
            get
            {
                return _secChannel.MinObjHeight;
            }
        }
        public float MinObjWidth
        {
            get
            {
                return _secChannel.MinObjWidth;
            }
        }
        public MdConfigModes MdConfigMode
        {
            get
            {
                return _secChannel.MdConfigMode;
            }
            set
            {
                // Unlike the nullable properties below, this value is passed through unchanged,
                // with no default substitution.
                _secChannel.MdConfigMode = value;
            }
        }
        public bool? IsDeviceMotionDetectorActive
        {
            get
            {
                return _secChannel.IsCamMDEnabled;
            }
            set
            {
                // Null is stored as false, so assigning null switches the camera-side detector
                // off.
                _secChannel.IsCamMDEnabled = value.GetValueOrDefault();
            }
        }
        public StreamTypes? AnalyseStreamType
        {
            get
            {
                return _secChannel.AnalyseStreamType;
            }
            set
            {
                // Null falls back to the alternative stream, so clearing the selection never
                // leaves the main stream chosen.
                _secChannel.AnalyseStreamType =
                    value.GetValueOrDefault(StreamTypes.AlternativeStream);
            }
        }
        public int? AnalyzeTemp
        {
            get
            {
                return _secChannel.AnalyzeTemp;
            }
            set
            {
                // Null is stored as 0.
                _secChannel.AnalyzeTemp = value.GetValueOrDefault();
            }
        }
        public bool? IsAnalyzeTempActive
        {
            get
            {
                return _secChannel.IsUseAnalyzeTemp;
            }
            set
            {
                _secChannel.IsUseAnalyzeTemp = value.GetValueOrDefault();
            }
        }
        public bool? IsGeneratingMotionStartEndEventsActive
        {
            get
            {
                return _secChannel.MotionStartEndEventEnabled;
            }
            set
            {
                _secChannel.MotionStartEndEventEnabled = value.GetValueOrDefault();
            }
        }
        public bool? IsUsingOnlyIFrameActive
        {
            get
            {
                return _secChannel.UseOnlyIFrame;
            }
            set
            {
                _secChannel.UseOnlyIFrame = value.GetValueOrDefault();
            }
        }
        public bool? IsUsingOptimizedAnalyzeTempActive
        {
            get
            {
                return _secChannel.IsUseOprimizedAnalyzeTemp;
            }
            set
            {
                _secChannel.IsUseOprimizedAnalyzeTemp = value.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Returns false only when the stream chosen for analysis has stream settings whose format
        /// is MPEG-4 Part 2. For example, with MainStream selected and main settings in
        /// MPEG4_Part2, the first flag is true and the method returns false. Missing settings, any
        /// other format, or a stream type other than these two all give true.
        /// </summary>
        public bool IsUsingOnlyIFrameEnabled()
        {
            bool primaryStreamVersionIsOk = _secChannel.AnalyseStreamType == StreamTypes.MainStream
                                            && _secChannel.MainStreamSettings != null &&
                                            _secChannel.MainStreamSettings.StreamFormat ==
                                            VideoStreamFormats.MPEG4_Part2;

            bool secondaryStreamVersionIsOk = _secChannel.AnalyseStreamType == StreamTypes.AlternativeStream
                                            && _secChannel.AlternativeStreamSettings != null &&
                                            _secChannel.AlternativeStreamSettings.StreamFormat ==
                                            VideoStreamFormats.MPEG4_Part2;

            return !primaryStreamVersionIsOk && !secondaryStreamVersionIsOk;
        }

        public int GetCountOfChannelsWithUsingOptimizedAnalyzeTemp()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithDeviceMotionDetectorActive()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithUsingAnalyzeTempIsActive()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithGeneratingMotionStartEndEventsIsActive()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithSelectedStreamForAnalyse(StreamTypes streamType)
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithAnalyseTempIsActive()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithMotionDetectorIsActive()
        {
            throw new System.NotImplementedException();
        }

        public int GetCountOfChannelsWithUsingOnlyIFrameIsActive()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// True only when interactive search and the face detector are both off and no analyst is
        /// attached to the channel. If any one of the three is on, the answer is false.
        /// </summary>
        public bool CanChangeAnalyseStreamTypeToAlternative()
        {
            return !_secChannel.IsInteractiveSearchEnabled
                   && !_secChannel.IsFaceDetectorEnabled
                   && !_secChannel.IsAttachedAnyAnalyst();
        }


        /// <summary>
        /// The zone methods delegate to the channel, and their effect shows through Zones.
        /// </summary>
        public void AddZone(MDZoneDef zone)
        {
            _secChannel.AddZone(zone);
        }

        public void RemoveZone(MDZoneDef zone)
        {
            _secChannel.RemoveZone(zone);
        }

        public void ClearZones()
        {
            _secChannel.ClearZones();
        }
    }

    /// <summary>
    /// Groups every settings area of one channel behind a single object. All the wrappers it builds
    /// share the same SecChannel.
    /// </summary>
    internal class ChannelSettings : IChannelSettings
    {
        public ChannelSettings(SecChannel secChannel, CommonConfig commonConfig)
        {
            SecChannel = secChannel;
            ChannelGeneralSettings = new ChannelGeneralSettings(secChannel);
            ChannelArchiveSettings = new ChannelArchiveSettings(secChannel);
            ChannelMotionDetectionSettings = new ChannelMotionDetectionSettings(secChannel);
            ChannelAnalyticsSettings = new ChannelAnalyticsSettings(secChannel);
            ChannelConnectionSettings = new ChannelConnectionSettings(secChannel);
            // Server binding is the only part that needs the common configuration; it looks the
            // channel up by Id rather than holding the SecChannel itself.
            ChannelToServersBinding = new OneChannelToServersBinding(commonConfig, secChannel.Id);
            ChannelEventProcessorsSettings = new TabAutomation.ExternalSystems.ChannelEventProcessorsSettings(secChannel);
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }
        public IChannelArchiveSettings ChannelArchiveSettings { get; }
        public IChannelMotionDetectionSettings ChannelMotionDetectionSettings { get; }
        public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }
        public IChannelConnectionSettings ChannelConnectionSettings { get; }
        public IChannelToServersBinding ChannelToServersBinding { get; }
        public TabAutomation.ExternalSystems.IChannelEventProcessorsSettings ChannelEventProcessorsSettings { get; }

        /// <summary>
        /// Exposed so that callers can reach the raw channel behind the wrappers.
        /// </summary>
        public SecChannel SecChannel { get; }
        public string Name
        {
            get { return SecChannel.Name; }
        }
        public bool? IsDisabled
        {
            get
            {
                return SecChannel.IsDisabled;
            }
            set
            {
                // Null is stored as false, so assigning null enables the channel.
                SecChannel.IsDisabled = value.GetValueOrDefault();
            }
        }
    }
}
