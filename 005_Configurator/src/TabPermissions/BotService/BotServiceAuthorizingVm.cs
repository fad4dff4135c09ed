/*
 * Drives the bot service sign-in dialog. It validates the e-mail login and password, can change
 * the password with a confirmation code, and hands the resulting settings to the account watcher.
 * Changing the password takes two steps: the update-password command requests a code and sets
 * IsPasswordUpdating, and the authorize command then updates the password before signing in with
 * it. Every service call runs under the shared wait dialog, and each response goes through the
 * error handler, whose true result is treated as failure. A successful sign-in ends with the
 * watcher call, then Closing, then OnOk.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Mail;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;
using GUISDK.GuiEngine;
using GUISDK.Validators;
using Gardalor.Proxy;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using Configurator.TabPermissions.BotService.Watchers;
using Configurator.Utils.Validators;
using Strings = Localization.Strings.Configurator.BotService;
using Catalog = Localization.Strings.FaceRecognitionPlugin.Catalog;

namespace Configurator.TabPermissions.BotService
{
    [View(typeof(BotServiceAuthorizingView))]
    class BotServiceAuthorizingVm : ViewModelWithOkCancelOptions
    {
        private readonly IBotServiceClient _botServiceClient;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly BotServiceSettings _botServiceSettings;
        private readonly IEmailValidator _emailValidator;
        private readonly IPasswordValidator _passwordValidator;
        private readonly IWaitDialog _waitDialog;
        private readonly IBotAccountWatcher _authorizationWatcher;
        private readonly IErrorResponseHandler _errorResponseHandler;
        /// <summary>
        /// Invoked after OnOk when the user picks registration instead of signing in; the opening
        /// window subscribes to it.
        /// </summary>
        public Action RegistrationCalled;
        /// <summary>
        /// Raised only after a successful authorization, just before OnOk.
        /// </summary>
        public event EventHandler Closing;

        public BotServiceAuthorizingVm(IBotServiceClient botServiceClient, IUserInteractiveService userInteractiveService, BotServiceSettings botServiceSettings, IEmailValidator emailValidator,
            IPasswordValidator passwordValidator, IBotAccountWatcher authorizationWatcher, IWaitDialog waitDialog, IErrorResponseHandler errorResponseHandler) :
            base(Strings.AuthorizeWindowHeader)
        {
            _botServiceClient = botServiceClient;
            _userInteractiveService = userInteractiveService;
            _botServiceSettings = botServiceSettings;
            _emailValidator = emailValidator;
            _passwordValidator = passwordValidator;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;
            _authorizationWatcher = authorizationWatcher;
            UpdatePasswordCommand = new RelayCommand(InitUpdatePasswordAsync);
            AuthorizeCommand = new RelayCommand(Authorize);
            RegisterCommand = new RelayCommand(OpenRegisterWindow);
            IsPasswordsEquals = true;
            
            // Pre-fills the login from the stored company account; with no stored account Login
            // stays null.
            var credentials = botServiceSettings.CompanyAccount;
            if (credentials != null)
            {
                Login = credentials.UserName;
            }

            ConfirmationCodeVm = new ConfirmationCodeVm();
        }

        public ICommand UpdatePasswordCommand { get; }

        public ICommand AuthorizeCommand { get; }

        public ICommand RegisterCommand { get; }

        public string Login
        {
            get { return NotifyPropertyGet(() => Login); }
            set { NotifyPropertySet(() => Login, value); }
        }

        public string Password
        {
            get { return NotifyPropertyGet(() => Password); }
            set { NotifyPropertySet(() => Password, value); }
        }

        public string PasswordConfirmation
        {
            get { return NotifyPropertyGet(() => PasswordConfirmation); }
            set { NotifyPropertySet(() => PasswordConfirmation, value); }
        }

        public bool IsPasswordsEquals
        {
            get { return NotifyPropertyGet(() => IsPasswordsEquals); }
            set { NotifyPropertySet(() => IsPasswordsEquals, value); }
        }

        public ConfirmationCodeVm ConfirmationCodeVm
        {
            get => NotifyPropertyGet(() => ConfirmationCodeVm);
            set => NotifyPropertySet(() => ConfirmationCodeVm, value);
        }

        /// <summary>
        /// When true, Authorize changes the password before signing in; it is set only after a code
        /// request that reported no error.
        /// </summary>
        public bool IsPasswordUpdating
        {
            get => NotifyPropertyGet(() => IsPasswordUpdating);
            set => NotifyPropertySet(() => IsPasswordUpdating, value);
        }

        public ValidationResult ConfirmationCodeValidationResult
        {
            get => NotifyPropertyGet(() => ConfirmationCodeValidationResult);
            set => NotifyPropertySet(() => ConfirmationCodeValidationResult, value);
        }

        /// <summary>
        /// Requests a ChangePassword confirmation code for Login. This method has no finally block,
        /// so the invalid e-mail branch closes the wait dialog itself.
        /// </summary>
        private async void InitUpdatePasswordAsync(object obj)
        {
            _waitDialog.ShowAndRun(1, Catalog.Wait, true, "");
            if (!_emailValidator.IsValidEmail(Login))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Strings.IncorrectEmail);
                return;
            }
            var getConfirmationCodeResponse = await _botServiceClient.CreateConfirmationCodeAsync(Login, ConfirmationCodeType.ChangePassword);
            // Only the bad-request message is supplied. A false result means no error was
            // reported, so the view switches to the password-change fields.
            if (!_errorResponseHandler.HandleErrors(getConfirmationCodeResponse, null, null, null, null, null, null, null,
                Strings.ResponseError.CreateConfirmationLoginBadRequest, null, null))
            {
                IsPasswordUpdating = true;
            }
            // Runs whether or not the request succeeded, so the code validation state is refreshed
            // either way.
            ConfirmationCodeVm.UpdateValidationConfirmationCode();
            _waitDialog.Close();
        }

        /// <summary>
        /// The finally block closes the wait dialog on every exit, including the early returns
        /// after validation messages.
        /// </summary>
        private async void Authorize(object o)
        {
            try
            {
                _waitDialog.ShowAndRun(1, Catalog.Wait, true, "");
                if (!_emailValidator.IsValidEmail(Login))
                {
                    _userInteractiveService.ShowInfo(Strings.IncorrectCredentials);
                    return;
                }

                // Any result other than Valid shows the same empty-password message.
                var validatePassword = _passwordValidator.ValidatePassword(Password);
                if (validatePassword != PasswordValidationResult.Valid)
                {
                    _userInteractiveService.ShowInfo(Localization.Strings.Configurator.PermissionsEditor.PasswordEmptyError);
                    return;
                }

                // The password leaves here only as its MD5Helper.MD5Hash value, and the same
                // credentials are used both for the update and for the sign-in that follows.
                var credentials = new AccountCredential
                {
                    UserName = Login,
                    PasswordHash = MD5Helper.MD5Hash(Password)
                };
                if (!IsPasswordUpdating)
                {
                    // The sign-in-only path prepares the dialog with 3 and the change-then-sign-in
                    // path with 5; each later stage is announced through StartLongOperation.
                    _waitDialog.PrepareForLongOperations(3, string.Empty);
                    await AuthorizeAsync(credentials);
                    return;
                }

                _waitDialog.PrepareForLongOperations(5, string.Empty);
                // Sign-in runs only when the update returned true, so a rejected change never
                // signs in with the new hash.
                if (await UpdatePasswordAsync(credentials))
                {
                    await AuthorizeAsync(credentials);
                }
            }
            finally
            {
                _waitDialog.Close();
            }
        }

        /// <summary>
        /// Checks the credentials by requesting subscription parameters. An empty stored system
        /// token is replaced with a new Guid, which travels inside the new BotServiceSettings, so a
        /// first sign-in stores a fresh token. On an error the dialog is not confirmed.
        /// </summary>
        private async Task AuthorizeAsync(AccountCredential credentials)
        {
            _waitDialog.StartLongOperation(Strings.Authorization);
            var systemToken = _botServiceSettings.SystemToken;
            if (systemToken == Guid.Empty)
            {
                systemToken = Guid.NewGuid();
            }
            var getSubscriptonParametersResponse = await _botServiceClient.GetSubscriptionParameters(credentials, systemToken);
            if (_errorResponseHandler.HandleErrors(getSubscriptonParametersResponse, serverErrorMessage: Strings.ResponseError.IncorrectCredentials))
            {
                _waitDialog.Close();
                return;
            }
            var proxySettings = _botServiceSettings.ProxySettings;
            // Proxy settings are copied from the stored settings, so signing in keeps them.
            var botSettings = new BotServiceSettings(credentials, systemToken, proxySettings);
            // Awaited before Closing and OnOk, so the parent has stored the settings and refreshed
            // its data before the dialog reports OK.
            await _authorizationWatcher.AccountAuthorizedCallback(botSettings);
            RaiseClosingEvent();
            OnOk(null);
        }

        /// <summary>
        /// Returns true only when the service accepts the change. The two password fields must pass
        /// CheckPasswordsCorrectness, and the code must parse as an int: "12a4" is rejected
        /// locally, while "004512" is sent as 4512. Each false exit closes the wait dialog first.
        /// </summary>
        private async Task<bool> UpdatePasswordAsync(AccountCredential credentials)
        {
            if (!_passwordValidator.CheckPasswordsCorrectness(Password, PasswordConfirmation))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Localization.Strings.Configurator.PermissionsEditor.PasswordAreNotEquals);
                return false;
            }
            _waitDialog.StartLongOperation(Strings.ChangePassword);
            if (!int.TryParse(ConfirmationCodeVm.ConfirmationCode, out var code))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Strings.ResponseError.ValidateConfirmationCodeBadRequest);
                return false;
            }
            var updatePasswordResponse = await _botServiceClient.UpdatePassword(credentials, code);
            // A false handler result means no error, so true lets Authorize go on to sign in.
            if (!_errorResponseHandler.HandleErrors(updatePasswordResponse, null, null, null, null, null, null, Strings.ResponseError.ChangePasswordNotModified,
                Strings.ResponseError.ValidateConfirmationCodeBadRequest, Strings.ResponseError.ValidateConfirmationCodeConditionsFailed, null)) return true;
            _waitDialog.Close();
            return false;
        }

        /// <summary>
        /// OnOk runs before the callback, so this dialog's OK handling finishes before the
        /// subscriber opens registration.
        /// </summary>
        private void OpenRegisterWindow(object obj)
        {
            OnOk(obj);
            RegistrationCalled?.Invoke();
        }
        private void RaiseClosingEvent()
        {
            Closing?.Invoke(this, EventArgs.Empty);
        }
    }
}
