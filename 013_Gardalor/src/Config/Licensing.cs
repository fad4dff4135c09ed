using System;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>
    /// Licence parameters: what a licence allows (the server's licence check fills them), or what a configuration
    /// uses on a server (LicenseCheckHelper.GetUsedLicParams).
    /// </summary>
    [Serializable]
    public partial class LicParams
    {
        public int MaxServers { get; set; }

        public int MaxCameras { get; set; }

        public int MaxSoundChannels { get; set; }

        public int MaxPTZChannels { get; set; }
    }

    public static class LicenseCheckHelper
    {
        /// <summary>The id of the server's licence (its key); null while the server has no licence.</summary>
        public static string LicenseId { get; set; }

        /// <summary>What the configuration uses on the server: its channels, those with sound, those with PTZ.</summary>
        public static LicParams GetUsedLicParams(CommonConfig config, Guid serverId)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            var channels = config.ChannelsConfig.SecChannels.Where(c => c.ServerId == serverId && !c.IsDisabled).ToList();
            return new LicParams
            {
                MaxServers = config.GetServer(serverId) != null ? 1 : 0,
                MaxCameras = channels.Count,
                MaxSoundChannels = channels.Count(c => c.IsSoundOn),
                MaxPTZChannels = channels.Count(c => c.IsPTZ)
            };
        }
    }

    /// <summary>The features that the product (its edition and licence) leaves out.</summary>
    public interface IDisabledFeaturesInfo
    {
        bool IsRestApiDisabled();
    }

    /// <summary>An archive drive of the server's settings.</summary>
    [Serializable]
    public class ArchiveDriveSettings
    {
        public Guid DriveId { get; set; }

        public string DriveName { get; set; }

        /// <summary>The archive's folder on the drive, under DriveName.</summary>
        public string Path { get; set; }

        /// <summary>The most archive the drive may hold, in MB.</summary>
        public int MaxArchiveSize { get; set; }

        /// <summary>The free space the archive leaves on the drive, in MB.</summary>
        public int MinFreeSpace { get; set; }
    }
}

namespace Gardalor.ConfigProviding
{
    /// <summary>The configuration could not be saved because another change of it came first.</summary>
    [Serializable]
    public class ConfigStorageConfigurationSaveException : GardalorException
    {
        public ConfigStorageConfigurationSaveException(string message)
            : base(message)
        {
        }

        protected ConfigStorageConfigurationSaveException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
