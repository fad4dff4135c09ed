/*
 * Backs the watchdog settings panel and copies its edits into the shared ServerSettings. The
 * constructor fills the fields from the settings, falling back to COM1 and 3 minutes, and
 * immediately fires an info request. The setters for the enable flag, port and timeout write
 * straight into ServerSettings, while the status, version and busy properties are only displayed.
 * The three async void command handlers catch their own exceptions, log them to the Watchdog
 * logger and report the outcome through the status properties.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.WatchdogSettings
{
	internal class WatchdogSettingsVm : BaseViewModel
	{
		private const int MinTimeoutInMinutes = 1;
		private const int DefaultTimeoutInMinutes = 3;
		private const string DefaultPortName = "COM1";

		private readonly IWatchdogSettingsModel _watchdogSettingsModel;
		private readonly IMessageBoxServiceProvider _messageBoxServiceProvider;
		private readonly IMcLogger _watchdogLogger = LoggerFactory.GetLogger("Watchdog");
		private readonly ServerSettings _serverSettings;

		/// <summary>
		/// Message shown for any timeout that is not a number or falls outside 1 to 255.
		/// </summary>
		private readonly string _timeoutRangeValidateErrorMessage =
			Strings.Configurator.ServerSettingsEditor.WatchdogSettings.From1To255;

		public ICommand SendResetRequestCommand { get; }
		public ICommand SendInfoRequestCommand { get; }
		public ICommand StartAutosearchCommand { get; }

		public ValidationResult TimeoutRangeValidationResult
		{
			get
			{
				return NotifyPropertyGet(() => TimeoutRangeValidationResult);
			}

			set
			{
				NotifyPropertySet(() => TimeoutRangeValidationResult, value);
			}
		}

		public WatchdogSettingsVm(
			ServerSettings serverSettings,
			IWatchdogSettingsModel watchdogSettingsModel,
			IMessageBoxServiceProvider messageBoxServiceProvider)
		{
			_serverSettings = serverSettings;
			_watchdogSettingsModel = watchdogSettingsModel;
			_messageBoxServiceProvider = messageBoxServiceProvider;

			// These values go through the property setters, so the settings object is written back
			// even when nothing changed. A stored interval of 0 or less becomes "3" and is saved
			// as 3.
			IsWatchdogEnabled = serverSettings.IsWatchdogEnabled;
			PortName = string.IsNullOrEmpty(serverSettings.WatchdogSerialPortName)
				? DefaultPortName
				: serverSettings.WatchdogSerialPortName;
			Timeout = serverSettings.WatchdogStartIntervalMin <= 0
				? DefaultTimeoutInMinutes.ToString()
				: serverSettings.WatchdogStartIntervalMin.ToString();

			SendResetRequestCommand = new RelayCommand(SendResetRequest);
			SendInfoRequestCommand = new RelayCommand(SendInfoRequest);
			StartAutosearchCommand = new RelayCommand(StartAutosearch);

			// Если в ServerSettings сохранилось неверное значение для COM-порта, то здесь мы запустим автопоиск
			if (string.IsNullOrEmpty(PortName))
			{
				StartAutosearch(null);
			}

			// The call is fire-and-forget, so the constructor returns before the watchdog answers.
			SendInfoRequest(null);
		}

		public bool IsWatchdogEnabled
		{
			get
			{
				return NotifyPropertyGet(() => IsWatchdogEnabled);
			}

			set
			{
				_serverSettings.IsWatchdogEnabled = value;
				NotifyPropertySet(() => IsWatchdogEnabled, value);
			}
		}

		public string PortName
		{
			get
			{
				return NotifyPropertyGet(() => PortName);
			}

			set
			{
				var portName = value;

				// A null or empty name reaches the settings as COM1, for example when an
				// autosearch returns an empty string.
				if (string.IsNullOrEmpty(value))
				{
					portName = DefaultPortName;
				}

				NotifyPropertySet(() => PortName, value);
				_serverSettings.WatchdogSerialPortName = portName;
			}
		}

		public string Timeout
		{
			get
			{
				return NotifyPropertyGet(() => Timeout);
			}

			set
			{
				byte timeoutMinutes;
				// byte.TryParse limits input to 0 to 255, and the minimum check removes 0. "5" is
				// saved as 5, while "0", "300" (overflow) or "abc" flag an error and save the
				// default 3.
				var isTimeoutCorrect = byte.TryParse(value, out timeoutMinutes) && (timeoutMinutes >= MinTimeoutInMinutes);

				TimeoutRangeValidationResult = isTimeoutCorrect
					? ValidationResult.Empty
					: new ValidationResult(ValidationStatus.Error, _timeoutRangeValidateErrorMessage);

				// The raw text is stored even when it is invalid; only ServerSettings receives the
				// corrected number.
				NotifyPropertySet(() => Timeout, value);

				if (isTimeoutCorrect)
				{
					_serverSettings.WatchdogStartIntervalMin = timeoutMinutes;
				}
				else
				{
					_serverSettings.WatchdogStartIntervalMin = DefaultTimeoutInMinutes;
				}
			}
		}

		public bool WatchdogStatus
		{
			get
			{
				return NotifyPropertyGet(() => WatchdogStatus);
			}

			set
			{
				NotifyPropertySet(() => WatchdogStatus, value);
			}
		}

		public string WatchdogStatusString
		{
			get
			{
				return NotifyPropertyGet(() => WatchdogStatusString);
			}

			set
			{
				NotifyPropertySet(() => WatchdogStatusString, value);
			}
		}

		public string WatchdogVersionString
		{
			get
			{
				return NotifyPropertyGet(() => WatchdogVersionString);
			}

			set
			{
				NotifyPropertySet(() => WatchdogVersionString, value);
			}
		}

		public bool IsRequestRunning
		{
			get
			{
				return NotifyPropertyGet(() => IsRequestRunning);
			}

			set
			{
				NotifyPropertySet(() => IsRequestRunning, value);
			}
		}

		/// <summary>
		/// Raised after a reset attempt whether it succeeded or failed, but not when the user
		/// declines the confirmation.
		/// </summary>
		public event Action ResetActionIsDone;

		private async void SendResetRequest(object obj)
		{
			try
			{
				if (!_messageBoxServiceProvider.AskInfo(Strings.Configurator.ServerSettingsEditor.WatchdogSettings.RestartQuestion))
				{
					return;
				}

				// Any reset error, including one thrown by the confirmation dialog, ends in the
				// catch below and marks the status as an error.
				await _watchdogSettingsModel.SendResetRequestAsync(PortName);
			}
			catch (Exception ex)
			{
				_watchdogLogger.LogException(ex, "Error occured while trying to connect to Watchdog");
				WatchdogStatusString = Strings.Configurator.ServerSettingsEditor.WatchdogSettings.Error;
				WatchdogStatus = false;
			}

			ResetActionIsDone?.Invoke();
		}

		private async void SendInfoRequest(object obj)
		{
			try
			{
				// Clearing first keeps an old version string from standing next to a new outcome,
				// and after a failure the version stays empty.
				ClearWatchdogStatusStrings();
				var watchdogInfo = await _watchdogSettingsModel.SendInfoRequestAsync(PortName);
				WatchdogVersionString = $"{watchdogInfo.FirmwareVersion}";
				WatchdogStatusString = Strings.Configurator.ServerSettingsEditor.WatchdogSettings.OK;
				WatchdogStatus = true;
			}
			catch (Exception ex)
			{
				_watchdogLogger.LogException(ex, "Error occured while trying to connect to Watchdog");
				WatchdogStatusString = Strings.Configurator.ServerSettingsEditor.WatchdogSettings.NotConnected;
				WatchdogStatus = false;
			}
		}

		private async void StartAutosearch(object obj)
		{
			try
			{
				// The busy flag is cleared in finally, so it drops back even when autosearch
				// throws.
				IsRequestRunning = true;
				var comPortName = await _watchdogSettingsModel.SendAutosearchRequestAsync();
				// Setting the port writes it to ServerSettings, and the follow-up info request
				// checks the device on that new port.
				PortName = comPortName;

				SendInfoRequest(null);
			}
			catch (Exception ex)
			{
				// A failed search leaves the port and the status unchanged, and only the log
				// records it.
				_watchdogLogger.LogException(ex, "Error occured while searched Watchdog");
			}
			finally
			{
				IsRequestRunning = false;
			}
		}

		private void ClearWatchdogStatusStrings()
		{
			WatchdogStatusString = string.Empty;
			WatchdogVersionString = string.Empty;
		}
	}
}
