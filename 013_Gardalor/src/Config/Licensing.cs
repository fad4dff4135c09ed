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

        /// <summary>The edition of the system that the licence names.</summary>
        public SystemEditions SystemEdition { get; set; }

        /// <summary>The language of the licence, a culture name (e.g. "en-US"); null when the licence names none.</summary>
        public string Language { get; set; }

        /// <summary>Whether the licence ends (it names an end, TimeLimit).</summary>
        public bool IsTimeLimited => TimeLimit.HasValue;

        /// <summary>Whether the licence limits the clients connected at once (to MaxClients).</summary>
        public bool IsMaxClientsLimited { get; set; }

        public int MaxClients { get; set; }

        /// <summary>Whether the licence limits the face recognition database (to MaxFaceRecognDatabaseSize faces).</summary>
        public bool IsFaceRecognDatabaseLimited { get; set; }

        public int MaxFaceRecognDatabaseSize { get; set; }

        /// <summary>Whether the licence allows the video wall.</summary>
        public bool VideowallEnabled { get; set; }
    }

    /// <summary>The language of a licence for the user.</summary>
    public static class LicLanguageHelper
    {
        public static string CultureToString(string culture) =>
            string.IsNullOrEmpty(culture) ? string.Empty : System.Globalization.CultureInfo.GetCultureInfo(culture).DisplayName;
    }

    public static partial class LicenseCheckHelper
    {
        /// <summary>The id of the server's licence (its key); null while the server has no licence.</summary>
        public static string LicenseId { get; set; }

        public static SystemEditions DetermineSystemEdition(LicParams licParams) => licParams == null ? SystemEditions.Undefined : licParams.SystemEdition;

        public static string GetSystemEditionString(SystemEditions edition) => edition.ToString();

        /// <summary>
        /// What the configuration uses on the server: its enabled channels, those with sound (received or sent), with
        /// PTZ, and those with each licensed module (the face detector, the interactive search, the loud sound detector
        /// and the analytics plug-ins, by their ids).
        /// </summary>
        public static LicParams GetUsedLicParams(CommonConfig config, Guid serverId)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            var channels = config.ChannelsConfig.SecChannels.Where(c => c.ServerId == serverId && !c.IsDisabled).ToList();
            var used = new LicParams
            {
                MaxServers = config.GetServer(serverId) != null ? 1 : 0,
                MaxCameras = channels.Count,
                MaxSoundChannels = channels.Count(c => c.IsSoundOn || c.IsTransmitSoundOn),
                MaxPTZChannels = channels.Count(c => c.IsPTZ),
                MaxFaceDetectorChannels = channels.Count(c => c.IsFaceDetectorEnabled),
                MaxInteractiveSearchChannels = channels.Count(c => c.IsInteractiveSearchEnabled),
                MaxLoudSoundChannels = channels.Count(c => c.SoundDetectorEnable)
            };
            foreach (var channel in channels)
            {
                foreach (var analyst in channel.AttachedAnalysts ?? new List<Guid>())
                {
                    Action<LicParams> count;
                    if (AnalystCounters.TryGetValue(analyst, out count))
                        count(used);
                }
            }
            return used;
        }

        /// <summary>The licence parameter that each analytics plug-in (by its id) takes one of.</summary>
        private static readonly Dictionary<Guid, Action<LicParams>> AnalystCounters = new Dictionary<Guid, Action<LicParams>>
        {
            { new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8"), l => l.MaxFaceRecognChannels++ },
            { new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0"), l => l.MaxFaceRecognChannels++ },
            { new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9"), l => l.MaxPlateRecognChannels++ },
            { new Guid("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"), l => l.MaxTrackingChannels++ },
            { new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"), l => l.MaxPeopleCntChannels++ },
            { new Guid("65051ABD-6493-4078-A187-628A1E04FCEF"), l => l.MaxCrowdCountingChannels++ },
            { new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124"), l => l.MaxHeatMapChannels++ },
            { new Guid("35FC4843-AE5F-4954-8C38-B899224ED576"), l => l.MaxQueueCounterChannels++ },
            { new Guid("EDF48EE0-55B0-75C0-93A0-98E739AA6124"), l => l.MaxAbandonedObjectChannels++ },
            { new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"), l => l.MaxFishEyeChannels++ },
            { new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31"), l => l.MaxAutoMarshalChannels++ },
            { new Guid("C1E048A3-362B-4902-B588-51EA50A4B497"), l => l.MaxPersonalControlChannels++ },
            { new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220"), l => l.MaxFireAndSmokeChannels++ },
            { new Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B"), l => l.MaxPeopleCnt3DChannels++ },
            { new Guid("AC4507D5-3F91-43B2-BD43-7832E7A984AD"), l => l.MaxHardHatDetectionChannels++ }
        };
    }

    /// <summary>The features that the product (its edition and licence) leaves out.</summary>
    public interface IDisabledFeaturesInfo
    {
        bool IsRestApiDisabled();

        /// <summary>True while there is no licence key (the default key): the rights that need one are not offered.</summary>
        bool HardwareKeyIsDefault();

        /// <summary>True where the licence offers no archive replication between servers.</summary>
        bool IsArchiveReplicationDisabled();
    }

    /// <summary>An archive drive of the server's settings.</summary>
    [Serializable]
    public partial class ArchiveDriveSettings
    {
        public Guid DriveId { get; set; }

        public string DriveName { get; set; }

        /// <summary>The archive's folder on the drive, under DriveName.</summary>
        public string Path { get; set; }

        /// <summary>The most archive the drive may hold, in MB.</summary>
        public int MaxArchiveSize { get; set; }

        /// <summary>The free space the archive leaves on the drive, in MB.</summary>
        public int MinFreeSpace { get; set; }

        /// <summary>What the server found of the drive.</summary>
        public ArchiveDriveStatus DriveStatus { get; set; }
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
