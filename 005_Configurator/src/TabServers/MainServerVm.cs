/*
 * Builds and wires the servers tab's view models from a factory: a servers list model feeding a
 * servers list view model, plus view models for the selected single server and for the
 * multi-server setup. List events for selection, state and name changes drive the two detail view
 * models, and camera changes and license key installs are raised again as this class's own events.
 * Construction ends by selecting the first server, so every subscription is in place before the
 * first selection fires.
 */
namespace Configurator.TabServers
{
    using System;
    using System.Linq;
    using GUISDK.Helpers;
    using ListServers;
    using MultiServerInfo;
    using OneServerInfo;

    internal class MainServerVm : BaseViewModel, IDisposable
    {
        public MainServerVm(Gardalor.Config.CommonConfig commonConfig, bool isFakeConnect, IServersViewModelsFactory serversViewModelsFactory)
        {
            _config = commonConfig;
            _serversListModel = serversViewModelsFactory.CreateServersListModel();
            ServersListVm = serversViewModelsFactory.CreateServersListVm();
            _serversListModel.FullServerStateChanged += ServersListVm.OnFullServerStateChanged;
            _serversListModel.ServerUpdatingStatusChanged += ServersListVm.OnServerUpdatingStatusChanged;
            _serversListModel.StorageIdChanged += ServersListVm.OnStorageIdWasChanged;

            // With a fake connection the list model is still created and subscribed, but it never
            // starts updating servers.
            if (!isFakeConnect)
            {
                _serversListModel.StartUpdatingServers();
            }

            SelectedServerInfoVm = serversViewModelsFactory.CreateSelectedServerInfoVm();
            SelectedServerInfoVm.FillTableCameras();
            SelectedServerInfoVm.CameraChanged += NotifyCameraChanged;
            SelectedServerInfoVm.NewLicenseKeyWasInstalled += RaiseNewLicenseKeyWasInstalled;
            ServersListVm.EditingStarted += SelectedServerInfoVm.OnEditingStarted;
            ServersListVm.SelectedServerChanged += SelectedServerInfoVm.ChangeSelectedServer;
            ServersListVm.ServerStateChanged += SelectedServerInfoVm.UpdateServerInfo;
            // The handler reads SelectedMultiServerInfoVm only when a rename fires, so it relies
            // on that property being set further down in this constructor; ToList takes one copy
            // of the servers and both updates get that same list.
            ServersListVm.NameChanged += updatingServerName =>
                {
                    SelectedServerInfoVm.SelectedServerName = updatingServerName;
                    var servers = _config.Servers.ToList();
                    SelectedMultiServerInfoVm.UpdateMultiServerCamerasBindings(servers);
                    SelectedMultiServerInfoVm.UpdateServersInfo(servers);
                };

            SelectedMultiServerInfoVm = serversViewModelsFactory.CreateSelectedMultiServerInfoVm();
            ServersListVm.SelectedServerChanged += SelectedMultiServerInfoVm.OnMultiServerSelected;
            // First throws InvalidOperationException when the list has no servers.
            ServersListVm.SelectedServer = ServersListVm.Servers.First();
        }

        public event Action<Guid> CameraChanged;

        public event Action NewLicenseKeyWasInstalled;

        public void NotifyCameraChanged(Guid channelId)
        {
            CameraChanged?.Invoke(channelId);
        }

        /// <summary>
        /// The server is found by SecServer.Id; an unknown id leaves the current selection
        /// unchanged.
        /// </summary>
        public void NotifyServerChanged(Guid serverId)
        {
            var targetServer = ServersListVm.Servers.FirstOrDefault(a => a.SecServer.Id == serverId);
            if (targetServer == null)
            {
                return;
            }

            ServersListVm.SelectedServer = targetServer;
        }

        /// <summary>
        /// Disposes the list model and the single-server view model.
        /// </summary>
        public void Dispose()
        {
            _serversListModel?.Dispose();
            SelectedServerInfoVm?.Dispose();
        }

        /// <summary>
        /// These properties go through BaseViewModel's notify helpers and have private setters, so
        /// only this class replaces them.
        /// </summary>
        public ServersListVm ServersListVm
        {
            get => NotifyPropertyGet(() => ServersListVm);
            private set => NotifyPropertySet(() => ServersListVm, value);
        }

        public SelectedServerInfoVm SelectedServerInfoVm
        {
            get => NotifyPropertyGet(() => SelectedServerInfoVm);
            private set => NotifyPropertySet(() => SelectedServerInfoVm, value);
        }

        public SelectedMultiServerInfoVm SelectedMultiServerInfoVm
        {
            get => NotifyPropertyGet(() => SelectedMultiServerInfoVm);
            private set => NotifyPropertySet(() => SelectedMultiServerInfoVm, value);
        }

        public void NotifyStorageAvailableChanged(bool value)
        {
            ServersListVm.IsStorageNotAvailable = value;
        }

        private void RaiseNewLicenseKeyWasInstalled()
        {
            NewLicenseKeyWasInstalled?.Invoke();
        }

        private readonly ServersListModel _serversListModel;
        private readonly Gardalor.Config.CommonConfig _config;
    }
}
