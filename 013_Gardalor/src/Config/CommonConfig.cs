using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>
    /// The configuration of a whole system of servers, kept as one serialized object: its servers, channels
    /// (under security objects), the rights of user groups to each channel, users, groups and the super user.
    /// </summary>
    [Serializable]
    public partial class CommonConfig
    {
        public CommonConfig()
        {
            Id = Guid.NewGuid();
            Servers = new List<SecServer>();
            Users = new List<User>();
            UserGroups = new List<UserGroup>();
            ChannelsConfig = new ChannelsConfig();
            ChannelsBindings = new Dictionary<Guid, ChannelBindings>();
            MonitoringInfo = new MonitoringInfo();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>Changes with each saved revision of the configuration.</summary>
        public Guid RevId { get; set; }

        public DateTime TimeStamp { get; set; }

        public string SuperUser { get; set; }

        /// <summary>The super user's password hash (MD5Helper).</summary>
        public string SuperPass { get; set; }

        public List<SecServer> Servers { get; set; }

        public List<User> Users { get; set; }

        /// <summary>The log of the configuration's own checks.</summary>
        public static IMcLogger CommonConfigLogger { get; } = LoggerFactory.GetLogger("CommonConfig");

        public List<UserGroup> UserGroups { get; set; }

        public ChannelsConfig ChannelsConfig { get; set; }

        /// <summary>What each user group may do with each channel, by channel id.</summary>
        public Dictionary<Guid, ChannelBindings> ChannelsBindings { get; set; }

        public MonitoringInfo MonitoringInfo { get; set; }

        public SecServer GetServer(Guid serverId)
        {
            return Servers.FirstOrDefault(s => s.Id == serverId);
        }

        public bool HasServer(Guid serverId)
        {
            return Servers.Any(s => s.Id == serverId);
        }
    }

    /// <summary>A server of the system.</summary>
    [Serializable]
    public partial class SecServer
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Ip { get; set; }

        public int Port { get; set; }
    }

    /// <summary>The channels of the configuration, each bound to the server that runs it.</summary>
    [Serializable]
    public partial class ChannelsConfig
    {
        public ChannelsConfig()
        {
            SecChannels = new List<SecChannel>();
            RootSecObject = new SecObject();
        }

        public List<SecChannel> SecChannels { get; set; }

        /// <summary>The root of the tree of security objects (folders of channels).</summary>
        public SecObject RootSecObject { get; set; }

        public SecChannel GetChannel(Guid channelId)
        {
            return SecChannels.FirstOrDefault(c => c.Id == channelId);
        }

        /// <summary>Puts the object under the parent object of the tree.</summary>
        public void AddSingleSecObject(SecObject parent, SecObject secObject)
        {
            secObject.ParentId = parent.Id;
            parent.childObjects.Add(secObject);
        }
    }

    /// <summary>A video channel of the configuration: its device, streams, sound, archive and analytics settings.</summary>
    [Serializable]
    public partial class SecChannel : IChannelDescription
    {
        public SecChannel()
        {
            AttachedAnalysts = new List<Guid>();
            ArchiveEnabled = true;
            MainStreamSettings = new Gardalor.RealTimeFrameProviding.SubStreamParameters(StreamTypes.Main);
            AlternativeStreamSettings = new Gardalor.RealTimeFrameProviding.SubStreamParameters(StreamTypes.Alternative);
        }

        /// <summary>The settings of the channel's main stream (format, frame rate, resolution ...).</summary>
        public Gardalor.RealTimeFrameProviding.SubStreamParameters MainStreamSettings { get; set; }

        /// <summary>The settings of the channel's alternative stream.</summary>
        public Gardalor.RealTimeFrameProviding.SubStreamParameters AlternativeStreamSettings { get; set; }

        /// <summary>The settings of the sub (alternative) stream, as a camera service takes them.</summary>
        public Gardalor.RealTimeFrameProviding.SubStreamParameters ExtractSubStreamParameters()
        {
            return AlternativeStreamSettings;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>The server that runs the channel.</summary>
        public Guid ServerId { get; set; }

        public bool IsUseDeviceArchive { get; set; }

        /// <summary>The device type (driver) of the channel's camera.</summary>
        public Guid DevTypeId { get; set; }

        public bool DeviceArchiveSynchronization { get; set; }

        public DeviceStorageType DeviceStorageType { get; set; }

        public bool ArchiveEnabled { get; set; }

        public bool IsIndexatorEnabled { get; set; }

        public bool IsInteractiveSearchEnabled { get; set; }

        public bool IsDisabled { get; set; }

        public int AnalyzeTemp { get; set; }

        public bool IsFaceDetectorEnabled { get; set; }

        public string OptionalDeviceName { get; set; }

        public bool IsPTZ { get; set; }

        public bool IsSoundOn { get; set; }

        public bool IsSoundRecOn { get; set; }

        public bool IsTransmitSoundOn { get; set; }

        public bool UseAlternativeStream { get; set; }

        public bool UseDeinterlacing { get; set; }

        /// <summary>The camera's address.</summary>
        public string Ip { get; set; }

        public List<Guid> AttachedAnalysts { get; set; }

        public bool? IsUseAlternativeDecoder { get; set; }

        public string IpAndPort { get; set; }

        public RotationModes MainStreamRotationMode { get; set; }

        public RotationModes AltStreamRotationMode { get; set; }

        public StreamTypes ArchiveStreamType { get; set; }

        /// <summary>The stream that the channel's analytics (detectors, analysts) work on.</summary>
        public StreamTypes AnalyseStreamType { get; set; }

        /// <summary>The camera's login and password.</summary>
        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>What a camera driver needs to connect to the channel's camera.</summary>
        public Gardalor.RealTimeFrameProviding.ConnectionParameters ExtractConnectionParameters()
        {
            return new Gardalor.RealTimeFrameProviding.ConnectionParameters(Id, Ip, 0, DevTypeId, false, false, IsSoundOn,
                IsTransmitSoundOn, Login, Password, false, IsPTZ, false, false, null, default(Gardalor.RealTimeFrameProviding.PanoramicMode),
                null, null, false, false, false);
        }
    }

    /// <summary>The server, reserve and replication servers of a channel and the user groups that are refused its
    /// live video, its archive or its settings.</summary>
    [Serializable]
    public partial class ChannelBindings
    {
        public ChannelBindings()
        {
            ForbiddenGroupsRT = new List<UserGroup>();
            ForbiddenGroupsArchive = new List<UserGroup>();
            ForbiddenGroupsConfigure = new List<UserGroup>();
        }

        /// <summary>The server that runs the channel.</summary>
        public Guid ServerId { get; set; }

        /// <summary>The server that runs the channel while its own server is down.</summary>
        public Guid ReservedServerId { get; set; }

        /// <summary>The server that the channel's archive is replicated to.</summary>
        public Guid ReplicationServerId { get; set; }

        public List<UserGroup> ForbiddenGroupsRT { get; set; }

        public List<UserGroup> ForbiddenGroupsArchive { get; set; }

        public List<UserGroup> ForbiddenGroupsConfigure { get; set; }

        public bool IsRealTimeForbidden(UserGroup group)
        {
            return IsIn(ForbiddenGroupsRT, group);
        }

        public bool IsArchiveForbidden(UserGroup group)
        {
            return IsIn(ForbiddenGroupsArchive, group);
        }

        public bool IsConfigureForbidden(UserGroup group)
        {
            return IsIn(ForbiddenGroupsConfigure, group);
        }

        private static bool IsIn(List<UserGroup> groups, UserGroup group)
        {
            return group != null && groups != null && groups.Any(g => g != null && g.Id == group.Id);
        }
    }

    /// <summary>A channel with its rights, as the channels reader finds it.</summary>
    public class ChannelFullConfig
    {
        public ChannelFullConfig(SecChannel chDef, ChannelBindings bindings)
        {
            ChDef = chDef;
            Bindings = bindings ?? new ChannelBindings();
        }

        public SecChannel ChDef { get; private set; }

        public ChannelBindings Bindings { get; private set; }
    }

    /// <summary>Reads the configuration that the server runs (null while it has none).</summary>
    public interface ICommonConfigReader
    {
        CommonConfig GetCommonConfig();
    }

    /// <summary>Finds the channels of the configuration.</summary>
    public interface IChannelsConfigReader
    {
        /// <summary>The channel and its rights, or null when the configuration has no such channel.</summary>
        ChannelFullConfig FindChannelConfig(Guid channelId);

        IEnumerable<SecChannel> SecChannels { get; }

        /// <summary>Whether there is a configuration to read yet.</summary>
        bool ConfigExists { get; }
    }
}
