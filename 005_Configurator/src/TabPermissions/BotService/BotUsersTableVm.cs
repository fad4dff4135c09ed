/*
 * Shows one bot user as a list of label/value rows and offers edit, delete and re-invite actions
 * for that user. The rows are rebuilt from BotUserItem at construction and whenever the edit
 * dialog reports OK or Cancel. Deletion goes through the user storage and invitation through the
 * client, and each response is passed to the error handler, which returns true when it reported a
 * fault. UserDeleted is raised only when deletion succeeds. Both async actions catch and log
 * exceptions, so none escape the async void command handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Configurator.Common;
using Configurator.SettingsValidator;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using static Localization.Strings.FaceRecognitionPlugin;
using ResponseError = Localization.Strings.Configurator.BotService.ResponseError;
using IErrorResponseHandler = Configurator.TabPermissions.BotService.ResponseHandlers.IErrorResponseHandler;

namespace Configurator.TabPermissions.BotService
{
    internal class BotUsersTableVm : BaseViewModel
    {
        private readonly IBotServiceClient _botServiceClient;
        private readonly CommonConfig _config;
        private readonly IBotUsersEmailsValidator _botUsersEmailsValidator;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IWaitDialog _waitDialog;
        private readonly IErrorResponseHandler _errorResponseHandler;

        public ICommand DeleteCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand InviteAgainCommand { get; }
        public ObservableCollection<BotServiceInfoVm> BotServiceInfoViewModels { get; }

        public bool IsLoaded
        {
            get => NotifyPropertyGet(() => IsLoaded);
            set => NotifyPropertySet(() => IsLoaded, value);
        }

        /// <summary>
        /// Source for every row and for the request built by InviteUserAgainAsync; set once in the
        /// constructor.
        /// </summary>
        public BotUserItem BotUserItem
        {
            get => NotifyPropertyGet(() => BotUserItem);
            set => NotifyPropertySet(() => BotUserItem, value);
        }

        /// <summary>
        /// Raised after the service confirms deletion; it carries no argument, so listeners must
        /// know which table raised it.
        /// </summary>
        public event Action UserDeleted;
        /// <summary>
        /// Raised with the same item after the edit dialog is shown, whether the user pressed OK or
        /// Cancel.
        /// </summary>
        public event Action<BotUserItem> UserEdited;

        public BotUsersTableVm(IBotServiceClient botServiceClient , CommonConfig config, IBotUsersEmailsValidator botUsersEmailsValidator, BotUserItem user,
            IUserInteractiveService userInteractiveService, IBotUsersStorage botUsersStorage, 
            IWindowPresenter windowPresenter, IWaitDialog waitDialog, IErrorResponseHandler errorResponseHandler)
        {
            _botServiceClient = botServiceClient;
            _config = config;
            _botUsersEmailsValidator = botUsersEmailsValidator;
            _userInteractiveService = userInteractiveService;
            _botUsersStorage = botUsersStorage;
            _windowPresenter = windowPresenter;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;

            this.BotUserItem = user;
            BotServiceInfoViewModels = new ObservableCollection<BotServiceInfoVm>();
            // Rows are filled before the commands are created, so construction throws if the
            // user's group token has no matching group in the config.
            FillBotServiceInfoViewModels();

            EditCommand = new RelayCommand(EditUser);
            DeleteCommand = new RelayCommand(DeleteUserAsync);
            InviteAgainCommand = new RelayCommand(InviteUserAgainAsync);
        }

        /// <summary>
        /// Opens the add-account dialog in edit mode with a list copy of the config's groups and
        /// the current item. Both OK and Cancel rebuild the rows, so the table shows the item as it
        /// stands after the dialog.
        /// </summary>
        public void EditUser(object obj)
        {
            var groups = _config.UserGroups.ToList();
            var addBotUserVm = new AddBotUserAccountVm(_userInteractiveService, _botServiceClient, _config.BotServiceSettings, groups,
                _botUsersEmailsValidator, _botUsersStorage,  Localization.Strings.Configurator.BotService.Edit, _waitDialog, _errorResponseHandler, BotUserItem);

            addBotUserVm.SuccesfullyOk += FillBotServiceInfoViewModels;
            addBotUserVm.SuccesfullyCancel += FillBotServiceInfoViewModels;
            var presenterOptions = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, false);
            _windowPresenter.ShowOkCancel(addBotUserVm, presenterOptions);
            UserEdited?.Invoke(BotUserItem);
        }

        /// <summary>
        /// Asks for confirmation by the user's name first; declining returns before the wait dialog
        /// opens. The dialog is closed on every later path, including after a logged exception.
        /// </summary>
        public async void DeleteUserAsync(object obj)
        {
            try
            {
                if (!_userInteractiveService.CanRemoveUser(BotUserItem.Name))
                    return;
                _waitDialog.Show();
                _waitDialog.PrepareForLongOperations(1, string.Empty);
                _waitDialog.StartLongOperation(Localization.Strings.Configurator.BotService.DeleteUser);
                var botUser = BotUserItem.BotUser;
                var response = await _botUsersStorage.DeleteUserAsync(botUser);
                // A not-found response gets its own message; a true result means the fault was
                // already reported, so the deletion event is skipped.
                if (_errorResponseHandler.HandleErrors(response, resourceNotFoundMessage: ResponseError.DeleteUserNotFound))
                {
                    _waitDialog.Close();
                    return;
                }
                UserDeleted?.Invoke();

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
            }
            _waitDialog.Close();
        }

        /// <summary>
        /// Sends a new invite built from the item's current fields, using the company account and
        /// system token from the bot service settings.
        /// </summary>
        private async void InviteUserAgainAsync(object obj)
        {
            try
            {
            _waitDialog.Show();
            _waitDialog.PrepareForLongOperations(1, string.Empty);
            _waitDialog.StartLongOperation(Localization.Strings.Configurator.BotService.SendInvite);
            // A new BotUser is built whose messenger list holds new MessengerItem objects with
            // only type and state taken from the item.
            var userWithAccount = new BotUser
            {
                Name = BotUserItem.Name,
                Email = BotUserItem.EmailOrEmails,
                GroupToken = BotUserItem.GroupToken,
                Token = BotUserItem.Token,
                Messengers = new List<MessengerItem>()
            };

            // A null messenger list sends an empty list.
            if (BotUserItem.Messengerlist != null)
            foreach (var messenger in BotUserItem.Messengerlist)
            {
                userWithAccount.Messengers.Add(new MessengerItem { MessengerType = messenger.MessengerType, State = messenger.State});
            }

            var response = await _botServiceClient.SendInviteAsync(_config.BotServiceSettings.CompanyAccount, _config.BotServiceSettings.SystemToken, userWithAccount);
            var notFoundMessage = ResponseError.SendInviteNotFound;
            var forbiddenMesage = ResponseError.SendInviteForbidden;
            if (_errorResponseHandler.HandleErrors(response, serverErrorMessage: ResponseError.SendInviteServerError, dataForbiddenMessage: forbiddenMesage, resourceNotFoundMessage: notFoundMessage))
            {
                _waitDialog.Close();
                return;
            }
            _waitDialog.Close();
            _userInteractiveService.ShowInfo(Localization.Strings.Configurator.BotService.UserSuccessfullyInvitedMessage);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
                _waitDialog.Close();
            }
        }

        /// <summary>
        /// Rows appear in a fixed order: company alias (showing the email value), name, group name,
        /// then one row per messenger with its localized type and state.
        /// </summary>
        private void FillBotServiceInfoViewModels()
        {
            BotServiceInfoViewModels.Clear();
            if (BotServiceInfoViewModels.Count > 0)
            {
                return;
            }

            var botServiceInfoVmCompanyAlias = new BotServiceInfoVm
            {
                Name = Localization.Strings.Configurator.BotService.CompanyAlias,
                Info = BotUserItem.EmailOrEmails,
            };
            BotServiceInfoViewModels.Add(botServiceInfoVmCompanyAlias);

            var botServiceInfoVmName = new BotServiceInfoVm
            {
                Name = Localization.Strings.Configurator.BotService.Name,
                Info = BotUserItem.Name,
            };
            BotServiceInfoViewModels.Add(botServiceInfoVmName);

            // First throws InvalidOperationException if no group's Id equals the item's
            // GroupToken.
            var userGroup = _config.UserGroups.First(group => group.Id == BotUserItem.GroupToken);

            var botServiceInfoVmUserGroup = new BotServiceInfoVm
            {
                Name = Localization.Strings.Configurator.BotService.UserGroup,
                Info = userGroup.Name,
            };
            BotServiceInfoViewModels.Add(botServiceInfoVmUserGroup);

            // Without messengers the table ends after the three fixed rows.
            if (BotUserItem.Messengerlist == null)
            {
                return;
            }

            foreach (var messenger in BotUserItem.Messengerlist)
            {
                var botServiceInfoVm = new BotServiceInfoVm
                {
                    Name = messenger.MessengerType.GetLocalizedDescription(),
                    Info = messenger.State.GetLocalizedDescription(),
                };
                BotServiceInfoViewModels.Add(botServiceInfoVm);
            }
        }
    }
}
