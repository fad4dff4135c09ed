/*
 * Keeps a list of bot users for binding, with a header item for common settings at index 0, and
 * shows a fresh BotUsersTableVm for whichever real user is selected. The monitoring view model
 * gets this instance as its watcher and calls back to fill the list from storage after
 * authorization or to empty it afterwards. Each user item carries Edit and Delete context menu
 * entries that forward to the current table view model. That view model's UserDeleted and
 * UserEdited events come back here to patch the list and move the selection. Adding users takes
 * them from the monitoring view model and then refreshes subscription parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.MessengerBotIntegration.Responses;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.BotService.ResponseHandlers;
using Configurator.TabPermissions.BotService.Watchers;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using Gardalor.Util.TaskUtility;

namespace Configurator.TabPermissions.BotService
{
	[View(typeof(BotUserList))]
    class BotUserListVm : BaseViewModel, IBotUserListWatcher
	{
        private readonly IBotServiceClient _botServiceClient;
        private readonly CommonConfig _config;
        private readonly IBotUsersEmailsValidator _botUsersEmailsValidator;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IBotUsersStorage _botUsersStorage;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IWaitDialog _waitDialog;
        private readonly IErrorResponseHandler _errorResponseHandler;

        public ICommand AddBotUserCommand { get; }

        /// <summary>
        /// The header placeholder is added before anything else, so later methods can find it with
        /// BotUsersList.First() and keep it at index 0.
        /// </summary>
        public BotUserListVm(IBotServiceClient botServiceClient, 
            CommonConfig config,
            IBotUsersEmailsValidator botUsersEmailsValidator,
            BotServiceMonitoringVm botServiceMonitoringVm,
            BotServiceProxySettingsVm botServiceProxySettingsVm,
            IUserInteractiveService userInteractiveService,
            IBotUsersStorage botUsersStorage,
            IWindowPresenter windowPresenter,
            IWaitDialog waitDialog,
            IErrorResponseHandler errorResponseHandler)
        {
            _botServiceClient = botServiceClient;
            _config = config;
            _botUsersEmailsValidator = botUsersEmailsValidator;
            _userInteractiveService = userInteractiveService;
            _botUsersStorage = botUsersStorage;
            _windowPresenter = windowPresenter;
            _waitDialog = waitDialog;
            _errorResponseHandler = errorResponseHandler;

            AddBotUserCommand = new RelayCommand(AddBotUser);

            BotServiceMonitoringVm = botServiceMonitoringVm;
            // Registering as watcher here routes the monitoring view model's authorized and
            // unauthorized callbacks to this list.
            BotServiceMonitoringVm.BotUserListWatcher = this;

            BotServiceProxySettingsVm = botServiceProxySettingsVm;
            BotUsersList = new ObservableRangeCollection<BotUserItem>();

            var commonSettingsPlaceholder = new BotUserItem(_botUsersEmailsValidator)
            {
                Name = Strings.Configurator.BotService.CommonSettings,
                IsHeader = true
            };
            BotUsersList.Add(commonSettingsPlaceholder);

            IsBotServiceActivated = BotServiceMonitoringVm.IsAuthorized;
            // Selecting the header leaves BotUsersTableVm null, because the setter returns early
            // for header items.
            SelectedBotUser = BotUsersList.First();
        }

        public ObservableRangeCollection<BotUserItem> BotUsersList
        {
            get => NotifyPropertyGet(() => BotUsersList);
            set => NotifyPropertySet(() => BotUsersList, value);
        }

        public BotServiceMonitoringVm BotServiceMonitoringVm
        {
            get => NotifyPropertyGet(() => BotServiceMonitoringVm);
            set => NotifyPropertySet(() => BotServiceMonitoringVm, value);
        }

        public BotServiceProxySettingsVm BotServiceProxySettingsVm
        {
            get => NotifyPropertyGet(() => BotServiceProxySettingsVm);
            set => NotifyPropertySet(() => BotServiceProxySettingsVm, value);
        }

        public BotUserItem SelectedBotUser
        {
            get => NotifyPropertyGet(() => SelectedBotUser);
            // The value is stored and notified first. A null or header selection then keeps the
            // existing table view model, and any other item gets a newly built one.
            set
            {
                NotifyPropertySet(() => SelectedBotUser, value);

                if (value == null)
                    return;

                if (value.IsHeader)
                    return;

                ReCreateUsersTableViewModel(SelectedBotUser);
            }
        }

        public bool IsBotServiceActivated
        {
            get => NotifyPropertyGet(() => IsBotServiceActivated);
            set => NotifyPropertySet(() => IsBotServiceActivated, value);
        }

		public BotUsersTableVm BotUsersTableVm
		{
			get => NotifyPropertyGet(() => BotUsersTableVm);
			set => NotifyPropertySet(() => BotUsersTableVm, value);
		}

		/// <summary>
		/// The caller gets the storage response from UpdateUsersListAsync as the result of
		/// authorization.
		/// </summary>
		public async Task<BotServiceResponse> AccountAuthorizedCallback()
		{
			return await UpdateUsersListAsync();
		}

		public void AccountUnauthorizedCallback()
		{
			IsBotServiceActivated = false;
			ClearUsersList();
		}

		/// <summary>
		/// On a non-Ok status the response is returned at once, leaving IsBotServiceActivated and
		/// the list as they were. On success the users replace every item after the header, and the
		/// selection goes back to the header.
		/// </summary>
		public async Task<BotServiceResponse<ICollection<BotUser>>> UpdateUsersListAsync()
		{
			// загружаем сохраненных пользователей только тогда, когда их нужно отображать (уже после входа)
			await _botUsersStorage.ReadFromFileSettingsIfNeced();

			var usersResponse = await _botUsersStorage.GetBotUsersAsync();

			if (usersResponse.ResultStatus != ResultStatus.Ok)
				return usersResponse;

			IsBotServiceActivated = true;

			var botUserItems = CreateUserItems(usersResponse.Data);

			// The header is read before Clear so the same instance can be put back in front of the
			// loaded users.
			var commonSettings = BotUsersList.First();
			BotUsersList.Clear();
			BotUsersList.Add(commonSettings);

			BotUsersList.AddRange(botUserItems);
			SelectedBotUser = BotUsersList.First();

			return usersResponse;
		}

		/// <summary>
		/// Builds one item per stored user, copying its fields and the messenger states it reports.
		/// </summary>
		private List<BotUserItem> CreateUserItems(IEnumerable<BotUser> users)
		{
            var botUsers = new List<BotUserItem>();

			foreach (var botUser in users)
			{
				var botUserItem = new BotUserItem(_botUsersEmailsValidator)
				{
					Name = botUser.Name,
					EmailOrEmails = botUser.Email,
                    GroupToken = botUser.GroupToken,
					Token = botUser.Token,
					BotUser = botUser
				};

				foreach (var messengerItem in botUser.Messengers)
				{
					// First throws if the item's messenger list has no entry of this messenger
					// type, so every reported type must already be present there.
					var messengersTableItem = botUserItem.Messengerlist
						.First(mi => mi.MessengerType == messengerItem.MessengerType);

					messengersTableItem.State = messengerItem.State;

					// Only the Working and BadGroupToken states mark the messenger active. Other
					// states leave IsActive as the new item set it.
					if (messengersTableItem.State == MessengerState.Working ||
					    messengersTableItem.State == MessengerState.BadGroupToken)
					{
						messengersTableItem.IsActive = true;
					}
				}

                botUserItem.ContextMenuItems = GetContextMenuItems();
                botUsers.Add(botUserItem);
            }

            return botUsers;
        }

		/// <summary>
		/// Besides the visible list, the stored bot users are cleared too. Only the header
		/// survives, and it becomes the selection.
		/// </summary>
		private void ClearUsersList()
		{
			var commonSettings = BotUsersList.First();

			BotUsersList.Clear();
			_botUsersStorage.ClearBotUsers();

			BotUsersList.Add(commonSettings);
			SelectedBotUser = BotUsersList.First();
		}

        private void ReCreateUsersTableViewModel(BotUserItem user)
        {
            // Handlers are detached from the old table view model so that a discarded instance no
            // longer edits or removes items in this list.
            if (BotUsersTableVm != null)
            {
                BotUsersTableVm.UserDeleted -= DeleteUserFromList;
                BotUsersTableVm.UserEdited -= UpdateUserAtList;
            }

            BotUsersTableVm = new BotUsersTableVm(_botServiceClient, 
                _config,
                _botUsersEmailsValidator,
                user,
                _userInteractiveService,
                _botUsersStorage,
                _windowPresenter,
                _waitDialog,
                _errorResponseHandler);

            BotUsersTableVm.UserDeleted += DeleteUserFromList;
            BotUsersTableVm.UserEdited += UpdateUserAtList;
        }

        /// <summary>
        /// The subscription refresh is started fire-and-forget through TaskLauncher, and the list
        /// is patched without waiting for it.
        /// </summary>
        private void DeleteUserFromList()
        {
            TaskLauncher.LaunchTask(BotServiceMonitoringVm.RefreshSubscriptionParametersAsync(),
                "Exception during task execution");

            var selectedUserIndex = BotUsersList.IndexOf((SelectedBotUser));
            BotUsersList.Remove(SelectedBotUser);

            if (BotUsersList.Count == 1)
            {
                SelectedBotUser = BotUsersList.First();
                return;
            }

            // The removed item's neighbour is selected, as the list was [header, A, B, C].
            // Deleting A at index 1 selects B, now at index 1, and deleting C at index 3 selects B
            // at index 2. Deleting B at index 2 also selects A at index 1.
            SelectedBotUser = selectedUserIndex == 1
                ? BotUsersList[selectedUserIndex]
                : BotUsersList[selectedUserIndex - 1];
        }

        /// <summary>
        /// Assumes the edited user belongs in the selected item's slot. It swaps in the new item at
        /// that index, and reselecting it rebuilds the table view model.
        /// </summary>
        private void UpdateUserAtList(BotUserItem user)
        {
            var selectedUserIndex = BotUsersList.IndexOf(SelectedBotUser);
            user.ContextMenuItems = GetContextMenuItems();

            BotUsersList.RemoveAt(selectedUserIndex);
            BotUsersList.Insert(selectedUserIndex, user);

            SelectedBotUser = BotUsersList[selectedUserIndex];
        }

        /// <summary>
        /// Async void, so exceptions from the awaited refresh are not returned to the command
        /// caller. An empty result from CreateBotUsers changes nothing.
        /// </summary>
        private async void AddBotUser(object sender)
        {
            var newBotUsers = BotServiceMonitoringVm.CreateBotUsers();

            if (!newBotUsers.Any())
                return;

            foreach (var botUser in newBotUsers)
            {
                botUser.ContextMenuItems = GetContextMenuItems();
                BotUsersList.Add(botUser);
            }

            // Selecting the first new user builds its table view model before the subscription
            // refresh is awaited.
            SelectedBotUser = newBotUsers.First();

            await BotServiceMonitoringVm.RefreshSubscriptionParametersAsync();
        }

        /// <summary>
        /// Each item gets its own collection. The handlers use BotUsersTableVm as it is when the
        /// action runs, which is the table view model of the current selection rather than the one
        /// that existed when the menu was built.
        /// </summary>
        private ObservableCollection<ContextMenuItem> GetContextMenuItems()
        {
            var contextMenuItems = new ObservableCollection<ContextMenuItem>();

            var editMenuItem = ContextMenuItem.CreateContextMenuItem(Strings.Configurator.BotService.Edit,
                ContextMenuAction.Edit);
            editMenuItem.ActionExecuted += OnEditContextMenuActionExecuted;
            contextMenuItems.Add(editMenuItem);

            var deleteMenuItem = ContextMenuItem.CreateContextMenuItem(Strings.Configurator.BotService.Delete,
                ContextMenuAction.Delete);
            deleteMenuItem.ActionExecuted += OnDeleteContextMenuActionExecuted;
            contextMenuItems.Add(deleteMenuItem);

            return contextMenuItems;
        }

        private void OnEditContextMenuActionExecuted(ContextMenuAction contextMenuAction)
        {
            BotUsersTableVm.EditUser(contextMenuAction);
        }

        private void OnDeleteContextMenuActionExecuted(ContextMenuAction contextMenuAction)
        {
            // The delete task is not awaited here.
            BotUsersTableVm.DeleteUserAsync(null);
        }
	}
}
