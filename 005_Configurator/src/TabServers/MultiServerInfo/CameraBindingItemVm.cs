/*
 * View model for one camera channel row where the user picks a main, a reserved and a replication
 * server. Each pick is written straight into the shared CommonConfig channel bindings. The
 * constructor copies the channel data and the three option lists, then preselects the current
 * servers while _isInit is true, so those first assignments only set the displayed selection.
 * After construction, choosing an item with a non-empty ServerId first makes sure the channel has
 * a bindings entry, unbinding that role if an entry exists or adding a new entry if not, and then
 * binds the chosen server. Property values are stored and change-notified through BaseViewModel's
 * NotifyPropertyGet and NotifyPropertySet.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using Configurator.TabCameras.TabConnection;
using GUISDK.Helpers;

namespace Configurator.TabServers.MultiServerInfo
{
    class CameraBindingItemVm : BaseViewModel
    {
        private readonly CommonConfig _commonConfig;
        /// <summary>
        /// True only between the two assignments in the constructor. The Selected* setters read it
        /// to skip config writes during preselection.
        /// </summary>
        private readonly bool _isInit;

        public CameraBindingItemVm(
            CommonConfig commonConfig,
            SecChannel secChannel,
            SecServer mainServer,
            SecServer reservedServer,
            SecServer replicationServer,
            ObservableCollection<SecServerComboboxItem> generalServersList,
            ObservableCollection<SecServerComboboxItem> reservingServersList,
            ObservableCollection<SecServerComboboxItem> replicationServersList,
            bool canModifyGeneralServer,
            bool canModifyReservedServer,
            bool canModifyReplicationServer)
        {
            CanModifyReplicationServer = canModifyReplicationServer;
            CanModifyReservedServer = canModifyReservedServer;
            CanModifyGeneralServer = canModifyGeneralServer;
            ChannelId = secChannel.Id;

            Name = secChannel.Name;
            Ip = secChannel.Ip;

            _commonConfig = commonConfig;
            GeneralServersList = generalServersList;
            ReservingServersList = reservingServersList;
            ReplicationServersList = replicationServersList;
            // The reserved picker shows only when there is more than one general server: with one
            // general server the value is false, with two it is true. The replication picker shows
            // when at least one option exists. These flags are not recomputed if the lists are
            // replaced later.
            ShowReservedServerList = GeneralServersList.Count > 1;
            ShowReplicationServersList = ReplicationServersList.Count > 0;
            // Must be set before the Set* calls and cleared after them; otherwise preselecting
            // current servers would rewrite the config bindings.
            _isInit = true;
            SetSelectedMainServer(mainServer);
            SetSelectedReservedServer(reservedServer);
            SetSelectedReplicationServer(replicationServer);
            _isInit = false;
        }

        public Guid ChannelId
        {
            get => NotifyPropertyGet(() => ChannelId);
            private set => NotifyPropertySet(() => ChannelId, value);
        }

        public bool CanModifyGeneralServer
        {
            get => NotifyPropertyGet(() => CanModifyGeneralServer);
            private set => NotifyPropertySet(() => CanModifyGeneralServer, value);
        }

        public bool CanModifyReservedServer
        {
            get => NotifyPropertyGet(() => CanModifyReservedServer);
            private set => NotifyPropertySet(() => CanModifyReservedServer, value);
        }
        
        public bool CanModifyReplicationServer
        {
            get => NotifyPropertyGet(() => CanModifyReplicationServer);
            private set => NotifyPropertySet(() => CanModifyReplicationServer, value);
        }

        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            private set => NotifyPropertySet(() => Name, value);
        }

        public string Ip
        {
            get => NotifyPropertyGet(() => Ip);
            private set => NotifyPropertySet(() => Ip, value);
        }
        
        public SecServerComboboxItem SelectedMainServer
        {
            get => NotifyPropertyGet(() => SelectedMainServer);
            set
            {
                // The value is stored and notified before any check, so the displayed selection
                // changes even when the config is left as it is.
                NotifyPropertySet(() => SelectedMainServer, value);

                if (_isInit)
                    return;
                
                // A null selection or an item with an empty ServerId leaves the config untouched,
                // so it does not unbind the current main server.
                if (SelectedMainServer == null || SelectedMainServer.ServerId == Guid.Empty)
                    return;
                
                // An existing entry goes through UnbindChannelFromServer before rebinding. A
                // missing entry is added first, so the channel is present in ChannelsBindings when
                // BindChannelToServer runs. The ContainsKey check keeps Add from receiving a key
                // that is already there.
                if (IsChannelBoundToServers(ChannelId))
                {
                    _commonConfig.UnbindChannelFromServer(ChannelId);
                }
                else
                {
                    _commonConfig.ChannelsBindings.Add(ChannelId, new ChannelBindings());
                }
                _commonConfig.BindChannelToServer(ChannelId, SelectedMainServer.ServerId);
            }
        }

        public SecServerComboboxItem SelectedReservedServer
        {
            get => NotifyPropertyGet(() => SelectedReservedServer);
            set
            {
                NotifyPropertySet(() => SelectedReservedServer, value);

                if (_isInit)
                    return;
            
                // Same guard as for the main server: a null or empty-id choice changes nothing in
                // the config.
                if (SelectedReservedServer == null || SelectedReservedServer.ServerId == Guid.Empty)
                    return;
            
                // Same create-or-unbind-then-bind sequence as SelectedMainServer, using the
                // reserved-server calls.
                if (IsChannelBoundToServers(ChannelId))
                {
                    _commonConfig.UnbindChannelFromReservedServer(ChannelId);
                }
                else
                {
                    _commonConfig.ChannelsBindings.Add(ChannelId, new ChannelBindings());
                }
                _commonConfig.BindChannelToReservedServer(ChannelId, SelectedReservedServer.ServerId);
            }
        }
        
        public SecServerComboboxItem SelectedReplicationServer
        {
            get => NotifyPropertyGet(() => SelectedReplicationServer);
            set
            {
                NotifyPropertySet(() => SelectedReplicationServer, value);

                if (_isInit)
                    return;
                
                if (SelectedReplicationServer == null || SelectedReplicationServer.ServerId == Guid.Empty)
                    return;
                
                // Same create-or-unbind-then-bind sequence, using the replication-server calls.
                if (IsChannelBoundToServers(ChannelId))
                {
                    _commonConfig.UnbindChannelFromReplicationServer(ChannelId);
                }
                else
                {
                    _commonConfig.ChannelsBindings.Add(ChannelId, new ChannelBindings());
                }
                _commonConfig.BindChannelToReplicationServer(ChannelId, SelectedReplicationServer.ServerId);
            }
        }
        
        public ObservableCollection<SecServerComboboxItem> GeneralServersList
        {
            get => NotifyPropertyGet(() => GeneralServersList);
            set => NotifyPropertySet(() => GeneralServersList, value);
        }

        public ObservableCollection<SecServerComboboxItem> ReservingServersList
        {
            get => NotifyPropertyGet(() => ReservingServersList);
            set => NotifyPropertySet(() => ReservingServersList, value);
        }
        
        public bool ShowReservedServerList
        {
            get => NotifyPropertyGet(() => ShowReservedServerList);
            set => NotifyPropertySet(() => ShowReservedServerList, value);
        }
        
        public bool ShowReplicationServersList
        {
            get => NotifyPropertyGet(() => ShowReplicationServersList);
            private set => NotifyPropertySet(() => ShowReplicationServersList, value);
        }
        
        public ObservableCollection<SecServerComboboxItem> ReplicationServersList
        {
            get => NotifyPropertyGet(() => ReplicationServersList);
            set => NotifyPropertySet(() => ReplicationServersList, value);
        }

        #region Methods

        /// <summary>
        /// Selects the first option whose ServerId matches. A null server or no match leaves the
        /// selection unset.
        /// </summary>
        private void SetSelectedReservedServer(SecServer reservedServer)
        {
            if (reservedServer == null)
                return;
            
            foreach (var serverVm in ReservingServersList)
            {
                if (serverVm.ServerId != reservedServer.Id) continue;
                SelectedReservedServer = serverVm;
                return;
            }
        }

        /// <summary>
        /// Uses break rather than return so the fallback below still runs. Example: if the
        /// configured main server is not among the options and the list holds exactly one item,
        /// that item is selected. Because this runs under _isInit, the config is not written. The
        /// fallback is not reached when mainServer is null.
        /// </summary>
        private void SetSelectedMainServer(SecServer mainServer)
        {
            if (mainServer == null)
                return;
            
            foreach (var serverVm in GeneralServersList)
            {
                if (serverVm.ServerId != mainServer.Id) continue;
                SelectedMainServer = serverVm;
                break;
            }
            
            if (SelectedMainServer == null && GeneralServersList.Count == 1)
                SelectedMainServer = GeneralServersList.First();
        }
        
        /// <summary>
        /// Same first-match lookup as SetSelectedReservedServer, over the replication options.
        /// </summary>
        private void SetSelectedReplicationServer(SecServer replicationServer)
        {
            if (replicationServer == null)
                return;
            
            foreach (var serverVm in ReplicationServersList)
            {
                if (serverVm.ServerId != replicationServer.Id) continue;
                SelectedReplicationServer = serverVm;
                return;
            }
        }

        /// <summary>
        /// A channel counts as bound whenever it has any entry in ChannelsBindings, whichever roles
        /// that entry holds.
        /// </summary>
        private bool IsChannelBoundToServers(Guid channelId)
        {
            return _commonConfig.ChannelsBindings.ContainsKey(channelId);
        }

        #endregion
    }
}
