/*
 * Lets the user bind one channel to a main server, a reserving server and a replication server,
 * each with its own combobox list and validation result. The constructor asks
 * IChannelServerProvider what may be configured and builds the three lists from its servers:
 * replication servers go into one list, all others into the other two. Outside group settings it
 * also preselects the current bindings. Each selection setter writes the chosen id into
 * IChannelToServersBinding and then revalidates all three validators together. Their status events
 * fill the result properties and raise ValidationResultChanged, while GeneralServerChanged fires
 * only when the main server changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;

namespace Configurator.TabCameras.TabConnection
{
    internal class ServersBindingSelectorVm : BaseViewModel
    {
        #region Private Fields
        private readonly IChannelToServersBinding _channelToServersBinding;
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly ChannelBindingToServerValidator _generalServerValidator;
        private readonly ChannelBindingToReservingServerValidator _reservingServerValidator;
        private readonly ChannelBindingToReplicationServerValidator _replicationServerValidator;
        private readonly Guid _channelId;
        /// <summary>
        /// These flags are set only by CheckCanConfigure. Unlike CanConfigureGeneralServer, they
        /// are plain fields rather than bindable properties.
        /// </summary>
        private bool _canConfigureReservedServer;
        private bool _canConfigureReplicationServer;
        #endregion

        #region Constructor
        public ServersBindingSelectorVm(Guid channelId, IChannelToServersBinding channelToServersBinding, IChannelServerProvider channelServerProvider, 
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelToServersBinding = channelToServersBinding;
            _channelServerProvider = channelServerProvider;
            _channelId = channelId;
            BasicCameraSettingsVm = basicCameraSettingsVm;
            // This must run before the code below, because ShowReservedServerList,
            // ShowReplicationServersList and the SetSelected calls all read the flags it sets.
            CheckCanConfigure(channelId);

            // The validators are created before any selection is made, because every selection
            // setter calls ValidateCurrentServerState, and that method uses all three.
            _generalServerValidator = new ChannelBindingToServerValidator(_channelToServersBinding, BasicCameraSettingsVm.IsGroupSettings);
            _reservingServerValidator = new ChannelBindingToReservingServerValidator(_channelToServersBinding, BasicCameraSettingsVm);
            _replicationServerValidator = new ChannelBindingToReplicationServerValidator(_channelToServersBinding, BasicCameraSettingsVm);

            // Subscribing before the SetSelected calls lets results from the first validation
            // reach the result properties.
            _generalServerValidator.ValidationStatusChanged += OnGeneralServerValidationStatusChanged;
            _reservingServerValidator.ValidationStatusChanged += OnReservingServerValidationStatusChanged;
            _replicationServerValidator.ValidationStatusChanged += OnReplicationServerValidationStatusChanged;

            // Order matters: the show flags just below read GeneralServersList and
            // ReplicationServersList, so both must be filled first.
            FillGeneralServersList();
            FillReservingServersList();
            FillReplicationServersList();

            // A reserving server is offered only when there are at least two non-replication
            // servers. Example: one main server gives Count 1, so the reserving list is hidden.
            // The replication list is non-empty only when a replication server exists, because its
            // placeholder is added only in that case.
            ShowReservedServerList = GeneralServersList.Count > 1 && _canConfigureReservedServer;
            ShowReplicationServersList = ReplicationServersList.Count > 0 && _canConfigureReplicationServer;
            // For group settings nothing is preselected, so none of the setters write to the
            // binding during construction.
            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                if(CanConfigureGeneralServer)
                    SetSelectedGeneralServer();
                if(_canConfigureReservedServer)
                    SetSelectedReservingServer();
                if(_canConfigureReplicationServer)
                    SetSelectedReplicationServer();
            }

            // When no main server was picked, the general setter never ran. Validation runs here
            // so the results get filled, possibly repeating a run already triggered by the
            // reserving or replication setter.
            if (SelectedGeneralServer == null)
            {
                ValidateCurrentServerState();
            }
        }
        #endregion

        #region Public Fields
        public bool CanConfigureGeneralServer
        {
            get { return NotifyPropertyGet(() => CanConfigureGeneralServer); }
            private set { NotifyPropertySet(() => CanConfigureGeneralServer, value); }
        } 

        public SecServerComboboxItem SelectedGeneralServer
        {
            get { return NotifyPropertyGet(()=>SelectedGeneralServer); }
            // value must be non-null because its ServerId is read. The binding is written before
            // validation, since the validators were built around the same binding object.
            set
            {
                NotifyPropertySet(()=>SelectedGeneralServer, value);
                _channelToServersBinding.GeneralServerId = value.ServerId;
                ValidateCurrentServerState();
                GeneralServerChanged?.Invoke();
            }
        }

        public SecServerComboboxItem SelectedReservingServer
        {
            get { return NotifyPropertyGet(()=>SelectedReservingServer); }
            set
            {
                NotifyPropertySet(()=>SelectedReservingServer, value);
                // Choosing the "not chosen" placeholder stores Guid.Empty as the reserving id.
                _channelToServersBinding.ReservingServerId = value.ServerId;
                ValidateCurrentServerState();
            }
        }

        public SecServerComboboxItem SelectedReplicationServer
        {
            get { return NotifyPropertyGet(()=>SelectedReplicationServer); }
            set
            {
                NotifyPropertySet(()=>SelectedReplicationServer, value);
                _channelToServersBinding.ReplicationServerId = value.ServerId;
                ValidateCurrentServerState();
            }
        }

        public ObservableCollection<SecServerComboboxItem> GeneralServersList
        {
            get { return NotifyPropertyGet(()=>GeneralServersList); }
            set { NotifyPropertySet(()=>GeneralServersList, value); }
        }

        public ObservableCollection<SecServerComboboxItem> ReservingServersList
        {
            get { return NotifyPropertyGet(()=>ReservingServersList); }
            set { NotifyPropertySet(()=>ReservingServersList, value); }
        }

        public ObservableCollection<SecServerComboboxItem> ReplicationServersList
        {
            get { return NotifyPropertyGet(()=>ReplicationServersList); }
            set { NotifyPropertySet(()=>ReplicationServersList, value); }
        }

        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get { return NotifyPropertyGet(()=>BasicCameraSettingsVm); }
            set { NotifyPropertySet(()=>BasicCameraSettingsVm, value); }
        }

        public ValidationResult GeneralServerValidationResult
        {
            get => NotifyPropertyGet(() => GeneralServerValidationResult);
            set => NotifyPropertySet(() => GeneralServerValidationResult, value);
        }

        public ValidationResult ReservingServerValidationResult
        {
            get => NotifyPropertyGet(() => ReservingServerValidationResult);
            set => NotifyPropertySet(() => ReservingServerValidationResult, value);
        }

        public ValidationResult ReplicationServerValidationResult
        {
            get => NotifyPropertyGet(() => ReplicationServerValidationResult);
            set => NotifyPropertySet(() => ReplicationServerValidationResult, value);
        }

        public bool ShowReservedServerList
        {
            get { return NotifyPropertyGet(() => ShowReservedServerList); }
            private set { NotifyPropertySet(() => ShowReservedServerList, value); }
        }

        public bool ShowReplicationServersList
        {
            get { return NotifyPropertyGet(() => ShowReplicationServersList); }
            private set { NotifyPropertySet(() => ShowReplicationServersList, value); }
        }
        #endregion

        public event Action ValidationResultChanged;
        public event Action GeneralServerChanged;

        #region Public Methods
        /// <summary>
        /// A new ChannelBindingToServer is built from the channel id and provider on every call,
        /// and the same instance goes to all three validators.
        /// </summary>
        public void ValidateCurrentServerState()
        {
            var validatedObject = new ChannelBindingToServer(_channelId, _channelServerProvider);
            _generalServerValidator.UpdateValidationObject(validatedObject);
            _reservingServerValidator.UpdateValidationObject(validatedObject);
            _replicationServerValidator.UpdateValidationObject(validatedObject);
        }
        #endregion

        #region Private Methods
        private void FillGeneralServersList()
        {
            // Unlike the reserving and replication lists, the main list has no "not chosen" entry.
            GeneralServersList = new ObservableCollection<SecServerComboboxItem>();
            FillNotReplicationServersList(GeneralServersList);
        }

        private void FillReservingServersList()
        {
            // The placeholder goes first, with Guid.Empty as its id, so SetSelectedReservingServer
            // can pick it with First() when no reserving server is bound.
            var notChosenServerItem = GetNotChosenServerItem();
            ReservingServersList = new ObservableCollection<SecServerComboboxItem>() { notChosenServerItem };

            FillNotReplicationServersList(ReservingServersList);
        }

        private static SecServerComboboxItem GetNotChosenServerItem()
        {
            return new SecServerComboboxItem()
            {
                Name = Localization.Strings.Configurator.ServerSettingsEditor.NotChosen,
                ServerId = Guid.Empty
            };
        }

        /// <summary>
        /// Appends every server not flagged as replication, in provider order. Both the main and
        /// the reserving list use this, and GetServers is queried again for each.
        /// </summary>
        private void FillNotReplicationServersList(ICollection<SecServerComboboxItem> serverList)
        {
            foreach (ISecServerProvider serverInfo in _channelServerProvider.GetServers())
            {
                if (serverInfo.IsReplication)
                    continue;

                var serverItem = new SecServerComboboxItem()
                {
                    Name = serverInfo.Name,
                    ServerId = serverInfo.Id
                };

                serverList.Add(serverItem);
            }
        }

        private void FillReplicationServersList()
        {
            ReplicationServersList = new ObservableCollection<SecServerComboboxItem>();
            foreach (ISecServerProvider serverInfo in _channelServerProvider.GetServers())
            {
                if (!serverInfo.IsReplication)
                    continue;

                var serverItem = new SecServerComboboxItem()
                {
                    Name = serverInfo.Name,
                    ServerId = serverInfo.Id
                };

                ReplicationServersList.Add(serverItem);
            }
            // The placeholder is added only when a replication server exists, so an otherwise
            // empty list stays empty and the constructor hides it.
            if (ReplicationServersList.Count > 0)
            {
                var notChosenServerItem = GetNotChosenServerItem();
                ReplicationServersList.Insert(0, notChosenServerItem);
            }
        }

        private void SetSelectedGeneralServer()
        {
            // The out flag is ignored here because CheckCanConfigure has already stored it.
            ISecServerProvider serverInfo = _channelServerProvider.GetServerByChannelId(_channelId, out _);
            if (serverInfo == null)
            {
                // With no current binding, a single server is selected automatically. Example:
                // servers A and B with no binding leave nothing selected, and the constructor then
                // runs validation itself.
                if (GeneralServersList.Count == 1)
                {
                    SelectedGeneralServer = GeneralServersList.First();
                }
                return;
            }
            foreach (SecServerComboboxItem serverItem in GeneralServersList)
            {
                if (serverItem.ServerId != serverInfo.Id)
                    continue;

                SelectedGeneralServer = serverItem;
                break;
            }

            // This covers a bound id that matches no list item. A sole listed server is then
            // chosen instead.
            if (SelectedGeneralServer == null && GeneralServersList.Count == 1)
            {
                SelectedGeneralServer = GeneralServersList.First();
            }
        }

        private void SetSelectedReservingServer()
        {
            ISecServerProvider serverInfo = _channelServerProvider.GetReservingServer(_channelId, out _);
            if (serverInfo == null)
            {
                // With no reserving server, the placeholder at index 0 is selected, which writes
                // Guid.Empty to the binding.
                SelectedReservingServer = ReservingServersList.First();
                return;
            }
            // If the bound id matches no item, nothing is selected and nothing is written to the
            // binding.
            foreach (SecServerComboboxItem serverItem in ReservingServersList)
            {
                if (serverItem.ServerId != serverInfo.Id)
                    continue;

                SelectedReservingServer = serverItem;
                break;
            }
        }

        private void SetSelectedReplicationServer()
        {
            ISecServerProvider serverInfo = _channelServerProvider.GetReplicationServer(_channelId, out _);
            if (serverInfo == null)
            {
                // The Count check keeps First() from throwing on an empty list. When the list is
                // not empty, index 0 is the placeholder.
                if (ReplicationServersList.Count > 0)
                {
                    SelectedReplicationServer = ReplicationServersList.First();
                }
                return;
            }
            foreach (SecServerComboboxItem serverItem in ReplicationServersList)
            {
                if (serverItem.ServerId != serverInfo.Id)
                    continue;

                SelectedReplicationServer = serverItem;
                break;
            }
        }

        /// <summary>
        /// As in the other two handlers, the result is stored before the event fires so listeners
        /// read the new value.
        /// </summary>
        private void OnGeneralServerValidationStatusChanged(ValidationResult validationResult)
        {
            GeneralServerValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }

        private void OnReservingServerValidationStatusChanged(ValidationResult validationResult)
        {
            ReservingServerValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }

        private void OnReplicationServerValidationStatusChanged(ValidationResult validationResult)
        {
            ReplicationServerValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }

        /// <summary>
        /// Without the general permission from CanConfigureServers, all three flags are false.
        /// Otherwise each flag comes from the out parameter of the matching provider query, and the
        /// server returned by that query is discarded.
        /// </summary>
        private void CheckCanConfigure(Guid channelId)
        {
            if (!_channelServerProvider.CanConfigureServers())
            {
                CanConfigureGeneralServer = false;
                _canConfigureReservedServer = false;
                _canConfigureReplicationServer = false;
                return;
            }

            _ = _channelServerProvider.GetServerByChannelId(channelId, out bool canConfigureServer);
            CanConfigureGeneralServer = canConfigureServer;

            _ = _channelServerProvider.GetReplicationServer(channelId, out bool canConfigureReplicationServer);
            _canConfigureReplicationServer = canConfigureReplicationServer;

            _ = _channelServerProvider.GetReservingServer(channelId, out bool canConfigureReservedServer);
            _canConfigureReservedServer = canConfigureReservedServer;
        }
        #endregion
    }
}
