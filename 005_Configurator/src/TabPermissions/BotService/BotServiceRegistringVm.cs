/*
 * Drives a two-stage account-registration dialog for the bot service. In the first stage the email
 * and password are checked locally. They are then sent to the service as a credential with an
 * MD5-hashed password, and a registration code is requested for the same login; only if both calls
 * succeed does the dialog switch to verification and start a five-minute period. In the second
 * stage the typed code is parsed and checked with the service. On success the stored credential
 * goes to the account watcher and the dialog closes through its OK path. Every server response
 * goes through the error handler, which returns true when it found and reported a fault.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Mail;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegrationDTO;
using Configurator.Common;
using GUISDK.GuiEngine;
using GUISDK.Validators;
using static Localization.Strings.FaceRecognitionPlugin;
using ResponseError = Localization.Strings.Configurator.BotService.ResponseError;
using IBotAccountWatcher = Configurator.TabPermissions.BotService.Watchers.IBotAccountWatcher;
using IPasswordValidator = Configurator.Utils.Validators.IPasswordValidator;
using PasswordValidationResult = Configurator.SettingsValidator.PasswordValidationResult;
using IErrorResponseHandler =  Configurator.TabPermissions.BotService.ResponseHandlers.IErrorResponseHandler;
using MD5Helper = Gardalor.MD5Helper;

namespace Configurator.TabPermissions.BotService
{
    [View(typeof(BotServiceRegistringView))]
    internal class BotServiceRegistringVm : ViewModelWithOkCancelOptions
    {
        /// <summary>
        /// The stage selects which branch RegisterAsync runs when the single register command
        /// fires.
        /// </summary>
        public enum CurrentStageEnum
        {
            EmailAndPassword = 1,
            Verification = 2,
        }

        public ICommand UpdateTimerCommand { get; }
        public ICommand RegisterAccountCommand { get; }

        public string Login
        {
            get => NotifyPropertyGet(() => Login);
            set => NotifyPropertySet(() => Login, value);
        }

        /// <summary>
        /// Set by the timer handler once a second to the time left in the code period, formatted as
        /// minutes and seconds.
        /// </summary>
        public string Douwn
        {
            get => NotifyPropertyGet(() => Douwn);
            set => NotifyPropertySet(() => Douwn, value);
        }

        public ConfirmationCodeVm ConfirmationCodeVm
        {
            get => NotifyPropertyGet(() => ConfirmationCodeVm);
            set => NotifyPropertySet(() => ConfirmationCodeVm, value);
        }

        public ValidationResult ConfirmationCodeValidationResult
        {
            get => NotifyPropertyGet(() => ConfirmationCodeValidationResult);
            set => NotifyPropertySet(() => ConfirmationCodeValidationResult, value);
        }

        /// <summary>
        /// True from UpdateTimer until the timer handler finds no time left.
        /// </summary>
        public bool IsConfirmCodeActive
        {
            get => NotifyPropertyGet(() => IsConfirmCodeActive);
            set => NotifyPropertySet(() => IsConfirmCodeActive, value);
        }

        public string Password
        {
            get => NotifyPropertyGet(() => Password);
            set => NotifyPropertySet(() => Password, value);
        }

        public string PasswordConfirm
        {
            get => NotifyPropertyGet(() => PasswordConfirm);
            set => NotifyPropertySet(() => PasswordConfirm, value);
        }

        public CurrentStageEnum CurrentStage
        {
            get => NotifyPropertyGet(() => CurrentStage);
            set => NotifyPropertySet(() => CurrentStage, value);
        }

        /// <summary>
        /// Fires every 1000 ms; started by UpdateTimer and stopped by its own handler once the
        /// period has run out.
        /// </summary>
        private readonly Timer _confirmCodeActiveTimer;
        /// <summary>
        /// The time left is end minus begin; begin moves forward one second per tick until it
        /// reaches end.
        /// </summary>
        private DateTime _endDateTime, _beginDateTime;
        private readonly IBotServiceClient _botServiceClient;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IEmailValidator _emailValidator;
        private readonly IPasswordValidator _passwordValidator;
        private readonly IWaitDialog _waitDialog;
        /// <summary>
        /// Set by TryRegisterAccountAsync before the register call and later handed to the watcher
        /// after verification, so verification relies on the first stage having run in this same
        /// dialog.
        /// </summary>
        private AccountCredential _credentials;
        private readonly IBotAccountWatcher _registrationWatcher;
        private readonly IErrorResponseHandler _errorResponseHandler;

        public BotServiceRegistringVm(IBotServiceClient botServiceClient,
            IUserInteractiveService userInteractiveService, IEmailValidator emailValidator, IPasswordValidator passwordValidator,
            IBotAccountWatcher registrationWatcher, IWaitDialog waitDialog, IErrorResponseHandler errorResponseHandler)
            : base(Localization.Strings.Configurator.BotService.RegisterWindowHeader)
        {
            _botServiceClient = botServiceClient;
            _userInteractiveService = userInteractiveService;
            _emailValidator = emailValidator;
            _passwordValidator = passwordValidator;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;

            RegisterAccountCommand = new RelayCommand(RegisterAsync);
            UpdateTimerCommand = new RelayCommand(RequestConfirmationCodeAsync);

            CurrentStage = CurrentStageEnum.EmailAndPassword;
            _confirmCodeActiveTimer = new Timer(1000);
            _confirmCodeActiveTimer.Elapsed += ConfirmCodeActiveTimerElapse;

            _registrationWatcher = registrationWatcher;

            ConfirmationCodeVm = new ConfirmationCodeVm();
        }

        /// <summary>
        /// Each tick shows end minus begin, then advances begin by one second. Traced from
        /// UpdateTimer, the direct call shows 05:00 and the ticks show 04:59 down to 00:01. After
        /// 300 advances begin equals end, so the timer stops and IsConfirmCodeActive becomes false.
        /// The span is printed by turning its ticks into a DateTime, so the mm:ss format covers
        /// spans under one hour, which the five-minute period stays within.
        /// </summary>
        private void ConfirmCodeActiveTimerElapse(object sender, ElapsedEventArgs e)
        {
            if (_endDateTime > _beginDateTime)
            {
                var time = (_endDateTime - _beginDateTime).Ticks;
                Douwn = new DateTime(time).ToString("mm:ss");
                _beginDateTime = _beginDateTime.AddSeconds(1);
                return;
            }

            _confirmCodeActiveTimer.Stop();
            IsConfirmCodeActive = false;
        }

        /// <summary>
        /// Bound to UpdateTimerCommand: requests a new registration code for the current Login and
        /// restarts the five-minute period only if the service accepted it; a failure leaves the
        /// timer state unchanged.
        /// </summary>
        private async void RequestConfirmationCodeAsync(object obj)
        {
            _waitDialog.Show();
            _waitDialog.PrepareForLongOperations(1, string.Empty);

            var result = await CreateConfirmationCodeAsync();
            if (result)
            {
                UpdateTimer();
            }

            _waitDialog.Close();
        }

        /// <summary>
        /// Resets the period to exactly five minutes ending now, then calls the handler directly so
        /// 05:00 is shown without waiting for the first tick.
        /// </summary>
        private void UpdateTimer()
        {
            IsConfirmCodeActive = true;
            _endDateTime = DateTime.Now;
            _beginDateTime = _endDateTime.AddMinutes(-5);
            _confirmCodeActiveTimer.Start();
            ConfirmCodeActiveTimerElapse(null, null);
        }

        /// <summary>
        /// Bound to RegisterAccountCommand, so one button submits the credentials in the first
        /// stage and the code in the second; any other stage value does nothing.
        /// </summary>
        private async void RegisterAsync(object o)
        {
            switch (CurrentStage)
            {
                case CurrentStageEnum.EmailAndPassword:
                    _waitDialog.ShowAndRun(1, Catalog.Wait);
                    await RegisterAccountAsync();
                    _waitDialog.Close();
                    break;
                case CurrentStageEnum.Verification:
                    _waitDialog.ShowAndRun(1, Catalog.Wait);
                    await ValidateConfirmationCodeAsync();
                    _waitDialog.Close();
                    break;
            }
        }

        /// <summary>
        /// Two long-operation steps are prepared because TryRegisterAccountAsync and
        /// CreateConfirmationCodeAsync each start one. The stage changes only after both succeed;
        /// on any failure the user stays in the first stage and can submit again.
        /// </summary>
        private async Task RegisterAccountAsync()
        {
            _waitDialog.Show();
            _waitDialog.PrepareForLongOperations(2, string.Empty);

            var registrationResult = await TryRegisterAccountAsync();
            if (!registrationResult)
            {
                _waitDialog.Close();
                return;
            }

            var createConfirmationCodeResult = await CreateConfirmationCodeAsync();
            if (!createConfirmationCodeResult)
            {
                _waitDialog.Close();
                return;
            }

            _waitDialog.Close();
            UpdateTimer();
            ConfirmationCodeVm.UpdateValidationConfirmationCode();
            CurrentStage = CurrentStageEnum.Verification;
        }

        private async Task ValidateConfirmationCodeAsync()
        {
            _waitDialog.Show();
            _waitDialog.PrepareForLongOperations(4, string.Empty);

            // Checks the code typed into ConfirmationCodeVm against the login from the first
            // stage.
            var accountRegistred = await ValidateConfirmationCodeAsync(ConfirmationCodeVm.ConfirmationCode);
            if (accountRegistred)
            {
                // The watcher receives the first-stage credentials and the same wait dialog, and
                // is awaited before the window closes.
                await _registrationWatcher.AccountRegistredCallback(_credentials, _waitDialog);
                RaiseClosingEvent();
            }
            _waitDialog.Close();
        }

        /// <summary>
        /// Checks run in the order email, password rules, password match, and stop at the first
        /// failure with its own message, so the service is called only for input that passes all
        /// three. On a service fault the handler has already reported it, so this method only
        /// closes the dialog and returns false.
        /// </summary>
        private async Task<bool> TryRegisterAccountAsync()
        {
            _waitDialog.StartLongOperation(Localization.Strings.Configurator.BotService.CreateConfirmationCode);

            if (!_emailValidator.IsValidEmail(Login))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Localization.Strings.Configurator.BotService.IncorrectEmail);
                return false;
            }

            if (_passwordValidator.ValidatePassword(Password) != PasswordValidationResult.Valid)
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Localization.Strings.Configurator.PermissionsEditor.PasswordEmptyError);
                return false;
            }

            if (!_passwordValidator.CheckPasswordsCorrectness(Password, PasswordConfirm))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(Localization.Strings.Configurator.PermissionsEditor.PasswordAreNotEquals);
                return false;
            }

            _credentials = new AccountCredential
            {
                UserName = Login,
                PasswordHash = MD5Helper.MD5Hash(Password)
            };
            var response = await _botServiceClient.RegisterAccountAsync(_credentials);
            // The conflict and not-modified messages are formatted with the login, so the user
            // sees which email is affected.
            var conflictMessage = string.Format(ResponseError.AccountRegistrationConflict, Login);
            var notModifiedMessage = string.Format(ResponseError.AccountRegistrationNotModified, Login);
            var faultDetected = _errorResponseHandler.HandleErrors(response, dataConflictMessage: conflictMessage, dataNotModifiedMessage: notModifiedMessage);
            if (faultDetected)
            {
                _waitDialog.Close();
            }

            return !faultDetected;
        }

        /// <summary>
        /// Requests a registration-type code for Login, with its own message for a bad-request
        /// response. Returns true when the handler reports no fault, leaving the dialog open for
        /// the caller.
        /// </summary>
        private async Task<bool> CreateConfirmationCodeAsync()
        {
            _waitDialog.StartLongOperation(Localization.Strings.Configurator.BotService.CreateConfirmationCode);
            var response = await _botServiceClient.CreateConfirmationCodeAsync(Login, ConfirmationCodeType.Registration);
            if (_errorResponseHandler.HandleErrors(response, badRequestMessage: ResponseError.CreateConfirmationLoginBadRequest))
            {
                _waitDialog.Close();
                return false;
            }

            return true;
        }

        private async Task<bool> ValidateConfirmationCodeAsync(string confirmationCode)
        {
            _waitDialog.StartLongOperation(Localization.Strings.Configurator.BotService.CheckConfirmationCode);
            // The code must parse as an int before any service call. For example, "12a4" is
            // rejected locally with the bad-request message, while "0123" is sent as 123.
            if (!int.TryParse(confirmationCode, out var code))
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(ResponseError.ValidateConfirmationCodeBadRequest);
                return false;
            }
            var response = await _botServiceClient.ValidateConfirmationCodeAsync(Login, code);
            var faultDetected = _errorResponseHandler.HandleErrors(response, badRequestMessage: ResponseError.ValidateConfirmationCodeBadRequest, conditionFailedMessage: ResponseError.ValidateConfirmationCodeConditionsFailed);
            if (faultDetected)
            {
                _waitDialog.Close();
            }

            return !faultDetected;
        }

        /// <summary>
        /// Closes the window through the OK path of the base view model.
        /// </summary>
        private void RaiseClosingEvent()
        {
            OnOk(null);
        }
    }
}
