/*
 * Keeps the bot service account state for the permissions tab. That state covers whether an
 * account is signed in, its licence details shown as name/value rows, and the commands to sign in,
 * log out and add bot users. It acts as the IBotAccountWatcher for the sign-in and registration
 * dialogs it opens, so their successful sign-ins end in AccountAuthorizedCallback. That callback
 * stores the new settings in the shared CommonConfig, refreshes the subscription parameters from
 * them, and then asks BotUserListWatcher to reload the users. BotUserListWatcher must be assigned
 * before a sign-in or logout completes, because both call it directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Mail;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;
using Gardalor.Proxy;
using Configurator.Common;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Strings = Localization.Strings.Configurator.BotService;
using Catalog = Localization.Strings.FaceRecognitionPlugin.Catalog;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using Configurator.TabPermissions.BotService.Watchers;
using Configurator.Utils.Validators;

namespace Configurator.TabPermissions.BotService
{
    class BotServiceMonitoringVm : BaseViewModel, IBotAccountWatcher
    {
        private readonly IBotServiceClient _botServiceClient;
        private readonly CommonConfig _config;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IBotUsersEmailsValidator _botUsersEmailsValidator;
        private readonly IPasswordValidator _passwordValidator;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IWaitDialog _waitDialog;
        private readonly IEmailValidator _emailValidator;
        private readonly IErrorResponseHandler _errorResponseHandler;
        public BotServiceMonitoringVm(IBotServiceClient botServiceClient, IUserInteractiveService userInteractiveService, CommonConfig config,
            IEmailValidator emailValidator, IBotUsersEmailsValidator botUsersEmailsValidator, IPasswordValidator passwordValidator, 
            IBotUsersStorage botUsersStorage, IWindowPresenter windowPresenter, IWaitDialog waitDialog, IErrorResponseHandler errorResponseHandler)
        {
            _botServiceClient = botServiceClient;
            _userInteractiveService = userInteractiveService;
            _config = config;
            _emailValidator = emailValidator;
            _botUsersEmailsValidator = botUsersEmailsValidator;
            _passwordValidator = passwordValidator;
            _botUsersStorage = botUsersStorage;
            _windowPresenter = windowPresenter;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;
            BotServiceInfoViewModels = new ObservableCollection<BotServiceInfoVm>();
            LogoutCommand = new RelayCommand(Logout);
            AuthorizeCommand = new RelayCommand(OpenAuthorizeWindow);
            IsAuthorized = false;
        }

        public ICommand LogoutCommand { get; }
        public ICommand AuthorizeCommand { get; }
        public ObservableCollection<BotServiceInfoVm> BotServiceInfoViewModels { get; set; }
        
        public bool IsGroup
        {
            get { return NotifyPropertyGet(() => IsGroup); }
            set { NotifyPropertySet(() => IsGroup, value); }
        }

        /// <summary>
        /// The equality check skips notification for an unchanged value, so repeated successful
        /// refreshes that set true notify only once.
        /// </summary>
        public bool IsAuthorized
        {
            get => NotifyPropertyGet(() => IsAuthorized);
            set
            {
                if (IsAuthorized == value) return;
                NotifyPropertySet(() => IsAuthorized, value);
            }
        }

        /// <summary>
        /// Every assignment rebuilds BotServiceInfoViewModels from the new value; the only
        /// assignment here uses the Data of an Ok response.
        /// </summary>
        public BotServiceLicenceParameters LicenceParameters
        {
            get => NotifyPropertyGet(() => LicenceParameters);
            set
            {
                NotifyPropertySet(() => LicenceParameters, value);
                FillBotServiceInfoViewModels();
            }

        }

        public IBotUserListWatcher BotUserListWatcher { get; set; }

        /// <summary>
        /// Shows the add-user dialog with a copy of the configured user groups. It returns a
        /// snapshot of that dialog's BotUsersList, taken once ShowOkCancel returns.
        /// </summary>
        public List<BotUserItem> CreateBotUsers()
        {
            var userGroups = _config.UserGroups.ToList();
            var userAddingVm = new AddBotUserAccountVm(_userInteractiveService, _botServiceClient, _config.BotServiceSettings, userGroups, _botUsersEmailsValidator, _botUsersStorage,
                Strings.UserAdding, _waitDialog, _errorResponseHandler, null);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, false);
            _windowPresenter.ShowOkCancel(userAddingVm, options);
            return userAddingVm.BotUsersList.ToList();
        }

        /// <summary>
        /// Logs out with the stored account and token, and an error response leaves all local state
        /// as it was. Only on success is integration marked disabled in the config, the panel set
        /// to unauthorized and the user list watcher told. The finally block closes the wait dialog
        /// on both paths.
        /// </summary>
        public async void Logout(object obj)
        {
            try
            {
                _waitDialog.ShowAndRun(1, Catalog.Wait, true, "");
                var storedSettings = _config.BotServiceSettings;
                var logoutResponse = await _botServiceClient.Logout(storedSettings.CompanyAccount, storedSettings.SystemToken);
                if (_errorResponseHandler.HandleErrors(logoutResponse)) return;
                _config.BotServiceSettings.IsBotServiceIntegrationDisabled = true;
                IsAuthorized = false;
                BotUserListWatcher.AccountUnauthorizedCallback();
            }
            finally
            {
                _waitDialog.Close();
            }
        }

        /// <summary>
        /// Passes itself as the account watcher, so a successful sign-in in that dialog calls back
        /// into AccountAuthorizedCallback here. OpenRegisterWindow is hooked to the dialog's
        /// registration request.
        /// </summary>
        private void OpenAuthorizeWindow(object obj)
        {
            var authorizeWindowVm = new BotServiceAuthorizingVm(_botServiceClient, _userInteractiveService, _config.BotServiceSettings, _emailValidator, _passwordValidator,
                this, _waitDialog, _errorResponseHandler);
            authorizeWindowVm.RegistrationCalled += OpenRegisterWindow;
            var options = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, false);
            _windowPresenter.ShowOkCancel(authorizeWindowVm, options);
        }
        /// <summary>
        /// Opens registration with this instance as its watcher.
        /// </summary>
        private void OpenRegisterWindow()
        {
            var accountWindowVm = new BotServiceRegistringVm(_botServiceClient, _userInteractiveService, _emailValidator, _passwordValidator, this, _waitDialog, _errorResponseHandler);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, false);
            _windowPresenter.ShowOkCancel(accountWindowVm, options);
        }

        /// <summary>
        /// Signs in right after registration, using the dialog the caller already has open. As in
        /// the sign-in dialog, an empty stored system token is replaced with a new Guid that is
        /// then stored with the settings. A failed sign-in leaves IsAuthorized false and stores
        /// nothing.
        /// </summary>
        public async Task AccountRegistredCallback(AccountCredential credentials, IWaitDialog openedDialog)
        {
            var systemToken = _config.BotServiceSettings.SystemToken;
            if (systemToken == Guid.Empty)
            {
                systemToken = Guid.NewGuid();
            }
            var _isAuthorizingCompleted = await AuthorizeAsync(credentials, systemToken, openedDialog);
            if (!_isAuthorizingCompleted)
            {
                IsAuthorized = false;
                return;
            }
            var proxySettings = _config.BotServiceSettings.ProxySettings;
            var botSettings = new BotServiceSettings(credentials, systemToken, proxySettings);
            await AccountAuthorizedCallback(botSettings);
        }

        public async Task AccountAuthorizedCallback(BotServiceSettings botSettings)
        {
            // Must come first, because RefreshSubscriptionParametersAsync reads the account and
            // token from _config rather than from botSettings.
            _config.BotServiceSettings = botSettings;
            var refreshSubscriptionParametersResponse = await RefreshSubscriptionParametersAsync();
            // A forbidden response gets the licence-specific message, and any handled error stops
            // before the user list is reloaded.
            if (_errorResponseHandler.HandleErrors(refreshSubscriptionParametersResponse, dataForbiddenMessage: Strings.ResponseError.LicenceParametersForbidden)) return;
            var refreshUserListResponse = await BotUserListWatcher.AccountAuthorizedCallback();
            _errorResponseHandler.HandleErrors(refreshUserListResponse);
        }

        /// <summary>
        /// Fetches licence parameters for the stored account, passing its UserName as the login to
        /// query. A non-Ok response is returned unchanged and leaves LicenceParameters and
        /// IsAuthorized as they were. An Ok response updates both, which also rebuilds the info
        /// rows.
        /// </summary>
        public async Task<BotServiceResponse> RefreshSubscriptionParametersAsync()
        {
            _waitDialog.StartLongOperation(Strings.UpdateSubscriptionParamsAndUserList);
            var credentials = _config.BotServiceSettings.CompanyAccount;
            var systemToken = _config.BotServiceSettings.SystemToken;
            var subscriptionParametersResponse = await _botServiceClient.GetSubscriptionParameters(credentials, credentials.UserName, systemToken);
            if (subscriptionParametersResponse.GetResultStatus() != ResultStatus.Ok)
            {
                return subscriptionParametersResponse;
            }
            LicenceParameters = subscriptionParametersResponse.Data;
            IsAuthorized = true;
            return subscriptionParametersResponse;
        }

        /// <summary>
        /// Rebuilds four rows in a fixed order: account login, current users, maximum users and
        /// expiry. With CurrentUsersCount 3 and MaxUserCount 10, the rows read "3" and "10".
        /// ToLongDateString formats the expiry by the current culture. LicenceParameters must be
        /// non-null here.
        /// </summary>
        private void FillBotServiceInfoViewModels()
        {
            BotServiceInfoViewModels.Clear();
            var accountViewModel = new BotServiceInfoVm
            {
                Name = Strings.Account,
                Info = LicenceParameters.Login
            };
            BotServiceInfoViewModels.Add(accountViewModel);
            var usersCountViewModel = new BotServiceInfoVm
            {
                Name = Strings.RegistredUsersCount,
                Info = LicenceParameters.CurrentUsersCount.ToString()
            };
            BotServiceInfoViewModels.Add(usersCountViewModel);
            var maxUsersCountViewModel = new BotServiceInfoVm
            {
                Name = Strings.MaxUsersCount,
                Info = LicenceParameters.MaxUserCount.ToString()
            };
            BotServiceInfoViewModels.Add(maxUsersCountViewModel);
            var expirationDateViewModel = new BotServiceInfoVm
            {
                Name = Strings.LicenceExpirationDate,
                Info = LicenceParameters.ExpirationDateTimeUtc.ToLongDateString()
            };
            BotServiceInfoViewModels.Add(expirationDateViewModel);
        }

        /// <summary>
        /// Checks the credentials only. It closes the given dialog on success and leaves it open
        /// after a handled error.
        /// </summary>
        private async Task<bool> AuthorizeAsync(AccountCredential credentials, Guid systemToken, IWaitDialog waitDialog)
        {
            waitDialog.StartLongOperation(Strings.Authorization);
            var getSubscriptonParametersResponse = await _botServiceClient.GetSubscriptionParameters(credentials, systemToken);
            if (_errorResponseHandler.HandleErrors(getSubscriptonParametersResponse)) return false;
            waitDialog.Close();
            return true;
        }
    }
}
