/*
 * View model for the monitoring service's e-mail notification settings, moving them between HTTP
 * calls and bindable properties. Load sends a GET with a fixed login and the password's SHA-1 hex
 * hash, deserializes the reply into _emailSettings and copies it into the properties. Save does
 * the reverse: it picks the sender address by authorization type, serializes every field into the
 * query string and calls SetEmailSettings. Authorize runs an OAuth dialog for Google or Yandex and
 * stores the address and refresh token it returns. The delete, clear, radio-button and save
 * handlers share one flag that lets a deliberately emptied sender pass Save's check.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.GUI.Oauth2;
using Gardalor.Util;
using GUISDK.Helpers;
using Newtonsoft.Json;

namespace Configurator.Monitoring
{
    internal class MonitoringEmailSettingsVm : BaseViewModel
    {
        /// <summary>
        /// Raised with a localized message when Save rejects an empty sender or the server answers
        /// with a failure status; with no subscriber the message is dropped.
        /// </summary>
        public Action<string> ErrorHappend ;

        /// <summary>
        /// Invoked only after SetEmailSettings returns a success status code.
        /// </summary>
        public Action ApplySettings;

        /// <summary>
        /// Sent as the login on both the GetEmailSettings and the SetEmailSettings requests.
        /// </summary>
        private const string MonitoringUserName = "root";

        /// <summary>
        /// Only the host and port of this value are used, because GetMonitoringUrl rebuilds the
        /// base address from them.
        /// </summary>
        private readonly string _monitoringUrl;

        /// <summary>
        /// Never sent as it is; GetPassHash turns it into the hash that goes in the query.
        /// </summary>
        private readonly string _monitoringPass;

        /// <summary>
        /// Holds the object returned by the last successful Load and is null before that;
        /// FillSettings and SetSmptServersInfo read it, so they must run only after Load has set
        /// it.
        /// </summary>
        private MonitoringEmailSettings _emailSettings = null;

        //Если данные почтового ящика ранее были заполнены , а потом были стерты - то отправка почты не произойдет  
        private bool _emailSenderInfoWasDeleted = false;

        #region(Properties)

        /// <summary>
        /// Decides which address Save checks and which address DeleteEmailSender empties; button
        /// visibility is recomputed only for Google and Yandex.
        /// </summary>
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

        public System.Collections.Generic.List<string> Languages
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

        /// <summary>
        /// Kept as text for binding; Save parses it with int.TryParse, so an empty or non-numeric
        /// value such as "abc" is sent as port 0.
        /// </summary>
        public string SmtpServerPort
        {
            get { return NotifyPropertyGet(() => SmtpServerPort); }
            set { NotifyPropertySet(() => SmtpServerPort, value); }
        }

        /// <summary>
        /// Written only while Google or Yandex is selected; with Other selected it keeps whatever
        /// value it last had.
        /// </summary>
        public bool DeleteYandexOrGoogleSenderEmailButtonVisible
        {
            get { return NotifyPropertyGet(() => DeleteYandexOrGoogleSenderEmailButtonVisible); }
            set { NotifyPropertySet(() => DeleteYandexOrGoogleSenderEmailButtonVisible, value);}
        }

        #endregion(Properties)

        #region(Commands)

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

        #endregion(Commands)

        /// <summary>
        /// Set by Authorize or by Load and always sent by Save; DeleteEmailSender empties the
        /// address but leaves this token as it is.
        /// </summary>
        private string GoogleRefreshToken { get; set; }

        private string YandexRefreshToken { get; set; }

        /// <summary>
        /// Passed to the OAuth dialog when Google is selected; _yandexSmtp plays the same role for
        /// Yandex.
        /// </summary>
        private string _googleSmtp = "smtp.gmail.com";

        private string _yandexSmtp = "smtp.yandex.ru";

        /// <summary>
        /// Binds each command to its handler; the data properties stay unset until Load succeeds.
        /// </summary>
        public MonitoringEmailSettingsVm(string monitoringUrl, string monitoringPass)
        {
            _monitoringUrl = monitoringUrl;
            _monitoringPass = monitoringPass;
            SaveCommand = new RelayCommand(Save);
            AuthorizeCommand = new RelayCommand(Authorize);
            DeleteEmailSenderCommand = new RelayCommand(DeleteEmailSender);
            RbSelectedCommand = new RelayCommand(RadioButtonSelected);
            ClearSmptServerInfoCommand = new RelayCommand(ClearSmptServerInfo);
            // Offered locale choices; Language itself takes its value from the server in
            // FillSettings.
            Languages = new System.Collections.Generic.List<string>() {"ru", "en"};
        }

        /// <summary>
        /// Returns true only when the reply body deserializes to a non-null object; the status code
        /// is not checked, and any exception is logged and gives false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Load()
        {
            try
            {
                var monitoringUrl = GetMonitoringUrl();

                var passHash = GetPassHash();
                using (var client = new HttpClient())
                using (var resp = await client.GetAsync($"{monitoringUrl}/api/GetEmailSettings?login={MonitoringUserName}&pass={passHash}").ConfigureAwait(false))
                {
                    var json = await resp.Content.ReadAsStringAsync();

                    var settings = JsonConvert.DeserializeObject<MonitoringEmailSettings>(json);
                    if (settings != null)
                    {
                        _emailSettings = settings;
                        FillSettings();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException("Ошибка при получении email настроек из мониторнга");
                return false;
            }
            return false;
        }

        /// <summary>
        /// For Other no host is chosen, so the dialog gets an empty string. Results are stored only
        /// when the dialog closes with OK, and every type except Google writes into the Yandex
        /// fields.
        /// </summary>
        private void Authorize(object o)
        {
            var smptServerAddress = string.Empty;
            switch (SmtpAuthorizationType)
            {
                case SmtpAuthorizationType.Google:
                    smptServerAddress = _googleSmtp;
                    break;
                case SmtpAuthorizationType.Yandex:
                    smptServerAddress = _yandexSmtp;
                    break;
            }
            var oauthForm = new OauthSettingsControl(smptServerAddress);
            oauthForm.ShowDialog();

            if (oauthForm.DialogResult != DialogResult.OK)
            {
                return;
            }

            if (SmtpAuthorizationType == SmtpAuthorizationType.Google)
            {
                GoogleAddress = oauthForm.InputEmail;
                GoogleRefreshToken = oauthForm.RefreshToken;
            }
            else
            {
                YandexAddress = oauthForm.InputEmail;
                YandexRefreshToken = oauthForm.RefreshToken;
            }
            SetDeleteSenderEmailButtonVisibility();
        }

        /// <summary>
        /// Errors are reported through ErrorHappend, or logged in the catch block; nothing is
        /// returned to the command caller.
        /// </summary>
        private async void Save(object o)
        {
            try
            {
                string fromAdress = string.Empty;
                switch (SmtpAuthorizationType)
                {
                    case SmtpAuthorizationType.Google:
                        fromAdress = GoogleAddress;
                        break;
                    case SmtpAuthorizationType.Yandex:
                        fromAdress = YandexAddress;
                        break;
                    case SmtpAuthorizationType.Other:
                        fromAdress = AdressFrom;
                        break;
                }

                // For example, with Google selected, an empty GoogleAddress and the flag false,
                // the error is raised and nothing is sent; after DeleteEmailSender sets the flag,
                // the same state is saved.
                if (string.IsNullOrEmpty(fromAdress) && !_emailSenderInfoWasDeleted)
                {
                    ErrorHappend?.Invoke(Localization.Strings.Configurator.Monitoring.ErrorNullServerFrom);
                    return;
                }
                var monitoringUrl = GetMonitoringUrl();
                var passHash = GetPassHash();
                // When parsing fails, port stays 0 and that value is saved.
                int.TryParse(SmtpServerPort, out var port);

                // The manual SMTP fields and both OAuth accounts are sent whatever the selected
                // type is, so every provider's data is stored together. The argument order must
                // match the MonitoringEmailSettings constructor.
                var settings = JsonConvert.SerializeObject(new MonitoringEmailSettings(AdressFrom, AdressesTo, SmtpServerAddress, port , SmtpServerPass, Language, ServerConnectionProblemsSelected, CamerasProblemsSelected , OthersProblemsSelected, SmtpAuthorizationType, YandexAddress, YandexRefreshToken, GoogleAddress, GoogleRefreshToken));

                // The JSON is escaped because it travels inside the URL; the login is a fixed word
                // and the hash is hex, so both go in unescaped.
                var queryString = $"jsonData={Uri.EscapeDataString(settings)}&login={MonitoringUserName}&pass={passHash}";

                using (var client = new HttpClient())
                {
                    var resp = await client.GetAsync($"{monitoringUrl}/api/SetEmailSettings?{queryString}");
                    if (!resp.IsSuccessStatusCode)
                    {
                        ErrorHappend?.Invoke(Localization.Strings.Configurator.Monitoring.ErrorSaveMonitoringEmail);
                        return;
                    }
                    ApplySettings?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ex.LogException("Ошибка при попытке сохранить email настройки в мониторинг");
            }
        }

        /// <summary>
        /// Keeps only the host and port of the given URL, using 8889 when no port is present, and
        /// has GetCloudUrl build the base address from them.
        /// </summary>
        private string GetMonitoringUrl()
        {
            var monitoringUrl = _monitoringUrl;
            var host = UrlHelper.GetHostFromUrl(monitoringUrl);
            var port = UrlHelper.GetPortFromUrl(monitoringUrl, 8889);
            return Gardalor.ServerAddressBuilder.GetCloudUrl(host, port);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-1 and writes each byte as two lowercase hex digits, so
        /// the 20-byte hash always becomes 40 characters.
        /// </summary>
        private string GetPassHash()
        {
            string passHash;
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                var monitoringPass = _monitoringPass;
                byte[] passHashBytes = Encoding.UTF8.GetBytes(monitoringPass);
                var hashbytes = sha1.ComputeHash(passHashBytes);
                passHash = string.Join("", hashbytes.Select(b => b.ToString("x2")).ToArray());
            }
            return passHash;
        }

        /// <summary>
        /// The type is set first and button visibility last, because visibility depends on both the
        /// type and the addresses filled in between.
        /// </summary>
        private void FillSettings()
        {
            SmtpAuthorizationType = _emailSettings.SmtpAuthorizationType;
            SetSmptServersInfo();
            AdressesTo = _emailSettings.AdressTo;
            GoogleRefreshToken = _emailSettings.GoogleRefreshToken;
            YandexRefreshToken = _emailSettings.YandexRefreshToken;
            ServerConnectionProblemsSelected = _emailSettings.SendServerType;
            CamerasProblemsSelected = _emailSettings.SendCameraType;
            OthersProblemsSelected = _emailSettings.SendOtherType;
            Language = _emailSettings.LanguageLocale;
            SetDeleteSenderEmailButtonVisibility();
        }

        /// <summary>
        /// Only the Google or Yandex address is emptied; with Other selected, only the flag
        /// changes. Refresh tokens are kept.
        /// </summary>
        private void DeleteEmailSender(object o)
        {
            switch (SmtpAuthorizationType)
            {
                case SmtpAuthorizationType.Google:
                    GoogleAddress = String.Empty;
                    break;
                case SmtpAuthorizationType.Yandex:
                    YandexAddress = String.Empty;
                    break;
            }

            _emailSenderInfoWasDeleted = true;
            SetDeleteSenderEmailButtonVisibility();
        }

        private void RadioButtonSelected(object o)
        {
            //Пользователь выбрал радиокнопку - а значит хочет переход на другую службу - значит сброса данных быть не должно 
            _emailSenderInfoWasDeleted = false;
            // Re-evaluates the button for the newly selected type.
            SetDeleteSenderEmailButtonVisibility();
        }

        /// <summary>
        /// Sets the flag so that Save accepts the now empty AdressFrom; button visibility is left
        /// unchanged.
        /// </summary>
        private void ClearSmptServerInfo(object o)
        {
            AdressFrom = String.Empty;
            SmtpServerAddress = String.Empty;
            SmtpServerPort = String.Empty;
            SmtpServerPass = String.Empty;
            _emailSenderInfoWasDeleted = true;
        }

        /// <summary>
        /// Reads the addresses as they are now, so it must run after any change to them or to the
        /// type.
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

        private void SetSmptServersInfo()
        {
            GoogleAddress = _emailSettings.GoogleAddress;
            YandexAddress = _emailSettings.YandexAddress;
            AdressFrom = _emailSettings.AdressFrom;
            SmtpServerAddress = _emailSettings.SmtpServerAdress;
            // Turns the numeric port into text for the SmtpServerPort field.
            SmtpServerPort = _emailSettings.SmtpServerPort.ToString();
            SmtpServerPass = _emailSettings.SmtpServerPass;
        }
    }
}
