/*
 * Dialog view model that adds one or more messenger bot users, or edits an existing one. The
 * constructor picks add or edit mode from whether a user item is passed. It wires messenger
 * toggles and email validation changes to recompute IsFieldsValid, which gates the OK action. On
 * OK, the add path registers each entered email with the bot users storage one after another,
 * sends invitations to the registered users in parallel, and reports all failures together. The
 * edit path updates the stored user, copies the changes back to the original item, and then
 * re-sends an invitation, with a wait dialog showing two progress steps in both paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.Responses;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.BotService
{
    [View(typeof(AddMessengerAccountView))]
    internal class AddBotUserAccountVm : ViewModelWithOkCancelOptions
    {
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IBotServiceClient _botServiceClient;
        private readonly Gardalor.MessengerBotIntegrationDTO.BotServiceSettings _botServiceSettings;
        private readonly IBotUsersEmailsValidator _botUsersEmailsValidator;
        /// <summary>
        /// Item passed in for editing, or null in add mode. After a successful update its name,
        /// group and messenger states are overwritten, so the caller's copy reflects the saved
        /// data.
        /// </summary>
        private readonly BotUserItem _initUserView;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWaitDialog _waitDialog;
        private readonly IErrorResponseHandler _errorResponseHandler;

        public AddBotUserAccountVm(
            IUserInteractiveService userInteractiveService,
            IBotServiceClient botServiceClient,
            Gardalor.MessengerBotIntegrationDTO.BotServiceSettings botServiceSettings,
            List<UserGroup> userGroups,
            IBotUsersEmailsValidator botUsersEmailsValidator,
            IBotUsersStorage botUsersStorage,
            string title,
            IWaitDialog waitDialog,
            IErrorResponseHandler errorResponseHandler,
            BotUserItem userItem = null)
            : base(title)
        {
            _userInteractiveService = userInteractiveService;
            _botServiceClient = botServiceClient;
            _botServiceSettings = botServiceSettings;
            _botUsersEmailsValidator = botUsersEmailsValidator;
            _botUsersStorage = botUsersStorage;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;

            BotUsersList = new ObservableRangeCollection<BotUserItem>();
            UserGroups = new ObservableCollection<UserGroup>(userGroups);

            // With no item the dialog adds users and defaults to the first group; userGroups must
            // be non-empty or First throws.
            if (userItem == null)
            {
                UserView = new BotUserItem(botUsersEmailsValidator);
                IsEdit = false;
                SelectedUserGroup = userGroups.First();
            }
            else
            {
                _initUserView = userItem;
                // Edit mode selects the group matching the user's token and falls back to the
                // first group when no group matches.
                SelectedUserGroup = userGroups.FirstOrDefault(group => group.Id == userItem.GroupToken);
                if (SelectedUserGroup == null)
                {
                    SelectedUserGroup = userGroups.First();
                }

                // UserView is a new item built from the original; the original is only written
                // back in EditUserAsync after the storage accepts the update.
                UserView = new BotUserItem(botUsersEmailsValidator, userItem);
                IsEdit = true;
                // The active-messenger flag is computed at construction only in edit mode; in add
                // mode it keeps its default until a messenger toggles.
                CheckSomeMessengerIsActive();
            }

            // Any messenger toggle or email validation change recomputes the flags, so
            // IsFieldsValid tracks the form as it changes.
            foreach (var model in UserView.Messengerlist)
            {
                model.ActiveChanged += CheckSomeMessengerIsActive;
            }

            UserView.EmailValidationResultChanged += CheckFieldsAreValid;
        }

        public bool IsEdit
        {
            get { return NotifyPropertyGet(() => IsEdit); }
            private set { NotifyPropertySet(() => IsEdit, value); }
        }

        public bool IsSomeMessengerActive
        {
            get { return NotifyPropertyGet(() => IsSomeMessengerActive); }
            set
            {
                // Setting this flag also recomputes IsFieldsValid, so toggling a messenger can
                // enable or disable OK.
                NotifyPropertySet(() => IsSomeMessengerActive, value);
                CheckFieldsAreValid();
            }
        }

        /// <summary>
        /// Receives an item for each user the add path registered successfully; emails that failed
        /// registration are not added.
        /// </summary>
        public ObservableRangeCollection<BotUserItem> BotUsersList
        {
            get { return NotifyPropertyGet(() => BotUsersList); }
            set { NotifyPropertySet(() => BotUsersList, value); }
        }

        public BotUserItem UserView
        {
            get { return NotifyPropertyGet(() => UserView); }
            set { NotifyPropertySet(() => UserView, value); }
        }

        public ObservableCollection<UserGroup> UserGroups
        {
            get { return NotifyPropertyGet(() => UserGroups); }
            set { NotifyPropertySet(() => UserGroups, value); }
        }

        public UserGroup SelectedUserGroup
        {
            get { return NotifyPropertyGet(() => SelectedUserGroup); }
            set { NotifyPropertySet(() => SelectedUserGroup, value); }
        }

        public bool IsFieldsValid
        {
            get { return NotifyPropertyGet(() => IsFieldsValid); }
            set { NotifyPropertySet(() => IsFieldsValid, value); }
        }

        private void CheckSomeMessengerIsActive()
        {
            IsSomeMessengerActive = UserView.Messengerlist.Any(messenger => messenger.IsActive);
        }

        /// <summary>
        /// In edit mode the email is not checked at all; in add mode it must be non-empty and
        /// validate Ok. Either way at least one messenger must be active, e.g. a valid email with
        /// no messenger selected leaves IsFieldsValid false.
        /// </summary>
        private void CheckFieldsAreValid()
        {
            bool emailValid = UserView.EmailsValidationResult.Status == ValidationStatus.Ok;
            bool isEmailValid = IsEdit || (!UserView.IsEmailEmpty && emailValid);

            IsFieldsValid = isEmailValid && IsSomeMessengerActive;
        }

        /// <summary>
        /// Returns true once either path completes; failures are shown to the user inside the paths
        /// rather than reported through the return value.
        /// </summary>
        protected override async Task<bool> TryProcessOkAsync()
        {
            if (IsEdit)
            {
                _waitDialog.ShowAndRun(
                    1,
                    Strings.FaceRecognitionPlugin.Catalog.Wait);
                await EditUserAsync();
                _waitDialog.Close();
            }
            else
            {
                _waitDialog.ShowAndRun(1, Strings.FaceRecognitionPlugin.Catalog.Wait);
                await AddUserAsync();
                _waitDialog.Close();
            }

            return true;
        }

        /// <summary>
        /// Saves the edited user, then mirrors the saved values into the original item and re-sends
        /// an invitation. If the error handler reports a failed update, it returns before touching
        /// the original item or sending any invitation.
        /// </summary>
        private async Task EditUserAsync()
        {
            _waitDialog.Show();
            // Two progress steps: the update, then the invitation.
            _waitDialog.PrepareForLongOperations(2, string.Empty);
            _waitDialog.StartLongOperation(Strings.Configurator.BotService.ChangeUserData);
            var user = UpdateUser(UserView);
            var response = await _botUsersStorage.UpdateUserAsync(user);
            if (_errorResponseHandler.HandleErrors(
                    response,
                    resourceNotFoundMessage: Strings.Configurator.BotService.ResponseError.UpdateUserNotFound,
                    dataNotModifiedMessage: Strings.Configurator.BotService.ResponseError.UpdateUserNotModified))
            {
                _waitDialog.Close();
                return;
            }

            // Runs only after the storage accepted the update, so the original item never shows
            // unsaved data.
            _initUserView.Name = UserView.Name;
            _initUserView.GroupToken = SelectedUserGroup.Id;
            foreach (var messengerItem in UserView.Messengerlist)
            {
                // First throws if the original item has no messenger of this type.
                var userMessengerItem = _initUserView.Messengerlist.First(mi => mi.MessengerType == messengerItem.MessengerType);
                userMessengerItem.IsActive = messengerItem.IsActive;
                // An enabled messenger that was not invited moves to InviteSent, one already past
                // that state keeps it, and a disabled messenger resets to NotInvited.
                if (messengerItem.IsActive)
                {
                    if (userMessengerItem.State == MessengerState.NotInvited)
                    {
                        userMessengerItem.State = MessengerState.InviteSent;
                    }
                }
                else
                {
                    userMessengerItem.State = MessengerState.NotInvited;
                }
            }

            _waitDialog.StartLongOperation(Strings.Configurator.BotService.ChangeUserData);
            // A failed invitation does not undo the saved update; the user is only told that the
            // invitation was not sent.
            bool inviteResult = await SendInviteAsync(user);
            if (!inviteResult)
            {
                _waitDialog.Close();
                _userInteractiveService.ShowInfo(
                    string.Format(
                        Strings.Configurator.BotService.NotInvitedUserMessage,
                    user.Email));
            }
        }

        /// <summary>
        /// Writes the form values into the BotUser held by the view item, in place, and rebuilds
        /// its messenger list from scratch. Each active messenger is sent as InviteSent and each
        /// inactive one as NotInvited, discarding any previous state.
        /// </summary>
        private BotUser UpdateUser(BotUserItem userView)
        {
            var user = userView.BotUser;
            user.Name = userView.Name;
            user.Email = userView.EmailOrEmails;
            user.GroupToken = SelectedUserGroup.Id;
            user.Messengers = new List<MessengerItem>();
            var messengers = userView.Messengerlist.Select(mi => new MessengerItem
            {
                MessengerType = mi.MessengerType,
                State = mi.IsActive ? MessengerState.InviteSent : MessengerState.NotInvited
            });
            user.Messengers.AddRange(messengers);
            return user;
        }

        /// <summary>
        /// Registers every entered email as a separate user, in sequence, then invites all that
        /// succeeded. Registration failures do not stop the loop; they are collected and reported
        /// together with invitation failures at the end.
        /// </summary>
        private async Task AddUserAsync()
        {
            _waitDialog.Show();
            _waitDialog.PrepareForLongOperations(2, string.Empty);
            _waitDialog.StartLongOperation(Strings.Configurator.BotService.AddingUser);
            var emails = UserView.GetEmails();
            // With several emails, each user is named from its own address instead of the typed
            // name.
            var useEmailName = UserView.ContainsSeveralEmails;

            var registeredUsers = new List<BotUser>();
            var notRegisteredUsersResults = new List<RegistrationBotUserResult>();
            foreach (var email in emails)
            {
                var user = CreateUser(email, useEmailName);
                var registrationResult = await RegisterAsync(user);
                if (registrationResult.ResultStatus != ResultStatus.Ok)
                {
                    notRegisteredUsersResults.Add(registrationResult);
                }
                else
                {
                    registeredUsers.Add(registrationResult.BotUser);
                    var botUserItem = new BotUserItem(_botUsersEmailsValidator, registrationResult.BotUser);
                    BotUsersList.Add(botUserItem);
                }
            }
            // Second progress step: invitations.
            _waitDialog.StartLongOperation(Strings.Configurator.BotService.AddingUser);
            var notInvitedUsers = await InviteUsersAsync(registeredUsers);

            ShowSaveInfoIfNeeded(notRegisteredUsersResults, notInvitedUsers);
            _waitDialog.Close();
        }

        /// <summary>
        /// Builds a new user with a fresh token for one email, using the selected group and the
        /// form's messenger choices. The name is the part before '@' when several emails were
        /// entered or the name field is empty, otherwise the typed name. It also stores the user in
        /// UserView.BotUser, so after a multi-email add that property holds the last user built.
        /// </summary>
        private BotUser CreateUser(string email, bool useEmailName)
        {
            var groupToken = SelectedUserGroup.Id;
            var user = new BotUser
            {
                Email = email,
                GroupToken = groupToken,
                Token = Guid.NewGuid(),
                Messengers = new List<MessengerItem>()
            };

            UserView.BotUser = user;
            if (useEmailName || string.IsNullOrEmpty(UserView.Name))
            {
                user.Name = email.Split('@').First();
            }
            else
            {
                user.Name = UserView.Name;
            }

            var messengers = UserView.Messengerlist.Select(mi => new MessengerItem
            {
                MessengerType = mi.MessengerType,
                State = mi.IsActive ? MessengerState.InviteSent : MessengerState.NotInvited
            });

            user.Messengers.AddRange(messengers);
            return user;
        }

        /// <summary>
        /// Invitations run concurrently; Task.WhenAll returns results in the order of the input
        /// tasks, so results[i] belongs to registeredUsers[i].
        /// </summary>
        private async Task<List<BotUser>> InviteUsersAsync(List<BotUser> registeredUsers)
        {
            var tasksInvite = registeredUsers.Select(SendInviteAsync).ToList();
            var results = await Task.WhenAll(tasksInvite);
            var notInvitedUsers = new List<BotUser>();
            for (var i = 0; i < results.Length; i++)
            {
                var registeredUser = registeredUsers[i];
                if (!results[i]) notInvitedUsers.Add(registeredUser);
            }

            return notInvitedUsers;
        }

        /// <summary>
        /// Shows one message listing registration and invitation failures, or nothing when both
        /// lists are empty.
        /// </summary>
        private void ShowSaveInfoIfNeeded(List<RegistrationBotUserResult> notRegisteredUsersResults, List<BotUser> notInvitedUsers)
        {
            if (!notRegisteredUsersResults.Any() && !notInvitedUsers.Any())
            {
                return;
            }

            var addResult = string.Empty;
            if (notRegisteredUsersResults.Any())
            {
                // Joins the failed emails with ", "; Aggregate needs a non-empty sequence, which
                // the Any check above guarantees.
                var notAddedUsers = notRegisteredUsersResults.Select(result => result.BotUser.Email).Aggregate((s1, s2) => $"{s1}, {s2}");
                // One status decides the registration text for all failures: any DataForbidden
                // wins, then any ConnectionError (shown without the email list), otherwise the
                // generic message. E.g. one forbidden and one server error show only the license
                // message.
                if (notRegisteredUsersResults.Any(result => result.ResultStatus == ResultStatus.DataForbidden))
                {
                    addResult = string.Format(Strings.Configurator.BotService.NotRegisteredUsersLicenseForbiddenMessage, notAddedUsers);
                }
                else if (notRegisteredUsersResults.Any(result => result.ResultStatus == ResultStatus.ConnectionError))
                {
                    addResult = string.Format(Strings.Configurator.BotService.ResponseError.ConnectionError);
                }
                else
                {
                    addResult = string.Format(Strings.Configurator.BotService.NotRegisteredUsersMessage, notAddedUsers);
                }
            }

            var inviteResult = string.Empty;
            if (notInvitedUsers.Any())
            {
                var notInvitedUserEmails = notInvitedUsers.Select(u => u.Email).Aggregate((s1, s2) => $"{s1}, {s2}");
                inviteResult = string.Format(Strings.Configurator.BotService.NotInvitedUsersMessage, notInvitedUserEmails);
            }

            _waitDialog.Close();
            // The two parts are joined with a newline, so when only one kind of failure occurred
            // the other line is empty.
            _userInteractiveService.ShowInfo($"{addResult}\n{inviteResult}");
        }

        /// <summary>
        /// Pairs the storage response status with the user, so failures can later be reported by
        /// email.
        /// </summary>
        private async Task<RegistrationBotUserResult> RegisterAsync(BotUser user)
        {
            var botServiceResponse = await _botUsersStorage.RegisterUserAsync(user);

            return new RegistrationBotUserResult
            {
                BotUser = user,
                ResultStatus = botServiceResponse.GetResultStatus()
            };
        }


        /// <summary>
        /// Sends the invitation with the company account and system token from settings; any status
        /// other than Ok counts as failure.
        /// </summary>
        private async Task<bool> SendInviteAsync(BotUser user)
        {
            var response = await _botServiceClient.SendInviteAsync(_botServiceSettings.CompanyAccount, _botServiceSettings.SystemToken, user);
            return response.GetResultStatus() == ResultStatus.Ok;
        }
    }
}
