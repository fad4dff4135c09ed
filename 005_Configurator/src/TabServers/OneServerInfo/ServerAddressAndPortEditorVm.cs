/*
 * Backs an inline editor for one server's address and port. The constructor copies the server's
 * current values, wires both validators whose status events feed HasAnyErrors, and uses the
 * edition to decide whether the port may change. Each assignment of IsEditMode starts a background
 * fetch of the machine's network adapter addresses, offered as choices, and picking one writes it
 * into Address. Applying compares the URL built from the form with the stored one and, only when
 * they differ, saves through the config provider and restarts the configurator; cancelling
 * restores the values captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabServers.ListServers;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabServers.OneServerInfo
{
	internal class ServerAddressAndPortEditorVm: BaseViewModel
	{
		private readonly IAdvancedConfigProvider _advancedConfigProvider;
		private readonly IServerHardwareInfoProvider _serverHardwareInfoProvider;
		private readonly CommonConfig _commonConfig;
		private readonly IWaitDialog _waitDialog;
		private readonly IUserInteractiveService _userInteractiveService;
		private readonly ConfiguratorServerInfo _configuratorServerInfo;
		private readonly IConfiguratorSwitch _configuratorSwitch;
		private readonly SecServer _server;
		/// <summary>
		/// Captured once at construction and restored by CancelEditingExecute; when no server is
		/// given they stay null and 0.
		/// </summary>
		private readonly string _originalAddress;
		private readonly int _originalPort;
		private readonly PortValidator _portValidator;
		private readonly UrlValidator _addressValidator;

		public ServerAddressAndPortEditorVm(ServerItemVm serverItemVm, IAdvancedConfigProvider advancedConfigProvider,
			CommonConfig commonConfig, IWaitDialog waitDialog, IUserInteractiveService userInteractiveService,
			ConfiguratorServerInfo configuratorServerInfo, IConfiguratorSwitch configuratorSwitch,
			IServerHardwareInfoProvider serverHardwareInfoProvider, ServerInfo serverInfo)
		{
			_advancedConfigProvider = advancedConfigProvider;
			_commonConfig = commonConfig;
			_waitDialog = waitDialog;
			_userInteractiveService = userInteractiveService;
			_configuratorServerInfo = configuratorServerInfo;
			_configuratorSwitch = configuratorSwitch;
			_serverHardwareInfoProvider = serverHardwareInfoProvider;

			_server = serverItemVm.SecServer;
			// The validators are created before Address and Port are assigned, because those
			// setters pass each new value to them; their events are subscribed only afterwards, in
			// SubscribeValidators.
			_portValidator = new PortValidator();
			_addressValidator = new UrlValidator();
			if (_server != null)
			{
				_originalAddress = _server.Ip;
				_originalPort = _server.Port;
				Address = _server.Ip;
				Port = _server.Port;
			}
			SubscribeValidators();
			NetworkAdapterAddresses = new ObservableCollection<NetworkAdapterItem>();
			CanChangeServerPort = true;
			// The port stays editable unless the edition says otherwise: a null serverInfo keeps
			// it true, while EditionLt1 or EditionLt turns it off, e.g. EditionLt gives isLt true
			// and CanChangeServerPort false.
			if (serverInfo == null)
				return;
			var isLt1 = serverInfo.MelneDorEdition == MelneDorEditions.EditionLt1;
			var isLt = serverInfo.MelneDorEdition == MelneDorEditions.EditionLt;
			CanChangeServerPort = !(isLt1 || isLt);
		}

		public string Address
		{
			get { return NotifyPropertyGet(() => Address); }
			set
			{
				NotifyPropertySet(() => Address, value);
				// Every assignment, including a picked adapter address or a cancel, is
				// revalidated, and the result comes back through OnAddressValidationStatusChanged.
				_addressValidator?.UpdateValidationObject(value);
			}
		}

		public int? Port
		{
			get { return NotifyPropertyGet(() => Port); }
			set
			{
				NotifyPropertySet(() => Port, value);
				_portValidator?.UpdateValidationObject(value);
			}
		}

		public bool IsEditMode
		{
			get { return NotifyPropertyGet(() => IsEditMode); }
			set
			{
				NotifyPropertySet(() => IsEditMode, value);
				// Runs on every assignment, true or false; the fetch is not awaited, so adapter
				// items arrive after the setter has returned.
				FillNetworkAdaptersAddressesAsync();
			}
		}

		public ObservableCollection<NetworkAdapterItem> NetworkAdapterAddresses
		{
			get { return NotifyPropertyGet(() => NetworkAdapterAddresses); }
			set { NotifyPropertySet(() => NetworkAdapterAddresses, value); }
		}

		public bool ShowAdapterAddresses
		{
			get { return NotifyPropertyGet(() => ShowAdapterAddresses); }
			set { NotifyPropertySet(() => ShowAdapterAddresses, value); }
		}

		public bool AdaptersIsAvailable
		{
			get { return NotifyPropertyGet(() => AdaptersIsAvailable); }
			private set { NotifyPropertySet(() => AdaptersIsAvailable, value); }
		}

		public ValidationResult AddressValidation
		{
			get { return NotifyPropertyGet(() => AddressValidation); }
			set
			{
				NotifyPropertySet(() => AddressValidation, value);
				UpdateHasAnyErrors();
			}
		}

		public ValidationResult PortValidation
		{
			get { return NotifyPropertyGet(() => PortValidation); }
			set
			{
				NotifyPropertySet(() => PortValidation, value);
				UpdateHasAnyErrors();
			}
		}

		public bool HasAnyErrors
		{
			get { return NotifyPropertyGet(() => HasAnyErrors); }
			set { NotifyPropertySet(() => HasAnyErrors, value); }
		}

		public bool CanChangeServerPort
		{
			get { return NotifyPropertyGet(() => CanChangeServerPort); }
			private set { NotifyPropertySet(() => CanChangeServerPort, value); }
		}

		public RelayCommand EditCommand => new RelayCommand(EditExecute);

		public RelayCommand ApplyCommand => new RelayCommand(ApplyExecute);

		public RelayCommand CancelEditingCommand => new RelayCommand(CancelEditingExecute);

		#region Network_interface_addresses

		private async void FillNetworkAdaptersAddressesAsync()
		{
			// With no address or no port the fetch is skipped, and AdaptersIsAvailable is left
			// unchanged.
			if ((Address ==  null) || !Port.HasValue)
				return;
			List<NetworkAdapterInfo> networkAdapters;
			try
			{
				networkAdapters = await GetNetworkAdaptersAsync();
			}
			catch (Exception ex)
			{
				ex.Log(Localization.Strings.ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters);
				return;
			}
			var sortedAddressed = NetworkAdapterAddressProcessor.GetSortedAddresses(networkAdapters);
			FillNetworkAdaptersAddresses(sortedAddressed);
			UpdateAdapterAvailablility();
		}

		private void FillNetworkAdaptersAddresses(IReadOnlyCollection<string> networkAdapterAddresses)
		{
			// An empty or null result keeps the previous entries instead of clearing them.
			if ((networkAdapterAddresses == null) || (networkAdapterAddresses.Count == 0))
				return;
			NetworkAdapterAddresses.Clear();
			// The first entry is a header showing the localized caption; each following entry is
			// one address, in the order GetSortedAddresses returned.
			var header = GetNetworkAdapterItem(true);
			NetworkAdapterAddresses.Add(header);
			foreach (var address in networkAdapterAddresses)
			{
				var netAdapterItem = GetNetworkAdapterItem(false, address);
				NetworkAdapterAddresses.Add(netAdapterItem);
			}
		}

		private void EditExecute(object o)
		{
			IsEditMode = true;
		}

		private async void ApplyExecute(object o)
		{
			if (_server == null)
				return;
			// Works on the instance currently stored in the shared config, looked up by id; if no
			// server has that id, nothing happens and edit mode stays on.
			var editedServer = _commonConfig.Servers.FirstOrDefault(a => a.Id == _server.Id);
			if (editedServer == null)
				return;
			var currentServerUrl = editedServer.GetServerUrl();
			if (!Port.HasValue)//невозможный кейс, но для нуллабле объекта обязательно
				return;
			var currentFormServerUrl = SecServer.GetServerUrlFromIpAndPort(Address, Port.Value);
			// Unchanged input, e.g. the same address and port as stored, only leaves edit mode,
			// with no save or restart.
			if (currentFormServerUrl == currentServerUrl)
			{
				IsEditMode = false;
				return;
			}
			await SaveServerIpAndPortAndRestart();
			IsEditMode = false;
		}

		private void CancelEditingExecute(object o)
		{
			Address = _originalAddress;
			Port = _originalPort;
			IsEditMode = false;
		}

		private async Task SaveServerIpAndPortAndRestart()
		{
			// The helper receives SaveServerIpAndPort as the action, together with the server id
			// and the dialog, interaction and switching services it uses.
			await ServersOperationHelper.DoActionAndRestartConfiguratorAfterSuccessAsync(SaveServerIpAndPort, _server.Id, _userInteractiveService,
				_waitDialog, _configuratorServerInfo, _configuratorSwitch);
			IsEditMode = false;
		}

		private void SaveServerIpAndPort()
		{
			if (!Port.HasValue)
				return;
			// The same wait dialog is prepared here and then passed to the provider, which saves
			// the new address and port into the common config.
			_waitDialog.PrepareForLongOperations(4, string.Empty);
			_advancedConfigProvider.SaveServerIpAndPort(_server.Id, Address, Port.Value, _commonConfig, _waitDialog);
		}

		private NetworkAdapterItem GetNetworkAdapterItem(bool isHeader, string address = null)
		{
			if (isHeader)
				address = Localization.Strings.Configurator.ConfigStorage.IpAddressesAdapters;
			var selectAdapterCommand = new RelayCommand(SetSelectedServer);
			return new NetworkAdapterItem(address, isHeader, selectAdapterCommand);
		}

		private void SetSelectedServer(object o)
		{
			// Other argument types are ignored; a chosen item closes the address list, and its
			// address goes into Address, which triggers validation.
			if (!(o is NetworkAdapterItem networkAdapterItem))
				return;
			ShowAdapterAddresses = false;
			Address = networkAdapterItem.Address;
		}

		private void UpdateAdapterAvailablility()
		{
			// Three cases: editing with at least one item sets true, not editing sets false, and
			// editing with an empty list leaves the flag as it was.
			if (IsEditMode && (NetworkAdapterAddresses.Count > 0))
				AdaptersIsAvailable = true;
			else if (!IsEditMode)
				AdaptersIsAvailable = false;
		}

		#endregion

		#region Validation

		private void SubscribeValidators()
		{
			_portValidator.ValidationStatusChanged += OnPortValidationStatusChanged;
			_addressValidator.ValidationStatusChanged += OnAddressValidationStatusChanged;
		}

		private void OnAddressValidationStatusChanged(ValidationResult validationResult)
		{
			AddressValidation = validationResult;
		}

		private void OnPortValidationStatusChanged(ValidationResult validationResult)
		{
			PortValidation = validationResult;
		}

		private void UpdateHasAnyErrors()
		{
			// A null validation result counts as no error; e.g. an address with Error status and
			// no port result yet gives true.
			HasAnyErrors = (AddressValidation?.Status == ValidationStatus.Error) ||
				(PortValidation?.Status == ValidationStatus.Error);
		}

		#endregion

		#region GetNetworkAdaptersHelper

		private Task<List<NetworkAdapterInfo>> GetNetworkAdaptersAsync()
		{
			try
			{
				// The provider call runs on a long-running task so the UI thread is not blocked;
				// exceptions thrown inside it surface at the await in
				// FillNetworkAdaptersAddressesAsync.
				return Task.Factory
					.StartNew(() =>
					{
						return _serverHardwareInfoProvider.GetNetworkAdapters();
					}, TaskCreationOptions.LongRunning);
			}

			catch (Exception ex)
			{
				// Only exceptions raised while starting the task land here; they are logged, and a
				// completed task holding a null list is returned.
				ex.Log(Localization.Strings.ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters);
			}
			return Task.FromResult((List<NetworkAdapterInfo>)null);
		}

		#endregion
	}
}
