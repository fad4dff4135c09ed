/*
 * Checks a shared configuration object for errors and warnings, and applies it to the servers once
 * the check passes. Initialize first reassigns multicast groups, then runs CheckErrorsAndWarnings.
 * That check reports each problem through AddError or AddWarning into the results list and counts
 * them. Along the way it also changes the configuration in place: it rebinds channels, sets the
 * system edition and analysis stream types, and removes duplicate analysts and out-of-range map
 * placements. The apply button is enabled only when the error count is zero, and
 * bApplyConfig_Click checks that same count again before sending anything. The extern alias lets
 * the code reach the tracker settings types through the Tracker002 prefix.
 */
extern alias Tracker002;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Config;
using Gardalor.Scenario;
using Gardalor.Tour;
using Gardalor.Util;
using GUISDK.Helpers;
using HeatMaps.Logic;

namespace Configurator
{
    /// <summary>
    ///     Логика взаимодействия для GeneralEditor.xaml
    /// </summary>
    public partial class GeneralEditor : UserControl
    {
        /// <summary>
        /// The configuration being checked and applied. It is null until Initialize sets it, so the
        /// check and apply paths must not run before Initialize.
        /// </summary>
        private CommonConfig _commonConfig = null;

        /// <summary>
        /// Number of errors found by the last check. A non-zero value disables the apply button and
        /// makes bApplyConfig_Click return early.
        /// </summary>
        private int _errorCnt = 0;
        /// <summary>
        /// Number of warnings found by the last check. Warnings are shown to the user but never
        /// block applying.
        /// </summary>
        private int _warnCnt = 0;
        /// <summary>
        /// Connection details passed to the apply logic. Only the second constructor sets it; with
        /// the parameterless constructor it stays null.
        /// </summary>
        private readonly ConfiguratorServerInfo _configuratorServerInfo;

        /// <summary>
        /// Parameterless constructor. In a non-full version it hides the server and channel check
        /// buttons, so their click handlers cannot be reached from the UI.
        /// </summary>
        public GeneralEditor()
        {
            InitializeComponent();

            if (!ConfiguratorMain.IsFullVersion)
            {
                BCheckChannels.Visibility = Visibility.Collapsed;
                BCheckServers.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but also keeps the server info that
        /// bApplyConfig_Click hands to ApplyCommonConfigLogic and to the notification helper.
        /// </summary>
        public GeneralEditor(ConfiguratorServerInfo configuratorServerInfo)
        {
            InitializeComponent();
            _configuratorServerInfo = configuratorServerInfo;

            if (!ConfiguratorMain.IsFullVersion)
            {
                BCheckChannels.Visibility = Visibility.Collapsed;
                BCheckServers.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Lets callers outside the control trigger the apply path. The handler is async void, so
        /// this call returns at its first await, before applying has finished.
        /// </summary>
        public void ApplyConfig()
        {
            bApplyConfig_Click(null, null);
        }

        /// <summary>
        /// Appends a black, wrapped line to the results list, with the localized warning prefix in
        /// front of the text, and increments _warnCnt.
        /// </summary>
        private void AddWarning(string info)
        {
            string message = string.Format("{0} {1}", Localization.Strings.Configurator.GeneralEditor.WarningMessageStart,
                                           info);

            var item = new ListBoxItem();

            var textBlock = new TextBlock();
            textBlock.Text = message;
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Foreground = Brushes.Black;
            textBlock.Margin = new Thickness(2.0);

            item.Content = textBlock;

            // Warnings go to the end of the list, so they keep the order in which they were found.
            LbCheckResults.Items.Add(item);
            _warnCnt++;
        }

        /// <summary>
        /// Builds a red entry in the same way as AddWarning and increments _errorCnt, which is the
        /// count that gates applying.
        /// </summary>
        private void AddError(string info)
        {
            string message = string.Format("{0} {1}", Localization.Strings.Configurator.GeneralEditor.ErrorMessageStart,
                                           info);
            var item = new ListBoxItem();

            var textBlock = new TextBlock();
            textBlock.Text = message;
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Foreground = Brushes.Red;
            textBlock.Margin = new Thickness(2.0);

            item.Content = textBlock;

            // Errors are inserted at index 0, so they sit above all warnings and appear newest
            // first. For example, errors A then B are shown as B, A.
            LbCheckResults.Items.Insert(0, item);
            _errorCnt++;
        }

        /// <summary>
        /// Entry point for a new or reloaded configuration. It binds the configuration, clears the
        /// previous results, reassigns multicast groups, runs all checks, and then shows the counts
        /// and enables applying only when there are no errors.
        /// </summary>
        public void Initialize(CommonConfig commonConfig)
        {
            _commonConfig = commonConfig;
            DataContext = commonConfig;

            // A default TimeStamp means the configuration has never been applied, so the label
            // says so. Otherwise the label is left unchanged here.
            if (commonConfig.TimeStamp == default(DateTime))
            {
                LApplyTime.Content = Localization.Strings.Configurator.GeneralEditor.ConfigWasntAppliedEarly;
            }

            // The counters and the list are reset before checking, so the results of repeated
            // calls do not pile up.
            _errorCnt = 0;
            _warnCnt = 0;
            LbCheckResults.Items.Clear();

            // Multicast groups are reassigned before the checks, so the duplicate-group check in
            // step 10 sees the reassigned values.
            SetChannelsMulticastGroups();
            CheckErrorsAndWarnings();

            // Zero errors is the only state that enables the apply button. Warnings alone never
            // disable it.
            BApplyConfig.IsEnabled = (_errorCnt == 0);
            LErrorsNum.Content = _errorCnt;
            LWarningsNum.Content = _warnCnt;
        }

        /// <summary>
        ///     Установка уникальных мультикаст-групп для КО/РУ
        /// </summary>
        private void SetChannelsMulticastGroups()
        {
            // Replaces any configured interval list with this single interval, then builds the
            // generator from it. Every later address comes from this interval.
            var multicastGroupIntervals = new List<string> { "224.2.2.1-224.2.250.100" };
            _commonConfig.MulticastGroupIntervals = multicastGroupIntervals;
            var multicastGroupHelper = new TabApplying.MulticastGroupGenerator(_commonConfig.MulticastGroupIntervals);
            // Only channels with multicast enabled are visited, in list order.
            foreach (SecChannel channel in _commonConfig.ChannelsConfig.SecChannels.Where(
                x => x.MulticastEnabled))
            {
                // A channel whose current group the generator reports as free keeps that group,
                // and the group is passed to RemoveSelectedAddress. Any other channel gets a group
                // from TryReserveFreeAddress.
                if (multicastGroupHelper.IsFreeInnerAddress(channel.MulticastGroup))
                {
                    multicastGroupHelper.RemoveSelectedAddress(channel.MulticastGroup);
                }
                else
                {
                    string group = string.Empty;
                    // If no address can be reserved, the channel keeps its old group. A group
                    // shared with another channel is then reported by the multicast duplicate
                    // check.
                    if (multicastGroupHelper.TryReserveFreeAddress(out group))
                    {
                        channel.MulticastGroup = group;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the numbered checks in a fixed order, adding errors and warnings as it goes.
        /// Several steps also change the configuration: they bind channels on single-server setups,
        /// set SystemEdition and AnalyseStreamType, drop duplicate analysts, and remove map
        /// placements. A missing license on any server stops everything after step 1.
        /// </summary>
        private void CheckErrorsAndWarnings()
        {
            // 1-я проверка - наличие лицензии        
            bool licErrors = false;
            // Every server without license parameters gets its own error before the early return,
            // so all such servers are listed at once.
            foreach (SecServer server in _commonConfig.Servers)
            {
                if (server.LicParams == null)
                {
                    licErrors = true;
                    AddError(string.Format("{0} ({1}) : {2}", server.Name, server.Ip,
                                           Localization.Strings.BelsaTia.MainWindow.LicenseNotInstalled));
                }
            }

            if (licErrors)
            {
                // Later steps read LicParams, for example MaxCameras and the edition check, so the
                // method stops here when any server lacks them. This also skips the final
                // stream-type check.
                return;
            }

            // 3-я проверка - Наличие групп
            if (_commonConfig.UserGroups.Count() == 0)
            {
                // This error does not stop the loop below, which simply finds nothing to check.
                AddError(Localization.Strings.Configurator.GeneralEditor.NoGroupsFoundError);
            }

            // 4-я проверка - Уникальность и наличие имён групп, задание секретов 
            var groupsWithoutDuplicates = new Dictionary<string, int>();
            // Each group gets at most one error, chosen in this order: empty name, invalid
            // characters, duplicate. Names that pass the first two checks are counted in the
            // dictionary.
            foreach (UserGroup group in _commonConfig.UserGroups)
            {
                if (String.IsNullOrWhiteSpace(group.Name))
                {
                    AddError(Localization.Strings.Configurator.GeneralEditor.EmptyGroupNameFound);
                }
                else if (!IsValidName(group.Name))
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.IncorrectGroupName,
                                           group.Name));
                }
                else if (groupsWithoutDuplicates.Keys.Contains(group.Name))
                {
                    string groupName = group.Name;
                    // The postfix ++ returns the old count. The second occurrence of a name reads
                    // 0 and reports an error, and the third reads 1 and stays silent. So three
                    // groups named "A" produce exactly one duplicate error.
                    int groupsCounter = groupsWithoutDuplicates[groupName]++;
                    if (groupsCounter == 0)
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.GroupsDuplicatesFound,
                                               group.Name));
                    }
                }
                else
                {
                    // The first occurrence is stored with count 0. The branch above then uses this
                    // count as a marker for whether the duplicate error has already been shown.
                    groupsWithoutDuplicates.Add(group.Name, 0);
                }
            }

            // 5-я проверка - Уникальность и наличие пользователей, указание группы для каждого пользователя 
            var atLeastOneCanConfigure = false;
            var users = new Dictionary<string, int>();
            // Users are checked like groups: empty name, invalid name, or duplicate, with one
            // duplicate error per name. The group check below runs for every user, whatever the
            // result of the name check.
            foreach (User user in _commonConfig.Users)
            {
                if (String.IsNullOrWhiteSpace(user.Name))
                {
                    AddError(Localization.Strings.Configurator.GeneralEditor.EmptyUsernameFound);
                }
                else if (!IsValidName(user.Name))
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.IncorrectUsername, user.Name));
                }
                else if (users.Keys.Contains(user.Name))
                {
                    string userName = user.Name;
                    // Same postfix trick as for groups: only the second occurrence of a user name
                    // produces an error.
                    int usersCounter = users[userName]++;
                    if (usersCounter == 0)
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.UsersDuplicatesFound,
                                               user.Name));
                    }
                }
                else
                {
                    users.Add(user.Name, 0);
                }

                // A user without a group is an error. Only users that have a group can count
                // toward the configure-rights check.
                if (user.Group == null)
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.UserWithoutGroupFound,
                                           user.Name));
                }
                else if (user.Group.CanConfigure && !user.IsExternal)
                {
                    // At least one user must be internal and belong to a group with CanConfigure.
                    // External users never satisfy this, even in such a group.
                    atLeastOneCanConfigure = true;
                }
            }

            // 5.1 Хотя бы один не внешний пользователь должен иметь право конфигурирования
            if (!atLeastOneCanConfigure)
            {
                // Reported once, after all users have been seen, if no user met the condition
                // above. This includes the case of an empty user list.
                AddError(Localization.Strings.Configurator.GeneralEditor.NobodyCanChangeConfig);
            }

            // 5.2 - Нет ни одного канала
            if (_commonConfig.ChannelsConfig.SecChannelsCount == 0)
            {
                // Having no channels is only a warning, so an empty channel setup can still be
                // applied.
                AddWarning(Localization.Strings.Configurator.GeneralEditor.ZeroChannelsCount);
            }

            // 6-я проверка - Наличие хотя бы одного сервера
            if (_commonConfig.ServersCount == 0)
            {
                // Having no servers is an error, which blocks applying.
                AddError(Localization.Strings.Configurator.GeneralEditor.ZeroServersCount);
            }

            // 7-я проверка - Наличие пустых объектов
            var emptySecObjsList =
                _commonConfig.ChannelsConfig.SecObjects.Where(secObject => (secObject.ChannelsCount == 0)).
                    Select(secObject => secObject.Name).ToList();

            // Пометим пустые объекты на удаление
            if (emptySecObjsList.Any())
            {
                // Only objects that have no channels are listed, and an object with a null name is
                // left out of the warnings.
                foreach (string delSecObj in emptySecObjsList.Where(delSecObj => (delSecObj != null)))
                {
                    AddWarning(string.Format(Localization.Strings.Configurator.GeneralEditor.EmptyObjectsWillRemove,
                                             delSecObj));
                }
            }

            // 8-я проверка - Количество каналов
            if (_commonConfig.ServersCount == 1)
            {
                // With exactly one server, every channel binding is moved to that server, and its
                // reserve and replication bindings are cleared. This is also where enabled
                // channels are counted against the license camera limit.
                var server = _commonConfig.Servers.First();
                int channelsCount = 0;
                foreach (Guid channelId in _commonConfig.ChannelsBindings.Keys)
                {
                    if (!_commonConfig.ChannelsConfig.GetChannel(channelId).IsDisabled)
                    {
                        channelsCount++;
                        // Only enabled channels count. For example, with MaxCameras 8 the ninth
                        // enabled channel adds the error.
                        if (channelsCount > server.LicParams.MaxCameras)
                        {
                            AddError(Localization.Strings.Configurator.GeneralEditor.ChannelsCountLimit);
                            // The loop stops at the first channel over the limit, so that channel
                            // and any channels after it are left with their existing bindings.
                            break;
                        }
                    }

                    // Disabled channels are also bound here, because this call does not depend on
                    // the IsDisabled test above.
                    _commonConfig.BindChannelToServer(channelId, server.Id);

                    _commonConfig.UnbindChannelFromReservedServer(channelId);
                    _commonConfig.UnbindChannelFromReplicationServer(channelId);
                }
            }

            // 9-я проверка - Элементы каналов
            foreach (SecChannel channel in _commonConfig.ChannelsConfig.SecChannels)
            {
                // Any exception from one channel is logged, and the loop moves on to the next
                // channel without adding an error or warning.
                try
                {
                    if (channel.IsDisabled)
                    {
                        continue;
                    }

                    // This block applies only when the device type reports support for an
                    // alternative stream.
                    if ((PluginManager.Instance.DeviceTypes[channel.DevTypeId].Capabilities & Gardalor.IpDevices.Registration.DevType_Capabilities.SupportsAlternativeVideoStream
                        ) == Gardalor.IpDevices.Registration.DevType_Capabilities.SupportsAlternativeVideoStream)
                    {
                        if (!channel.UseAlternativeStream)
                        {
                            // A warning is shown when the channel does not use the alternative
                            // stream and AlternativeStreamLicenseHelper reports it as unsupported.
                            if (!AlternativeStreamLicenseHelper.IsAlternativeStreamSupported())
                            {
                                AddWarning(string.Format(
                                    Localization.Strings.Configurator.GeneralEditor.NoAltStream,
                                    channel.Name));
                            }
                        }
                        else
                        {
                            // With the alternative stream on, analysing the main stream is flagged
                            // when no analysis feature is active. Analysing the alternative stream
                            // is flagged when any analysis feature is active.
                            if (channel.AnalyseStreamType == StreamTypes.MainStream)
                            {
                                if (!channel.IsInteractiveSearchEnabled && !channel.IsFaceDetectorEnabled &&
                                    !channel.IsAttachedAnyAnalyst())
                                {
                                    AddWarning(string.Format(
                                        Localization.Strings.Configurator.GeneralEditor.WrongAnalyseMainStream,
                                        channel.Name));
                                }
                            }
                            else
                            {
                                if (channel.IsInteractiveSearchEnabled || channel.IsFaceDetectorEnabled ||
                                    channel.IsAttachedAnyAnalyst())
                                {
                                    AddWarning(string.Format(
                                        Localization.Strings.Configurator.GeneralEditor.WrongAnalyseAltStream,
                                        channel.Name));
                                }
                            }
                        }
                    }

                    if (channel.IsAttachedAnyAnalyst())
                    {
                        // && binds tighter than ||, so this reads as: (main stream analysed and
                        // main stream rotated) or (alternative stream analysed and alternative
                        // stream rotated).
                        if (channel.AnalyseStreamType == StreamTypes.MainStream &&
                            channel.MainStreamRotationMode != RotationModes.None ||
                            channel.AnalyseStreamType == StreamTypes.AltStream &&
                            channel.AltStreamRotationMode != RotationModes.None)
                        {
                            AddWarning(string.Format(Localization.Strings.Configurator.GeneralEditor.RotationWarning,
                                                     channel.Name));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, "fdllgllfg;;fg");
                }
            }

            // 10-я проверка - Соответствие биндингов каналов и серверов
            var replicationBounds = new Dictionary<Guid, List<Guid>>();
            // Maps lower-cased channel addresses to the names of the channels that use them. More
            // than one name for an address gives a warning below.
            var addrBinding = new Dictionary<string, List<string>>();
            // Maps lower-cased multicast groups to the names of the channels that use them. More
            // than one name for a group gives an error below.
            var mulicastAddrBinding = new Dictionary<string, List<string>>();
            // The loop goes over bound channels only, as opposed to every channel in
            // ChannelsConfig, and checks name, address, configuration state and server bindings
            // for each.
            foreach (Guid channelId in _commonConfig.ChannelsBindings.Keys)
            {
                ChannelBindings binding = _commonConfig.ChannelsBindings[channelId];
                SecChannel secChannel = _commonConfig.ChannelsConfig.GetChannel(channelId);

                // The null/whitespace test comes first, so IsValidName is never called with null.
                if (string.IsNullOrWhiteSpace(secChannel.Name) || !IsValidName(secChannel.Name))
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.UncorrectChannelName,
                                           secChannel.Name));
                }

                List<string> usedAddresses;
                // Addresses are compared without regard to case, so "CAM1" and "cam1" count as the
                // same address.
                string addr = secChannel.Ip.ToLower();
                if (!addrBinding.TryGetValue(addr, out usedAddresses))
                {
                    usedAddresses = new List<string>();
                    addrBinding.Add(addr, usedAddresses);
                }
                // Multi-channel server channels still create the address key, but their names are
                // never added, so they never cause a duplicate-address warning.
                if (!secChannel.IsMultiChannelServer)
                {
                    usedAddresses.Add(secChannel.Name);
                }

                if (secChannel.MulticastEnabled)
                {
                    List<string> usedMulticastGroups;
                    // Multicast groups are compared without regard to case, just like addresses.
                    string multicastGroup = secChannel.MulticastGroup.ToLower();
                    if (!mulicastAddrBinding.TryGetValue(multicastGroup, out usedMulticastGroups))
                    {
                        usedMulticastGroups = new List<string>();
                        mulicastAddrBinding.Add(multicastGroup, usedMulticastGroups);
                    }
                    usedMulticastGroups.Add(secChannel.Name);
                }

                // Disabled channels are excused from the configuration check, but the binding
                // check right after it still applies to them.
                if (!secChannel.IsDisabled && !secChannel.IsConfigured)
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.UncorrectConfiguredChannel,
                                           secChannel.Name));
                }
                // An empty ServerId means the channel is bound to no server. This holds for
                // enabled and disabled channels alike.
                if (binding.ServerId == Guid.Empty)
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.UnbindedChannelFound,
                                           secChannel.Name));
                }
                // For an enabled channel, using the same server as both primary and reserve is an
                // error.
                if (!secChannel.IsDisabled && binding.ServerId != Guid.Empty && binding.ServerId == binding.ReservedServerId)
                {
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.ChannelServersSettingsError,
                                           secChannel.Name));
                }

                // Collects, for each primary server, the distinct replication servers used by its
                // enabled channels. A primary server with two or more distinct replication servers
                // is reported below.
                if (!secChannel.IsDisabled && binding.ServerId != Guid.Empty && binding.ReplicationServerId != Guid.Empty)
                {
                    if (!replicationBounds.ContainsKey(binding.ServerId))
                    {
                        replicationBounds.Add(binding.ServerId, new List<Guid>());
                    }
                    if (!replicationBounds[binding.ServerId].Contains(binding.ReplicationServerId))
                    {
                        replicationBounds[binding.ServerId].Add(binding.ReplicationServerId);
                    }
                }

                if (!secChannel.IsDisabled && secChannel.ArchiveEnabled)
                {
                    // In MdOn mode, recording is flagged when neither motion detection nor working
                    // sound detection is on. Sound detection only counts when both
                    // SoundDetectorEnable and IsSoundOn are true.
                    if (
                        secChannel.ArchiveMode == ChannelArchiveModes.MdOn &&
                        (!secChannel.IsMotionDetectorEnabled && (!secChannel.SoundDetectorEnable || !secChannel.IsSoundOn)))
                    {
                        AddWarning(string.Format(
                            Localization.Strings.Configurator.GeneralEditor.ChannelRecordingSettingsError,
                            secChannel.Name));
                    }
                }

                if (!secChannel.UseAlternativeStream)
                {
                    // Without the alternative stream, the analysed stream is set to the archive
                    // stream. Such channels therefore always pass
                    // CheckStreamTypesForAnalyzeAndArchive.
                    secChannel.AnalyseStreamType = secChannel.ArchiveStreamType;
                }
            }

            foreach (var item in addrBinding)
            {
                // The list is built as "A", "B", where the first name takes no leading comma. Both
                // the list and the address go into one warning.
                if (item.Value.Count > 1)
                {
                    string duplicatedChannelsList = null;
                    foreach (string val in item.Value)
                    {
                        if (duplicatedChannelsList != null)
                        {
                            duplicatedChannelsList += ", ";
                        }
                        else
                        {
                            duplicatedChannelsList = string.Empty;
                        }

                        duplicatedChannelsList += "\"" + val + "\"";
                    }

                    AddWarning(string.Format(
                        Localization.Strings.Configurator.GeneralEditor.ChannelsWithEqualAddrsFound,
                        duplicatedChannelsList, item.Key));
                }
            }
            foreach (var kvp in mulicastAddrBinding)
            {
                if (kvp.Value.Count > 1)
                {
                    string duplicatedChannelsList = null;
                    foreach (string val in kvp.Value)
                    {
                        if (duplicatedChannelsList != null)
                        {
                            duplicatedChannelsList += ", ";
                        }
                        else
                        {
                            duplicatedChannelsList = string.Empty;
                        }

                        duplicatedChannelsList += "\"" + val + "\"";
                    }

                    // Shared multicast groups are errors, while shared addresses above are only
                    // warnings. The list of names is built the same way.
                    AddError(string.Format(
                        Localization.Strings.Configurator.GeneralEditor.ChannelsWithEqualMulticastGroupFound,
                        duplicatedChannelsList, kvp.Key));
                }
            }
            // Ошибка, если один сервер биндится под равеные сервера
            foreach (var item in replicationBounds)
            {
                if (item.Value.Count > 1)
                {
                    // Every entry in replicationBounds already holds distinct ids, so a count
                    // above 1 means the server's channels replicate to more than one server.
                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.ReplicationBindingErrors,
                                           _commonConfig.GetServerName(item.Key)));
                }
            }

            // 11-я проверка - Если каждый сервер в своём реплик. режиме, должны быть каналы
            foreach (SecServer server in _commonConfig.Servers)
            {
                // A server marked for replication must have at least one replication channel. A
                // null or empty list is an error.
                if (server.IsReplicationServer)
                {
                    List<SecChannel> repChannels = _commonConfig.GetReplicationChannels(server.Id);
                    if (repChannels == null || repChannels.Count < 1)
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.EmptyReplicationServer,
                                               _commonConfig.GetServerName(server.Id)));
                    }
                }
            }

            // 12-я проверка - Если есть ПАК-сервер, все сервера должны быть либо ПАК, либо АС
            bool licenseParamsAreSuccessfullyChecked = true;
            // Falls back to the stored edition, which is written back unchanged when there are no
            // servers.
            SystemEditions systemEdition = _commonConfig.SystemEdition;

            if (_commonConfig.ServersCount > 0)
            {
                // The first server's license sets the starting edition that all the others are
                // compared against.
                systemEdition = LicenseCheckHelper.DetermineSystemEdition(_commonConfig.Servers.First().LicParams);
                // If the first server is XPro while the stored edition is XProWithNoHistory or
                // Undefined, and any server's license is XProWithNoHistory, the edition is lowered
                // to XProWithNoHistory.
                var isMixedHistoryConfig = 
                    systemEdition == SystemEditions.XPro &&
                    (_commonConfig.SystemEdition == SystemEditions.XProWithNoHistory ||
                     _commonConfig.SystemEdition == SystemEditions.Undefined);
                if (isMixedHistoryConfig)
                {
                    if (_commonConfig.Servers.Any(server => LicenseCheckHelper.DetermineSystemEdition(server.LicParams) == SystemEditions.XProWithNoHistory))
                    {
                        systemEdition = SystemEditions.XProWithNoHistory;
                    }
                }

                foreach (SecServer server in _commonConfig.Servers)
                {
                    SystemEditions serverLicenseEdition = LicenseCheckHelper.DetermineSystemEdition(server.LicParams);
                    // The first server whose license is incompatible produces a single error and
                    // ends the loop, so later servers are not checked.
                    var compatible = IsLicenseEditionsCompatible(systemEdition, serverLicenseEdition);
                    if (!compatible)
                    {
                        licenseParamsAreSuccessfullyChecked = false;
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor
                                                            .LicenceParamsError));
                        break;
                    }
                }
            }

            if (licenseParamsAreSuccessfullyChecked)
            {
                // The edition is stored only if every server passed, so a failed check leaves the
                // previous SystemEdition as it was.
                _commonConfig.SystemEdition = systemEdition;
            }

            // 14-я проверка - Перепроверим лицензионные ограничения напоследок
            foreach (SecServer server in _commonConfig.Servers)
            {
                // The per-server license checker's messages are added as errors unchanged, one for
                // each message.
                foreach (string errorMessage in TabApplying.LicenseErrorChecker.GetLicErrorsForServer(server.LicParams,
                    _commonConfig, server.Id))
                {
                    AddError(errorMessage);
                }

                // Only channels bound to the current server as primary are checked in this loop. A
                // channel with no bound server is therefore skipped here.
                foreach (Guid channelId in _commonConfig.ChannelsBindings.Keys)
                {
                    if (_commonConfig.ChannelsBindings[channelId].ServerId != server.Id)
                        continue;

                    var currSecChannel = _commonConfig.ChannelsConfig.GetChannel(channelId);
                    if (!currSecChannel.IsDisabled)
                    {
                        //16 - Проверка регистраторных камер
                        if (currSecChannel.IsOnlyRegistratorChannel)
                        {
                            // A registrator-only channel must have archive, motion detection and
                            // analysts all off. Any one of them turned on is an error.
                            if (currSecChannel.ArchiveEnabled || currSecChannel.IsMotionDetectorEnabled ||
                                currSecChannel.AttachedAnalysts.Count > 0)
                            {
                                AddError(
                                    string.Format(
                                        Localization.Strings.Configurator.GeneralEditor.IncorrectConfiguredRegistratorChannel,
                                        currSecChannel.Name));
                            }
                        }

                        // 17-я проверка - Распознавание лиц и Детектор номеров (отдельно и вместе)
                        if (currSecChannel.AttachedAnalysts != null)
                        {
                            bool isAttachedFaces = false;
                            bool isAttachedPlates = false;
                            bool isTrackerAttached = false;
                            bool isPeopleCounterAttached = false;
                            bool isUsingPeopleCounting = false;
                            bool isQueueCounterAttached = false;
                            // attachedModules holds the ids seen so far, and errorAttachedModules
                            // holds repeats. Each repeat is skipped for the rules below and is
                            // removed after the loop.
                            var attachedModules = new List<Guid>();
                            var errorAttachedModules = new List<Guid>();
                            foreach (Guid module in currSecChannel.AttachedAnalysts)
                            {
                                // Each branch below compares only against flags set by modules
                                // earlier in the list, so which messages appear depends on the
                                // order of AttachedAnalysts.
                                if (attachedModules.Contains(module))
                                {
                                    errorAttachedModules.Add(module);
                                }
                                else
                                {
                                    attachedModules.Add(module);

                                    //если же подключен модуль проверки Распознавание лиц
                                    if (module == new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8")
                                        || module == new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0"))
                                    {
                                        // a202c213 and 90CCBB3C both set isAttachedFaces. A second
                                        // one of them on the same channel is an error.
                                        if (isAttachedFaces)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredFacesAndPlates,
                                                    currSecChannel.Name));
                                        }
                                        else
                                        {
                                            isAttachedFaces = true;
                                        }
                                    }
                                    else if (module == new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9"))
                                    {
                                        // For b102c212, its stored settings are checked before the
                                        // compatibility rules with other modules are applied.
                                        CheckLicensePlateRecognitionSettings(channelId, module);

                                        // An earlier faces module, or an earlier b102c212 or
                                        // 5E779E1C, produces an error. Otherwise isAttachedPlates
                                        // is set.
                                        if (isAttachedFaces)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredFacesAndPlates,
                                                    currSecChannel.Name));
                                        }
                                        else if (isAttachedPlates)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredPlates,
                                                    currSecChannel.Name));
                                        }
                                        else
                                        {
                                            isAttachedPlates = true;
                                        }
                                    }                                    
                                    else if (module == new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31"))
                                    {
                                        // 5E779E1C follows the same rules as b102c212 but skips
                                        // the settings check, and it shares isAttachedPlates with
                                        // it.
                                        if (isAttachedFaces)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredFacesAndPlates,
                                                    currSecChannel.Name));
                                        }
                                        else if (isAttachedPlates)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredPlates,
                                                    currSecChannel.Name));
                                        }
                                        else
                                        {
                                            isAttachedPlates = true;
                                        }
                                    }
                                    //если же подключен трекер
                                    else if (module == new Guid("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"))
                                    {
                                        //запишем ошибку если уже было подключение чего-либо из этой группы
                                        if (isTrackerAttached)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                                .IncorrectConfiguredTrackerAndPcnt,
                                                    currSecChannel.Name));
                                        }
                                        else if (isQueueCounterAttached)
                                        {
                                            // With a queue-counter module earlier in the list,
                                            // 86C4DA90 is an error. isTrackerAttached is then set
                                            // whether or not an error was added.
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .TrackingAndQueueCounterErrorMessage,
                                                    currSecChannel.Name));
                                        }
                                        isTrackerAttached = true;
                                    }
                                    else if (module == new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"))
                                    {
                                        //запишем ошибку если уже было подключение чего-либо из этой группы

                                        byte[] bytes;
                                        // The settings are read as Tracker002 ChannelSettings.
                                        // isUsingPeopleCounting is true only when the first
                                        // alert's PCMethod is something other than None.
                                        currSecChannel.AnalystsSettings.TryGetValue(module, out bytes);
                                        var trackerSettings = (Tracker002::ChannelSettings)SerializationHelper.TryDeserialize(bytes);
                                        if (trackerSettings != null && trackerSettings.Alerts != null && trackerSettings.Alerts.Count != 0
                                            && trackerSettings.Alerts[0].PCMethod != Tracker002::PeopleCountingMethod.None)
                                        {
                                            isUsingPeopleCounting = true;
                                        }
                                        else
                                        {
                                            isUsingPeopleCounting = false;
                                        }
                                        // An earlier 86C4DA90 is an error. An earlier queue
                                        // counter is an error only when people counting is off.
                                        if (isTrackerAttached)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .IncorrectConfiguredTrackerAndPcnt,
                                                    currSecChannel.Name));
                                        }
                                        else if (isQueueCounterAttached && !isUsingPeopleCounting)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor.PeopleCounterTrackingAndQueueCounterErrorMessage,
                                                        currSecChannel.Name));
                                        }
                                        // Set even when an error was reported, so a later AFB97843
                                        // still sees this module.
                                        isPeopleCounterAttached = true;
                                    }
                                    else if (module == new Guid("65051ABD-6493-4078-A187-628A1E04FCEF"))
                                    {
                                        // 65051ABD requires PerspectiveEnable on the channel.
                                        // Otherwise it is an error.
                                        if (!currSecChannel.PerspectiveEnable)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .CrowdCounterNoPerspective,
                                                    currSecChannel.Name));
                                        }
                                    }
                                    else if (module == new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124"))
                                    {
                                        // For EDF48EE0, it is an error when heat map saving is on
                                        // but no plan shows this channel with a visible field of
                                        // view.
                                        if(IsHeatMapChannelDoesNotAssosiatedWithPlan(channelId))
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor.HeatMapAutoSaveError,
                                                    currSecChannel.Name));
                                        }
                                    }
                                    else if (module == new Guid("AFB97843-1E21-432D-92D7-B7A8E271B321"))
                                    {
                                        //запишем ошибку если уже было подключение чего-либо из этой группы
                                        if (currSecChannel.IsInteractiveSearchEnabled)
                                        {
                                            // AFB97843 is checked against interactive search,
                                            // against an earlier 86C4DA90, and against an earlier
                                            // 3FD6A594 without people counting. Each hit adds its
                                            // own error.
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .IndexatorAndQueueCounterErrorMessage,
                                                    currSecChannel.Name));
                                        }

                                        if (isTrackerAttached)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .TrackingAndQueueCounterErrorMessage,
                                                    currSecChannel.Name));
                                        }                                    

                                        if (isPeopleCounterAttached && !isUsingPeopleCounting)
                                        {
                                            AddError(
                                                string.Format(
                                                    Localization.Strings.Configurator.GeneralEditor
                                                        .PeopleCounterTrackingAndQueueCounterErrorMessage,
                                                    currSecChannel.Name));
                                        }
                                        // Set after the checks, so a 86C4DA90 or 3FD6A594 later in
                                        // the list sees this module.
                                        isQueueCounterAttached = true;
                                    }
                                }
                            }
                            foreach (var attModule in errorAttachedModules)
                            {
                                if (currSecChannel != null && currSecChannel.AttachedAnalysts != null)
                                {
                                    // Repeats are removed from the editing collection. For
                                    // example, if X appears three times, X is listed twice and
                                    // Remove is called twice.
                                    currSecChannel.AttachedAnalystsForEditing.Remove(attModule);
                                }
                            }
                        }
                    }

                    // For every map, a placement of this channel is removed when its index is at
                    // or beyond the grid's capacity. For example, with capacity 4 the indices 0 to
                    // 3 are kept and index 4 is removed.
                    foreach (SecMap secmap in _commonConfig.SecMaps)
                    {
                        ChannelBindings channelBinding = _commonConfig.ChannelsBindings[channelId];
                        var gridCapacity = GridTypesHelper.TypeCapacity(secmap.GridType);

                        // Удаление раскладки, если позиция на карте превышает вместимость сетки
                        if (channelBinding.MapContainsSecMap(secmap) && channelBinding.MapIndexBySecMap(secmap) >= gridCapacity)
                        {
                            channelBinding.MapRemoveSecMap(secmap);
                        }
                    }

                    // 18-я проверка - Корректность реакций в сценариях
                    foreach (
                        var periodXActionses in currSecChannel.EventHandlers)
                    {
                        // Each key is an event id and each value is the list of actions for it.
                        // Messages name the action and the event through PluginManager's
                        // registries.
                        foreach (ScenarioAction rule in periodXActionses.Value)
                        {
                            // Every unconfigured condition adds its own error, so a rule with two
                            // bad conditions adds two.
                            foreach (ScenarioCondition condition in rule.Conditions)
                            {
                                if (!condition.IsConfigured)
                                {
                                    AddError(
                                        string.Format(Localization.Strings.Configurator.GeneralEditor.ActionConditionError,
                                            PluginManager.Instance.ServerActionTypes[rule.Action.GetType().GUID].GUIName,
                                            PluginManager.Instance.EventDescriptions[periodXActionses.Key].GUIName,
                                            currSecChannel.Name));
                                }
                            }
                            // An action that is not configured adds an error whether or not its
                            // conditions passed.
                            if (!rule.Action.IsConfigurated)
                            {
                                AddError(
                                    string.Format(
                                        Localization.Strings.Configurator.GeneralEditor.UnconfiguredActionError,
                                        PluginManager.Instance.ServerActionTypes[rule.Action.GetType().GUID].GUIName,
                                        PluginManager.Instance.EventDescriptions[periodXActionses.Key].GUIName,
                                        currSecChannel.Name));
                            }
                        }
                    }

                    // 19-я проверка - Корректность настроек туров
                    foreach (PtzTour ptzTour in currSecChannel.PTZTours)
                    {
                        // Each tour gets one of three outcomes: an error for an empty name, a
                        // warning for no states, or otherwise checks on each state.
                        if (String.IsNullOrWhiteSpace(ptzTour.Name))
                        {
                            AddError(string.Format(
                                Localization.Strings.Configurator.GeneralEditor.EmptyTourNameError, currSecChannel.Name));
                        }
                        else if (!ptzTour.States.Any())
                        {
                            AddWarning(string.Format(Localization.Strings.Configurator.GeneralEditor.UncofiguredTourFound,
                                    ptzTour.Name, currSecChannel.Name));
                        }
                        else
                        {
                            foreach (var tourState in ptzTour.States)
                            {
                                // A negative preset number is an error. Only states with a valid
                                // preset have their staying interval checked.
                                if (tourState.PresetNum < 0)
                                {
                                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.IncorrectTourPresetNum,
                                                ptzTour.Name, currSecChannel.Name));
                                }
                                else if (tourState.StayingInterval <= 1)
                                {
                                    // The staying interval must be greater than 1. For example, 1
                                    // is an error and 2 passes.
                                    AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.IncorrectTourStayingInterval,
                                            tourState.PresetNum, ptzTour.Name, currSecChannel.Name));
                                }
                            }
                        }
                    }
                }// end for channelsBindings

                //20-я проверка - Проверка шаблонов просмотра
                foreach (SecMapsSwitcher mapsSwitcher in _commonConfig.SecMapsSwitchers)
                {
                    // This loop sits inside the per-server loop, so it runs once for each server
                    // and each bad template is reported once per server.
                    if (String.IsNullOrWhiteSpace(mapsSwitcher.Name))
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.EmptyTemplateNameFound, mapsSwitcher.Name));
                    }
                    else if (mapsSwitcher.Maps.Count == 0)
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.EmptyTemplateError, mapsSwitcher.Name));
                    }
                }
            }

            //22-я проверка - настройки канала, у которых в настройки PeopleCounting используют устаревшие старые настройки (т.е. RegionTop и RegionBottom)
            foreach (Guid channelId in _commonConfig.ChannelsBindings.Keys)
            {
                // For bound, enabled channels that have 3FD6A594 attached and still use the old
                // people-counting settings, a warning is shown.
                var channel = _commonConfig.ChannelsConfig.GetChannel(channelId);
                if (!channel.IsDisabled
                    && channel.AttachedAnalysts.Contains(new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"))
                    && IsUsingDeprecatedPCSettings(channel)
                    )
                {
                    AddWarning(string.Format(Localization.Strings.Configurator.GeneralEditor.PeopleCountingUsingDeprecatedSettings, channel.Name));
                }
            }

            //Конец
            CheckStreamTypesForAnalyzeAndArchive();
        }

        /// <summary>
        /// Adds an error for each of the four listed module ids that a channel has attached while
        /// its analysed and archived stream types differ. A channel with two such modules gets two
        /// errors. Disabled channels are included.
        /// </summary>
        private void CheckStreamTypesForAnalyzeAndArchive()
        {
            var attachedGuids = new List<Guid>
            {
                new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8"),
                new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0"),
                new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9"),
                new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31")
            };

            // All channels are visited here, not only bound ones. Channels without the alternative
            // stream already had AnalyseStreamType set to ArchiveStreamType in step 10.
            foreach (SecChannel channel in _commonConfig.ChannelsConfig.SecChannels)
            {
                foreach (Guid guid in attachedGuids)
                {
                    if (channel.AttachedAnalysts.Contains(guid) && channel.AnalyseStreamType != channel.ArchiveStreamType)
                    {
                        AddError(string.Format(Localization.Strings.Configurator.GeneralEditor.DifferentStreamTypesAnalyzeFacesAndPlates, channel.Name));                        
                    }
                }
            }
        }

        /// <summary>
        /// Checks the stored settings of module b102c212 by reflection. No stored entry means no
        /// message. A null entry or unassigned settings is an error. Missing required settings give
        /// a warning that names them. Settings that fail to deserialize are skipped with no
        /// message.
        /// </summary>
        private void CheckLicensePlateRecognitionSettings(Guid channelId, Guid analystId)
        {
            byte[] bytes;
            var channel = _commonConfig.ChannelsConfig.GetChannel(channelId);
            if (!channel.AnalystsSettings.ContainsKey(analystId))
            {
                return;
            }
            // A key that is present but holds null bytes is reported as unassigned.
            if (!channel.AnalystsSettings.TryGetValue(analystId, out bytes) || bytes == null)
            {
                AddError(channel.Name + ". " + Localization.Strings.Configurator.GeneralEditor.LPRSettingsNotAssigned);
                return;
            }

            var settings = SerializationHelper.TryDeserialize(bytes);
            if (settings == null)
                return;

            // Properties are read by name, so the deserialized settings type must expose
            // SettingsAssigned, RequiredSettingAssigned and MissedRequiredSettings.
            Type type = settings.GetType();
            bool isAssigned = (bool)type.GetProperty("SettingsAssigned").GetValue(settings, null);
            if (!isAssigned)
            {
                AddError(channel.Name + ". " + Localization.Strings.Configurator.GeneralEditor.LPRSettingsNotAssigned);
                return;
            }
            bool isRequiredSettingsFilled = (bool)type.GetProperty("RequiredSettingAssigned").GetValue(settings, null);
            if (!isRequiredSettingsFilled)
            {
                // The list of missing settings is appended directly after the localized text, with
                // no separator added here.
                string missedSettings = (string)type.GetProperty("MissedRequiredSettings").GetValue(settings, null);
                AddWarning(channel.Name + ". " + Localization.Strings.Configurator.GeneralEditor.LPRObligatorySettingsNotAssigned + missedSettings);
                return;
            }
        }

        /// <summary>
        /// Editions match when they are equal, or when both are XPro variants. For example, XPro
        /// and XProWithNoHistory are compatible, but XPro and any non-XPro edition are not.
        /// </summary>
        private bool IsLicenseEditionsCompatible(SystemEditions systemEdition, SystemEditions serverLicenseEdition)
        {
            if (systemEdition == serverLicenseEdition)
            {
                return true;
            }

            var systemEditionIsXPro = systemEdition == SystemEditions.XProWithNoHistory || systemEdition == SystemEditions.XPro;
            var serverLicEditionIsXPro = serverLicenseEdition == SystemEditions.XProWithNoHistory || serverLicenseEdition == SystemEditions.XPro;

            return systemEditionIsXPro && serverLicEditionIsXPro;
        }

        /// <summary>
        /// Returns true only when heat map settings are stored for the channel, can be
        /// deserialized, have IsSaveHMData on, and no plan holds a camera for this channel with a
        /// visible field of view. In every other case it returns false.
        /// </summary>
        private bool IsHeatMapChannelDoesNotAssosiatedWithPlan(Guid chId)
        {
            Guid heatMapAnalystId = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");
            byte[] analystSettingsBytes;
            if (_commonConfig.ChannelsConfig.GetChannel(chId).
                    AnalystsSettings.TryGetValue(heatMapAnalystId, out analystSettingsBytes)
                    && analystSettingsBytes != null)
            {
                var heatMapChannelSpecificSettings =
                    (HeatMapChannelSpecificSettings)
                    SerializationHelper.TryDeserialize(
                        analystSettingsBytes);
                if (heatMapChannelSpecificSettings != null && heatMapChannelSpecificSettings.IsSaveHMData)
                {
                    // All plans are searched, not just plans already known to contain the channel.
                    var mapsWithChannel = _commonConfig.Plans;

                    //Если ни одна карта не содержит канала, то ошибка
                    if (mapsWithChannel == null || mapsWithChannel.Count == 0)
                    {
                        // With heat map saving on and no plans at all, the channel cannot be on a
                        // plan, so this counts as the error case.
                        return true;
                    }
                    
                    foreach (Plan map in mapsWithChannel)
                    {
                        //Если хоть на одной карте есть канал с включенным фадиаутом
                        if (
                            map.cameras.Any(
                                camera =>
                                camera.channel_id == chId && camera.CameraFieldOfView != null &&
                                camera.CameraFieldOfView.IsVisible))
                        {
                            // One matching camera on any plan is enough to pass.
                            return false;
                        }

                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether the first alert of the 3FD6A594 settings is marked as using the old
        /// people-counting settings. No key, null bytes, failed deserialization or no alerts all
        /// return false.
        /// </summary>
        private bool IsUsingDeprecatedPCSettings(SecChannel channel)
        {

            byte[] bytes;
            var attachedAnalystGuid = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");
            if (!channel.AnalystsSettings.ContainsKey(attachedAnalystGuid))
            {
                return false;
            }
            if (!channel.AnalystsSettings.TryGetValue(attachedAnalystGuid, out bytes) || bytes == null)
            {
                return false;
            }

            var settings = (Tracker002::ChannelSettings)SerializationHelper.TryDeserialize(bytes);
            if (settings == null || settings.Alerts == null || settings.Alerts.Count == 0)
                return false;


            // Only Alerts[0] is consulted. Any later alerts do not affect the result.
            return settings.Alerts[0].PCUsingDeprecatedSettings;
        }

        /// <summary>
        /// Applies the configuration. It does nothing if errors exist, otherwise it refreshes the
        /// bindings, raises RevNum, and runs the apply logic. On success it updates the editor's
        /// copy and notifies the user. The apply-time label is updated in every case that gets past
        /// the error check.
        /// </summary>
        private async void bApplyConfig_Click(object sender, RoutedEventArgs e)
        {
            // This repeats the button's enabled state, so an ApplyConfig call cannot apply a
            // configuration that has errors.
            if (_errorCnt > 0)
            {
                return;
            }

            // Заставим обновиться грид, в которм отображается версии конфигурации
            DataContext = null;
            // Setting DataContext to null and back forces every binding to read the configuration
            // again, including the revision shown in the grid.
            DataContext = _commonConfig;

            // RevNum is raised before applying starts, so it stays raised even if
            // StartApplyingAsync returns false.
            _commonConfig.RevNum++;

            // The main window is looked up before the await, and it is used afterwards only to
            // inform the user.
            var mainWnd =
                AncestorHelper.FindAncestor<ConfiguratorMain>(
                    this);

            var applyCommonConfigLogic = new TabApplying.ApplyCommonConfigLogic(_configuratorServerInfo, _commonConfig, new Common.UserInteractiveService(), new Common.WaitDialogWithoutAction());
            if (await applyCommonConfigLogic.StartApplyingAsync())
            {
                // Обновим его копию
                var edit = AncestorHelper.FindAncestor<CommonConfigEditor>(this);
                // On success, the editor's copy is synced with what was applied.
                edit.UpdateCommonConfigCopy(_commonConfig);
                edit.HideConfiguratorHelp();
                var applyCommonConfigHelper = new ApplyCommonConfigHelper();

                applyCommonConfigHelper.InformUserAboutConfigApplied(mainWnd, _configuratorServerInfo);
            }

            // The time label is set whether or not applying succeeded.
            LApplyTime.Content = _commonConfig.LocalTimeInCurrentCulture;
        }

        private void bCheckServers_Click(object sender, RoutedEventArgs e)
        {
            var title = Localization.Strings.Configurator.CheckServersStatesForm.WindowTitle;
            // Shows a modal dialog with only an OK button that checks server states against the
            // current configuration.
            var checkServersForm = new Gardalor.GUI.DialogWindow(this, title, new TabServers.CheckServersStates { DataContext = new TabServers.CheckServersStatesVm(title, _commonConfig) }) { IsCancelButtonVisible = false };
            checkServersForm.ShowDialog();
        }

        private void bCheckChannels_Click(object sender, RoutedEventArgs e)
        {
            var checkChannelsForm = new CheckChannelsStatesForm();
            // Checking starts before the modal dialog is shown.
            checkChannelsForm.StartChecking(_commonConfig);
            checkChannelsForm.ShowDialog();
        }

        /// <summary>
        /// Accepts letters, digits, underscore, hyphen, dot and space. For example, "Cam_1 A.b"
        /// passes and "Cam#1" fails. An empty string passes, so callers test for empty or
        /// whitespace first.
        /// </summary>
        private static bool IsValidName(string name)
        {
            foreach (char c in name)
            {
                if (!char.IsLetter(c) && c != '_' && !char.IsDigit(c) && c != '-' && c != '.' && c != ' ')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
