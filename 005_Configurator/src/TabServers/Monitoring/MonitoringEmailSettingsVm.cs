/*
 * View model for the dialog that reads and writes the monitoring service's email notification
 * settings over HTTP. Load fetches the settings from the GetEmailSettings endpoint and copies them
 * into bindable properties through FillSettings. On OK, TryProcessOkAsync runs Save, which builds
 * a MonitoringEmailSettings from those properties and the stored refresh tokens and sends it to
 * SetEmailSettings. Both requests carry the fixed login and a hex SHA-1 of the monitoring
 * password. The sender depends on SmtpAuthorizationType: Google and Yandex come from an OAuth
 * dialog that yields an address and a refresh token, while Other uses the manually entered SMTP
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.GUI.Oauth2;
using Gardalor.Util;
using Configurator.Common;
using Configurator.Monitoring;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.Monitoring
{
	[View(typeof(MonitoringEmailSettingsView))]
	internal class MonitoringEmailSettingsVm : ViewModelWithOkCancelOptions
	{
		/// <summary>
		/// Fixed login sent in the query string of both the load and the save request.
		/// </summary>
		private const string MonitoringUserName = "root";
		private const string GoogleSmtp = "smtp.gmail.com";
		private const string YandexSmtp = "smtp.yandex.ru";
		private readonly IUserInteractiveService _userInteractiveService;
		private readonly IWaitDialog _waitDialog;
		private MonitoringEmailSettings _emailSettings;
		/// <summary>
		/// Set by DeleteEmailSender and ClearSmptServerInfo and cleared by RadioButtonSelected;
		/// while set, Save accepts an empty sender address instead of refusing.
		/// </summary>
		private bool _emailSenderInfoWasDeleted;
		private readonly string _monitoringUrl;
		private readonly string _monitoringPass;
		/// <summary>
		/// Refresh tokens are not bindable; they come from Load or Authorize, and Save sends both
		/// of them whichever provider is selected.
		/// </summary>
		private string _googleRefreshToken;
		private string _yandexRefreshToken;

		/// <summary>
		/// Invoked by Save only after the service answers the save request with a success status.
		/// </summary>
		public Action ApplySettings;

		public MonitoringEmailSettingsVm(string header, string monitoringUrl, string monitoringPass, IUserInteractiveService userInteractiveService, IWaitDialog waitDialog) : base(header)
		{
			_monitoringUrl = monitoringUrl;
			_monitoringPass = monitoringPass;
			_userInteractiveService = userInteractiveService;
			_waitDialog = waitDialog;

			AuthorizeCommand = new RelayCommand(Authorize);
			DeleteEmailSenderCommand = new RelayCommand(DeleteEmailSender);
			RbSelectedCommand = new RelayCommand(RadioButtonSelected);
			ClearSmptServerInfoCommand = new RelayCommand(ClearSmptServerInfo);
			// The language list is fixed to these two locale codes; Language holds the one chosen
			// or loaded.
			Languages = new List<string> { "ru", "en" };
		}

		public SmtpAuthorizationType SmtpAuthorizationType
		{
			get { return NotifyPropertyGet(() => SmtpAuthorizationType); }
			set { NotifyPropertySet(() => SmtpAuthorizationType, value); }
		}

		public string SmtpServerAddress
		{
			get { return NotifyPropertyGet(() => SmtpServerAddress); }
			set { NotifyPropertySet(() => SmtpServerAddress, value); }
		}

		public List<string> Languages
		{
			get { return NotifyPropertyGet(() => Languages); }
			set { NotifyPropertySet(() => Languages, value); }
		}

		public string Language
		{
			get { return NotifyPropertyGet(() => Language); }
			set { NotifyPropertySet(() => Language, value); }
		}

		public bool ServerConnectionProblemsSelected
		{
			get { return NotifyPropertyGet(() => ServerConnectionProblemsSelected); }
			set { NotifyPropertySet(() => ServerConnectionProblemsSelected, value); }
		}

		public bool CamerasProblemsSelected
		{
			get { return NotifyPropertyGet(() => CamerasProblemsSelected); }
			set { NotifyPropertySet(() => CamerasProblemsSelected, value); }
		}

		public bool OthersProblemsSelected
		{
			get { return NotifyPropertyGet(() => OthersProblemsSelected); }
			set { NotifyPropertySet(() => OthersProblemsSelected, value); }
		}

		public string GoogleAddress
		{
			get { return NotifyPropertyGet(() => GoogleAddress); }
			set { NotifyPropertySet(() => GoogleAddress, value); }
		}

		public string YandexAddress
		{
			get { return NotifyPropertyGet(() => YandexAddress); }
			set { NotifyPropertySet(() => YandexAddress, value); }
		}

		public string AdressesTo
		{
			get { return NotifyPropertyGet(() => AdressesTo); }
			set { NotifyPropertySet(() => AdressesTo, value); }
		}

		public string AdressFrom
		{
			get { return NotifyPropertyGet(() => AdressFrom); }
			set { NotifyPropertySet(() => AdressFrom, value); }
		}

		public string SmtpServerPass
		{
			get { return NotifyPropertyGet(() => SmtpServerPass); }
			set { NotifyPropertySet(() => SmtpServerPass, value); }
		}

		public string SmtpServerPort
		{
			get { return NotifyPropertyGet(() => SmtpServerPort); }
			set { NotifyPropertySet(() => SmtpServerPort, value); }
		}

		public bool DeleteYandexOrGoogleSenderEmailButtonVisible
		{
			get { return NotifyPropertyGet(() => DeleteYandexOrGoogleSenderEmailButtonVisible); }
			set { NotifyPropertySet(() => DeleteYandexOrGoogleSenderEmailButtonVisible, value); }
		}

		public ICommand SaveCommand
		{
			get { return NotifyPropertyGet(() => SaveCommand); }
			set { NotifyPropertySet(() => SaveCommand, value); }
		}

		public ICommand AuthorizeCommand
		{
			get { return NotifyPropertyGet(() => AuthorizeCommand); }
			set { NotifyPropertySet(() => AuthorizeCommand, value); }
		}

		public ICommand DeleteEmailSenderCommand
		{
			get { return NotifyPropertyGet(() => DeleteEmailSenderCommand); }
			set { NotifyPropertySet(() => DeleteEmailSenderCommand, value); }
		}

		public ICommand RbSelectedCommand
		{
			get { return NotifyPropertyGet(() => RbSelectedCommand); }
			set { NotifyPropertySet(() => RbSelectedCommand, value); }
		}

		public ICommand ClearSmptServerInfoCommand
		{
			get { return NotifyPropertyGet(() => ClearSmptServerInfoCommand); }
			set { NotifyPropertySet(() => ClearSmptServerInfoCommand, value); }
		}

		/// <summary>
		/// Returns true only when the response body deserializes to a non-null settings object,
		/// which then becomes _emailSettings and fills the properties; a null result gives false,
		/// and any exception is logged and also gives false.
		/// </summary>
		public async Task<bool> Load()
		{
			try
			{
				var monitoringUrl = GetMonitoringUrl();
				var passHash = GetPassHash();

				using (var client = new HttpClient())
				using (var response = await client.GetAsync(string.Format("{0}/api/GetEmailSettings?login={1}&pass={2}", monitoringUrl, MonitoringUserName, passHash)).ConfigureAwait(false))
				{
					var answer = await response.Content.ReadAsStringAsync();

					var result = answer.Deserialize<MonitoringEmailSettings>();
					if (result != null)
					{
						_emailSettings = result;
						FillSettings();
						return true;
					}
				}
			}
			catch (Exception e)
			{
				e.WriteErrorToLog("Ошибка при получении email настроек из мониторнга");
				return false;
			}

			return false;
		}

		/// <summary>
		/// The wait dialog stays up while Save runs; Save catches its own exceptions, so Close is
		/// always reached.
		/// </summary>
		protected override async Task<bool> TryProcessOkAsync()
		{
			_waitDialog.Show(true);
			var isOk = await Save();
			_waitDialog.Close();
			return isOk;
		}

		/// <summary>
		/// Maps the selected provider to its SMTP host for the OAuth dialog; for any other type the
		/// host string stays empty.
		/// </summary>
		private void Authorize(object o)
		{
			var smtp = string.Empty;
			switch (SmtpAuthorizationType)
			{
				case SmtpAuthorizationType.Google:
					smtp = GoogleSmtp;
					break;
				case SmtpAuthorizationType.Yandex:
					smtp = YandexSmtp;
					break;
			}

			var emailSettingsControl = new OauthSettingsControl(smtp);
			emailSettingsControl.ShowDialog();

			// Cancelling the dialog leaves the current addresses and refresh tokens untouched.
			if (emailSettingsControl.DialogResult != System.Windows.Forms.DialogResult.OK)
				return;

			// Any type other than Google stores its result into the Yandex address and token.
			if (SmtpAuthorizationType == SmtpAuthorizationType.Google)
			{
				GoogleAddress = emailSettingsControl.InputEmail;
				_googleRefreshToken = emailSettingsControl.RefreshToken;
			}
			else
			{
				YandexAddress = emailSettingsControl.InputEmail;
				_yandexRefreshToken = emailSettingsControl.RefreshToken;
			}

			// The new address may be non-empty, so the delete button is shown again for the
			// current provider.
			SetDeleteSenderEmailButtonVisibility();
		}

		/// <summary>
		/// Returns false when the sender is missing, the service rejects the request or anything
		/// throws; true only after a successful response and the ApplySettings call.
		/// </summary>
		private async Task<bool> Save()
		{
			try
			{
				var email = string.Empty;
				switch (SmtpAuthorizationType)
				{
					case SmtpAuthorizationType.Google:
						email = GoogleAddress;
						break;
					case SmtpAuthorizationType.Yandex:
						email = YandexAddress;
						break;
					case SmtpAuthorizationType.Other:
						email = AdressFrom;
						break;
				}

				// An empty sender is rejected unless the user explicitly deleted or cleared it
				// since the last radio-button change.
				if (string.IsNullOrEmpty(email) && !_emailSenderInfoWasDeleted)
				{
					_userInteractiveService.ShowInfo(Strings.Configurator.Monitoring.ErrorNullServerFrom);
					return false;
				}

				var monitoringUrl = GetMonitoringUrl();
				var passHash = GetPassHash();

				// An empty or non-numeric port text leaves port at 0, since TryParse writes 0 on
				// failure.
				var port = 0;
				int.TryParse(SmtpServerPort, out port);
				// Every field is sent, including both providers' addresses and tokens, so the
				// inactive provider's data is kept on the service side.
				var settings = new MonitoringEmailSettings(AdressFrom, AdressesTo, SmtpServerAddress, port, SmtpServerPass, Language,
					ServerConnectionProblemsSelected, CamerasProblemsSelected, OthersProblemsSelected, SmtpAuthorizationType, YandexAddress,
					_yandexRefreshToken, GoogleAddress, _googleRefreshToken);

				var jsonSettings = settings.Serialize();
				// The JSON is escaped with Uri.EscapeDataString because it travels in the query
				// string of a GET request.
				var jsonData = string.Format("jsonData={0}&login={1}&pass={2}", Uri.EscapeDataString(jsonSettings), MonitoringUserName, passHash);

				using (var client = new HttpClient())
				{
					var response = await client.GetAsync(string.Format("{0}/api/SetEmailSettings?{1}", monitoringUrl, jsonData));
					// A non-success status shows an error and returns before ApplySettings is
					// invoked.
					if (!response.IsSuccessStatusCode)
					{
						_userInteractiveService.ShowInfo(Strings.Configurator.Monitoring.ErrorSaveMonitoringEmail);
						return false;
					}

					if (ApplySettings != null)
						ApplySettings();
				}
			}
			catch (Exception e)
			{
				e.WriteErrorToLog("Ошибка при попытке сохранить email настройки в мониторинг");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Takes host and port out of _monitoringUrl, passing 8889 to GetPortFromUrl, and rebuilds
		/// the service base URL used by both endpoints.
		/// </summary>
		private string GetMonitoringUrl()
		{
			var monitoringUrlHost = UrlHelper.GetHostFromUrl(_monitoringUrl);
			var monitoringUrlPort = UrlHelper.GetPortFromUrl(_monitoringUrl, 8889);
			return Gardalor.ServerAddressBuilder.GetCloudUrl(monitoringUrlHost, monitoringUrlPort);
		}

		/// <summary>
		/// Hashes the UTF-8 bytes with SHA-1 and writes each byte as two lowercase hex digits, so
		/// the 20-byte hash becomes a 40-character string; for example byte 0x0A becomes "0a".
		/// </summary>
		private string GetPassHash()
		{
			string passHash;
			using (var sha1Managed = new SHA1Managed())
			{
				var data = Encoding.UTF8.GetBytes(_monitoringPass);
				var hash = sha1Managed.ComputeHash(data);
				passHash = string.Join("", hash.Select(b => b.ToString("x2")).ToArray());
			}
			return passHash;
		}

		/// <summary>
		/// The authorization type is assigned first so that SetDeleteSenderEmailButtonVisibility,
		/// run last, reads the loaded type together with the loaded addresses.
		/// </summary>
		private void FillSettings()
		{
			SmtpAuthorizationType = _emailSettings.SmtpAuthorizationType;
			SetSmptServersInfo();
			AdressesTo = _emailSettings.AdressTo;
			_googleRefreshToken = _emailSettings.GoogleRefreshToken;
			_yandexRefreshToken = _emailSettings.YandexRefreshToken;
			ServerConnectionProblemsSelected = _emailSettings.SendServerType;
			CamerasProblemsSelected = _emailSettings.SendCameraType;
			OthersProblemsSelected = _emailSettings.SendOtherType;
			Language = _emailSettings.LanguageLocale;
			SetDeleteSenderEmailButtonVisibility();
		}

		/// <summary>
		/// Clears only the selected provider's address; its refresh token remains in the field and
		/// is still sent by Save.
		/// </summary>
		private void DeleteEmailSender(object o)
		{
			switch (SmtpAuthorizationType)
			{
				case SmtpAuthorizationType.Google:
					GoogleAddress = string.Empty;
					break;
				case SmtpAuthorizationType.Yandex:
					YandexAddress = string.Empty;
					break;
			}

			_emailSenderInfoWasDeleted = true; //ставим этот фалг что бы не излучать ошибку, если при сохранении выбран способ порта 25
			SetDeleteSenderEmailButtonVisibility();
		}

		/// <summary>
		/// Switching provider resets the deletion flag, so the newly selected sender must be
		/// present again for Save to pass.
		/// </summary>
		private void RadioButtonSelected(object o)
		{
			_emailSenderInfoWasDeleted = false;
			SetDeleteSenderEmailButtonVisibility();
		}

		/// <summary>
		/// Empties all manual SMTP fields and sets the deletion flag; the delete-button visibility
		/// is not touched, as it only concerns Google and Yandex.
		/// </summary>
		private void ClearSmptServerInfo(object o)
		{
			AdressFrom = string.Empty;
			SmtpServerAddress = string.Empty;
			SmtpServerPort = string.Empty;
			SmtpServerPass = string.Empty;
			_emailSenderInfoWasDeleted = true;
		}

		/// <summary>
		/// For the Other type the visibility keeps whatever value it had before.
		/// </summary>
		private void SetDeleteSenderEmailButtonVisibility()
		{
			switch (SmtpAuthorizationType)
			{
				case SmtpAuthorizationType.Google:
					DeleteYandexOrGoogleSenderEmailButtonVisible = !string.IsNullOrEmpty(GoogleAddress);
					break;
				case SmtpAuthorizationType.Yandex:
					DeleteYandexOrGoogleSenderEmailButtonVisible = !string.IsNullOrEmpty(YandexAddress);
					break;
			}
		}

		/// <summary>
		/// The numeric port is shown as text, so a stored 0 appears as "0".
		/// </summary>
		private void SetSmptServersInfo()
		{
			GoogleAddress = _emailSettings.GoogleAddress;
			YandexAddress = _emailSettings.YandexAddress;
			AdressFrom = _emailSettings.AdressFrom;
			SmtpServerAddress = _emailSettings.SmtpServerAdress;
			SmtpServerPort = _emailSettings.SmtpServerPort.ToString();
			SmtpServerPass = _emailSettings.SmtpServerPass;
		}
	}
}
