using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

// Members of the configuration model that the config storage (027: its REST API, its single-user configurations,
// its checks) reads and writes.
namespace Gardalor.Config
{
    public partial class CommonConfig
    {
        /// <summary>Raised by NotifyChannelsConfigChanged when the channels or their folders changed (the group that changed them, or null).</summary>
        [field: NonSerialized]
        public event Action<UserGroup> ChannelsConfigChanged;

        /// <summary>The users that were cut out of a user's own configuration (ConvertToSingleUserConfig): id and name, so that the user still sees who they were.</summary>
        public Dictionary<Guid, string> CuttedUsersInfo { get; set; } = new Dictionary<Guid, string>();

        /// <summary>
        /// The channels or their folders changed: the channels' bindings follow (a new channel gets bindings to
        /// the server it names, a removed one loses them), then ChannelsConfigChanged is raised.
        /// </summary>
        public void NotifyChannelsConfigChanged(UserGroup group = null)
        {
            foreach (var channelId in ChannelsBindings.Keys.Where(id => ChannelsConfig.GetChannel(id) == null).ToList())
                ChannelsBindings.Remove(channelId);
            foreach (var channel in ChannelsConfig.SecChannels.Where(c => !ChannelsBindings.ContainsKey(c.Id)))
                ChannelsBindings[channel.Id] = new ChannelBindings { ServerId = channel.ServerId };
            var handler = ChannelsConfigChanged;
            if (handler != null)
                handler(group);
        }

        /// <summary>The credentials are the super user's (login without case, password hash).</summary>
        public bool CheckSuperUser(AuthInfo authInfo)
        {
            return authInfo != null && !string.IsNullOrEmpty(SuperUser) &&
                   string.Equals(SuperUser, authInfo.UserName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(SuperPass ?? string.Empty, authInfo.Password ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The user that the credentials name (login without case, password hash), unless blocked; else null.</summary>
        public User GetAuthorizedUser(AuthInfo authInfo)
        {
            if (authInfo == null)
                return null;
            var user = Users.FirstOrDefault(u => string.Equals(u.Name, authInfo.UserName, StringComparison.OrdinalIgnoreCase));
            if (user == null || user.IsBlocked || !string.Equals(user.Password ?? string.Empty, authInfo.Password ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                return null;
            return user;
        }

        /// <summary>The server's entry takes a new id (the channels' bindings keep theirs).</summary>
        public void ReplaceServerId(Guid oldServerId, Guid newServerId)
        {
            var server = GetServer(oldServerId);
            if (server != null)
                server.Id = newServerId;
        }

        public bool UserExists(Guid userId)
        {
            return Users.Any(u => u.Id == userId);
        }

        public bool UserExists(string userName)
        {
            return Users.Any(u => u.Name == userName);
        }

        /// <summary>Moves the user at one place of the list to another (the older users' list moves them up and down).</summary>
        public void MoveUser(int fromIndex, int toIndex)
        {
            var user = Users[fromIndex];
            Users.RemoveAt(fromIndex);
            Users.Insert(toIndex, user);
        }

        public bool UserGroupExists(Guid groupId)
        {
            return UserGroups.Any(g => g.Id == groupId);
        }

        public UserGroup GetGroupByName(string name)
        {
            return UserGroups.FirstOrDefault(g => g.Name == name);
        }

        public void AddUser(User user)
        {
            Users.Add(user);
        }

        public void AddUserGroup(UserGroup group)
        {
            UserGroups.Add(group);
        }

        public void RemoveUser(User user)
        {
            Users.RemoveAll(u => u.Id == user.Id);
        }

        public void RemoveUserGroup(UserGroup group)
        {
            RemoveUserGroup(group.Id);
        }

        public void RemoveUserGroup(Guid groupId)
        {
            UserGroups.RemoveAll(g => g.Id == groupId);
        }

        public void RemoveServer(SecServer server)
        {
            Servers.RemoveAll(s => s.Id == server.Id);
        }

        public void RemovePlan(Plan plan)
        {
            if (Plans != null)
                Plans.Remove(plan);
        }

        /// <summary>The server that the channel is bound to (null when it is bound to none of the configuration).</summary>
        public SecServer GetServerByChannel(Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? GetServer(bindings.ServerId) : null;
        }

        /// <summary>The server that runs the channel while its own server is down (null when none).</summary>
        public SecServer GetReservingServerByChannel(Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? GetServer(bindings.ReservedServerId) : null;
        }

        /// <summary>The server that the channel's archive is replicated to (null when none).</summary>
        public SecServer GetReplicationServerByChannel(Guid channelId)
        {
            ChannelBindings bindings;
            return ChannelsBindings.TryGetValue(channelId, out bindings) ? GetServer(bindings.ReplicationServerId) : null;
        }

        /// <summary>The channels that the user's group is not refused to configure.</summary>
        public List<SecChannel> GetAllowedToConfigureChannelsForUser(User user)
        {
            return ChannelsConfig.SecChannels.Where(c =>
            {
                ChannelBindings bindings;
                return !ChannelsBindings.TryGetValue(c.Id, out bindings) || !bindings.IsConfigureForbidden(user.Group);
            }).ToList();
        }

        /// <summary>The servers that the group may configure (its allowed servers).</summary>
        public List<Guid> GetAllowedToConfigureServersForUserGroup(Guid groupId)
        {
            var group = GetGroupById(groupId);
            return group == null ? new List<Guid>() : group.AllowedServers.ToList();
        }

        /// <summary>Keeps the id and name of users that are cut out of the configuration.</summary>
        public void FillCuttedUserInfo(List<User> cuttedUsers)
        {
            foreach (var user in cuttedUsers)
                CuttedUsersInfo[user.Id] = user.Name;
        }

        /// <summary>
        /// Mends what can be mended after an edit: a channel bound to no server of the configuration is bound to the
        /// server it names, else to the only server there is; the groups that are gone leave the bindings' refusals.
        /// </summary>
        public void CheckConfigIntegrityAndFixIfCan()
        {
            foreach (var pair in ChannelsBindings.Where(p => !HasServer(p.Value.ServerId)))
            {
                var channel = ChannelsConfig.GetChannel(pair.Key);
                if (channel != null && HasServer(channel.ServerId))
                    pair.Value.ServerId = channel.ServerId;
                else if (Servers.Count == 1)
                    pair.Value.ServerId = Servers[0].Id;
            }
            foreach (var bindings in ChannelsBindings.Values)
            {
                bindings.ForbiddenGroupsRT.RemoveAll(g => g == null || !UserGroupExists(g.Id));
                bindings.ForbiddenGroupsArchive.RemoveAll(g => g == null || !UserGroupExists(g.Id));
                bindings.ForbiddenGroupsConfigure.RemoveAll(g => g == null || !UserGroupExists(g.Id));
            }
        }
    }

    public partial class SecObject
    {
        /// <summary>The channels of this object and of all objects under it.</summary>
        public int ChannelsCount
        {
            get { return GetAllChannels().Count; }
        }

        /// <summary>The object (this one or one under it) that holds the channel; null when none does.</summary>
        public SecObject FindParentSecObj(Guid channelId)
        {
            if (channels.Any(c => c.Id == channelId))
                return this;
            return childObjects.Select(child => child.FindParentSecObj(channelId)).FirstOrDefault(parent => parent != null);
        }
    }

    public partial class ChannelsConfig
    {
        /// <summary>Every security object of the tree, the root first.</summary>
        public IEnumerable<SecObject> SecObjects
        {
            get { return Descendants(RootSecObject); }
        }

        /// <summary>The security objects under the root (the root not counted).</summary>
        public int SecObjectsCount
        {
            get { return RootSecObject == null ? 0 : SecObjects.Count() - 1; }
        }

        private static IEnumerable<SecObject> Descendants(SecObject secObject)
        {
            yield return secObject;
            foreach (var child in secObject.childObjects.SelectMany(Descendants))
                yield return child;
        }

        public bool HasSecChannel(Guid channelId)
        {
            return GetChannel(channelId) != null;
        }

        public bool HasSecObject(Guid secObjectId)
        {
            return SecObjects.Any(o => o.Id == secObjectId);
        }

        /// <summary>The object that holds the object directly (null for the root or an unknown one).</summary>
        public SecObject GetParentSecObject(Guid secObjectId)
        {
            return SecObjects.FirstOrDefault(o => o.childObjects.Any(c => c.Id == secObjectId));
        }

        public void AddChannel(SecObject secObject, SecChannel channel)
        {
            secObject.channels.Add(channel);
            SecChannels.Add(channel);
        }

        public void AddSecObject(SecObject parent, SecObject secObject)
        {
            secObject.ParentId = parent.Id;
            parent.childObjects.Add(secObject);
        }

        /// <summary>Takes the channel out of the configuration's channels and out of its object (its bindings stay).</summary>
        public void RemoveSecChannel(Guid channelId)
        {
            SecChannels.RemoveAll(c => c.Id == channelId);
            foreach (var secObject in SecObjects)
                secObject.channels.RemoveAll(c => c.Id == channelId);
        }

        /// <summary>Takes the object, the objects under it and their channels out of the configuration.</summary>
        public void RemoveSecObject(Guid secObjectId)
        {
            var secObject = SecObjects.FirstOrDefault(o => o.Id == secObjectId);
            if (secObject == null)
                return;
            foreach (var channel in Descendants(secObject).SelectMany(o => o.channels).ToList())
                SecChannels.RemoveAll(c => c.Id == channel.Id);
            var parent = GetParentSecObject(secObjectId);
            if (parent != null)
                parent.childObjects.Remove(secObject);
        }
    }

    public partial class ChannelBindings
    {
        public void ForbidRealTimeForGroup(UserGroup group)
        {
            AddGroup(ForbiddenGroupsRT, group);
        }

        public void ForbidArchiveForGroup(UserGroup group)
        {
            AddGroup(ForbiddenGroupsArchive, group);
        }

        public void ForbidConfigureForGroup(UserGroup group)
        {
            AddGroup(ForbiddenGroupsConfigure, group);
        }

        private static void AddGroup(List<UserGroup> groups, UserGroup group)
        {
            if (groups.All(g => g.Id != group.Id))
                groups.Add(group);
        }

        /// <summary>Shows the channel in the view profile's cell.</summary>
        public void MapAdd(SecMap map, int index)
        {
            MapsList.Add(new SecMapPosition { secMap = map, index = index });
        }

        /// <summary>The view profiles that show the channel.</summary>
        public List<SecMap> MapSecMaps()
        {
            return MapsList.Select(p => p.secMap).ToList();
        }
    }

    public partial class SecChannel
    {
        private List<MDZoneDef> _zones = new List<MDZoneDef>();

        /// <summary>The text that describes the channel.</summary>
        public string Description { get; set; }

        public ChannelArchiveModes ArchiveMode { get; set; }

        /// <summary>The archive keeps at least (at most) this many days of the channel; 0: no limit.</summary>
        public double ArchiveMinDeepnessInDays { get; set; }

        public double ArchiveMaxDeepnessInDays { get; set; }

        /// <summary>Seconds recorded before and after motion.</summary>
        public int ArcPreMDRecTime { get; set; } = 1;

        public int ArcPostMDRecTime { get; set; } = 1;

        /// <summary>The archive records at most ArcRecTemp frames a second (and only independent frames) when enabled.</summary>
        public bool ArcRecTempEnabled { get; set; }

        public int ArcRecTemp { get; set; } = 1;

        public WeekIntervals ArchiveSheduleWeekIntervals { get; set; }

        public ArchiveThinningSettings ArchiveThinningSettings { get; set; } = new ArchiveThinningSettings();

        /// <summary>What the device itself tells about it (kept for the clients; not used by the server).</summary>
        public object ExternalDeviceInformation { get; set; }

        public WasherParameters WasherParameters { get; set; }

        public Gardalor.Analysis.PerspectiveInitialiseSettings PerspectiveSettings { get; set; }

        public Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters SoundDetectorSettings { get; set; }

        public FdModes FaceDetectorMode { get; set; }

        /// <summary>How the motion detector is set up: by zones (All) or by the channel's own object size (Normal).</summary>
        public MdConfigModes MdConfigMode { get; set; }

        /// <summary>The motion detector analyses AnalyzeTemp frames a second, only independent frames, or an optimized rate.</summary>
        public bool IsUseAnalyzeTemp { get; set; }

        public bool UseOnlyIFrame { get; set; }

        public bool IsUseOprimizedAnalyzeTemp { get; set; }

        public bool MotionStartEndEventEnabled { get; set; }

        /// <summary>The smallest moving object, in fractions of the frame (the channel-wide size of the Normal mode).</summary>
        public float MinObjWidth { get; set; } = 0.05f;

        public float MinObjHeight { get; set; } = 0.05f;

        /// <summary>The indexer's object sizes, in fractions of the frame, and whether it keeps to their proportions.</summary>
        public bool MixtureDistributionEnable { get; set; }

        public float MinIxObjWidth { get; set; }

        public float MinIxObjHeight { get; set; }

        public float MaxIxObjWidth { get; set; } = 1;

        public float MaxIxObjHeight { get; set; } = 1;

        /// <summary>The motion detector's zones.</summary>
        public IEnumerable<MDZoneDef> Zones
        {
            get { return _zones; }
        }

        public void AddZone(MDZoneDef zone)
        {
            _zones.Add(zone);
        }

        public void RemoveZone(MDZoneDef zone)
        {
            _zones.Remove(zone);
        }

        public void ClearZones()
        {
            _zones.Clear();
        }
    }

    public partial class UserGroup
    {
        public bool CanAccessArchiveMarks { get; set; }
        public bool CanAccessEditingAnalystPluginsInClient { get; set; }
        public bool CanAccessExpertMode { get; set; }
        public bool CanAccessPlans { get; set; }
        public bool CanAccessReports { get; set; }
        public bool CanAccessSearch { get; set; }
        public bool CanAccessToAllUsersInUnifiedLog { get; set; }
        public bool CanAccessUnifiedLog { get; set; }
        public bool CanAccessVideoViaWeb { get; set; }
        public bool CanAddCameras { get; set; }
        public bool CanBrowsingVideowall { get; set; }
        public bool CanChangeChannelMode { get; set; }
        public bool CanChangePassword { get; set; }
        public bool CanConfigureChannels { get; set; }
        public bool CanConfigureVideowall { get; set; }
        public bool CanConfigureWorkplace { get; set; }
        public bool CanExportVideoToAvi { get; set; }
        public bool CanModifyCameras { get; set; }
        public bool CanReceiveMobilePush { get; set; }
        public bool CanRemoveChannels { get; set; }
        public bool CanShutdown { get; set; }
        public bool CanTransmitSound { get; set; }
        public bool CanUseArchiveExport { get; set; }
        public bool MessengerCanReceiveMessages { get; set; }
        public bool MessengerCanSendMessages { get; set; }

        /// <summary>The analysts whose results the group's users may not see.</summary>
        public List<Guid> ForbiddenAnaliticModules { get; set; } = new List<Guid>();

        /// <summary>The kinds of events that the group's unified log does not show.</summary>
        public EventRootTypes ForbiddenEventTypesInUnifiedLog { get; set; }

        /// <summary>The rights of a new group's workplace: watching, listening, PTZ, recording, the archive and its tools, messages.</summary>
        public void GrantDefaultPermissions()
        {
            CanReceiveSound = CanTransmitSound = CanReceiveMainStream = CanPTZ = CanManageRec = true;
            CanAccessReports = CanAccessSearch = CanUseArchiveExport = CanExportVideoToAvi = true;
            CanAccessUnifiedLog = CanAccessArchiveMarks = CanAccessPlans = CanChangeChannelMode = CanChangePassword = true;
            CanAccessVideoViaWeb = CanGetTranscodedVideoFromMobileServer = CanReceiveMobilePush = CanBrowsingVideowall = true;
            MessengerCanReceiveMessages = MessengerCanSendMessages = true;
        }
    }

    public partial class User
    {
        /// <summary>The password's hash (Password).</summary>
        public string PassHash
        {
            get { return Password; }
            set { Password = value; }
        }
    }

    public partial class SecServer
    {
    }
}
