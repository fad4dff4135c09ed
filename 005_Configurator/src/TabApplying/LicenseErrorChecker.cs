using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Config;
using Gardalor.Config;
using Strings = Localization.Strings;

namespace Configurator.TabApplying
{
    /// <summary>
    /// The check of the configuration before it is applied: the servers' licences (each server's channels and
    /// licensed modules within its licence, the unbound channels within the free licences), the users and groups,
    /// and the channels' bindings to servers. Each error and warning found goes to the subscribers.
    /// </summary>
    internal class LicenseErrorChecker
    {
        private readonly CommonConfig _config;
        private readonly UserGroup _userGroup;
        private readonly IDisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly LicChannelsToServersAutoBinder _autoBinder;
        private event Action<NotificationItem> ErrorFound;
        private event Action<NotificationItem> WarningFound;

        /// <summary>Each licensed module: what a licence allows, what the configuration uses, the message (allowed, used).</summary>
        private static readonly List<Tuple<Func<LicParams, int>, Func<string>>> Modules = new List<Tuple<Func<LicParams, int>, Func<string>>>
        {
            Module(l => l.MaxSoundChannels, () => Strings.Configurator.ChannelBalancer.SoundModuleLicenceExceeded),
            Module(l => l.MaxPTZChannels, () => Strings.Configurator.ChannelBalancer.PtzModuleLicenceExceeded),
            Module(l => l.MaxFaceDetectorChannels, () => Strings.Configurator.ChannelBalancer.FaceDetectionModuleLicenceExceeded),
            Module(l => l.MaxInteractiveSearchChannels, () => Strings.Configurator.ChannelBalancer.InteractiveSearchModuleLicenceExceeded),
            Module(l => l.MaxFaceRecognChannels, () => Strings.Configurator.ChannelBalancer.FaceRecognitionModuleLicenceExceeded),
            Module(l => l.MaxPlateRecognChannels, () => Strings.Configurator.ChannelBalancer.PlateRecognitionCalvaraModuleLicenceExceeded),
            Module(l => l.MaxTrackingChannels, () => Strings.Configurator.ChannelBalancer.TrackingModuleLicenceExceeded),
            Module(l => l.MaxPeopleCntChannels, () => Strings.Configurator.ChannelBalancer.PeopleCounterModuleLicenceExceeded),
            Module(l => l.MaxCrowdCountingChannels, () => Strings.Configurator.ChannelBalancer.CrowdCounterModuleLicenceExceeded),
            Module(l => l.MaxHeatMapChannels, () => Strings.Configurator.ChannelBalancer.HeatMapModuleLicenceExceeded),
            Module(l => l.MaxQueueCounterChannels, () => Strings.Configurator.ChannelBalancer.QueueCounterModuleLicenceExceeded),
            Module(l => l.MaxAbandonedObjectChannels, () => Strings.Configurator.ChannelBalancer.AbandonedObjectModuleLicenceExceeded),
            Module(l => l.MaxFishEyeChannels, () => Strings.Configurator.ChannelBalancer.FishEyeModuleLicenceExceeded),
            Module(l => l.MaxAutoMarshalChannels, () => Strings.Configurator.ChannelBalancer.PlateRecognitionAutoMarshalModuleLicenceExceeded),
            Module(l => l.MaxPersonalControlChannels, () => Strings.Configurator.ChannelBalancer.ActivityMonitoringModuleLicenceExceeded),
            Module(l => l.MaxFireAndSmokeChannels, () => Strings.Configurator.ChannelBalancer.SmokeFireDetectionModuleLicenceExceeded),
            Module(l => l.MaxLoudSoundChannels, () => Strings.Configurator.ChannelBalancer.SoundDetectionModuleLicenceExceeded),
            Module(l => l.MaxPeopleCnt3DChannels, () => Strings.Configurator.ChannelBalancer.PeopleCounter3DModuleLicenceExceeded),
            Module(l => l.MaxHardHatDetectionChannels, () => Strings.Configurator.ChannelBalancer.HardHatDetectionModuleLicenceExceeded)
        };

        public LicenseErrorChecker(CommonConfig config, UserGroup userGroup, IDisabledFeaturesInfo disabledFeaturesInfo,
            LicChannelsToServersAutoBinder autoBinder)
        {
            _config = config;
            _userGroup = userGroup;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _autoBinder = autoBinder;
        }

        public void SubscribeOnError(Action<NotificationItem> onError)
        {
            ErrorFound += onError;
        }

        public void SubscribeOnWarnings(Action<NotificationItem> onWarning)
        {
            WarningFound += onWarning;
        }

        public void CheckErrorsAndWarnings()
        {
            // Without a licence on every server nothing else is checked: the later checks read the licences.
            var unlicensed = _config.Servers.Where(s => s.LicParams == null).ToList();
            foreach (var server in unlicensed)
                AddError(string.Format("{0} ({1}) : {2}", server.Name, server.Ip, Strings.BelsaTia.MainWindow.LicenseNotInstalled));
            if (unlicensed.Any())
                return;

            CheckGroupsAndUsers();

            if (_config.ChannelsConfig.SecChannels.Count == 0)
                AddWarning(Strings.Configurator.GeneralEditor.ZeroChannelsCount);
            if (_config.Servers.Count == 0)
                AddError(Strings.Configurator.GeneralEditor.ZeroServersCount);

            CheckBindings();
            CheckLicences();
        }

        private void CheckGroupsAndUsers()
        {
            if (_config.UserGroups.Count == 0)
                AddError(Strings.Configurator.GeneralEditor.NoGroupsFoundError);
            CheckNames(_config.UserGroups.Select(g => g.Name), Strings.Configurator.GeneralEditor.EmptyGroupNameFound,
                Strings.Configurator.GeneralEditor.IncorrectGroupName, Strings.Configurator.GeneralEditor.GroupsDuplicatesFound);
            CheckNames(_config.Users.Select(u => u.Name), Strings.Configurator.GeneralEditor.EmptyUsernameFound,
                Strings.Configurator.GeneralEditor.IncorrectUsername, Strings.Configurator.GeneralEditor.UsersDuplicatesFound);
            foreach (var user in _config.Users.Where(u => u.Group == null))
                AddError(string.Format(Strings.Configurator.GeneralEditor.UserWithoutGroupFound, user.Name));
            // At least one user of the system itself (not of the domain) must be able to change the configuration.
            if (!_config.Users.Any(u => u.Group != null && u.Group.CanConfigure && !u.IsExternal))
                AddError(Strings.Configurator.GeneralEditor.NobodyCanChangeConfig);
        }

        /// <summary>Empty names, names with other characters than letters, digits, '_', '-', '.' and space, and repeated names (once each).</summary>
        private void CheckNames(IEnumerable<string> names, string emptyError, string incorrectError, string duplicateError)
        {
            var seen = new Dictionary<string, int>();
            foreach (var name in names)
            {
                if (string.IsNullOrWhiteSpace(name))
                    AddError(emptyError);
                else if (!name.All(c => char.IsLetter(c) || char.IsDigit(c) || c == '_' || c == '-' || c == '.' || c == ' '))
                    AddError(string.Format(incorrectError, name));
                else if (seen.ContainsKey(name))
                {
                    if (seen[name]++ == 0)
                        AddError(string.Format(duplicateError, name));
                }
                else
                    seen.Add(name, 0);
            }
        }

        private void CheckBindings()
        {
            var replicationServersOfServer = new Dictionary<Guid, HashSet<Guid>>();
            foreach (var pair in _config.ChannelsBindings)
            {
                var channel = _config.ChannelsConfig.GetChannel(pair.Key);
                if (channel == null)
                    continue;
                var binding = pair.Value;
                if (binding.ServerId == Guid.Empty)
                    AddError(string.Format(Strings.Configurator.GeneralEditor.UnbindedChannelFound, channel.Name));
                if (channel.IsDisabled || binding.ServerId == Guid.Empty)
                    continue;
                if (binding.ServerId == binding.ReservedServerId)
                    AddError(string.Format(Strings.Configurator.GeneralEditor.ChannelServersSettingsError, channel.Name));
                if (binding.ReplicationServerId != Guid.Empty)
                {
                    HashSet<Guid> replicationServers;
                    if (!replicationServersOfServer.TryGetValue(binding.ServerId, out replicationServers))
                        replicationServersOfServer[binding.ServerId] = replicationServers = new HashSet<Guid>();
                    replicationServers.Add(binding.ReplicationServerId);
                }
            }
            // The channels of one server are replicated to one server.
            foreach (var pair in replicationServersOfServer.Where(p => p.Value.Count > 1))
                AddError(string.Format(Strings.Configurator.GeneralEditor.ReplicationBindingErrors, ServerName(pair.Key)));
            foreach (var server in _config.Servers.Where(s => s.IsReplicationServer))
            {
                if (!_config.ChannelsBindings.Values.Any(b => b.ReplicationServerId == server.Id))
                    AddError(string.Format(Strings.Configurator.GeneralEditor.EmptyReplicationServer, server.Name));
            }
        }

        private void CheckLicences()
        {
            foreach (var server in _config.Servers)
            {
                foreach (var error in GetLicErrorsForServer(server.LicParams, _config, server.Id))
                    AddError(error);
            }
            // Channels without a server must fit the licences that the servers have left.
            _autoBinder.CheckUnbindedChannels();
        }

        /// <summary>The limits of the server's licence that its channels pass (the older apply page asks them server by server).</summary>
        public static IEnumerable<string> GetLicErrorsForServer(LicParams licParams, CommonConfig config, Guid serverId)
        {
            var serverName = config.GetServerName(serverId);
            var used = LicenseCheckHelper.GetUsedLicParams(config, serverId);
            if (used.MaxCameras > licParams.MaxCameras)
                yield return string.Format("{0}: {1}", serverName, Strings.Configurator.GeneralEditor.ChannelsCountLimit);
            foreach (var module in Modules)
            {
                var allowed = module.Item1(licParams);
                var inUse = module.Item1(used);
                if (inUse > allowed)
                    yield return string.Format("{0}: {1}", serverName, string.Format(module.Item2(), allowed, inUse));
            }
        }

        private string ServerName(Guid serverId)
        {
            var server = _config.GetServer(serverId);
            return server == null ? serverId.ToString() : server.Name;
        }

        private void AddError(string text)
        {
            ErrorFound?.Invoke(new NotificationItem(NotificationType.Error, NotificationInitiatorType.Configurator, text));
        }

        private void AddWarning(string text)
        {
            WarningFound?.Invoke(new NotificationItem(NotificationType.Warning, NotificationInitiatorType.Configurator, text));
        }

        private static Tuple<Func<LicParams, int>, Func<string>> Module(Func<LicParams, int> count, Func<string> message)
        {
            return Tuple.Create(count, message);
        }
    }
}
