/*
 * Lets one editor drive the archive settings of a whole group of SecChannel objects at once. Each
 * group field is a tri-state: a value the user chose for all channels, or null (Undefined for the
 * mode) when there is no common choice. Most setters store the value and then push it to every
 * channel right away. Turning a feature off is forced on each channel. Turning it on gives each
 * channel the result of the matching IOneChannelArchiveFeatures check. ArcRecTemp and the thinning
 * numbers are held until ApplyTextSettings, and the count methods read the channels directly.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelArchiveSettings : IChannelArchiveSettings
    {
        /// <summary>
        /// Passed by reference to the general, device and thinning sub-settings built in the
        /// constructor, so all of them read and write the same SecChannel objects.
        /// </summary>
        private readonly List<SecChannel> _secChannels;
        private readonly IOneChannelArchiveFeatures _oneChannelFeatures;

        /// <summary>
        /// For these nullable fields, null means no common choice for the group, and the matching
        /// Apply method then returns without touching any channel.
        /// </summary>
        private bool? _isArchiveActive;
        /// <summary>
        /// Uses ChannelArchiveModes.Undefined as its no-choice value instead of null.
        /// </summary>
        private ChannelArchiveModes _archiveMode;
        private WeekIntervals _archiveSheduleWeekIntervals;
        private StreamTypes? _archiveStreamType;
        private bool? _isAllowingChangeArchiveStreamActive;
        private bool? _isArcRecTempActive;
        /// <summary>
        /// Held until ApplyTextSettings; the ArcRecTemp setter below only stores it.
        /// </summary>
        private int? _arcRecTemp;
        private bool? _isSoundRecActive;


        public MultiChannelArchiveSettings(List<SecChannel> secChannels, IOneChannelArchiveFeatures oneChannelArchiveFeatures)
        {
            _secChannels = secChannels;
            ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);
            _oneChannelFeatures = oneChannelArchiveFeatures;
            DeviceArchiveSettings = new MultiChannelDeviceArchiveSettings(secChannels, oneChannelArchiveFeatures);
            ThinningSettings = new MultiChannelArchiveThinningSettings(secChannels, oneChannelArchiveFeatures);
            _isArchiveActive = null;
            _archiveSheduleWeekIntervals = null;
            _archiveStreamType = null;
            _isAllowingChangeArchiveStreamActive = null;
            _isArcRecTempActive = null;
            _arcRecTemp = null;
            _isSoundRecActive = null;
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }

        public IChannelArchiveThinningSettings ThinningSettings { get; }

        public IChannelDeviceArchiveSettings DeviceArchiveSettings { get; }

        /// <summary>
        /// A constant true for the group; no channel is read.
        /// </summary>
        public bool IsSoundRecEnabled
        {
            get { return true; }
        }

        public bool? IsArchiveActive
        {
            get { return _isArchiveActive; }
            set
            {
                _isArchiveActive = value;
                // ArchiveEnabled is rewritten first, then every group choice already made for
                // mode, stream, allow-change, schedule and thinning is pushed again against the
                // updated flags. Each applier does nothing if its own field is null.
                ApplyArchiveEnabledSettings();
                ApplyArchiveModeSettings();
                ApplyArchiveStreamTypeSettings();
                ApplyAllowChangeArchiveStreamSettings();
                ApplyArchiveSheduleWeekIntervalsSettings();
                ThinningSettings.ApplyTextSettings();
            }
        }

        public ChannelArchiveModes ArchiveMode
        {
            get { return _archiveMode; }
            set
            {
                _archiveMode = value;
                ApplyArchiveModeSettings();
            }
        }

        public WeekIntervals ArchiveSheduleWeekIntervals
        {
            get { return _archiveSheduleWeekIntervals; }
            set
            {
                _archiveSheduleWeekIntervals = value;
                ApplyArchiveSheduleWeekIntervalsSettings();
            }
        }


        public StreamTypes? ArchiveStreamType
        {
            get { return _archiveStreamType; }
            set
            {
                _archiveStreamType = value;
                ApplyArchiveStreamTypeSettings();
                // The allow-change flag is pushed again after every stream change, whenever the
                // group has a value for it.
                ApplyAllowChangeArchiveStreamSettings();
            }
        }

        public bool? IsAllowingChangeArchiveStreamActive
        {
            get { return _isAllowingChangeArchiveStreamActive; }
            set
            {
                _isAllowingChangeArchiveStreamActive = value;
                ApplyAllowChangeArchiveStreamSettings();
            }
        }

        public bool IsArchivingStreamMjpeg()
        {
            return false;
        }

        /// <summary>
        /// Like the other counters here, this skips channels whose ArchiveEnabled is false, so a
        /// disabled channel with ArcRecTempEnabled set is not counted.
        /// </summary>
        public int GetCountOfChannelsWithArchiveRecTempIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.ArcRecTempEnabled);
        }

        public int GetCountOfChannelsWithArchiveIsActive()
        {
            // The only archive counter with no second condition.
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled);
        }

        public int GetCountOfChannelsWithAllowChangeArchiveStream()
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.AllowChangeArchiveStream);
        }

        public int GetCountOfChannelsWithSelectedStreamForArchive(StreamTypes selectedStreamType)
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.ArchiveStreamType == selectedStreamType);
        }

        public int GetCountOfChannelsWithSoundRecIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.IsSoundRecOn);
        }

        public int GetCountOfChannelsWithArchiveTypeBySchedule()
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.ArchiveMode == ChannelArchiveModes.Schedule);
        }

        public int GetCountOfChannelsWithRecordSpeedIsActive()
        {
            return _secChannels.Count(secChannel => secChannel.ArchiveEnabled && secChannel.ArcRecTempEnabled);
        }

        public bool? IsArcRecTempActive
        {
            get { return _isArcRecTempActive; }
            set
            {
                _isArcRecTempActive = value;
                ApplyArcRecTempEnabledSettings();
            }
        }

        public int? ArcRecTemp
        {
            get { return _arcRecTemp; }
            // Only stores the value; it reaches the channels when ApplyTextSettings runs.
            set { _arcRecTemp = value; }
        }

        /// <summary>
        /// Pushes ArcRecTemp to the channels first, then the thinning values through
        /// ThinningSettings.
        /// </summary>
        public void ApplyTextSettings()
        {
            ApplyArcRecTempSettings();
            ThinningSettings.ApplyTextSettings();
        }

        private void ApplyArcRecTempSettings()
        {
            if (_arcRecTemp == null)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Only channels for which IsArcRecTempActive holds receive the value; the others
                // keep their own.
                if (_oneChannelFeatures.IsArcRecTempActive(ch))
                {
                    ch.ArcRecTemp = _arcRecTemp.Value;
                }
            }
        }

        private void ApplyArchiveEnabledSettings()
        {
            if (!_isArchiveActive.HasValue)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Off is forced on every channel, while on is granted per channel by
                // IsArchiveEnabled. For example, three channels where one fails the check end as
                // true, true, false.
                if (!_isArchiveActive.Value)
                {
                    ch.ArchiveEnabled = false; 
                }
                else
                {
                    var isChannelArchiveActive = _oneChannelFeatures.IsArchiveEnabled(ch);
                    ch.ArchiveEnabled = isChannelArchiveActive;
                }
            }
        }

        private void ApplyArchiveModeSettings()
        {
            // Undefined means no common mode was picked, so every channel keeps its mode.
            if (_archiveMode == ChannelArchiveModes.Undefined)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Channels whose archive is not enabled and active keep their current mode.
                if (_oneChannelFeatures.IsArchiveEnabledAndActive(ch))
                {
                    ch.ArchiveMode = _archiveMode;
                }
            }
        }

        private void ApplyArchiveSheduleWeekIntervalsSettings()
        {
            if (_archiveSheduleWeekIntervals == null)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Every channel in schedule mode is given the same WeekIntervals object, not a
                // copy.
                if (_oneChannelFeatures.IsArchiveModeBySchedule(ch))
                {
                    ch.ArchiveSheduleWeekIntervals = _archiveSheduleWeekIntervals;
                }
            }
        }

        private void ApplyArchiveStreamTypeSettings()
        {
            if (!_archiveStreamType.HasValue)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Main goes to every channel, whether or not its archive is enabled. Any other
                // choice becomes Alt only where IsAltStreamForArchiveEnabled holds, and Main
                // elsewhere. For example, choosing Alt for two channels, one of which fails the
                // check, gives Alt and Main.
                if (_archiveStreamType == StreamTypes.Main)
                {
                    ch.ArchiveStreamType = StreamTypes.Main;
                }
                else
                {
                    var isAltStreamAndActive = _oneChannelFeatures.IsAltStreamForArchiveEnabled(ch);
                    ch.ArchiveStreamType = isAltStreamAndActive ? StreamTypes.Alt : StreamTypes.Main;
                }
            }
        }

        private void ApplyAllowChangeArchiveStreamSettings()
        {
            if (!_isAllowingChangeArchiveStreamActive.HasValue)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // Follows the same tri-state rule: false clears every channel, and true asks
                // IsAllowChangeArchiveStreamEnabled for each channel.
                if (!_isAllowingChangeArchiveStreamActive.Value)
                {
                    ch.AllowChangeArchiveStream = false;
                }
                else
                {
                    var isChannelInfoStreamActive = _oneChannelFeatures.IsAllowChangeArchiveStreamEnabled(ch);
                    ch.AllowChangeArchiveStream = isChannelInfoStreamActive;
                }
            }
        }

        private void ApplyArcRecTempEnabledSettings()
        {
            if (!_isArcRecTempActive.HasValue)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                if (!_isArcRecTempActive.Value)
                {
                    ch.ArcRecTempEnabled = false; 
                }
                else
                {
                    // Enabling follows IsArchiveEnabledAndActive, whereas ApplyArcRecTempSettings
                    // gates the pushed value with IsArcRecTempActive.
                    var isChannelArchiveRecTempActive = _oneChannelFeatures.IsArchiveEnabledAndActive(ch);
                    ch.ArcRecTempEnabled = isChannelArchiveRecTempActive;
                }
            }
        }

        /// <summary>
        /// The common playback speeds of the channels, null when they differ; a list set goes to every channel, null
        /// leaves each channel's own.
        /// </summary>
        public List<double> ArchivePlaybackSpeeds
        {
            get
            {
                // With no channels, FirstOrDefault gives null, so the getter returns null.
                // SequenceEqual is order-sensitive: {1, 2, 4} on all channels returns a copy, but
                // {1, 2, 4} beside {1, 4, 2} or {1, 2} returns null.
                var first = _secChannels.FirstOrDefault()?.ArchivePlaybackSpeeds;
                if (first == null || _secChannels.Any(ch => ch.ArchivePlaybackSpeeds == null || !ch.ArchivePlaybackSpeeds.SequenceEqual(first)))
                {
                    return null;
                }

                // Returns a copy, so edits to the returned list do not alter any channel's list.
                return new List<double>(first);
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                foreach (var ch in _secChannels)
                {
                    // Each channel gets its own list, so later edits to one channel's speeds, or
                    // to the caller's list, do not reach the others.
                    ch.ArchivePlaybackSpeeds = new List<double>(value);
                }
            }
        }

        /// <summary>
        /// Pre and post motion recording times: the channels' common value (0 when they differ); a value set goes to
        /// every channel whose archive is enabled and active.
        /// </summary>
        public int ArcPreMotionDetectorRecTime
        {
            get { return GetCommonValue(ch => ch.ArcPreMDRecTime); }
            set { ApplyToActiveArchives(ch => ch.ArcPreMDRecTime = value); }
        }

        public int ArcPostMotionDetectorRecTime
        {
            get { return GetCommonValue(ch => ch.ArcPostMDRecTime); }
            set { ApplyToActiveArchives(ch => ch.ArcPostMDRecTime = value); }
        }

        private int GetCommonValue(System.Func<SecChannel, int> value)
        {
            // Distinct leaves one entry only when every channel agrees. Values 5, 5, 5 give 5; 5,
            // 10 give 0; no channels gives 0. A common value of 0 therefore looks the same as a
            // mixed group.
            var values = _secChannels.Select(value).Distinct().ToList();
            return values.Count == 1 ? values[0] : 0;
        }

        private void ApplyToActiveArchives(System.Action<SecChannel> apply)
        {
            foreach (var ch in _secChannels)
            {
                // Channels failing IsArchiveEnabledAndActive keep their current value.
                if (_oneChannelFeatures.IsArchiveEnabledAndActive(ch))
                {
                    apply(ch);
                }
            }
        }

        /// <summary>
        /// Not part of the IsArchiveActive cascade; this is pushed only when its own setter runs.
        /// </summary>
        public bool? IsSoundRecActive
        {
            get { return _isSoundRecActive; }
            set
            {
                _isSoundRecActive = value;
                ApplyIsSoundRecOnSettings();
            }
        }

        private void ApplyIsSoundRecOnSettings()
        {
            if (!_isSoundRecActive.HasValue)
            {
                return;
            }

            foreach (var ch in _secChannels)
            {
                // False clears IsSoundRecOn on every channel; true sets each channel to its
                // IsSoundRecOnEnabled result.
                if (!_isSoundRecActive.Value)
                {
                    ch.IsSoundRecOn = false;
                }
                else
                {
                    var isChannelSoundRecActive = _oneChannelFeatures.IsSoundRecOnEnabled(ch);
                    ch.IsSoundRecOn = isChannelSoundRecActive;
                }
            }
        }

    }
}
