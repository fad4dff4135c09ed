/*
 * View model for the permissions tab. It tracks the user or group selected in a users-and-groups
 * tree, lists that item's details, and fills read-only permission views for a selected group. It
 * also opens dialogs that add, edit or copy groups and users. Once a tree builder is assigned, its
 * SelectionChanged event drives ChangeSelectedUserOrGroup and its ContextMenuActionExecuted event
 * routes to the delete, edit, copy and add-user paths. The editor dialogs report changes back
 * through events, which update the tree builder and rebuild the read-only views. A separate
 * command refreshes bot-service subscription parameters and the bot user list while a wait dialog
 * is shown.
 */
namespace Configurator.TabPermissions
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Gardalor.Config;
    using Gardalor.GUI;
    using Gardalor.MessengerBotIntegration.Responses;

    using Configurator;
    using Configurator.Common;
    using Configurator.TabPermissions.BotService;
    using Configurator.TabPermissions.BotService.ResponseHandlers;
    using Configurator.TabPermissions.Masters;
    using Configurator.TabPermissions.SecMaps;
    using Configurator.TabPermissions.Servers;
    using Configurator.TabPermissions.SystemTree;

    using GUISDK;
    using GUISDK.GuiEngine;
    using GUISDK.Helpers;

    using Localization;

    using Strings = Localization.Strings;

    internal class PermissionsEditorVm : BaseViewModel, IDisposable
    {
        private readonly CommonConfig _config;

        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IWindowPresenter _windowPresenter;
        private readonly BotServiceMonitoringVm _botServiceMonitoringVm;

        private readonly IWaitDialog _waitDialog;

        private readonly IErrorResponseHandler _errorResponseHandler;

        private readonly IPermissionsViewModelsFactory _permissionsViewModelsFactory;

        /// <summary>
        /// Set by OnGroupAdded and OnGroupEdited and reset before each group dialog opens.
        /// OpenGroupEditingWindow reads it after the dialog returns to decide whether an unsaved
        /// new group is removed from the config.
        /// </summary>
        private bool _isGroupAddedOrEdited;

        /// <summary>
        /// Null until UserAndGroupsTreeBuilder is assigned. Group and user add, edit and delete
        /// handlers call it directly, so the builder must be set before any of those run.
        /// </summary>
        private UsersAndGroupsTreeBuilder _usersAndGroupsTreeBuilder;

        public Action FinishLoading { get; private set; }

        /// <summary>
        /// The stage view models are created here once and refilled for each selected group by
        /// ReBuildTrees. They are never replaced.
        /// </summary>
        public PermissionsEditorVm(
            CommonConfig config, 
            DisabledFeaturesInfo disabledFeaturesInfo, 
            IUserInteractiveService userInteractiveService, 
            IWindowPresenter windowPresenter,
            BotServiceMonitoringVm botServiceMonitoringVm, 
            Action finishLoading, 
            IWaitDialog waitDialog, 
            IErrorResponseHandler errorResponseHandler, 
            IPermissionsViewModelsFactory permissionsViewModelsFactory)
        {
            _permissionsViewModelsFactory = permissionsViewModelsFactory;
            this.AddUserCommand = new RelayCommand(this.AddUser);
            this.AddGroupCommand = new RelayCommand(this.AddGroup);
            this.EditCommand = new RelayCommand(this.OpenGroupEditorWithStage);
            this.EditUserCommand = new RelayCommand(this.EditUserExecuted);
            this.DeleteUserCommand = new RelayCommand(this.DeleteUserExecuted);
            this.BotServiceParametersUpdateCommand = new RelayCommand(this.UpdateBotServiceParameters);
            this.UserInfo = new ObservableCollection<UserInfoItemVm>();
            this._config = config;
            this._disabledFeaturesInfo = disabledFeaturesInfo;
            this._userInteractiveService = userInteractiveService;
            this._windowPresenter = windowPresenter;
            var comparer = new UserGroupComparer(this._disabledFeaturesInfo);
            config.UserGroups.ToList().Sort(comparer);
            this.SystemPermissionsTreeVm = permissionsViewModelsFactory.CreateReadOnlySystemPermissionsTreeVm();
            this.ReadOnlyCamerasTreeVm = permissionsViewModelsFactory.CreateReadOnlyCamerasTreeVm();
            this.SecMapsStageVm = new SecMapsStageVm(true, this._config);
            this.GridTypesStageVm = new GridTypes.GridTypesStageVm(true);
            this.ServersVm = new ServersStageVm(true, this._config);
            this.ReadonlyPlansPermissionTreeVm = new Plans.ReadonlyPlansPermissionTreeVm(this._config);
            this.AnalyticsStageVm = permissionsViewModelsFactory.CreateAnalyticsStageVm(true);
            this.UpdatePossibilityOfRemovingUserFromAdminsUserGroup();
            this._botServiceMonitoringVm = botServiceMonitoringVm;
            this._waitDialog = waitDialog;
            this._errorResponseHandler = errorResponseHandler;
            // _botServiceMonitoringVm is assigned just above because the factory receives it here.
            // Moving the assignment below this call would hand the factory a null value.
            this.BotUserListVm = permissionsViewModelsFactory.CreateBotUserListVm(this._botServiceMonitoringVm);

            this.FinishLoading = finishLoading;
        }

        /// <summary>
        /// Mirrors SelectedItem.Id, so it can only be read while an item is selected. ReBuildTrees
        /// uses it for the plans tree.
        /// </summary>
        public Guid Id
        {
            get
            {
                return this.SelectedItem.Id;
            }
        }

        public CommonConfig Config
        {
            get
            {
                return this._config;
            }
        }

        /// <summary>
        /// Set through ChangeSelectedUserOrGroup. AddUser, EditUserExecuted, DeleteUserExecuted and
        /// OpenGroupEditorWithStage read its members without a null check, so they need a
        /// selection.
        /// </summary>
        public UsersAndGroupsTreeViewModel SelectedItem
        {
            get
            {
                return this.NotifyPropertyGet(() => this.SelectedItem);
            }

            set
            {
                this.NotifyPropertySet(() => this.SelectedItem, value);
            }
        }

        public bool IsBotService
        {
            get
            {
                return this.NotifyPropertyGet(() => this.IsBotService);
            }

            set
            {
                this.NotifyPropertySet(() => this.IsBotService, value);
            }
        }

        public ObservableCollection<UserInfoItemVm> UserInfo
        {
            get
            {
                return this.NotifyPropertyGet(() => this.UserInfo);
            }

            set
            {
                this.NotifyPropertySet(() => this.UserInfo, value);
            }
        }

        public BotUserListVm BotUserListVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.BotUserListVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.BotUserListVm, value);
            }
        }

        public SecMapsStageVm SecMapsStageVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.SecMapsStageVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.SecMapsStageVm, value);
            }
        }

        public ServersStageVm ServersVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.ServersVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.ServersVm, value);
            }
        }

        public Cameras.ReadOnlyCamerasTreeVm ReadOnlyCamerasTreeVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.ReadOnlyCamerasTreeVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.ReadOnlyCamerasTreeVm, value);
            }
        }

        public GridTypes.GridTypesStageVm GridTypesStageVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.GridTypesStageVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.GridTypesStageVm, value);
            }
        }

        public Analytics.AnalyticsStageVm AnalyticsStageVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.AnalyticsStageVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.AnalyticsStageVm, value);
            }
        }

        /// <summary>
        /// ChangeSelectedUserOrGroup resets this to 0, so each new selection starts on the first
        /// tab.
        /// </summary>
        public int SelectedTab
        {
            get
            {
                return this.NotifyPropertyGet(() => this.SelectedTab);
            }

            set
            {
                this.NotifyPropertySet(() => this.SelectedTab, value);
            }
        }

        public Plans.ReadonlyPlansPermissionTreeVm ReadonlyPlansPermissionTreeVm { get; set; }

        public ReadOnlySystemPermissionsTreeVm SystemPermissionsTreeVm
        {
            get
            {
                return this.NotifyPropertyGet(() => this.SystemPermissionsTreeVm);
            }

            set
            {
                this.NotifyPropertySet(() => this.SystemPermissionsTreeVm, value);
            }
        }

        public ICommand EditCommand { get; }

        public ICommand AddUserCommand { get; }

        public ICommand AddGroupCommand { get; }

        public ICommand EditUserCommand { get; }

        public ICommand DeleteUserCommand { get; }

        public ICommand BotServiceParametersUpdateCommand { get; }

        public DisabledFeaturesInfo DisabledFeaturesInfo
        {
            get
            {
                return this._disabledFeaturesInfo;
            }
        }

        /// <summary>
        /// Assigning a builder wires its events and builds the tree immediately.
        /// </summary>
        public UsersAndGroupsTreeBuilder UserAndGroupsTreeBuilder
        {
            get
            {
                return this._usersAndGroupsTreeBuilder;
            }

            set
            {
                this._usersAndGroupsTreeBuilder = value;
                // Handlers are removed before they are added, so assigning the same builder again
                // does not call each handler twice. Build runs last so that selection events
                // raised while building already reach this view model.
                UnSubscribeToTreeBuilderEvents();
                SubscribeToTreeBuilderEvents();
                this._usersAndGroupsTreeBuilder.Build();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Deep-copies the group, clears the copy's name and gives it a fresh Id, then opens the
        /// editor in adding mode with rights kept and the source Id as fromGroup. Because the mode
        /// is not editing, the copy is passed to RemoveUserGroup if the dialog raises neither
        /// GroupAdded nor GroupEdited.
        /// </summary>
        public void CopyGroup(UsersAndGroupsTreeViewModel item)
        {
            var sourceGroup = this._config.GetGroupById(item.Id);
            var groupCopy = ObjectCopier.DeepCopy(sourceGroup);
            groupCopy.Name = "";
            groupCopy.Id = Guid.NewGuid();
            this.OpenGroupEditingWindow(groupCopy, false, true, sourceGroup.Id);
        }

        /// <summary>
        /// Groups open in editing mode with rights kept and no source group. For a user, an Id
        /// missing from the config gives a null user and a null group to the user editor.
        /// </summary>
        public void EditUserOrGroup(UsersAndGroupsTreeViewModel item)
        {
            if (item.IsGroup)
            {
                var group = this._config.GetGroupById(item.Id);
                this.OpenGroupEditingWindow(group, true, true, Guid.Empty);
                return;
            }

            var user = this._config.Users.FirstOrDefault(u => u.Id == item.Id);
            this.OpenUserEditingWindow(user, true, user?.Group);
        }

        /// <summary>
        /// Updates the selection, details and delete permission for any item, including null. The
        /// read-only permission views are refilled only for a group that exists in the config;
        /// users, null and unknown Ids leave them as they were.
        /// </summary>
        public void ChangeSelectedUserOrGroup(UsersAndGroupsTreeViewModel usersAndGroupsTreeViewModel)
        {
            this.SelectedItem = usersAndGroupsTreeViewModel;
            this.SelectedTab = 0;

            this.UpdateUserUnfo();

            this.UpdatePossibilityOfRemovingUserFromAdminsUserGroup();
            if (usersAndGroupsTreeViewModel == null || !usersAndGroupsTreeViewModel.IsGroup)
            {
                return;
            }

            var group = this._config?.GetGroupById(usersAndGroupsTreeViewModel.Id);
            if (group == null)
            {
                return;
            }

            this.ReBuildTrees();
        }

        /// <summary>
        /// Rebuilds the details list from scratch: name and group always appear, followed by
        /// creation date, role, comment and user type when they apply. A null selection leaves the
        /// list empty.
        /// </summary>
        private void UpdateUserUnfo()
        {
            this.UserInfo.Clear();
            if (this.SelectedItem == null)
            {
                return;
            }

            var name = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.UserName, this.SelectedItem.Name);
            this.UserInfo.Add(name);
            var groupName = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.AttachToGroup, this.SelectedItem.GroupName);
            this.UserInfo.Add(groupName);
            if (!string.IsNullOrEmpty(this.SelectedItem.CreationDate))
            {
                var creationDate = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.TimeCreation, this.SelectedItem.CreationDate);
                this.UserInfo.Add(creationDate);
            }

            // The role row is shown only while the junior-admin feature is enabled; otherwise no
            // role is listed.
            if (!this.SelectedItem.IsJuniorAdminDisabled)
            {
                var role = Strings.Configurator.PermissionsEditor.Operator;
                if (this.SelectedItem.IsAdmin)
                {
                    role = Strings.Configurator.PermissionsEditor.Admin;
                }

                // The junior-admin check runs after the admin check, so an item flagged both ways
                // is shown as JuniourAdmin, and an item flagged neither way stays Operator.
                if (this.SelectedItem.IsJuiniorAdmin)
                {
                    role = Strings.Configurator.PermissionsEditor.JuniourAdmin;
                }

                var roleItem = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.Role, role);
                this.UserInfo.Add(roleItem);
            }

            if (!string.IsNullOrEmpty(this.SelectedItem.Comment))
            {
                var comment = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.Comment, this.SelectedItem.Comment);
                this.UserInfo.Add(comment);
            }

            // The type row appears only when domain users are enabled. GardalorDomainUser items
            // show Ad, and every other item type shows CallevelGorizont.
            if (!this._disabledFeaturesInfo.IsDomainUsersDisabled())
            {
                var type = Strings.Configurator.PermissionsEditor.CallevelGorizont;
                if (this.SelectedItem.TreeItemType == TreeItemType.GardalorDomainUser)
                {
                    type = Strings.Configurator.PermissionsEditor.Ad;
                }

                var typeItem = new UserInfoItemVm(Strings.Configurator.PermissionsEditor.UserType, type);
                this.UserInfo.Add(typeItem);
            }
        }

        /// <summary>
        /// A fresh group with only a new Id is opened in adding mode with rights not kept and no
        /// source group.
        /// </summary>
        private void AddGroup(object sender)
        {
            var userGroup = new UserGroup { Id = Guid.NewGuid() };
            this.OpenGroupEditingWindow(userGroup, false, false, Guid.Empty);
        }

        /// <summary>
        /// Shared by add, copy, edit and edit-at-stage. A null selectedStage is passed to the
        /// factory as an empty string. When the dialog closes, Finished re-sorts and rebuilds the
        /// views through ReInitUsersAndGroupsTree.
        /// </summary>
        private void OpenGroupEditingWindow(UserGroup userGroup, bool isEditingMode, bool saveRights, Guid fromGroup, string selectedStage = null)
        {
            var title = isEditingMode ? Strings.Configurator.PermissionsEditor.GroupEditingHeader : Strings.Configurator.PermissionsEditor.AddingGroupHeader;
            GroupsEditorVm groupsEditorVm = this._permissionsViewModelsFactory.CreateGroupsEditorVm(userGroup, saveRights, fromGroup, title, selectedStage ?? string.Empty);
            groupsEditorVm.Finished += this.ReInitUsersAndGroupsTree;
            groupsEditorVm.GroupAdded += this.OnGroupAdded;
            groupsEditorVm.GroupEdited += this.OnGroupEdited;

            // Cleared right before the dialog so that a flag left over from an earlier dialog
            // cannot keep an abandoned new group.
            this._isGroupAddedOrEdited = false;
            var windowPresenterOptions = new WindowPresenterOptions(!this._disabledFeaturesInfo.IsServersDisabled());

            this._windowPresenter.ShowOkCancel(groupsEditorVm, windowPresenterOptions);
            // In adding mode, if no GroupAdded or GroupEdited event fired before ShowOkCancel
            // returned, the group is passed to RemoveUserGroup. In editing mode the group is never
            // removed here.
            if (!this._isGroupAddedOrEdited && !isEditingMode)
            {
                this._config.RemoveUserGroup(userGroup);
            }
        }

        /// <summary>
        /// Adds the new group to the tree and marks the dialog as saved, so the group is kept.
        /// </summary>
        private void OnGroupAdded(Guid groupId)
        {
            this._usersAndGroupsTreeBuilder.AddGroup(groupId);
            this._isGroupAddedOrEdited = true;
        }

        private void OnGroupEdited(Guid groupId)
        {
            this._usersAndGroupsTreeBuilder.EditGroup(groupId);
            this._isGroupAddedOrEdited = true;
        }

        /// <summary>
        /// The new user goes into the selected group or, when a user is selected, into that user's
        /// group. First throws if the selected user Id is not in the config.
        /// </summary>
        private void AddUser(object sender)
        {
            var currentGroupId = this.SelectedItem.Id;
            UserGroup currentGroup;
            if (this.SelectedItem.IsGroup)
            {
                currentGroup = this._config.GetGroupById(currentGroupId);
            }
            else
            {
                // Here currentGroupId actually holds a user Id; the group is taken from that user.
                currentGroup = this._config.Users.First(u => u.Id == currentGroupId).Group;
            }

            var user = new User();
            this.OpenUserEditingWindow(user, false, currentGroup);
        }

        /// <summary>
        /// Creates the user editor directly, not through the factory, and listens for its add and
        /// edit events to update the tree.
        /// </summary>
        private void OpenUserEditingWindow(User user, bool isEditingMode, UserGroup userGroup)
        {
            var title = isEditingMode ? Strings.Configurator.PermissionsEditor.EditingUserHeader : Strings.Configurator.PermissionsEditor.AddingUserHeader;
            UserPermissionsEditorVm userPermissionsEditorVm =
                new UserPermissionsEditorVm(this._config, user, this._disabledFeaturesInfo, this._userInteractiveService, this._windowPresenter, title, userGroup);
            userPermissionsEditorVm.UserAdded += this.OnUserAdded;
            userPermissionsEditorVm.UserEdited += this.OnUserEdited;

            this._windowPresenter.ShowOkCancel(userPermissionsEditorVm, new WindowPresenterOptions(false));
        }

        /// <summary>
        /// Adding a user changes the user and admin counts, so the delete permission of the
        /// selected item is recalculated.
        /// </summary>
        private void OnUserAdded(Guid newUserId)
        {
            this._usersAndGroupsTreeBuilder.AddUser(newUserId);
            this.UpdatePossibilityOfRemovingUserFromAdminsUserGroup();
        }

        private void OnUserEdited(Guid userId)
        {
            this._usersAndGroupsTreeBuilder.EditUser(userId);
        }

        /// <summary>
        /// Groups are ignored. The user is removed only after the confirmation from CanRemoveUser
        /// and only if the Id is still in the config.
        /// </summary>
        private void DeleteUser(UsersAndGroupsTreeViewModel item)
        {
            if (item.IsGroup)
            {
                return;
            }

            var canRemove = this._userInteractiveService.CanRemoveUser(item.Name);
            if (!canRemove)
            {
                return;
            }

            var user = this._config.Users.FirstOrDefault(u => u.Id == item.Id);
            if (user == null)
            {
                return;
            }

            // The user is removed from the config first, and its tree item is then removed using
            // the group Id read from the same user object. ReInit and the permission update then
            // work on the reduced user list.
            this._config.RemoveUser(user);
            this._usersAndGroupsTreeBuilder.RemoveUserTreeItem(user.Id, user.Group.Id);
            this.ReInitUsersAndGroupsTree();
            this.UpdatePossibilityOfRemovingUserFromAdminsUserGroup();

            // After a deletion the tree selection moves to the first group, so it never points at
            // the removed user.
            this._usersAndGroupsTreeBuilder.SelectFirstGroup();
        }

        /// <summary>
        /// Users are ignored. The confirmation is told whether the group still has users and
        /// whether bot integration exists. Only after it agrees are the config and tree entries
        /// removed and the views rebuilt.
        /// </summary>
        private void DeleteGroup(UsersAndGroupsTreeViewModel item)
        {
            if (!item.IsGroup)
            {
                return;
            }

            var botConfig = _config.BotServiceSettings;
            // Counts as existing when integration is not disabled, or when it is disabled but a
            // non-empty system token is still stored.
            var botIntegrationExists = !botConfig.IsBotServiceIntegrationDisabled || botConfig.SystemToken != Guid.Empty;
            
            var group = this._config.GetGroupById(item.Id);

            var hasUsers = _config.UserGroupHasUsers(group);

            var canRemove = this._userInteractiveService.CanRemoveUserGroup(item.Name, hasUsers, botIntegrationExists);
            if (!canRemove)
            {
                return;
            }

            this._config.RemoveUserGroup(group);
            this._usersAndGroupsTreeBuilder.RemoveGroupTreeItem(group.Id);
            this.ReInitUsersAndGroupsTree();
        }

        /// <summary>
        /// Called after deletions and whenever a group dialog finishes. The permission views are
        /// rebuilt only while a group is selected.
        /// </summary>
        private void ReInitUsersAndGroupsTree()
        {
            this.SortGroupsInConfig();
            if (this.SelectedItem != null && this.SelectedItem.IsGroup)
            {
                this.ReBuildTrees();
            }
        }

        private void SortGroupsInConfig()
        {
            var comparer = new UserGroupComparer(this._disabledFeaturesInfo);
            this._config.UserGroups.ToList().Sort(comparer);
        }

        /// <summary>
        /// Refills every read-only permission view for the selected group. Nothing happens when
        /// there is no selection or its Id is not a group in the config, so a selected user never
        /// reaches the fill calls.
        /// </summary>
        private void ReBuildTrees()
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            var currentGroup = this._config.GetGroupById(this.SelectedItem.Id);
            if (currentGroup == null)
            {
                return;
            }

            this.SecMapsStageVm.FillSecMapsList(currentGroup);
            this.GridTypesStageVm.FillGridsList(currentGroup);
            // The analytics, servers and plans views are filled only when their feature is
            // enabled; otherwise they keep their previous content.
            if (!this._disabledFeaturesInfo.IsAnalyticsDisabled())
            {
                this.AnalyticsStageVm.FillModulesList(currentGroup);
            }

            if (!this._disabledFeaturesInfo.IsServersDisabled())
            {
                this.ServersVm.FillServersList(currentGroup);
            }

            if (!this._disabledFeaturesInfo.IsPlansDisabled())
            {
                this.ReadonlyPlansPermissionTreeVm.ReBuildTree(this.Id);
            }

            this.SystemPermissionsTreeVm.InitializeReadonlyTree(this.SelectedItem.Id);

            this.ReadOnlyCamerasTreeVm.ReBuildTree(this.SelectedItem.Id);
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so this is harmless on a
        /// builder's first assignment.
        /// </summary>
        private void UnSubscribeToTreeBuilderEvents()
        {
            this._usersAndGroupsTreeBuilder.ContextMenuActionExecuted -= this.OnContextMenuActionExecuted;
            this._usersAndGroupsTreeBuilder.SelectionChanged -= this.ChangeSelectedUserOrGroup;
        }

        /// <summary>
        /// Menu actions on items that are not users-and-groups tree items are ignored. Remove
        /// chooses between group and user deletion, Copy goes to CopyGroup whatever the item type,
        /// and any other action only falls through to the permission update.
        /// </summary>
        private void OnContextMenuActionExecuted(ContextMenuActionWithInitiator contextMenuActionWithInitiator)
        {
            var selectedItem = contextMenuActionWithInitiator.TreeViewModel as UsersAndGroupsTreeViewModel;
            if (selectedItem == null)
            {
                return;
            }

            switch (contextMenuActionWithInitiator.ContextMenuAction)
            {
                case ContextMenuAction.Remove:
                    if (selectedItem.IsGroup)
                    {
                        this.DeleteGroup(selectedItem);
                    }
                    else
                    {
                        this.DeleteUser(selectedItem);
                    }

                    break;
                case ContextMenuAction.Edit:
                    this.EditUserOrGroup(selectedItem);
                    break;
                case ContextMenuAction.Copy:
                    this.CopyGroup(selectedItem);
                    break;
                // Unlike AddUser, an unknown user Id here gives a null group to the editor instead
                // of throwing.
                case ContextMenuAction.AddUser:
                    var groupForNewUser = selectedItem.IsGroup
                        ? this._config.GetGroupById(selectedItem.Id)
                        : this._config.Users.FirstOrDefault(u => u.Id == selectedItem.Id)?.Group;
                    this.OpenUserEditingWindow(new User(), false, groupForNewUser);
                    break;
            }

            // Runs after every handled action, but it recalculates CanDeleteUser for SelectedItem,
            // not for the item the menu was opened on.
            this.UpdatePossibilityOfRemovingUserFromAdminsUserGroup();
        }

        private void SubscribeToTreeBuilderEvents()
        {
            this._usersAndGroupsTreeBuilder.ContextMenuActionExecuted += this.OnContextMenuActionExecuted;
            this._usersAndGroupsTreeBuilder.SelectionChanged += this.ChangeSelectedUserOrGroup;
        }

        /// <summary>
        /// Sets whether the selected item may be deleted. With servers disabled, deletion needs
        /// more than one user overall. Otherwise a non-admin item is always deletable, and an admin
        /// item needs at least two users in admin groups: two admins give true, one gives false.
        /// </summary>
        private void UpdatePossibilityOfRemovingUserFromAdminsUserGroup()
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            // Example with servers disabled: three users give true, and a single remaining user
            // gives false.
            if (this.DisabledFeaturesInfo.IsServersDisabled())
            {
                this.SelectedItem.CanDeleteUser = this._config.Users.Count() > 1;
                return;
            }

            if (!this.SelectedItem.IsAdmin)
            {
                this.SelectedItem.CanDeleteUser = true;
                return;
            }

            // Counts users whose group is an admin group, including the selected one.
            var adminsCount = this._config.Users.Count(user => user.Group.IsAdmin);
            this.SelectedItem.CanDeleteUser = adminsCount > 1;
        }

        /// <summary>
        /// The method is async void because it is bound to a command. It does nothing unless
        /// bot-service integration is active, and the wait dialog stays up across both awaited
        /// requests.
        /// </summary>
        private async void UpdateBotServiceParameters(object o)
        {
            if (!this._config.IsBotServiceIntegrationActive())
            {
                return;
            }

            try
            {
                this._waitDialog.Show(true);
                // Prepared for a single long operation with no caption.
                this._waitDialog.PrepareForLongOperations(1, string.Empty);

                var response = await this._botServiceMonitoringVm.RefreshSubscriptionParametersAsync();
                // If the handler reports the subscription response as an error (returns true), the
                // user list is not refreshed; the finally block still closes the wait dialog.
                if (this._errorResponseHandler.HandleErrors(response, null, null, null, null, Strings.Configurator.BotService.ResponseError.LicenceParametersForbidden))
                {
                    return;
                }

                var usersResponse = await this.BotUserListVm.UpdateUsersListAsync();
                this._errorResponseHandler.HandleErrors(usersResponse, null);
            }
            finally
            {
                // Runs on every exit path after the dialog was shown, including the early return
                // and exceptions from either request.
                this._waitDialog.Close();
            }
        }

        /// <summary>
        /// Only users are edited by this command. An Id missing from the config opens the editor
        /// with a null user and a null group.
        /// </summary>
        private void EditUserExecuted(object o)
        {
            if (this.SelectedItem.IsGroup)
            {
                return;
            }

            var user = this._config.Users.FirstOrDefault(u => u.Id == this.SelectedItem.Id);
            this.OpenUserEditingWindow(user, true, user?.Group);
        }

        /// <summary>
        /// The group check is repeated inside DeleteUser; groups are deleted only through the
        /// context menu.
        /// </summary>
        private void DeleteUserExecuted(object o)
        {
            if (this.SelectedItem.IsGroup)
            {
                return;
            }

            this.DeleteUser(this.SelectedItem);
        }

        /// <summary>
        /// The command parameter's string form is resolved as a type name. Type.GetType returns
        /// null when the name does not resolve, and then nothing opens. The full type name becomes
        /// the selected stage of the group editor, which opens in editing mode with rights kept.
        /// </summary>
        private void OpenGroupEditorWithStage(object o)
        {
            var type = Type.GetType(o.ToString());
            if (type == null)
            {
                return;
            }

            var group = this._config.GetGroupById(this.SelectedItem.Id);
            this.OpenGroupEditingWindow(group, true, true, Guid.Empty, type.FullName);
        }
    }
}
