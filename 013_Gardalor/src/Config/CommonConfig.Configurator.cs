using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Gardalor.Serialization;

namespace Gardalor.Config
{
    /// <summary>What the configurator reads and edits of the configuration besides servers, channels and users.</summary>
    public partial class CommonConfig
    {
        /// <summary>The ranges ("first-last" addresses) that the channels' multicast groups are given from.</summary>
        public List<string> MulticastGroupIntervals { get; set; } = new List<string>();

        /// <summary>The revision this one was saved over.</summary>
        public Guid PrevRevId { get; set; }

        /// <summary>The edition of the system the configuration was last checked against (the servers' licences; the
        /// older shell's check sets it, the camera editors read it).</summary>
        public SystemEditions SystemEdition { get; set; }

        /// <summary>How many times the configurator has applied this configuration.</summary>
        public int RevNum { get; set; }

        /// <summary>The time of this revision (TimeStamp, UTC) as local time in the current culture.</summary>
        public string LocalTimeInCurrentCulture
        {
            get { return TimeStamp.ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentCulture); }
        }

        /// <summary>Drops the bindings (server, rights, profiles) of channels that are no longer in the configuration.</summary>
        public void CheckChannelBindingsInConfig()
        {
            foreach (var channelId in ChannelsBindings.Keys.ToList())
            {
                if (ChannelsConfig.GetChannel(channelId) == null)
                    ChannelsBindings.Remove(channelId);
            }
        }

        /// <summary>The floor plans (the first one is the root plan).</summary>
        public List<Plan> Plans { get; set; }

        /// <summary>The categories that operators give to archive marks.</summary>
        public SerializableList<ArchiveMarkCategory> ArchiveMarkCategories { get; set; }

        /// <summary>The view profiles.</summary>
        public List<SecMap> SecMaps { get; set; } = new List<SecMap>();

        public int SecMapsCount
        {
            get { return SecMaps.Count; }
        }

        public User GetUserById(Guid userId)
        {
            return Users.FirstOrDefault(u => u.Id == userId);
        }

        /// <summary>The name of the server of this id; null when the configuration has none.</summary>
        public string GetServerName(Guid serverId)
        {
            return GetServer(serverId)?.Name;
        }

        /// <summary>The user of the login's name whose password hash is the login's; null when none.</summary>
        public User FindUserByAuthInfo(AuthInfo authInfo)
        {
            if (authInfo == null)
                return null;
            return Users.FirstOrDefault(u => string.Equals(u.Name, authInfo.UserName, StringComparison.OrdinalIgnoreCase)
                                             && string.Equals(u.Password ?? string.Empty, authInfo.Password ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        public UserGroup GetGroupById(Guid groupId)
        {
            return UserGroups.FirstOrDefault(g => g.Id == groupId);
        }

        public bool UserGroupHasSecMap(Guid groupId, SecMap map)
        {
            var group = GetGroupById(groupId);
            return group != null && map != null && group.AllowedSecMaps.Contains(map.Id);
        }

        public void AllowSecMap(Guid groupId, SecMap map)
        {
            var group = GetGroupById(groupId);
            if (group != null && !group.AllowedSecMaps.Contains(map.Id))
                group.AllowedSecMaps.Add(map.Id);
        }

        public void ForbidSecMap(Guid groupId, SecMap map)
        {
            var group = GetGroupById(groupId);
            if (group != null)
                group.AllowedSecMaps.Remove(map.Id);
        }

        public bool UserGroupHasSecServer(Guid groupId, Guid serverId)
        {
            var group = GetGroupById(groupId);
            return group != null && group.AllowedServers.Contains(serverId);
        }

        public void AllowServer(Guid groupId, Guid serverId)
        {
            var group = GetGroupById(groupId);
            if (group != null && !group.AllowedServers.Contains(serverId))
                group.AllowedServers.Add(serverId);
        }

        public void ForbidServer(Guid groupId, Guid serverId)
        {
            var group = GetGroupById(groupId);
            if (group != null)
                group.AllowedServers.Remove(serverId);
        }

        /// <summary>The channel runs on that server (Guid.Empty: on none).</summary>
        public void BindChannelToServer(Guid channelId, Guid serverId)
        {
            GetBindings(channelId).ServerId = serverId;
            var channel = ChannelsConfig.GetChannel(channelId);
            if (channel != null)
                channel.ServerId = serverId;
        }

        public void UnbindChannelFromServer(Guid channelId)
        {
            BindChannelToServer(channelId, Guid.Empty);
        }

        /// <summary>The server that runs the channel while its own server is down.</summary>
        public void BindChannelToReservedServer(Guid channelId, Guid serverId)
        {
            GetBindings(channelId).ReservedServerId = serverId;
        }

        public void UnbindChannelFromReservedServer(Guid channelId)
        {
            GetBindings(channelId).ReservedServerId = Guid.Empty;
        }

        /// <summary>The server that keeps a copy of the channel's archive.</summary>
        public void BindChannelToReplicationServer(Guid channelId, Guid serverId)
        {
            GetBindings(channelId).ReplicationServerId = serverId;
        }

        public void UnbindChannelFromReplicationServer(Guid channelId)
        {
            GetBindings(channelId).ReplicationServerId = Guid.Empty;
        }

        /// <summary>A copy of the whole configuration that shares nothing with it.</summary>
        public CommonConfig GetDeepCopy()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return (CommonConfig)formatter.Deserialize(stream);
            }
        }

        /// <summary>Recomputes the settings hash of every channel (to tell later which channels changed).</summary>
        public void UpdateHashStringsOfAllChannels()
        {
            foreach (var channel in ChannelsConfig.SecChannels)
                channel.UpdateHashString();
        }

        /// <summary>The server after the given one in the list of servers, the first after the last.</summary>
        public SecServer ServerNextFrom(SecServer server)
        {
            if (Servers.Count == 0)
                return null;
            var index = Servers.IndexOf(server);
            return Servers[(index + 1) % Servers.Count];
        }

        public void AllowRTchannel(Guid channelId, UserGroup group)
        {
            Allow(GetBindings(channelId).ForbiddenGroupsRT, group);
        }

        public void ForbidRTchannel(Guid channelId, UserGroup group)
        {
            Forbid(GetBindings(channelId).ForbiddenGroupsRT, group);
        }

        public void AllowArchiveChannel(Guid channelId, UserGroup group)
        {
            Allow(GetBindings(channelId).ForbiddenGroupsArchive, group);
        }

        public void ForbidArchiveChannel(Guid channelId, UserGroup group)
        {
            Forbid(GetBindings(channelId).ForbiddenGroupsArchive, group);
        }

        public void AllowChannelToConfigure(Guid channelId, UserGroup group)
        {
            Allow(GetBindings(channelId).ForbiddenGroupsConfigure, group);
        }

        public void ForbidChannelToConfigure(Guid channelId, UserGroup group)
        {
            Forbid(GetBindings(channelId).ForbiddenGroupsConfigure, group);
        }

        /// <summary>Whether the group may see the channel's live video; null when the channel has no bindings.</summary>
        public bool? IsGrantedRtForGroup(UserGroup group, Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? !bindings.IsRealTimeForbidden(group) : (bool?)null;
        }

        public bool? IsGrantedArchiveForGroup(UserGroup group, Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? !bindings.IsArchiveForbidden(group) : (bool?)null;
        }

        public bool? IsGrantedConfigureForGroup(UserGroup group, Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? !bindings.IsConfigureForbidden(group) : (bool?)null;
        }

        private ChannelBindings GetBindings(Guid channelId)
        {
            ChannelBindings bindings;
            if (!ChannelsBindings.TryGetValue(channelId, out bindings))
            {
                bindings = new ChannelBindings();
                ChannelsBindings[channelId] = bindings;
            }
            return bindings;
        }

        private static void Allow(List<UserGroup> forbidden, UserGroup group)
        {
            forbidden.RemoveAll(g => g.Id == group.Id);
        }

        private static void Forbid(List<UserGroup> forbidden, UserGroup group)
        {
            if (!forbidden.Any(g => g.Id == group.Id))
                forbidden.Add(group);
        }
    }

    public partial class ChannelsConfig
    {
        /// <summary>The security object (folder of channels) of that id in the tree, or null.</summary>
        public SecObject GetSecObject(Guid id)
        {
            return Find(RootSecObject, id);
        }

        private static SecObject Find(SecObject secObject, Guid id)
        {
            if (secObject == null)
                return null;
            if (secObject.Id == id)
                return secObject;
            return secObject.childObjects.Select(child => Find(child, id)).FirstOrDefault(found => found != null);
        }
    }

    public partial class SecChannel
    {
        /// <summary>A device type is chosen and the camera has an address (the older editors' check of a channel).</summary>
        public bool IsConfigured
        {
            get { return DevTypeId != Guid.Empty && !string.IsNullOrEmpty(AddressPoint); }
        }

        /// <summary>The multicast group (address) that the channel's streams are sent to when MulticastEnabled.</summary>
        public string MulticastGroup { get; set; }

        /// <summary>The external event processors that the channel's events go to.</summary>
        public List<Guid> AttachedEventProcessors { get; set; } = new List<Guid>();

        /// <summary>The settings of each attached event processor (a blob it reads itself), by its id.</summary>
        public Dictionary<Guid, byte[]> EventProcessorsSettings { get; set; } = new Dictionary<Guid, byte[]>();

        /// <summary>The scenarios of the channel: for each event type, what the server does when it comes.</summary>
        public Dictionary<Guid, List<ScenarioAction>> EventHandlers { get; set; } = new Dictionary<Guid, List<ScenarioAction>>();

        /// <summary>The channel's scheduled tasks.</summary>
        public List<ScheduledTask> SheduledTasksList { get; set; } = new List<ScheduledTask>();

        public bool IsMotionDetectorEnabled { get; set; }

        /// <summary>The channel's PTZ tours.</summary>
        public List<Gardalor.Tour.PtzTour> PTZTours { get; set; } = new List<Gardalor.Tour.PtzTour>();

        /// <summary>The loud sound detector runs on the channel's sound.</summary>
        public bool SoundDetectorEnable { get; set; }

        /// <summary>The hash of the channel's settings when UpdateHashString last ran.</summary>
        public string HashString { get; set; }

        /// <summary>Hashes the channel's serialized settings (the hash itself left out) into HashString.</summary>
        public void UpdateHashString()
        {
            var previous = HashString;
            HashString = null;
            try
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, this);
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                        previous = Convert.ToBase64String(md5.ComputeHash(stream.ToArray()));
                }
            }
            finally
            {
                HashString = previous;
            }
        }

        /// <summary>Whether the analytics plug-in of that id (a Guid string) is attached to the channel.</summary>
        public bool IsAttachedAnalyst(string analystId)
        {
            var id = new Guid(analystId);
            return IsAttachedAnalyst(id);
        }

        /// <summary>Whether the analytics plug-in of that id is attached to the channel.</summary>
        public bool IsAttachedAnalyst(Guid analystId)
        {
            return AttachedAnalysts != null && AttachedAnalysts.Contains(analystId);
        }
    }

    public partial class User
    {
        public string Comment { get; set; }

        /// <summary>The domain authenticates the user (an Active Directory user or group).</summary>
        public virtual bool IsExternal
        {
            get { return false; }
        }

        /// <summary>When the user was entered, in UTC.</summary>
        public DateTime? CreationDateUtc { get; set; }

        /// <summary>The creation date as the user's culture writes it (empty when unknown).</summary>
        public string CreationDateUtcInCurrentCulture
        {
            get { return CreationDateUtc.HasValue ? CreationDateUtc.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty; }
        }
    }

    public partial class SecServer
    {
        public SecServer()
        {
            LicParams = new LicParams();
        }

        /// <summary>The server keeps copies of other servers' archives (it runs no channels of its own).</summary>
        public bool IsReplicationServer { get; set; }

        /// <summary>What the server's licence allows.</summary>
        public LicParams LicParams { get; set; }

        /// <summary>The address of the server's requests: http://ip:port/.</summary>
        public string GetServerUrl()
        {
            return GetServerUrlFromIpAndPort(Ip, Port);
        }

        /// <summary>The address of the requests of a server at ip and port: http://ip:port/.</summary>
        public static string GetServerUrlFromIpAndPort(string ip, int port)
        {
            return "http://" + ip + ":" + port + "/";
        }
    }

    public partial class UserGroup
    {
        public string Comment { get; set; }

        /// <summary>Administrators configure everything; junior administrators (CanConfigure without it) only what they are given.</summary>
        public bool FullConfigAccess { get; set; }

        /// <summary>The group gets the rights to a camera that is added to the configuration.</summary>
        public bool CanAccessNewCamera { get; set; }

        /// <summary>Live video and archive are granted together (one right) rather than apart.</summary>
        public bool IsOnePermission { get; set; }

        /// <summary>The view profiles that the group's users get.</summary>
        public List<Guid> AllowedSecMaps { get; set; } = new List<Guid>();

        /// <summary>The servers that the group's users may see and configure.</summary>
        public List<Guid> AllowedServers { get; set; } = new List<Guid>();

        /// <summary>The group's users may change the servers' settings.</summary>
        public bool CanConfigureServers { get; set; }

        /// <summary>The grid layouts that the group's users may choose.</summary>
        public List<GridTypes> GridTypesAllowed { get; set; } = new List<GridTypes>();

        public bool IsAdmin
        {
            get { return CanConfigure && FullConfigAccess; }
        }

        public bool IsOperator
        {
            get { return !CanConfigure; }
        }

        /// <summary>Configures only what it is given (CanConfigure without FullConfigAccess).</summary>
        public bool IsJuniorAdmin
        {
            get { return CanConfigure && !FullConfigAccess; }
        }

        public void AllowPlan(Guid planId)
        {
            ForbiddenPlans.Remove(planId);
        }

        public void ForbidPlan(Guid planId)
        {
            if (!ForbiddenPlans.Contains(planId))
                ForbiddenPlans.Add(planId);
        }
    }

    public partial class LicParams
    {
        public int RegistratorChannels { get; set; }
        public int MaxFaceDetectorChannels { get; set; }
        public int MaxInteractiveSearchChannels { get; set; }
        public int MaxFaceRecognChannels { get; set; }
        public int MaxPlateRecognChannels { get; set; }
        public int MaxPeopleCntChannels { get; set; }
        public int MaxPeopleCnt3DChannels { get; set; }
        public int MaxHardHatDetectionChannels { get; set; }
        public int MaxTrackingChannels { get; set; }
        public int MaxCrowdCountingChannels { get; set; }
        public int MaxHeatMapChannels { get; set; }
        public int MaxQueueCounterChannels { get; set; }
        public int MaxAbandonedObjectChannels { get; set; }
        public int MaxFishEyeChannels { get; set; }
        public int MaxAutoMarshalChannels { get; set; }
        public int MaxPersonalControlChannels { get; set; }
        public int MaxFireAndSmokeChannels { get; set; }
        public int MaxLoudSoundChannels { get; set; }
        public int MaxReservedChannels { get; set; }
    }
}
