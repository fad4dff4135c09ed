namespace Configurator.TabCameras.CommonConfigLogic
{
    using Gardalor.Config;

    internal class ChannelDeviceArchiveSettings : IChannelDeviceArchiveSettings
    {
        public ChannelDeviceArchiveSettings(SecChannel secChannel)
        {
            this.SecChannel = secChannel;
        }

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
    }
}
