/*
 * Decides, for a single channel, which archive options are available by combining the channel's
 * own flags with device-type capabilities from IDeviceInfoProvider. Most checks build on
 * IsArchiveEnabledAndActive, which needs a channel that is not registrator-only and has its
 * archive switched on; options such as schedule mode, alternative stream, temporary recording and
 * sound each add one more flag. The device-archive and synchronization methods decide whether a
 * toggle may be switched in each direction.
 */
using Gardalor;
using Gardalor.Config;
using Configurator.Common;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    class OneChannelArchiveFeatures : IOneChannelArchiveFeatures
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public OneChannelArchiveFeatures(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public bool IsArchiveEnabled(SecChannel secChannel)
        {
            return !secChannel.IsOnlyRegistratorChannel;
        }

        public bool IsArchiveEnabledAndActive(SecChannel secChannel)
        {
            return IsArchiveEnabled(secChannel)
                && secChannel.ArchiveEnabled;
        }

        /// <summary>
        /// Each step in this chain adds one condition: schedule mode needs a channel that is not
        /// registrator-only, has its archive on, and has ArchiveMode set to Schedule.
        /// </summary>
        public bool IsArchiveModeBySchedule(SecChannel secChannel)
        {
            return IsArchiveEnabledAndActive(secChannel)
                && secChannel.ArchiveMode == ChannelArchiveModes.Schedule;
        }

        public bool IsAltStreamForArchiveEnabled(SecChannel secChannel)
        {
            return IsArchiveEnabledAndActive(secChannel) && secChannel.UseAlternativeStream;
        }

        public bool IsAllowChangeArchiveStreamEnabled(SecChannel secChannel)
        {
            // Needs the full alternative-stream chain and ArchiveStreamType already set to
            // Alternative.
            return IsAltStreamForArchiveEnabled(secChannel) && secChannel.ArchiveStreamType == StreamTypes.Alternative;
        }

        public bool IsArcRecTempActive(SecChannel secChannel)
        {
            return IsArchiveEnabledAndActive(secChannel) && secChannel.ArcRecTempEnabled;
        }

        public bool IsSoundRecOnEnabled(SecChannel secChannel)
        {
            return IsArchiveEnabledAndActive(secChannel) && secChannel.IsSoundOn;
        }

        public bool IsLayer2ForThinningEnabled(SecChannel secChannel)
        {
            return IsArchiveEnabledAndActive(secChannel) && secChannel.ArchiveThinningSettings.Layer1.LayerEnabled == true;
        }

        public bool CanTurnOffDeviceArchiveUsing(SecChannel secChannel)
        {
            // Turning off is refused only for a registrator-only channel whose device type
            // supports concurrent storage access; every other channel may turn it off.
            bool canTurnOffDeviceArchiveUsingByRestriction = secChannel.IsOnlyRegistratorChannel && _deviceInfoProvider.StorageConcurrentAccessIsSupported(secChannel.DevTypeId);
            if (canTurnOffDeviceArchiveUsingByRestriction)
                return false;

            return true;
        }

        public bool CanTurnOnDeviceArchiveUsing(SecChannel secChannel)
        {
            // Device types without archive support are refused first. After that, concurrent
            // storage access support alone allows it; without that support, the channel must not
            // be registrator-only and must have its archive on.
            if (!_deviceInfoProvider.ArchiveIsSupported(secChannel.DevTypeId))
                return false;

            bool onlyRegistratorChannel = secChannel.IsOnlyRegistratorChannel;
            bool devArchSupported = _deviceInfoProvider.StorageConcurrentAccessIsSupported(secChannel.DevTypeId);
            bool archiveEnabled = secChannel.ArchiveEnabled;

            if (devArchSupported)
                return true;

            if (!onlyRegistratorChannel && archiveEnabled)
                return true;

            return false;
        }

        /// <summary>
        /// Switching sync off is allowed for registrator-only channels and for channels not using
        /// the device archive; it is refused only when the archive is on and the device lacks
        /// concurrent storage access.
        /// </summary>
        public bool CanTurnOffDeviceArchiveSynchronization(SecChannel secChannel)
        {
            if (secChannel.IsOnlyRegistratorChannel)
                return true;

            if (!secChannel.IsUseDeviceArchive)
                return true;

            bool archiveEnabled = secChannel.ArchiveEnabled;
            bool devArchSupported = _deviceInfoProvider.StorageConcurrentAccessIsSupported(secChannel.DevTypeId);

            if (archiveEnabled && !devArchSupported)
                return false;

            return true;
        }

        /// <summary>
        /// The mirror case refuses registrator-only channels, channels not using the device
        /// archive, and channels whose archive is off on a device without concurrent storage
        /// access.
        /// </summary>
        public bool CanTurnOnDeviceArchiveSynchronization(SecChannel secChannel)
        {
            if (secChannel.IsOnlyRegistratorChannel)
                return false;

            if (!secChannel.IsUseDeviceArchive)
                return false;

            bool archiveEnabled = secChannel.ArchiveEnabled;
            bool devArchSupported = _deviceInfoProvider.StorageConcurrentAccessIsSupported(secChannel.DevTypeId);
            bool disabledByArchiveEnabled = !archiveEnabled && !devArchSupported;

            if (disabledByArchiveEnabled)
                return false;

            return true;
        }

        /// <summary>
        /// Needs the channel to use the device archive and the device type to support SD video
        /// correction; stabilization below follows the same pattern.
        /// </summary>
        public bool IsSdVideoCorrectionEnabled(SecChannel secChannel)
        {
            var videoCorrectionIsSupported = _deviceInfoProvider.SdVideoCorrectionIsSupported(secChannel.DevTypeId);
            var isSdVideoCorrectionEnabled = secChannel.IsUseDeviceArchive && videoCorrectionIsSupported;

            return isSdVideoCorrectionEnabled;
        }

        public bool IsSdVideoStabilizationEnabled(SecChannel secChannel)
        {
            var videoStabilizationIsSupported = _deviceInfoProvider.SdVideoStabilizationIsSupported(secChannel.DevTypeId);
            var isSdVideoStabilizationEnabled = secChannel.IsUseDeviceArchive && videoStabilizationIsSupported;

            return isSdVideoStabilizationEnabled;
        }
    }
}
