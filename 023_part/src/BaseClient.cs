/*
 * Checks a configuration held in CommonConfig and reports each problem as a Notification through
 * two events, while also writing some corrections back into the configuration. ValidateConfig runs
 * its checks in a fixed order. It stops early if any server lacks a license, then checks groups
 * and users, counts, single-server binding, per-channel stream settings, bindings, multicast,
 * replication, license editions and per-server analyst combinations, and ends with
 * CheckChannelSettings. Every finding goes through SendError or SendWarning, which raise
 * NotificationError or WarningNotified; with no subscriber the finding is dropped. Along the way
 * the method binds channels to servers, overwrites AnalyseStreamType, removes repeated analysts
 * and removes map placements that fall outside the grid.
 */
using Gardalor;
using Gardalor.Analysis.TrackerNS;
using Gardalor.ClientServer.Config;
using Gardalor.Config;
using Gardalor.Scenario;
using Gardalor.Tour;
using HeatMaps.Logic;
using Localization;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Holds the configuration, the current user's group and the helpers that ValidateConfig reads.
/// Nothing is checked until ValidateConfig is called.
/// </summary>
public class BaseClient
{
    /// <summary>
    /// Bit mask tested against the Capabilities of a channel's device type. A nonzero AND result
    /// switches on the alternative-stream checks for that channel.
    /// </summary>
    private const long AltVideoUrlCapability = 4;

    /// <summary>
    /// Analyst plugin identifiers. They are compared with the entries of a channel's
    /// AttachedAnalysts and used as keys into its AnalystsSettings. The face and plate ids are also
    /// listed in CheckChannelSettings.
    /// </summary>
    private static readonly Guid FaceDetectorId = new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8");
    private static readonly Guid FaceAnalystId = new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0");
    private static readonly Guid LprAnalystId = new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9");
    private static readonly Guid PlateDetectorId = new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31");
    private static readonly Guid TrackerId = new Guid("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0");
    private static readonly Guid PeopleCounterId = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");
    private static readonly Guid CrowdCounterId = new Guid("65051ABD-6493-4078-A187-628A1E04FCEF");
    private static readonly Guid HeatMapId = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");
    private static readonly Guid IndexationAnalystId = new Guid("35FC4843-AE5F-4954-8C38-B899224ED576");
    private static readonly Guid Neuro3DModellingId = new Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B");

    /// <summary>
    /// The configuration being validated. ValidateConfig both reads it and writes corrections into
    /// it, such as channel bindings, SystemEdition and AnalyseStreamType.
    /// </summary>
    protected readonly CommonConfig CommonConfig;
    /// <summary>
    /// The current user's group. CanConfigureServers decides whether the auto-binder runs, and
    /// IsAdmin lets an already bound channel be rebound on a single server.
    /// </summary>
    private readonly UserGroup _userGroup;
    /// <summary>
    /// Feature switches, consulted for server availability in CanConnectChannelToServer and for the
    /// priority PTZ warning.
    /// </summary>
    private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
    /// <summary>
    /// Used only when the user group cannot configure servers and there is more than one server. It
    /// first binds channels automatically and later checks for channels that remain unbound.
    /// </summary>
    private readonly ChannelServerBinder _licChannelsToServersAutoBinder;

    /// <summary>
    /// Raised once for every error found. The Notification carries the source category, an optional
    /// channel name and the message.
    /// </summary>
    public event Action<Notification> NotificationError;
    /// <summary>
    /// Raised once for every warning found, with the same payload shape as NotificationError.
    /// </summary>
    public event Action<Notification> WarningNotified;

    /// <summary>
    /// Only stores the dependencies. All checking happens later in ValidateConfig.
    /// </summary>
    public BaseClient(
        CommonConfig commonConfig,
        UserGroup userGroup,
        DisabledFeaturesInfo disabledFeaturesInfo,
        ChannelServerBinder licChannelsToServersAutoBinder)
    {
        CommonConfig = commonConfig;
        _userGroup = userGroup;
        _disabledFeaturesInfo = disabledFeaturesInfo;
        _licChannelsToServersAutoBinder = licChannelsToServersAutoBinder;
    }

    /// <summary>
    /// Reports problems instead of throwing for most findings, so one call can raise many
    /// notifications. Only the first per-channel stream loop has its own try block: an exception
    /// there is logged and the loop moves on to the next channel. Later sections have no such
    /// guard.
    /// </summary>
    public void ValidateConfig()
    {
        // Every server is scanned before returning, so each server without a license gets its own
        // error, not just the first one.
        bool noLicences = false;
        foreach (var server in CommonConfig.Servers)
        {
            if (server.LicParams == null)
            {
                noLicences = true;
                SendError(NotificationInitiatorType.License, string.Format("{0} ({1}) : {2}",
                    server.Name, server.Ip, Strings.StatusInfo.MainWindow.LicenseNotInstalled));
            }
        }
        // Later steps read LicParams members directly, for example server.LicParams.MaxCameras in
        // the single-server branch, so the rest of the checks need every license to be present.
        if (noLicences)
            return;

        // An empty group list is only reported. Validation goes on, and the loop below simply does
        // nothing.
        if (CommonConfig.UserGroups.Count() == 0)
        {
            SendError(NotificationInitiatorType.UserOrGroup, Strings.Configurator.GeneralEditor.NoGroupsFoundError);
        }

        // Each value counts the repeats of a name seen after its first occurrence, starting at 0.
        // The key comparison is the default ordinal one, so "Ops" and "ops" are different names.
        var groupNames = new Dictionary<string, int>();
        foreach (var userGroup in CommonConfig.UserGroups)
        {
            if (string.IsNullOrWhiteSpace(userGroup.Name))
            {
                SendError(NotificationInitiatorType.UserOrGroup, Strings.Configurator.GeneralEditor.EmptyGroupNameFound);
                continue;
            }
            if (!IsNameCorrect(userGroup.Name))
            {
                SendError(NotificationInitiatorType.UserOrGroup,
                    string.Format(Strings.Configurator.GeneralEditor.IncorrectGroupName, userGroup.Name));
                continue;
            }
            if (groupNames.Keys.Contains(userGroup.Name))
            {
                // The post-increment compares the old count and then raises it. With three groups
                // named "Ops", the second sees 0 and raises one error, and the third sees 1 and
                // stays silent.
                if (groupNames[userGroup.Name]++ == 0)
                    SendError(NotificationInitiatorType.UserOrGroup, string.Format(Strings.Configurator.GeneralEditor.GroupsDuplicatesFound, userGroup.Name));
                continue;
            }
            groupNames.Add(userGroup.Name, 0);
        }

        // Becomes true once a non-external user belongs to an admin group. If no such user exists,
        // a single NobodyCanChangeConfig error is raised after the loop.
        var isNonExternalAdminExist = false;
        // Names already reported as duplicates. For two users named "alice" with different Ids,
        // the first raises the error and adds the name, and the second is skipped because the name
        // is now in this list.
        var uncorrectUsers = new List<string>();
        foreach (var user in CommonConfig.Users)
        {
            if (!string.IsNullOrWhiteSpace(user.Name))
            {
                // A name counts as a duplicate only when another user has the same name, a
                // different Id and the same IsExternal flag. This means an internal and an
                // external user may share a name. Names that fail NameValidator are not checked
                // for duplicates.
                if (NameValidator.IsIncorrectUserName(user.Name))
                    SendError(NotificationInitiatorType.UserOrGroup, string.Format(Strings.Configurator.GeneralEditor.IncorrectUsername, user.Name));
                else if (CommonConfig.Users.Any(a => a.Name == user.Name && a.Id != user.Id && a.IsExternal == user.IsExternal) && !uncorrectUsers.Contains(user.Name))
                {
                    SendError(NotificationInitiatorType.UserOrGroup, string.Format(Strings.Configurator.GeneralEditor.UsersDuplicatesFound, user.Name));
                    uncorrectUsers.Add(user.Name);
                }
            }

            // This runs even for users with blank names, so the message may contain an empty name.
            // The user name is passed in the channel-name field of the notification.
            if (user.Group == null)
                SendError(NotificationInitiatorType.UserOrGroup, string.Format(Strings.Configurator.GeneralEditor.UserWithoutGroupFound, user.Name), user.Name);
            else if (!user.IsExternal && user.Group.IsAdmin)
                isNonExternalAdminExist = true;
        }
        if (!isNonExternalAdminExist)
            SendError(NotificationInitiatorType.UserOrGroup, Strings.Configurator.GeneralEditor.NobodyCanChangeConfig);

        // Zero channels is only a warning, whereas zero servers below is an error.
        if (CommonConfig.ChannelsConfig.SecChannelsCount == 0)
            SendWarning(NotificationInitiatorType.Camera, Strings.Configurator.GeneralEditor.ZeroChannelsCount);

        if (CommonConfig.ServersCount == 0)
            SendError(NotificationInitiatorType.Server, Strings.Configurator.GeneralEditor.ZeroServersCount);

        // Collects the names of security objects that have no channels. Null names are skipped
        // when warning, and this method only warns; it does not remove anything.
        var delSecObjs = CommonConfig.ChannelsConfig.SecObjects.Where(secObject => secObject.ChannelsCount == 0).Select(secObject => secObject.Name).ToList();
        if (delSecObjs.Any())
            foreach (var delSecObj in delSecObjs.Where(delSecObj => delSecObj != null))
                SendWarning(NotificationInitiatorType.Camera,
                    string.Format(Strings.Configurator.GeneralEditor.EmptyObjectsWillRemove, delSecObj));

        // With exactly one server, every channel that may be rebound is bound to it and taken off
        // its reserved and replication servers. Enabled channels count against MaxCameras. For
        // example, with MaxCameras 4 and six enabled channels, the fifth enabled channel raises
        // ChannelsCountLimit and the loop breaks before binding it. The fifth channel and every
        // channel after it stay as they were.
        if (CommonConfig.ServersCount == 1)
        {
            var server = CommonConfig.Servers.First();
            var localWantedChannelsCount = 0;
            foreach (var channel_id in CommonConfig.ChannelsBindings.Keys)
            {
                // Channels the current user may not move keep their existing binding and do not
                // count toward the camera limit.
                if (!CanConnectChannelToServer(channel_id))
                    continue;

                if (!CommonConfig.ChannelsConfig.GetChannel(channel_id).IsDisabled)
                {
                    localWantedChannelsCount++;
                    if (localWantedChannelsCount > server.LicParams.MaxCameras)
                    {
                        SendError(NotificationInitiatorType.Camera, Strings.Configurator.GeneralEditor.ChannelsCountLimit);
                        break;
                    }
                }
                // Binding to the single server and then clearing the reserved and replication
                // servers leaves that server as the channel's only assignment. Disabled channels
                // are bound too, even though they do not count toward the limit.
                CommonConfig.BindChannelToServer(channel_id, server.Id);
                CommonConfig.UnbindChannelFromReservedServer(channel_id);
                CommonConfig.UnbindChannelFromReplicationServer(channel_id);
            }
        }

        // Automatic binding has to happen before the binding checks below so those checks see its
        // result. CheckUnbindedChannels runs after the binding loop.
        if (!_userGroup.CanConfigureServers && CommonConfig.ServersCount > 1)
        {
            _licChannelsToServersAutoBinder.BindChannelsToServersAutomatic();
        }

        // Per-channel stream checks. Disabled channels are skipped, and any exception is logged so
        // that one bad channel does not stop the others.
        foreach (var channel in CommonConfig.ChannelsConfig.SecChannels)
        {
            try
            {
                if (channel.IsDisabled)
                    continue;

                // DevTypes is indexed by DevTypeId. When the capability bit is set there are three
                // cases. If no alternative stream is used, a warning is raised unless FeatureGate
                // suppresses it. If the main stream is analysed while interactive search, face
                // detector and analysts are all off, a warning is raised. If any other stream is
                // analysed while any of those is on, a warning is raised.
                if (((long)ServerEnvironment.GetInstance().DevTypes[channel.DevTypeId].Capabilities & AltVideoUrlCapability) != 0)
                {
                    if (!channel.UseAlternativeStream)
                    {
                        if (!FeatureGate.IsAltStreamWarningSuppressed())
                        {
                            SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.NoAltStream, channel.Name), channel.Name);
                        }
                    }
                    else if (channel.AnalyseStreamType == StreamTypes.RtspMain)
                    {
                        if (!channel.IsInteractiveSearchEnabled && !channel.IsFaceDetectorEnabled && !channel.IsAttachedAnyAnalyst())
                        {
                            SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.WrongAnalyseMainStream, channel.Name), channel.Name);
                        }
                    }
                    else
                    {
                        if (channel.IsInteractiveSearchEnabled || channel.IsFaceDetectorEnabled || channel.IsAttachedAnyAnalyst())
                        {
                            SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.WrongAnalyseAltStream, channel.Name), channel.Name);
                        }
                    }
                }

                // Warns when analysts are attached and the stream being analysed has a rotation
                // mode. An AnalyseStreamType other than RtspMain or RtspAlt never triggers this
                // warning.
                if (channel.IsAttachedAnyAnalyst())
                    if (channel.AnalyseStreamType == StreamTypes.RtspMain && channel.MainStreamRotationMode != RotationModes.None ||
                        channel.AnalyseStreamType == StreamTypes.RtspAlt && channel.AltStreamRotationMode != RotationModes.None)
                    {
                        SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.RotationWarning, channel.Name), channel.Name);
                    }

                // Perspective must have settings when enabled. CrowdCounter below separately
                // requires PerspectiveEnable itself.
                if (channel.PerspectiveEnable && channel.PerspectiveSettings == null)
                {
                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.PerspectiveNotSet, channel.Name), channel.Name);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, "fdllgllfg;;fg");
            }
        }

        // Accumulators filled during the binding loop and reported after it. They hold each
        // primary server's distinct replication servers, channel names grouped by lowercased
        // address, channel names grouped by lowercased multicast group, and multicast channels
        // that have no group.
        var serverToReplicationServerBindings = new Dictionary<Guid, List<Guid>>();
        var ipToChannelsRelation = new Dictionary<string, List<string>>();
        var multicastGroupsToChannelsRelation = new Dictionary<string, List<string>>();
        var multicastChannelsWithoutMulticastGroup = new List<SecChannel>();

        foreach (var channel_id in CommonConfig.ChannelsBindings.Keys)
        {
            var channelBinding = CommonConfig.ChannelsBindings[channel_id];
            var channel = CommonConfig.ChannelsConfig.GetChannel(channel_id);
            if (NameValidator.IsIncorrectChannelName(channel.Name))
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.UncorrectChannelName, channel.Name), channel.Name);

            List<string> linkedChannels;
            // Lowercasing merges addresses such as "CAM.local" and "cam.local" into one key. An
            // entry is created for every channel, but only channels that are not multi-channel
            // servers add their name to it.
            var ip = channel.Ip.ToLower();
            {
                if (!ipToChannelsRelation.TryGetValue(ip, out linkedChannels))
                {
                    linkedChannels = new List<string>();
                    ipToChannelsRelation.Add(ip, linkedChannels);
                }
            }
            // Channels flagged IsMultiChannelServer never count toward the shared-address warning,
            // even if several of them use one address.
            if (!channel.IsMultiChannelServer)
            {
                linkedChannels.Add(channel.Name);
            }

            // A multicast channel with an empty group goes to a separate list and is reported
            // once, after the loop, with all such channels together.
            if (channel.MulticastEnabled)
            {
                if (string.IsNullOrEmpty(channel.MulticastGroup))
                    multicastChannelsWithoutMulticastGroup.Add(channel);
                else
                {
                    List<string> linkedChannelsByMulticastGroup;
                    var multicastGroup = channel.MulticastGroup.ToLower();
                    if (!multicastGroupsToChannelsRelation.TryGetValue(multicastGroup, out linkedChannelsByMulticastGroup))
                    {
                        linkedChannelsByMulticastGroup = new List<string>();
                        multicastGroupsToChannelsRelation.Add(multicastGroup, linkedChannelsByMulticastGroup);
                    }
                    linkedChannelsByMulticastGroup.Add(channel.Name);
                }
            }

            // Only enabled channels must be configured. A disabled, unconfigured channel passes
            // this check.
            if (!channel.IsDisabled && !channel.IsConfigured)
            {
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.UncorrectConfiguredChannel, channel.Name), channel.Name);
            }

            // Guid.Empty as ServerId means the channel has no primary server.
            if (channelBinding.ServerId == Guid.Empty && !channel.IsDisabled)
            {
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.UnbindedChannelFound, channel.Name), channel.Name);
            }

            // The reserved server must differ from the primary server. Both being Guid.Empty does
            // not raise this error, because ServerId must be non-empty.
            if (!channel.IsDisabled && channelBinding.ServerId != Guid.Empty && channelBinding.ServerId == channelBinding.ReservedServerId)
            {
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelServersSettingsError, channel.Name));
            }

            // Each primary server's list holds distinct replication servers. For example, if
            // channels on S1 replicate to R1 and R2, S1 maps to [R1, R2], and that later raises
            // ReplicationBindingErrors for S1.
            if (!channel.IsDisabled && channelBinding.ServerId != Guid.Empty && channelBinding.ReplicationServerId != Guid.Empty)
            {
                if (!serverToReplicationServerBindings.ContainsKey(channelBinding.ServerId))
                    serverToReplicationServerBindings.Add(channelBinding.ServerId, new List<Guid>());
                if (!serverToReplicationServerBindings[channelBinding.ServerId].Contains(channelBinding.ReplicationServerId))
                    serverToReplicationServerBindings[channelBinding.ServerId].Add(channelBinding.ReplicationServerId);
            }

            if (!channel.IsDisabled)
            {
                // Recording on motion without a motion detector raises a warning unless sound
                // detection is enabled and sound is on.
                if (channel.ArchiveEnabled && channel.ArchiveMode == ChannelArchiveModes.OnMotion && !channel.IsMotionDetectorEnabled)
                {
                    if (!channel.SoundDetectorEnable || !channel.IsSoundOn)
                    {
                        SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelRecordingSettingsError, channel.Name), channel.Name);
                    }
                }

                // PTZ channels without a proxy raise a warning only when IsPriorityPtz() returns
                // false.
                if (channel.IsPTZ && !channel.IsProxyEnabled && !_disabledFeaturesInfo.IsPriorityPtz())
                {
                    SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.PriorityPtzWarning, channel.Name), channel.Name);
                }
            }

            // This overwrites the configuration. Channels without an alternative stream analyse
            // their archive stream, so CheckChannelSettings, which runs later, never flags them.
            if (!channel.UseAlternativeStream)
            {
                channel.AnalyseStreamType = channel.ArchiveStreamType;
            }
        }

        // Runs after the binding errors above have been reported, using the bindings as they stand
        // after any automatic binding.
        if (!_userGroup.CanConfigureServers && CommonConfig.ServersCount > 1)
        {
            _licChannelsToServersAutoBinder.CheckUnbindedChannels();
        }

        // channelNames starts as null, so the first pass appends an empty separator. For names A
        // and B the result is "A", "B" in quotes, separated by a comma. Shared addresses raise a
        // warning, not an error.
        foreach (var ip in ipToChannelsRelation)
        {
            if (ip.Value.Count > 1)
            {
                string channelNames = null;
                foreach (var channel in ip.Value)
                {
                    channelNames += channelNames != null ? ", " : string.Empty;
                    channelNames += "\"" + channel + "\"";
                }
                SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelsWithEqualAddrsFound, channelNames, ip.Key));
            }
        }

        // Same joining as for addresses, but a shared multicast group is an error.
        foreach (var multicastGroup in multicastGroupsToChannelsRelation)
        {
            if (multicastGroup.Value.Count > 1)
            {
                string channelNames = null;
                foreach (var channel in multicastGroup.Value)
                {
                    channelNames += channelNames != null ? ", " : string.Empty;
                    channelNames += "\"" + channel + "\"";
                }
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelsWithEqualMulticastGroupFound, channelNames, multicastGroup.Key));
            }
        }

        // The join here starts from an empty string and tests for emptiness instead of null. With
        // exactly one channel its name also fills the notification's channel field; with several,
        // that field is left null.
        if (multicastChannelsWithoutMulticastGroup.Count > 0)
        {
            var channelNames = "";
            foreach (var channel in multicastChannelsWithoutMulticastGroup)
            {
                if (!string.IsNullOrEmpty(channelNames))
                    channelNames += ", ";
                channelNames += "\"" + channel.Name + "\"";
            }
            if (multicastChannelsWithoutMulticastGroup.Count == 1)
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelsWithoutMulticastGroup, channelNames), multicastChannelsWithoutMulticastGroup[0].Name);
            else
                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ChannelsWithoutMulticastGroup, channelNames));
        }

        // An error is raised for each primary server whose enabled channels replicate to more than
        // one distinct server.
        foreach (var serverBinding in serverToReplicationServerBindings)
        {
            if (serverBinding.Value.Count > 1)
            {
                var serverName = CommonConfig.GetServerName(serverBinding.Key);
                var errorMessage = string.Format(Strings.Configurator.GeneralEditor.ReplicationBindingErrors, serverName);
                SendError(NotificationInitiatorType.Server, errorMessage, serverName);
            }
        }

        // Every server marked as a replication server must receive at least one channel. A null
        // result from GetReplicationChannels counts as empty.
        foreach (var replicationServer in CommonConfig.Servers)
        {
            if (replicationServer.IsReplicationServer)
            {
                var replicatedChannels = CommonConfig.GetReplicationChannels(replicationServer.Id);
                if (replicatedChannels == null || replicatedChannels.Count < 1)
                {
                    var replicationServerName = CommonConfig.GetServerName(replicationServer.Id);
                    SendError(NotificationInitiatorType.Server, string.Format(Strings.Configurator.GeneralEditor.EmptyReplicationServer, replicationServerName), replicationServerName);
                }
            }
        }

        // The system edition starts from the configured value and, when servers exist, is taken
        // from the first server's license. If the first server is NVR, the configured edition is
        // Free or TrialNVR, and any server is Free, the edition becomes Free. For example, with
        // servers NVR and Free and a configured Free edition, the result is Free. Free and NVR are
        // compatible, so SystemEdition is set to Free.
        var compatibleEditions = true;
        var systemEdition = CommonConfig.SystemEdition;
        if (CommonConfig.ServersCount > 0)
        {
            systemEdition = LicenseCheckHelper.DetermineSystemEdition(CommonConfig.Servers.First().LicParams);
            if (systemEdition == SystemEditions.NVR &&
               (CommonConfig.SystemEdition == SystemEditions.Free || CommonConfig.SystemEdition == SystemEditions.TrialNVR))
            {
                if (CommonConfig.Servers.Any(server => LicenseCheckHelper.DetermineSystemEdition(server.LicParams) == SystemEditions.Free))
                    systemEdition = SystemEditions.Free;
            }

            // Stops at the first incompatible server, so at most one LicenceParamsError is raised,
            // and SystemEdition then keeps its previous value.
            foreach (var licenseParams in CommonConfig.Servers)
            {
                var serverLicenseEdition = LicenseCheckHelper.DetermineSystemEdition(licenseParams.LicParams);
                if (!IsLicenseEditionsCompatible(systemEdition, serverLicenseEdition))
                {
                    compatibleEditions = false;
                    SendError(NotificationInitiatorType.License, string.Format(Strings.Configurator.GeneralEditor.LicenceParamsError));
                    break;
                }
            }
        }
        if (compatibleEditions)
            CommonConfig.SystemEdition = systemEdition;

        // Per-server pass: license errors first, then every channel whose primary server is this
        // one. Channels with no primary server are not visited here.
        foreach (var server in CommonConfig.Servers)
        {
            var errors = LicenseCheckHelper.GetLicErrorsForServer(server.LicParams, CommonConfig, server.Id);
            foreach (string error in errors)
                SendError(NotificationInitiatorType.License, error);

            foreach (var channel_id in CommonConfig.ChannelsBindings.Keys)
            {
                if (CommonConfig.ChannelsBindings[channel_id].ServerId != server.Id)
                    continue;

                var channel = CommonConfig.ChannelsConfig.GetChannel(channel_id);
                if (!channel.IsDisabled)
                {
                    // A channel that is only a recorder must not archive, detect motion or have
                    // attached analysts. Any one of these raises the error.
                    if (channel.IsOnlyRegistratorChannel)
                    {
                        if (channel.ArchiveEnabled || channel.IsMotionDetectorEnabled || channel.AttachedAnalysts.Count > 0)
                            SendError(NotificationInitiatorType.License, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredRegistratorChannel, channel.Name), channel.Name);
                    }

                    if (channel.AttachedAnalysts != null)
                    {
                        var isFaceDetectorExistsOnChannel = false;
                        var isPlateDetectorExistsOnChannel = false;
                        var isTrackerExistsOnChannel = false;
                        // The first time an id appears it goes into attachedAnalysts. Repeats go
                        // into invalidAttachedAnalysts, skip every check and are removed
                        // afterwards. For example, [X, Tracker, X] checks X once and removes one
                        // copy of X.
                        var attachedAnalysts = new List<Guid>();
                        var invalidAttachedAnalysts = new List<Guid>();
                        foreach (var analyst_id in channel.AttachedAnalysts)
                        {
                            if (attachedAnalysts.Contains(analyst_id))
                            {
                                invalidAttachedAnalysts.Add(analyst_id);
                                continue;
                            }
                            attachedAnalysts.Add(analyst_id);
                            // A channel may hold one face-type or one plate-type analyst, not both
                            // and not two of either. A face id after any face or plate id raises
                            // FacesAndPlates. A plate id after a face id raises FacesAndPlates,
                            // and after another plate id raises Plates.
                            if (analyst_id == FaceDetectorId ||
                                analyst_id == FaceAnalystId)
                            {
                                if (isFaceDetectorExistsOnChannel || isPlateDetectorExistsOnChannel)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredFacesAndPlates, channel.Name), channel.Name);
                                }
                                else
                                {
                                    isFaceDetectorExistsOnChannel = true;
                                }
                            }
                            else if (analyst_id == LprAnalystId)
                            {
                                // The LPR settings are checked first; see CorrectAttachedAnalysts.
                                // The LPR analyst then takes the plate slot just like
                                // PlateDetectorId does.
                                CorrectAttachedAnalysts(channel_id, analyst_id);

                                if (isFaceDetectorExistsOnChannel)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredFacesAndPlates, channel.Name), channel.Name);
                                }
                                else if (isPlateDetectorExistsOnChannel)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredPlates, channel.Name), channel.Name);
                                }
                                else
                                {
                                    isPlateDetectorExistsOnChannel = true;
                                }
                            }
                            else if (analyst_id == PlateDetectorId)
                            {
                                if (isFaceDetectorExistsOnChannel)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredFacesAndPlates, channel.Name), channel.Name);
                                }
                                else if (isPlateDetectorExistsOnChannel)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredPlates, channel.Name), channel.Name);
                                }
                                else
                                {
                                    isPlateDetectorExistsOnChannel = true;
                                }
                            }
                            else if (analyst_id == TrackerId)
                            {
                                // The flag is shared with people counters that have no counting
                                // method set. A Tracker that follows such a counter, or another
                                // Tracker, raises the error. This call passes no channel name.
                                if (isTrackerExistsOnChannel)
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredTrackerAndPcnt, channel.Name));

                                isTrackerExistsOnChannel = true;
                            }
                            else if (analyst_id == PeopleCounterId)
                            {
                                // The deprecated-settings warning is separate from the
                                // configuration check below. Both read the first alert of the
                                // deserialized settings.
                                if (IsUsingDeprecatedPcSettings(channel))
                                    SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.PeopleCountingUsingDeprecatedSettings, channel.Name), channel.Name);

                                // The counter counts as not configured when the settings are
                                // missing, fail to deserialize or cast, have no alerts, or have
                                // PCMethod None on the first alert. A deserialization failure is
                                // logged and treated as not configured.
                                var isPcntSetNotConfigured = false;
                                channel.AnalystsSettings.TryGetValue(analyst_id, out var pcSettings);
                                ChannelSettings pcSettingsDeserialized = null;
                                try
                                {
                                    pcSettingsDeserialized = (ChannelSettings)SettingsSerializer.TryDeserialize(pcSettings);
                                }
                                catch (Exception ex)
                                {
                                    ErrorLogger.LogError(ex, "error while TryDeserialize AnalystPeopleCounterId settings");
                                }

                                if (pcSettingsDeserialized?.Alerts == null || pcSettingsDeserialized.Alerts.Count == 0 || pcSettingsDeserialized.Alerts[0].PCMethod == PeopleCountingMethod.None)
                                {
                                    isPcntSetNotConfigured = true;
                                }

                                // For example, [Tracker, counter set to None] errors here, and
                                // [counter set to None, Tracker] errors at the Tracker branch.
                                // [counter with a method, Tracker] raises nothing, because only an
                                // unconfigured counter takes the tracker slot.
                                if (isTrackerExistsOnChannel && isPcntSetNotConfigured)
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectConfiguredTrackerAndPcnt, channel.Name), channel.Name);

                                if (isPcntSetNotConfigured)
                                    isTrackerExistsOnChannel = true;
                            }
                            else if (analyst_id == CrowdCounterId)
                            {
                                if (!channel.PerspectiveEnable)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.CrowdCounterNoPerspective, channel.Name), channel.Name);
                                }
                            }
                            else if (analyst_id == HeatMapId)
                            {
                                // The error fires when IsHeatMapAutoSaveAvailable returns true.
                                // That happens when heat map data saving is on and no plan shows a
                                // visible field of view for this channel.
                                if (IsHeatMapAutoSaveAvailable(channel_id))
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.HeatMapAutoSaveError, channel.Name), channel.Name);
                                }
                            }
                            else if (analyst_id == IndexationAnalystId)
                            {
                                if (channel.IsInteractiveSearchEnabled)
                                {
                                    SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IndexatorAndQueueCounterErrorMessage, channel.Name), channel.Name);
                                }
                            }
                            else if (analyst_id == Neuro3DModellingId)
                            {
                                // The 3D modelling analyst is rejected on servers whose license
                                // edition is ML or NVR, each with its own license message.
                                var serverLicenceEdition = LicenseCheckHelper.DetermineSystemEdition(server.LicParams);
                                if (serverLicenceEdition == SystemEditions.ML)
                                {
                                    SendError(NotificationInitiatorType.License, Strings.Configurator.GeneralEditor.PC3DMLLicense);
                                }
                                if (serverLicenceEdition == SystemEditions.NVR)
                                {
                                    SendError(NotificationInitiatorType.License, Strings.Configurator.GeneralEditor.PC3DNVRLicense);
                                }
                            }

                            // Runs for every id seen for the first time, whichever branch it took
                            // or if it matched none.
                            CorrectAnalystSettings(channel.Id, analyst_id);
                        }

                        // Removal waits until the loop over AttachedAnalysts has finished. There
                        // is one Remove call for each recorded repeat, so [X, X, X] records X
                        // twice and issues two removals.
                        foreach (var analyst_id in invalidAttachedAnalysts)
                        {
                            if (channel != null && channel.AttachedAnalysts != null)
                                channel.AttachedAnalystsForEditing.Remove(analyst_id);
                        }
                    }
                }

                foreach (var map in CommonConfig.SecMaps)
                {
                    // If the grid's capacity is 4, a placement at index 4 or higher is removed
                    // from that map's binding.
                    var binding = CommonConfig.ChannelsBindings[channel_id];
                    var totalCells = GridTypesHelper.TypeCapacity(map.GridType);
                    if (binding.MapContainsSecMap(map) && binding.MapIndexBySecMap(map) >= totalCells)
                        binding.MapRemoveSecMap(map);
                }

                // Every unconfigured condition raises its own error, followed by one error if the
                // action itself is unconfigured. Display names come from ServerActionTypes,
                // indexed by the action type's GUID, and from EventDescriptions, indexed by the
                // event key.
                foreach (var channelEventHandlers in channel.EventHandlers)
                {
                    foreach (var handler in channelEventHandlers.Value)
                    {
                        foreach (var condition in handler.Conditions)
                        {
                            if (!condition.IsConfigured)
                            {
                                var serverActionName = ServerEnvironment.GetInstance().ServerActionTypes[handler.Action.GetType().GUID].Name;
                                var eventName = ServerEnvironment.GetInstance().EventDescriptions[channelEventHandlers.Key].GUIName;
                                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.ActionConditionError, serverActionName, eventName, channel.Name), channel.Name);
                            }
                        }

                        if (!handler.Action.IsConfigurated)
                        {
                            var serverActionName = ServerEnvironment.GetInstance().ServerActionTypes[handler.Action.GetType().GUID].Name;
                            var eventName = ServerEnvironment.GetInstance().EventDescriptions[channelEventHandlers.Key].GUIName;
                            SendError(
                                NotificationInitiatorType.Camera,
                                string.Format(
                                    Strings.Configurator.GeneralEditor.UnconfiguredActionError,
                                    serverActionName,
                                    eventName,
                                    channel.Name),
                                channel.Name);
                        }
                    }
                }

                // For each tour: a blank name is an error, and no states is a warning. Otherwise,
                // each state is checked and only its first failing rule is reported. A negative
                // preset is an error, and a staying interval of 1 or less is an error, so 1 is
                // rejected and 2 is accepted.
                foreach (var ptzTour in channel.PTZTours)
                {
                    if (string.IsNullOrWhiteSpace(ptzTour.Name))
                        SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.EmptyTourNameError, channel.Name), channel.Name);
                    else if (!ptzTour.States.Any())
                        SendWarning(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.UncofiguredTourFound, ptzTour.Name, channel.Name), channel.Name);
                    else
                        foreach (var state in ptzTour.States)
                        {
                            if (state.PresetNum < 0)
                                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectTourPresetNum, ptzTour.Name, channel.Name), channel.Name);
                            else if (state.StayingInterval <= 1)
                                SendError(NotificationInitiatorType.Camera, string.Format(Strings.Configurator.GeneralEditor.IncorrectTourStayingInterval, state.PresetNum, ptzTour.Name, channel.Name), channel.Name);
                        }
                }
            }

            // This loop sits inside the per-server loop, so each switcher problem is reported once
            // for each server. With two servers, every problem is reported twice.
            foreach (var switcher in CommonConfig.SecMapsSwitchers)
            {
                if (string.IsNullOrWhiteSpace(switcher.Name))
                    SendError(NotificationInitiatorType.Other, string.Format(Strings.Configurator.GeneralEditor.EmptyTemplateNameFound, switcher.Name));
                else if (switcher.Maps.Count == 0)
                    SendError(NotificationInitiatorType.Other, string.Format(Strings.Configurator.GeneralEditor.EmptyTemplateError, switcher.Name));
            }
        }

        // Runs after AnalyseStreamType has been overwritten for channels that do not use an
        // alternative stream.
        CheckChannelSettings();
    }

    /// <summary>
    /// Builds an error notification and raises it. channelName is optional and is also used for
    /// user and server names.
    /// </summary>
    private void SendError(NotificationInitiatorType initiatorType, string message, string channelName = null)
    {
        var monitoringEvent = new Notification(NotificationType.Error, initiatorType, channelName, message);
        NotificationError?.Invoke(monitoringEvent);
    }

    /// <summary>
    /// Builds a warning notification with the same payload shape as SendError and raises
    /// WarningNotified.
    /// </summary>
    private void SendWarning(NotificationInitiatorType initiatorType, string message, string channelName = null)
    {
        var monitoringEvent = new Notification(NotificationType.Warning, initiatorType, channelName, message);
        WarningNotified?.Invoke(monitoringEvent);
    }

    /// <summary>
    /// A channel may be rebound when all servers are available or the user is an admin. Otherwise
    /// it may be rebound only while it has no primary server. Indexing ChannelsBindings requires
    /// the id to be present.
    /// </summary>
    private bool CanConnectChannelToServer(Guid cameraId)
    {
        if (_disabledFeaturesInfo.AreAllServersAvailable())
            return true;

        if (_userGroup.IsAdmin)
            return true;

        if (CommonConfig.ChannelsBindings[cameraId].ServerId != Guid.Empty)
            return false;

        return true;
    }

    /// <summary>
    /// For each channel, every one of the four face and plate ids that is attached while
    /// AnalyseStreamType differs from ArchiveStreamType raises its own error. A channel with both a
    /// face detector and LPR therefore gets two errors.
    /// </summary>
    private void CheckChannelSettings()
    {
        var facePlateSettingsGuids = new List<Guid>
        {
            FaceDetectorId,
            FaceAnalystId,
            LprAnalystId,
            PlateDetectorId
        };

        foreach (var channel in CommonConfig.ChannelsConfig.SecChannels)
            foreach (var facePlateSettingsGuid in facePlateSettingsGuids)
            {
                if (channel.AttachedAnalysts.Contains(facePlateSettingsGuid) &&
                    channel.AnalyseStreamType != channel.ArchiveStreamType)
                {
                    SendError(
                        NotificationInitiatorType.Camera,
                        string.Format(Strings.Configurator.GeneralEditor.DifferentStreamTypesAnalyzeFacesAndPlates, channel.Name),
                        channel.Name);
                }
            }
    }

    /// <summary>
    /// Reports, without changing anything, when an analyst needs required settings but the
    /// channel's settings entry holds null. Analysts unknown to ServerEnvironment, types without
    /// PluginHasRequiredSettingsAttribute (inherited attributes included) and channels with no
    /// entry for the analyst are all passed silently.
    /// </summary>
    private void CorrectAnalystSettings(Guid channel_id, Guid analyst_id)
    {
        if (!ServerEnvironment.GetInstance().Analysts.ContainsKey(analyst_id))
            return;

        var analyst = ServerEnvironment.GetInstance().Analysts[analyst_id];

        var needCheck = analyst.AnalystType
            .GetCustomAttributes(true)
            .OfType<PluginHasRequiredSettingsAttribute>()
            .Any();

        if (!needCheck)
            return;

        var channel = CommonConfig.ChannelsConfig.GetChannel(channel_id);
        if (!channel.AnalystsSettings.ContainsKey(analyst_id))
            return;

        channel.AnalystsSettings.TryGetValue(analyst_id, out byte[] analystSettings);

        if (analystSettings == null)
        {
            SendError(NotificationInitiatorType.Camera, $"{channel.Name}. {Strings.ClientLib.PluginWithoutRequiredSettings} \"{analyst.GuiName}\"", channel.Name);
        }
    }

    /// <summary>
    /// Reads the LPR settings through reflection. If SettingsAssigned is false, it raises an error
    /// and stops. Otherwise, if RequiredSettingAssigned is false, it raises a warning with the text
    /// of MissedRequiredSettings appended. It returns silently when there is no entry, the bytes
    /// are null, deserialization yields null, or the SettingsAssigned property does not exist.
    /// </summary>
    private void CorrectAttachedAnalysts(Guid channel_id, Guid analyst_id)
    {
        var channel = CommonConfig.ChannelsConfig.GetChannel(channel_id);
        if (!channel.AnalystsSettings.ContainsKey(analyst_id))
            return;

        channel.AnalystsSettings.TryGetValue(analyst_id, out byte[] analystSettings);

        if (analystSettings == null)
            return;

        var lprSettingsBase = SettingsSerializer.TryDeserialize(analystSettings);
        if (lprSettingsBase == null)
            return;

        var lprSettingsType = lprSettingsBase.GetType();

        var settingsAssignedProperty = lprSettingsType.GetProperty("SettingsAssigned");
        if (settingsAssignedProperty == null)
            return;

        if (!(bool)settingsAssignedProperty.GetValue(lprSettingsBase, null))
        {
            SendError(NotificationInitiatorType.Camera, channel.Name + ". " + Strings.Configurator.GeneralEditor.LPRSettingsNotAssigned, channel.Name);
            return;
        }

        settingsAssignedProperty = lprSettingsType.GetProperty("RequiredSettingAssigned");
        if (!(bool)settingsAssignedProperty.GetValue(lprSettingsBase, null))
        {
            var missedRequiredSettingsProperty = lprSettingsType.GetProperty("MissedRequiredSettings");
            string missedRequiredSettings = (string)missedRequiredSettingsProperty.GetValue(lprSettingsBase, null);
            SendWarning(NotificationInitiatorType.Camera, channel.Name + ". " + Strings.Configurator.GeneralEditor.LPRObligatorySettingsNotAssigned +
                missedRequiredSettings, channel.Name);
        }
    }

    /// <summary>
    /// Editions are compatible when they are equal or when both are Free or NVR. For example, Free
    /// with NVR gives true, and NVR with TrialNVR gives false.
    /// </summary>
    private bool IsLicenseEditionsCompatible(SystemEditions systemEdition, SystemEditions serverLicenseEdition)
    {
        if (systemEdition == serverLicenseEdition)
            return true;

        var isSystemFreeOrNvr = systemEdition == SystemEditions.Free || systemEdition == SystemEditions.NVR;
        var isServerFreeOrNvr = serverLicenseEdition == SystemEditions.Free || serverLicenseEdition == SystemEditions.NVR;

        return isSystemFreeOrNvr && isServerFreeOrNvr;
    }

    /// <summary>
    /// Returns true only when heat map data saving is on and no plan has a camera for this channel
    /// with a visible field of view. With saving on and no plans at all, it returns true. With
    /// saving off or settings that do not deserialize, it returns false.
    /// </summary>
    private bool IsHeatMapAutoSaveAvailable(Guid channel_id)
    {
        var channel = CommonConfig.ChannelsConfig.GetChannel(channel_id);

        var isSaveHmdDataSet = false;
        var heatmapGuid = HeatMapId;

        if (channel.AnalystsSettings.TryGetValue(heatmapGuid, out byte[] analystSettings)
            && analystSettings != null)
        {
            HeatMapChannelSpecificSettings hmSettings = (HeatMapChannelSpecificSettings)SettingsSerializer.TryDeserialize(analystSettings);

            if (hmSettings != null && hmSettings.IsSaveHMData)
            {
                isSaveHmdDataSet = true;
            }
        }

        if (!isSaveHmdDataSet)
        {
            return false;
        }

        var plans = CommonConfig.Plans;
        if (plans == null || plans.Count == 0)
        {
            return true;
        }

        foreach (var plan in plans)
        {
            if (plan.cameras.Any(camera => camera.channel_id == channel_id && camera.CameraFieldOfView != null && camera.CameraFieldOfView.IsVisible))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads only the first alert's PCUsingDeprecatedSettings. Missing settings, null bytes, a null
    /// deserialization result or an empty alert list all give false.
    /// </summary>
    private static bool IsUsingDeprecatedPcSettings(SecChannel channel)
    {
        var pcntGuid = PeopleCounterId;

        if (!channel.AnalystsSettings.ContainsKey(pcntGuid))
            return false;

        if (!channel.AnalystsSettings.TryGetValue(pcntGuid, out byte[] pcSettings) || pcSettings == null)
            return false;

        ChannelSettings pcSettingsDeserialized = (ChannelSettings)SettingsSerializer.TryDeserialize(pcSettings);
        if (pcSettingsDeserialized == null || pcSettingsDeserialized.Alerts == null || pcSettingsDeserialized.Alerts.Count == 0)
            return false;

        return pcSettingsDeserialized.Alerts[0].PCUsingDeprecatedSettings;
    }

    /// <summary>
    /// Only letters, digits, underscore, hyphen, dot and space are accepted, and char.IsLetter also
    /// accepts non-Latin letters. For example, "Ops-1" passes and "Ops/1" fails. An empty string
    /// returns true, but the caller has already rejected blank names.
    /// </summary>
    private static bool IsNameCorrect(string name)
    {
        const string validNameChars = "_-. ";
        foreach (char c in name)
            if (!char.IsLetter(c) && !validNameChars.Contains(c) && !char.IsDigit(c))
                return false;
        return true;
    }
}
