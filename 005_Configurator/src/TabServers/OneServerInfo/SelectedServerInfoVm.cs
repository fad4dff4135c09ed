/*
 * Backs the configurator panel for one selected server. It lists the cameras bound to that server,
 * lets the user detach a camera or jump to it, and keeps a server-info view model and a license
 * view model in step with data collected from the servers. The constructor starts a
 * ServersConfigsDataCollectors instance, and its DataUpdated event feeds
 * SetViewModelsForServerWithId for the selected server. When nothing has been collected yet, that
 * method falls back to a placeholder with ServerStates.Fake and the configured license parameters.
 * ChangeSelectedServer records the server, rebuilds the camera table, forces both view models to
 * be rebuilt and creates an address-and-port editor, while a header row skips the table and clears
 * the view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabServers.ListServers;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.OneServerInfo
{
    internal class SelectedServerInfoVm : BaseViewModel, IDisposable
    {
        #region private members
        private readonly IUserInteractiveService _userInteractiveService;

        /// <summary>
        /// Supplies the per-server ServerInfo map read in SetViewModelsForServerWithId, and raises
        /// DataUpdated with a server id whenever that server's data changes.
        /// </summary>
        private readonly IDynamicDataCollector<ServerInfo> _serverInfoDataCollector;
        private readonly IServersViewModelsFactory _serversViewModelsFactory;

        private ServerItemVm _selectedServer;
        /// <summary>
        /// Ids of channels shown in the camera table, refreshed by UpdateAllowedChannels before
        /// each rebuild.
        /// </summary>
        private List<Guid> _allowedChannelIds;
        /// <summary>
        /// True once LicParamsVm has been built from collected server data rather than from the
        /// configured license parameters, so the first real data always replaces the fallback
        /// license view model.
        /// </summary>
        private bool _hasServerInfoAlreadyComeFromServer;
        /// <summary>
        /// Last collected ServerInfo for the selected server, used to detect a restart or a config
        /// revision change and passed to the address-and-port editor.
        /// </summary>
        private ServerInfo _oldServerInfo;

        /// <summary>
        /// Localized text describing each binding kind, shown in the detach confirmation;
        /// DetachExecuted looks the selected camera's binding type up here.
        /// </summary>
        private readonly Dictionary<BindingToServerType, string> _bindingTypeStringMap = new Dictionary<BindingToServerType, string>
        {
            {BindingToServerType.ToRegular, Strings.Configurator.ServersTab.FromMainServer},
            {BindingToServerType.ToReservedServer, Strings.Configurator.ServersTab.FromReservingServer},
            {BindingToServerType.ToReplicationServer, Strings.Configurator.ServersTab.FromReplicationServer}
        };
        #endregion

        #region internal constructor

        internal SelectedServerInfoVm(CommonConfig commonConfig, IChannelServerProvider channelServerProvider,
                                      IUserInteractiveService userInteractiveService,
                                      IServersViewModelsFactory serversViewModelsFactory, bool canConfigureCameras)
        {
            _userInteractiveService = userInteractiveService;
            _serversViewModelsFactory = serversViewModelsFactory;
            CommonConfig = commonConfig;
            ChannelServerProvider = channelServerProvider;

            var dataCollectors = new ServersConfigsDataCollectors(commonConfig.Servers);
            _serverInfoDataCollector = dataCollectors.ServersInfoDataCollector;
            // The handler is attached before CollectData is called, so it is already in place when
            // collection begins.
            _serverInfoDataCollector.DataUpdated += ServerInfoDataCollectorOnDataUpdated;

            dataCollectors.CollectData();

            // Starts with an empty ServerItemVm so _selectedServer and the header flag are set
            // before any update arrives.
            SetSelectedServer(new ServerItemVm());

            CamerasList = new ObservableCollection<TableCamerasItemVm>();

            DetachCommand = new RelayCommand(DetachExecuted);
            LinkCommand = new RelayCommand(LinkExecuted);

            CanConfigureCameras = canConfigureCameras;

            _hasServerInfoAlreadyComeFromServer = false;
        }

        #endregion

        #region public members
        public ICommand LinkCommand { get; }
        public ICommand DetachCommand { get; }

        public CommonConfig CommonConfig { get; }
        public IChannelServerProvider ChannelServerProvider { get; }

        public event Action<Guid> CameraChanged;
        public event Action NewLicenseKeyWasInstalled;
        #endregion

        #region public properties
        public ObservableCollection<TableCamerasItemVm> CamerasList
        {
            get { return NotifyPropertyGet(() => CamerasList); }
            private set { NotifyPropertySet(() => CamerasList, value); }
        }

        public TableCamerasItemVm SelectedCamera
        {
            get { return NotifyPropertyGet(() => SelectedCamera); }
            set { NotifyPropertySet(() => SelectedCamera, value); }
        }

        private readonly object _serverInfoLocker = new object();
        public ServerInfoViewModel ServerInfoViewModel
        {
            get { return NotifyPropertyGet(() => ServerInfoViewModel); }
            // Assignment is serialized through _serverInfoLocker so concurrent replacements of the
            // view model do not interleave.
            private set
            {
                lock (_serverInfoLocker)
                {
                    NotifyPropertySet(() => ServerInfoViewModel, value);
                }
            }
        }

        public bool AnyAttachedCameras
        {
            get { return NotifyPropertyGet(() => AnyAttachedCameras); }
            private set { NotifyPropertySet(() => AnyAttachedCameras, value); }
        }

        public bool CanConfigureCameras
        {
            get { return NotifyPropertyGet(() => CanConfigureCameras); }
            private set { NotifyPropertySet(() => CanConfigureCameras, value); }
        }

        public bool IsHeaderSelected
        {
            get { return NotifyPropertyGet(() => IsHeaderSelected); }
            private set { NotifyPropertySet(() => IsHeaderSelected, value); }
        }

        public string SelectedServerName
        {
            get { return NotifyPropertyGet(() => SelectedServerName); }
            set { NotifyPropertySet(() => SelectedServerName, value); }
        }

        private readonly object _licParamsLocker = new object();
        public LicParamsVm LicParamsVm
        {
            get { return NotifyPropertyGet(() => LicParamsVm); }
            // Assignment is serialized through _licParamsLocker, as for ServerInfoViewModel.
            private set
            {
                lock (_licParamsLocker)
                {
                    NotifyPropertySet(() => LicParamsVm, value);
                }
            }
        }

        public ServerAddressAndPortEditorVm ServerAddressAndPortEditorVm
        {
            get { return NotifyPropertyGet(() => ServerAddressAndPortEditorVm); }
            private set { NotifyPropertySet(() => ServerAddressAndPortEditorVm, value); }
        }
        #endregion

        #region public methods

        public void Dispose()
        {
            // Stops data collection and drops all CameraChanged subscribers.
            _serverInfoDataCollector.Dispose();

            CameraChanged = null;
        }

        public void FillTableCameras()
        {
            // A header row has no single server, so the table is left untouched.
            if (IsHeaderSelected) return;

            CamerasList.Clear();

            // The allowed ids are recomputed on every rebuild, so a detach just performed drops
            // the camera from the list.
            UpdateAllowedChannels();
            foreach (var allowedCameraGuid in _allowedChannelIds)
            {
                SecChannel secChannel = CommonConfig.ChannelsConfig.GetChannel(allowedCameraGuid);
                bool serverCameraContains = CommonConfig.GetServerChannels(_selectedServer.SecServer.Id).Contains(secChannel);
                bool serverReservedCameraContains = CommonConfig.GetServerReservedChannels(_selectedServer.SecServer.Id).Contains(secChannel);
                bool serverReplicationCameraContains = CommonConfig.GetReplicationChannels(_selectedServer.SecServer.Id).Contains(secChannel);

                TableCamerasItemVm tableItem = null;

                var fullChannelPath = FillFullChannelPath(secChannel);
                // FillFullChannelPath returns the channel first and its ancestors upward;
                // reversing puts the root first, e.g. [Cam1, Floor2, Building] becomes "Building /
                // Floor2 / Cam1".
                fullChannelPath.Reverse();
                var path = string.Join(" / ", fullChannelPath);

                // The three checks are not exclusive and later ones overwrite tableItem, so a
                // channel that is both regular and replication for this server is listed as
                // replication.
                if (serverCameraContains)
                {
                    tableItem = new TableCamerasItemVm(secChannel, BindingToServerType.ToRegular, SelectedServerName, path);
                }

                if (serverReservedCameraContains)
                {
                    tableItem = new TableCamerasItemVm(secChannel, BindingToServerType.ToReservedServer, SelectedServerName, path);
                }

                if (serverReplicationCameraContains)
                {
                    tableItem = new TableCamerasItemVm(secChannel, BindingToServerType.ToReplicationServer, SelectedServerName, path);
                }

                CamerasList.Add(tableItem);
            }

            // The flag is computed from the server's binding lists rather than from CamerasList.
            var anyCameraToServer = CommonConfig.GetServerChannels(_selectedServer.SecServer.Id).Count > 0;
            var anyReservedCameraToServer = CommonConfig.GetServerReservedChannels(_selectedServer.SecServer.Id).Count > 0;
            var anyReplicationCameraToServer = CommonConfig.GetReplicationChannels(_selectedServer.SecServer.Id).Count > 0;

            AnyAttachedCameras = anyCameraToServer || anyReservedCameraToServer || anyReplicationCameraToServer;
        }

        public void UpdateServerInfo()
        {
            // A non-forced refresh, so a server-info view model in address edit mode is kept.
            UpdateLicenseAndServerInfo(false);
        }

        /// <summary>
        /// Forwards the start of editing to the current server-info view model, if any; with none
        /// this does nothing.
        /// </summary>
        public async void OnEditingStarted(ServerItemVm serverItemVm)
        {
            if (ServerInfoViewModel != null)
            {
                await ServerInfoViewModel.OnEditingStartedAsync(serverItemVm);
            }
        }

        public void ChangeSelectedServer(ServerItemVm serverItemVm)
        {
            // SetSelectedServer must run first: it sets IsHeaderSelected, which
            // UpdateLicenseAndServerInfo and the check below depend on.
            SetSelectedServer(serverItemVm);
            // Forced, so an address edit in progress on the previous server is discarded.
            UpdateLicenseAndServerInfo(true);

            UpdateAllowedChannels();

            // For a header row the previous ServerAddressAndPortEditorVm is left in place.
            if (IsHeaderSelected) return;
            ServerAddressAndPortEditorVm = _serversViewModelsFactory
                .CreateServerAddressAndPortEditorVm(_selectedServer, _oldServerInfo);
        }

        #endregion

        #region private methods

        private List<string> FillFullChannelPath(SecChannel secChannel)
        {
            // With no parent found, the path is just the channel's own name.
            var parentSecObject = CommonConfig.ChannelsConfig.RootSecObject.FindParentSecObj(secChannel.Id);
            var path = new List<string> {secChannel.Name};

            if (parentSecObject == null)
            {
                return path;
            }

            var currentParent = parentSecObject;

            // The walk also ends when GetParentSecObject returns null.
            while (currentParent != null)
            {
                // Unnamed levels are skipped, so they leave no empty segment between separators.
                if (!string.IsNullOrEmpty(currentParent.Name))
                {
                    path.Add(currentParent.Name);
                }

                try
                {
                    // An GardalorException here is treated as the top of the hierarchy and ends the
                    // walk.
                    currentParent = CommonConfig.ChannelsConfig.GetParentSecObject(currentParent.Id);
                }
                catch (GardalorException)
                {
                    currentParent = null;
                }
            }

            return path;
        }

        private void UpdateAllowedChannels()
        {
            _allowedChannelIds = GetAllowedChannelIds();
        }

        private void LinkExecuted(object obj)
        {
            if (SelectedCamera == null)
            {
                return;
            }

            // Only reports the channel id; subscribers decide what linking means.
            CameraChanged?.Invoke(SelectedCamera.ChannelId);
        }

        private void DetachExecuted(object obj)
        {
            if (SelectedCamera == null)
            {
                return;
            }

            var bindingType = SelectedCamera.BindingType;

            // The user is asked to confirm, with the camera name and the text for its binding
            // kind; declining leaves the config unchanged.
            if (!_userInteractiveService.CanDetachChannelFromServer(
                SelectedCamera.Name,
                _bindingTypeStringMap[bindingType]))
            {
                return;
            }

            var channelId = SelectedCamera.ChannelId;

            // Each binding kind is removed through its own CommonConfig call.
            switch (bindingType)
            {
                case BindingToServerType.ToRegular:
                    CommonConfig.UnbindChannelFromServer(channelId);
                    break;
                case BindingToServerType.ToReservedServer:
                    CommonConfig.UnbindChannelFromReservedServer(channelId);
                    break;
                case BindingToServerType.ToReplicationServer:
                    CommonConfig.UnbindChannelFromReplicationServer(channelId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(bindingType), bindingType, null);
            }

            // Rebuilds the table so the detached camera disappears and AnyAttachedCameras is
            // recomputed.
            FillTableCameras();
        }

        private void SetSelectedServer(ServerItemVm serverItemVm)
        {
            _selectedServer = serverItemVm;

            // Set before FillTableCameras, which returns early for header rows.
            IsHeaderSelected = serverItemVm.IsHeader;

            FillTableCameras();

            SelectedServerName = $"{serverItemVm.Name} ({serverItemVm.Address})";
        }

        private void UpdateLicenseAndServerInfo(bool forceChange)
        {
            if (!IsHeaderSelected)
            {
                SetViewModelsForServerWithId(_selectedServer.SecServer.Id, forceChange);
            }
            else
            {
                ClearViewModels();
            }
        }

        private void SetViewModelsForServerWithId(Guid serverId, bool forceChange)
        {
            // Servers with nothing collected yet are absent from this map.
            var collectedDataMap = _serverInfoDataCollector.CollectedDataMap();

            ServerInfo serverInfo;

            if (!collectedDataMap.ContainsKey(serverId))
            {
                // Marks LicParamsVm as built from config, so the first real data for this server
                // rebuilds it.
                _hasServerInfoAlreadyComeFromServer = false;

                var selectedServer = CommonConfig.Servers.FirstOrDefault(a => a.Id == serverId);

                // A server id not found in the config leaves both view models as they were.
                if (selectedServer == null) return;

                if (LicParamsVm != null)
                {
                    // The old view model is unhooked before it is replaced, so it no longer relays
                    // license events.
                    LicParamsVm.NewLicenseKeyWasInstalled -= OnNewLicenseKeyInstalled;
                }

                LicParamsVm?.Dispose();
                LicParamsVm = _serversViewModelsFactory.CreateLicParamsVm(selectedServer.LicParams, null, selectedServer);
                LicParamsVm.NewLicenseKeyWasInstalled += OnNewLicenseKeyInstalled;

                var serverStateServerInfo = new ServerInfo
                {
                    ServerState = ServerStates.Fake
                };

                // The Fake state marks the server-info view model as having no real data yet.
                ReCreateServerInfoViewModel(_selectedServer, serverStateServerInfo, forceChange);
            }
            else
            {
                serverInfo = collectedDataMap[serverId];

                ReCreateServerInfoViewModel(_selectedServer, serverInfo, forceChange);

                // True when the server neither restarted nor changed config revision since the
                // last data, e.g. same init time and revision 5 both times; revision 6 makes it
                // false.
                var isCalledUpdate = serverInfo.ServerInitTime == _oldServerInfo?.ServerInitTime
                                  && serverInfo.ConfigRevId == _oldServerInfo?.ConfigRevId;
                _oldServerInfo = serverInfo;

                // Also true when there is no LicParamsVm.
                var licenseNeedUpdateForNewServerVm = LicParamsVm?.KeyIdentificator != serverInfo.LicenseId;
                // The license view model is rebuilt when there is none, when it was built from
                // config, when the license id changed or when the server restarted or its config
                // changed; otherwise it is updated in place.
                if (LicParamsVm == null || !_hasServerInfoAlreadyComeFromServer
                                        || licenseNeedUpdateForNewServerVm
                                        || !isCalledUpdate)
                {
                    _hasServerInfoAlreadyComeFromServer = true;

                    if (LicParamsVm != null)
                    {
                        LicParamsVm.NewLicenseKeyWasInstalled -= OnNewLicenseKeyInstalled;
                    }

                    LicParamsVm = _serversViewModelsFactory.CreateLicParamsVm(serverInfo.LicenseParameters,
                                                                              serverInfo, _selectedServer.SecServer);
                    LicParamsVm.NewLicenseKeyWasInstalled += OnNewLicenseKeyInstalled;
                    // Stores the license id so the next update can detect a license change.
                    LicParamsVm.KeyIdentificator = serverInfo.LicenseId;
                }
                else
                {
                    // Same server run and license, so only the displayed parameters are refreshed.
                    LicParamsVm.UpdateLicenseInfo(serverInfo.LicenseParameters);
                }
            }
        }

        /// <summary>
        /// Relays the license view model's event to this class's subscribers.
        /// </summary>
        private void OnNewLicenseKeyInstalled() => NewLicenseKeyWasInstalled?.Invoke();

        private void ClearViewModels()
        {
            var serverStateServerInfo = new ServerInfo
            {
                ServerState = ServerStates.Fake
            };

            var emptyServerItemVm = new ServerItemVm();

            // Forced, so even a view model in address edit mode is replaced by the empty
            // placeholder.
            ReCreateServerInfoViewModel(emptyServerItemVm, serverStateServerInfo, true);

            LicParamsVm = null;
        }

        private void ServerInfoDataCollectorOnDataUpdated(Guid serverId)
        {
            // Updates for servers other than the selected one are ignored; the refresh is not
            // forced, so an address edit in progress is kept.
            if (_selectedServer?.SecServer != null
                && _selectedServer.SecServer.Id == serverId)
            {
                SetViewModelsForServerWithId(serverId, false);
            }
        }

        private void ReCreateServerInfoViewModel(ServerItemVm serverItemVm, ServerInfo serverInfo, bool forceChange)
        {
            // While the user is editing the address or port, a non-forced rebuild is skipped so
            // their input is not lost.
            if (ServerInfoViewModel != null && ServerInfoViewModel.ServerAddressAndPortEditorVm.IsEditMode
                && !forceChange)
            {
                return;
            }

            // The old view model is disposed before it is replaced.
            ServerInfoViewModel?.Dispose();
            ServerInfoViewModel = _serversViewModelsFactory.CreateServerInfoViewModel(serverItemVm, serverInfo);
        }
        #endregion

        #region private helpers

        private List<Guid> GetAllowedChannelIds()
        {
            // A header row has no single server, so every channel is allowed.
            if (IsHeaderSelected)
            {
                return CommonConfig.ChannelsConfig.SecChannels.Select(channel => channel.Id).ToList();
            }

            var allowedChannelIds = new List<Guid>();

            foreach (var channel in CommonConfig.ChannelsConfig.SecChannels)
            {
                // Looks up each channel's binding by id; a channel counts if this server is its
                // regular, reserved or replication server.
                var binding = CommonConfig.ChannelsBindings[channel.Id];
                if (binding.ServerId == _selectedServer.SecServer.Id
                 || binding.ReservedServerId == _selectedServer.SecServer.Id
                 || binding.ReplicationServerId == _selectedServer.SecServer.Id)
                {
                    allowedChannelIds.Add(channel.Id);
                }
            }
                
            return allowedChannelIds;
        }
        #endregion
    }
}
