/*
 * Adapts one SecChannel to IChannelArchiveSettings: archive flags, schedule, playback speeds, pre
 * and post motion times and stream choice are read from and written to the channel directly. The
 * constructor builds three sub-objects for general, thinning and on-device archive settings, all
 * wrapping that same channel, so they share its state. The GetCountOf... methods answer per-site
 * validator questions for this single channel with 1 or 0, and they count only while the channel's
 * archive is on.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System.Collections.Generic;
    using Gardalor;
    using Gardalor.Config;

    internal class ChannelArchiveSettings : IChannelArchiveSettings
    {
        private readonly SecChannel _secChannel;

        public ChannelArchiveSettings(SecChannel secChannel)
        {
            this._secChannel = secChannel;
            // All three sub-settings get the same channel instance; none of them holds a copy of
            // its values.
            this.ChannelGeneralSettings = new ConcreteChannelGeneralSettings(secChannel);
            this.ThinningSettings = new ChannelArchiveThinningSettings(secChannel);
            this.DeviceArchiveSettings = new ChannelDeviceArchiveSettings(secChannel);
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }

        public IChannelDeviceArchiveSettings DeviceArchiveSettings { get; }

        public IChannelArchiveThinningSettings ThinningSettings { get; }

        /// <summary>
        /// Read-only and driven by the channel's IsSoundOn flag, not by IsSoundRecOn, which
        /// IsSoundRecActive below reads and writes.
        /// </summary>
        public bool IsSoundRecEnabled
        {
            get
            {
                return this._secChannel.IsSoundOn;
            }
        }

        public WeekIntervals ArchiveSheduleWeekIntervals
        {
            get
            {
                return this._secChannel.ArchiveSheduleWeekIntervals;
            }
            set
            {
                this._secChannel.ArchiveSheduleWeekIntervals = value;
            }
        }

        public List<double> ArchivePlaybackSpeeds
        {
            get
            {
                return this._secChannel.ArchivePlaybackSpeeds;
            }
            set
            {
                _secChannel.ArchivePlaybackSpeeds = value;
            }
        }

        public bool? IsArchiveActive
        {
            get
            {
                return this._secChannel.ArchiveEnabled;
            }
            set
            {
                // Null becomes false, so a cleared value turns the channel's archive off, and
                // every count method below then returns 0.
                this._secChannel.ArchiveEnabled = value.GetValueOrDefault();
            }
        }

        public bool? IsArcRecTempActive
        {
            get
            {
                return this._secChannel.ArcRecTempEnabled;
            }
            set
            {
                this._secChannel.ArcRecTempEnabled = value.GetValueOrDefault();
            }
        }

        public bool? IsSoundRecActive
        {
            get
            {
                return this._secChannel.IsSoundRecOn;
            }
            set
            {
                this._secChannel.IsSoundRecOn = value.GetValueOrDefault();
            }
        }

        public ChannelArchiveModes ArchiveMode
        {
            get
            {
                return this._secChannel.ArchiveMode;
            }
            set
            {
                this._secChannel.ArchiveMode = value;
            }
        }

        public int? ArcRecTemp
        {
            get
            {
                return this._secChannel.ArcRecTemp;
            }
            set
            {
                // Null is stored as 0.
                this._secChannel.ArcRecTemp = value.GetValueOrDefault();
            }
        }

        public int ArcPreMotionDetectorRecTime
        {
            get
            {
                return this._secChannel.ArcPreMDRecTime;
            }
            set
            {
                // Stored without any range check; the unit is whatever SecChannel uses for
                // ArcPreMDRecTime and ArcPostMDRecTime.
                this._secChannel.ArcPreMDRecTime = value;
            }
        }

        public int ArcPostMotionDetectorRecTime
        {
            get
            {
                return this._secChannel.ArcPostMDRecTime;
            }
            set
            {
                this._secChannel.ArcPostMDRecTime = value;
            }
        }

        public StreamTypes? ArchiveStreamType
        {
            get
            {
                return this._secChannel.ArchiveStreamType;
            }
            set
            {
                // Null is stored as the zero value of StreamTypes, unlike
                // ChannelAnalyticsSettings.AnalyseStreamType, which falls back to MainStream by
                // name.
                this._secChannel.ArchiveStreamType = value.GetValueOrDefault();
            }
        }

        public bool? IsAllowingChangeArchiveStreamActive
        {
            get
            {
                return this._secChannel.AllowChangeArchiveStream;
            }
            set
            {
                this._secChannel.AllowChangeArchiveStream = value.GetValueOrDefault();
            }
        }

        public bool IsArchivingStreamMjpeg()
        {
            return this._secChannel.IsArchivingStreamMjpeg();
        }

        // The counts of the validators, for this one channel (1 or 0), as the site's settings count its channels.
        public int GetCountOfChannelsWithAllowChangeArchiveStream() => Count(this._secChannel.AllowChangeArchiveStream);

        public int GetCountOfChannelsWithArchiveRecTempIsActive() => Count(this._secChannel.ArcRecTempEnabled);

        /// <summary>
        /// Count(true) reduces to the archive flag alone: 1 when the archive is on, 0 when it is
        /// off.
        /// </summary>
        public int GetCountOfChannelsWithArchiveIsActive() => Count(true);

        /// <summary>
        /// Example: with ArchiveEnabled true and ArchiveStreamType equal to the requested type the
        /// result is 1; with the archive off it is 0 whatever the stream.
        /// </summary>
        public int GetCountOfChannelsWithSelectedStreamForArchive(StreamTypes selectedStreamType) => Count(this._secChannel.ArchiveStreamType == selectedStreamType);

        public int GetCountOfChannelsWithSoundRecIsActive() => Count(this._secChannel.IsSoundRecOn);

        public int GetCountOfChannelsWithArchiveTypeBySchedule() => Count(this._secChannel.ArchiveMode == ChannelArchiveModes.Schedule);

        /// <summary>
        /// Tests the same ArcRecTempEnabled flag as GetCountOfChannelsWithArchiveRecTempIsActive,
        /// so the two always return the same number.
        /// </summary>
        public int GetCountOfChannelsWithRecordSpeedIsActive() => Count(this._secChannel.ArcRecTempEnabled);

        /// <summary>Only a channel whose archive is on counts.</summary>
        private int Count(bool condition) => this._secChannel.ArchiveEnabled && condition ? 1 : 0;
    }
}
