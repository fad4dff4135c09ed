/*
 * Backs the server-monitoring settings panel. It loads the monitoring section of CommonConfig into
 * bindable properties, writes each edit straight back to that section and raises
 * MonitoringInfoChanged after every write. The constructor must run its steps in order, because
 * the property setters already push values back and the address setter drives validation through
 * MonitoringAddressValidator. The per-server check list rebuilds the list of monitored server Ids
 * whenever a row fires RightIsActiveChanged. Both commands load email settings through
 * MonitoringEmailSettingsVm: one only reports whether the load succeeded, and the other opens its
 * settings window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Util;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.Servers;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabServers.Monitoring
{
	internal class MonitoringSettingsVm : BaseViewModel
	{
		private readonly IUserInteractiveService _userInteractiveService;

		/// <summary>
		/// Monitoring section read from CommonConfig in the constructor; the change handlers write
		/// edits into it.
		/// </summary>
		private readonly MonitoringInfo _monitoringInfo;

		private readonly IWindowPresenter _windowPresenter;

		private readonly IWaitDialog _waitDialog;

		/// <summary>
		/// Maps each localized interval label to milliseconds. It must hold exactly the strings of
		/// PushIntrevalsList, or the lookups in FillPushIntervalsAndSetSelected and
		/// OnPushIntervalChanged throw KeyNotFoundException. Two equal labels would make this
		/// initializer throw ArgumentException.
		/// </summary>
		private readonly Dictionary<string, int> _pushIntrevalsDictionary = new Dictionary<string, int> { 
		{
			Localization.Strings.Configurator.Monitoring.TwoSec,
			2000
		},
		{
			Localization.Strings.Configurator.Monitoring.FiveSec,
			5000
		},
		{
			Localization.Strings.Configurator.Monitoring.TenSec,
			10000
		},
		{
			Localization.Strings.Configurator.Monitoring.Sec30,
			30000
		},
		{
			Localization.Strings.Configurator.Monitoring.Sec45,
			45000
		}
	};

		/// <summary>
		/// Reports results through ValidationStatusChanged, which the constructor routes into
		/// MonitoringValidationResult.
		/// </summary>
		private readonly MonitoringAddressValidator _monitoringAddressValidator = new MonitoringAddressValidator();

		/// <summary>
		/// Display order of the interval choices; the first entry is the fallback when the stored
		/// interval matches none of them.
		/// </summary>
		public static List<string> PushIntrevalsList { get; } = new List<string> { Localization.Strings.Configurator.Monitoring.TwoSec, Localization.Strings.Configurator.Monitoring.FiveSec, Localization.Strings.Configurator.Monitoring.TenSec, Localization.Strings.Configurator.Monitoring.Sec30, Localization.Strings.Configurator.Monitoring.Sec45 };

		public CommonConfig CommonConfig { get; }

		public IChannelServerProvider ChannelServerProvider { get; }

		public ICommand ConfigureMonitoringEmail
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<ICommand>>)(() => ConfigureMonitoringEmail));
			}
			private set
			{
				NotifyPropertySet((Expression<Func<ICommand>>)(() => ConfigureMonitoringEmail), value);
			}
		}

		public ICommand TestConnection
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<ICommand>>)(() => TestConnection));
			}
			private set
			{
				NotifyPropertySet((Expression<Func<ICommand>>)(() => TestConnection), value);
			}
		}

		public bool MonitoringIsActive
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<bool>>)(() => MonitoringIsActive));
			}
			set
			{
				NotifyPropertySet((Expression<Func<bool>>)(() => MonitoringIsActive), value);
				// Writes through so the enable flag in the config follows the check box.
				CommonConfig.MonitoringInfo.MonitoringIsEnabled = value;
			}
		}

		public string SelectedPushIntervalItem
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<string>>)(() => SelectedPushIntervalItem));
			}
			set
			{
				NotifyPropertySet((Expression<Func<string>>)(() => SelectedPushIntervalItem), value);
				// Converts the label to milliseconds and stores it; a null label, or one missing
				// from _pushIntrevalsDictionary, makes this throw.
				OnPushIntervalChanged();
			}
		}

		public ObservableCollection<ServerItemVm> ServersToMonitoring
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<ObservableCollection<ServerItemVm>>>)(() => ServersToMonitoring));
			}
			private set
			{
				NotifyPropertySet((Expression<Func<ObservableCollection<ServerItemVm>>>)(() => ServersToMonitoring), value);
			}
		}

		public bool MonitoringAddressIsCorrect
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<bool>>)(() => MonitoringAddressIsCorrect));
			}
			set
			{
				// The validator is refreshed from the config before the flag is stored;
				// OnMonitoringAddressChanged writes the new URL first, so validation sees it.
				UpdateMonitoringValidator();
				NotifyPropertySet((Expression<Func<bool>>)(() => MonitoringAddressIsCorrect), value);
			}
		}

		public string Password
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<string>>)(() => Password));
			}
			set
			{
				NotifyPropertySet((Expression<Func<string>>)(() => Password), value);
				OnPasswordChanged();
			}
		}

		public string MonitoringAddress
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<string>>)(() => MonitoringAddress));
			}
			set
			{
				NotifyPropertySet((Expression<Func<string>>)(() => MonitoringAddress), value);
				// The typed text stays in this property; only the config receives the rebuilt TCP
				// URL.
				OnMonitoringAddressChanged();
			}
		}

		public ValidationResult MonitoringValidationResult
		{
			get
			{
				return NotifyPropertyGet((Expression<Func<ValidationResult>>)(() => MonitoringValidationResult));
			}
			set
			{
				NotifyPropertySet((Expression<Func<ValidationResult>>)(() => MonitoringValidationResult), value);
			}
		}

		public event Action MonitoringInfoChanged;

		internal MonitoringSettingsVm(CommonConfig commonConfig, IChannelServerProvider channelServerProvider, IUserInteractiveService userInteractiveService, IWindowPresenter windowPresenter, IWaitDialog waitDialog)
		{
			CommonConfig = commonConfig;
			ChannelServerProvider = channelServerProvider;
			ConfigureMonitoringEmail = new RelayCommand(ConfigureMonitoringEmailCallback);
			TestConnection = new RelayCommand(TestConnectionCallback);
			ServersToMonitoring = new ObservableCollection<ServerItemVm>();
			_windowPresenter = windowPresenter;
			_waitDialog = waitDialog;
			_userInteractiveService = userInteractiveService;
			_monitoringInfo = CommonConfig.MonitoringInfo;
			// Subscribed before MonitoringAddress is assigned below, so the first validation
			// result reaches MonitoringValidationResult.
			_monitoringAddressValidator.ValidationStatusChanged += MonitoringAddressValidatorOnValidationStatusChanged;
			// These setters also write the values back into _monitoringInfo, and the address
			// setter rewrites the stored URL right away.
			Password = _monitoringInfo.MonitoringPass;
			MonitoringAddress = _monitoringInfo.MonitoringUrl;
			List<SecServer> servers = CommonConfig.Servers.ToList();
			FillPushIntervalsAndSetSelected();
			foreach (SecServer server in servers)
			{
				// A row starts checked when its server Id is already in the monitored list.
				bool isChecked = _monitoringInfo.ServerForMonitoring.Any((Guid serverId) => serverId == server.Id);
				string header = $"{server.Name}";
				ServerItemVm serverItemVm = new ServerItemVm(isReadOnly: false, isEnabled: true, header, server)
				{
					IsChecked = isChecked
				};
				// Each toggle rebuilds the monitored Id list from all rows.
				serverItemVm.RightIsActiveChanged += CheckMonitoring;
				ServersToMonitoring.Add(serverItemVm);
			}
			// Assigning through the setter saves the same flag back to the config.
			MonitoringIsActive = CommonConfig.MonitoringInfo.MonitoringIsEnabled;
			// The header row is added only when there are two or more servers, at index 0, after
			// all server rows exist, since it is given the whole collection.
			if (ServersToMonitoring.Count > 1)
			{
				HeaderServerItemVm item = new HeaderServerItemVm(ServersToMonitoring);
				ServersToMonitoring.Insert(0, item);
			}
		}

		private void UpdateMonitoringValidator()
		{
			_monitoringAddressValidator.UpdateValidationObject(CommonConfig.MonitoringInfo);
		}

		/// <summary>
		/// Only reports whether MonitoringEmailSettingsVm.Load succeeds with the current address
		/// and password; the model is then dropped. The typed MonitoringAddress text is passed, not
		/// the rebuilt config URL.
		/// </summary>
		private async void TestConnectionCallback(object o)
		{
			_waitDialog.ShowAndRun(1, Localization.Strings.Configurator.Monitoring.VerifyConnection, canCancel: true, string.Empty);
			MonitoringEmailSettingsVm model = new MonitoringEmailSettingsVm(Localization.Strings.Configurator.Monitoring.EmailSettingsWindowHeader, MonitoringAddress, Password, _userInteractiveService, _waitDialog);
			bool loadResult = await model.Load();
			_waitDialog.Close();
			string message = loadResult ? Localization.Strings.Configurator.Monitoring.CheckConnectionSuccessMessage : Localization.Strings.Configurator.Monitoring.CheckConnectionFailureMessage;
			_userInteractiveService.ShowInfo(message);
		}

		private void FillPushIntervalsAndSetSelected()
		{
			int monitoringPushIntervalMs = _monitoringInfo.MonitoringPushIntervalMs;
			foreach (string pushIntreval in PushIntrevalsList)
			{
				// Compares milliseconds as strings, so a stored 10000 selects the TenSec label;
				// selecting also runs OnPushIntervalChanged, which stores the same value again.
				if (_pushIntrevalsDictionary[pushIntreval].ToString() == monitoringPushIntervalMs.ToString())
				{
					SelectedPushIntervalItem = pushIntreval;
				}
			}
			// When no label matched, for example a stored 3000, the first label is chosen and its
			// setter overwrites the stored interval with 2000.
			if (SelectedPushIntervalItem == null)
			{
				SelectedPushIntervalItem = PushIntrevalsList[0];
			}
		}

		private void CheckMonitoring()
		{
			// Only rows whose IsChecked is exactly true count; rows with no Server are skipped
			// below.
			List<ServerItemVm> checkedItems = ServersToMonitoring.Where((ServerItemVm serverItem) => serverItem.IsChecked == true).ToList();
			// Clearing first means unchecked servers drop out of the list instead of remaining in
			// it.
			_monitoringInfo.ServerForMonitoring.Clear();
			foreach (ServerItemVm item in checkedItems)
			{
				if (item.Server != null)
				{
					_monitoringInfo.ServerForMonitoring.Add(item.Server.Id);
				}
			}
			this.MonitoringInfoChanged?.Invoke();
		}

		private async void ConfigureMonitoringEmailCallback(object o)
		{
			// The wait dialog is closed on every path: a failed load, success before the window
			// opens, and any exception.
			_waitDialog.ShowAndRun(1, Localization.Strings.Configurator.Monitoring.VerifyConnection, canCancel: true, string.Empty);
			try
			{
				MonitoringEmailSettingsVm model = new MonitoringEmailSettingsVm(Localization.Strings.Configurator.Monitoring.EmailSettingsWindowHeader, MonitoringAddress, Password, _userInteractiveService, _waitDialog);
				if (!(await model.Load()))
				{
					_waitDialog.Close();
					_userInteractiveService.ShowInfo(Localization.Strings.Configurator.Monitoring.ErrorGetEmailSettings);
					return;
				}
				_waitDialog.Close();
				// Opens as a non-modal window with no bottom buttons, and its placement is not
				// saved.
				WindowPresenterOptions options = new WindowPresenterOptions(modal: false, WindowBottomButtons.None, saveWindowPlacement: false);
				_windowPresenter.ShowOkCancel(model, options);
			}
			catch (Exception ex)
			{
				_waitDialog.Close();
				ErrorLogger.LogException(ex, "Ошибка при открытии окна настроек email мониторинга");
			}
		}

		private void OnPushIntervalChanged()
		{
			// The millisecond value passes through ToString and int.Parse, leaving the number
			// unchanged.
			string s = _pushIntrevalsDictionary[SelectedPushIntervalItem].ToString();
			_monitoringInfo.MonitoringPushIntervalMs = int.Parse(s);
			this.MonitoringInfoChanged?.Invoke();
		}

		private void OnPasswordChanged()
		{
			_monitoringInfo.MonitoringPass = Password;
			this.MonitoringInfoChanged?.Invoke();
		}

		private void OnMonitoringAddressChanged()
		{
			try
			{
				// Host and port are taken from the typed text, with 8889 passed as the default
				// port, and rebuilt into a TCP URL.
				string host = UrlHelper.GetHostFromUrl(MonitoringAddress);
				int port = UrlHelper.GetPortFromUrl(MonitoringAddress, 8889);
				string monitoringUrl = GardalorUrlHelper.GetTcpUrl(host, port);
				_monitoringInfo.MonitoringUrl = monitoringUrl;
				CommonConfig.MonitoringInfo.MonitoringUrl = monitoringUrl;
				MonitoringAddressIsCorrect = true;
			}
			catch (Exception)
			{
				// Any parse failure clears the config URL and marks the address incorrect, which
				// also reruns validation.
				CommonConfig.MonitoringInfo.MonitoringUrl = string.Empty;
				MonitoringAddressIsCorrect = false;
			}
			// Raised on success and failure alike.
			this.MonitoringInfoChanged?.Invoke();
		}

		private void MonitoringAddressValidatorOnValidationStatusChanged(ValidationResult validationResult)
		{
			MonitoringValidationResult = validationResult;
		}
	}
}
