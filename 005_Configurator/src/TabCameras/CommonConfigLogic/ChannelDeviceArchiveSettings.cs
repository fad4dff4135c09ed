/*
 * Forwards one channel's on-device archive settings to its SecChannel: storage type, use of the
 * device archive, synchronization, and the SD video correction and stabilization flags. The
 * nullable setters store null as false. The count methods give validators 1 or 0 for this channel,
 * and the sync, correction and stabilization counts are 1 only while the device archive itself is
 * in use.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using Gardalor.Config;

    internal class ChannelDeviceArchiveSettings : IChannelDeviceArchiveSettings
    {
        public ChannelDeviceArchiveSettings(SecChannel secChannel)
        {
            this.SecChannel = secChannel;
        }

        /// <summary>
        /// The class keeps no state other than this channel reference.
        /// </summary>
        public SecChannel SecChannel { get; }

        public DeviceStorageType DeviceStorageType
        {
            get
            {
                return SecChannel.DeviceStorageType;
            }
            set
            {
                SecChannel.DeviceStorageType = value;
            }
        }

        public bool? IsDeviceArchiveActive
        {
            get
            {
                return this.SecChannel.IsUseDeviceArchive;
            }
            set
            {
                // Null becomes false, which also drops every count below to 0.
                this.SecChannel.IsUseDeviceArchive = value.GetValueOrDefault();
            }
        }

        public bool? IsDeviceArchiveSyncActive
        {
            get
            {
                return SecChannel.DeviceArchiveSynchronization;
            }
            set
            {
                SecChannel.DeviceArchiveSynchronization = value.GetValueOrDefault();
            }
        }

        public bool? SdVideoCorrectionIsActive
        {
            get
            {
                return SecChannel.SDVideoCorrectionEnabled;
            }
            set
            {
                SecChannel.SDVideoCorrectionEnabled = value.GetValueOrDefault();
            }
        }

        public bool? SdVideoStabilizationIsActive
        {
            get
            {
                return SecChannel.SDVideoStabilizationEnabled;
            }
            set
            {
                SecChannel.SDVideoStabilizationEnabled = value.GetValueOrDefault();
            }
        }

        // The counts of the validators, for this one channel (1 or 0).
        public int GetCountOfChannelsWithDeviceArchiveIsActive() => this.SecChannel.IsUseDeviceArchive ? 1 : 0;

        /// <summary>
        /// Example: device archive on and stabilization on gives 1, while stabilization on with the
        /// device archive off gives 0.
        /// </summary>
        public int GetCountOfChannelsWithArchiveStabilizationIsActive() => this.SecChannel.IsUseDeviceArchive && this.SecChannel.SDVideoStabilizationEnabled ? 1 : 0;

        public int GetCountOfChannelsWithArchiveCorrectionIsActive() => this.SecChannel.IsUseDeviceArchive && this.SecChannel.SDVideoCorrectionEnabled ? 1 : 0;

        public int GetCountOfChannelsWithArchiveSyncIsActive() => this.SecChannel.IsUseDeviceArchive && this.SecChannel.DeviceArchiveSynchronization ? 1 : 0;
    }
}
