/*
 * Backs the dialog that adds or edits one user entry of a CommonConfig: either a local account
 * with a name and password, or, in domain mode, Active Directory users and groups picked in an
 * embedded selector. The constructor snapshots the incoming user, fills the bound properties, and
 * treats the user as new when its Id is not found in the config. Edits go into the bound User and
 * the view-model fields. Only OK, through TryProcessOkAsync and SaveUserAndClose, writes them into
 * the config and raises UserAdded or UserEdited. Cancel restores an existing user from the
 * snapshot, and password changes arrive from a child dialog as plain text and are hashed here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Config;
using Gardalor.GUI;
using CommonTools;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.ActiveDirectory.ViewModel;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization.Strings.Configurator;
using Configurator.TabPermissions.ActiveDirectory.Views;

namespace Configurator.TabPermissions.Masters
{
    // The tab's view PermissionsEditor (this namespace) would shadow the strings class.
    using PermissionsEditor = Localization.Strings.Configurator.PermissionsEditor;

    [View(typeof(UserPermissionsEditorView))]
    internal class UserPermissionsEditorVm : ViewModelWithOkCancelOptions
    {
        public CommonConfig Config
        {
            get => NotifyPropertyGet(() => Config);
            set => NotifyPropertySet(() => Config, value);
        }

        /// <summary>
        /// Turning domain mode on for a new user builds the AD selector the first time. The
        /// AdEditor null check keeps later toggles from rebuilding it, and existing users never get
        /// one.
        /// </summary>
        public bool IsDomainMode
        {
            get => NotifyPropertyGet(() => IsDomainMode);
            set
            {
                NotifyPropertySet(() => IsDomainMode, value);
                if (IsDomainMode && AdEditor == null && IsNewUser)
                    InitAd();
            }
        }

        public bool IsDomainModeEnabled
        {
            get => NotifyPropertyGet(() => IsDomainModeEnabled);
            private set => NotifyPropertySet(() => IsDomainModeEnabled, value);
        }

        public bool IsNewUser
        {
            get => NotifyPropertyGet(() => IsNewUser);
            private set => NotifyPropertySet(() => IsNewUser, value);
        }

        /// <summary>
        /// Copy of the user as it was passed in. Cancel uses it to restore the user, and the
        /// duplicate-name check uses it to skip the user's own Id.
        /// </summary>
        private readonly User _originalUser;

        public UserControl AdEditor
        {
            get => NotifyPropertyGet(() => AdEditor);
            set => NotifyPropertySet(() => AdEditor, value);
        }

        /// <summary>
        /// Set only by InitAd, and read by CanProcessOk and SaveUserAndClose when a new domain user
        /// is being added.
        /// </summary>
        private SelectDomainObjectsViewModel _selectDomainUserViewModel;
        public User User
        {
            get => NotifyPropertyGet(() => User);
            set => NotifyPropertySet(() => User, value);
        }

        public string OriginalUserName
        {
            get => NotifyPropertyGet(() => OriginalUserName);
            set => NotifyPropertySet(() => OriginalUserName, value);
        }

        public string Comment
        {
            get => NotifyPropertyGet(() => Comment);
            set => NotifyPropertySet(() => Comment, value);
        }

        public ICommand ChangePasswordCommand
        {
            get => NotifyPropertyGet(() => ChangePasswordCommand);
            set => NotifyPropertySet(() => ChangePasswordCommand, value);
        }

        /// <summary>
        /// Validates on every set and puts the first failure into ErrorState, checked in this
        /// order: empty, taken by another user of the same kind (local or external, different Id),
        /// then exceptional symbols. For example, a name that another local user already has gives
        /// NameAlreadyExist even if it also has invalid characters. The setter reads Config and
        /// _originalUser, so both must be assigned before the first set.
        /// </summary>
        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            set
            {
                NotifyPropertySet(() => Name, value);
                if (string.IsNullOrEmpty(Name))
                {
                    ErrorState = ErrorState.EmptyName;
                    return;
                }

                if (Config.Users.Any(a => a.Name == Name && a.Id != _originalUser.Id && a.IsExternal == _originalUser.IsExternal))
                {
                    ErrorState = ErrorState.NameAlreadyExist;
                    return;
                }

                if (UserExtensions.CheckNameForExceptionalSymbols(Name))
                {
                    ErrorState = ErrorState.InvalidCharactersInName;
                    return;
                }


                ErrorState = ErrorState.None;
            }
        }

        public ErrorState ErrorState
        {
            get => NotifyPropertyGet(() => ErrorState);
            set => NotifyPropertySet(() => ErrorState, value);
        }

        /// <summary>
        /// Reads and writes the bound User's group directly, so a pick changes User at once; for
        /// existing users Cancel undoes it by copying the snapshot back.
        /// </summary>
        public UserGroup SelectedUserGroup
        {
            get => User.Group;
            set
            {
                NotifyPropertySet(() => SelectedUserGroup, value);
                User.Group = value;
            }
        }

        public ObservableCollection<UserGroup> UserGroups
        {
            get => NotifyPropertyGet(() => UserGroups);
            set => NotifyPropertySet(() => UserGroups, value);
        }

        /// <summary>
        /// Write-only entry for a new plain-text password from ChangePassword. It keeps the text
        /// for SaveUserAndClose and recomputes the hash and its displayed prefix.
        /// </summary>
        public string UserPasswordNoHash
        {
            set
            {
                _userPasswordNoHash = value;
                UserPasswordHash = MD5Helper.MD5HashWithCheckEmpty(value);
            }
        }

        /// <summary>
        /// Keeps the full hash and exposes its first six characters as PasswordToLock, or the whole
        /// hash when it has six characters or fewer. An empty hash gives an empty PasswordToLock,
        /// which ChangePassword treats as no password set.
        /// </summary>
        private string UserPasswordHash
        {
            set
            {
                _userPasswordHash = value;
                PasswordToLock = _userPasswordHash.Length > 6 ? _userPasswordHash.Substring(0, 6) : _userPasswordHash;
            }
        }

        public string PasswordToLock
        {
            get => NotifyPropertyGet(() => PasswordToLock);
            set => NotifyPropertySet(() => PasswordToLock, value);
        }

        public DisabledFeaturesInfo DisabledFeaturesInfo { get; }

        /// <summary>
        /// Raised with the Id of each user written to the config; a multi-selection in domain mode
        /// raises UserAdded once for each object added.
        /// </summary>
        public event Action<Guid> UserAdded;
        public event Action<Guid> UserEdited;

        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IWindowPresenter _windowPresenter;
        private string _userPasswordNoHash;
        private string _userPasswordHash;

        public UserPermissionsEditorVm(CommonConfig config, User user, DisabledFeaturesInfo disabledFeaturesInfo,
            IUserInteractiveService userInteractiveService, IWindowPresenter windowPresenter, string title, UserGroup userGroup = null) : base(title)
        {
            // The snapshot, Id included, is taken before any property is set, so Cancel can
            // restore the exact earlier state.
            _originalUser = new User();
            _originalUser.CopyWithId(user);
            DisabledFeaturesInfo = disabledFeaturesInfo;
            _userInteractiveService = userInteractiveService;
            _windowPresenter = windowPresenter;
            // Config must be set before Name below, because the Name setter searches Config.Users.
            Config = config;

            User = user;

            ChangePasswordCommand = new RelayCommand(ChangePassword);

            Comment = user.Comment;
            // External users show their AD full name or group name instead of User.Name; an
            // external user of any other type leaves Name and OriginalUserName unset here.
            if (user.IsExternal)
            {
                if (user is ActiveDirectoryUser domainUser)
                {
                    Name = domainUser.FullUserName;
                    OriginalUserName = domainUser.FullUserName;
                    Comment = domainUser.Comment;
                }
                else if (user is ActiveDirectoryGroup domainGroup)
                {
                    Name = domainGroup.GroupName;
                    OriginalUserName = domainGroup.GroupName;
                    Comment = domainGroup.Comment;
                }
            }
            else
            {
                OriginalUserName = _originalUser.Name;
                Name = user.Name;
            }

            // Starts from the stored hash, so SaveUserAndClose reapplies a password only when
            // ChangePassword has produced a different hash.
            UserPasswordHash = user.PassHash;

            var groups = config.UserGroups.ToList();
            var sortedGroups = GetSortedGroups(groups);
#pragma warning disable 612
            UserGroups = new ObservableCollection<UserGroup>(sortedGroups);
#pragma warning restore 612
            // Preselects by Id rather than by reference. If no group matches, the selection and
            // User.Group become null and CanProcessOk stays false.
            if (userGroup != null)
                SelectedUserGroup = UserGroups.FirstOrDefault(a => a.Id == userGroup.Id);

            // Must run before IsDomainMode is set below, because the IsDomainMode setter calls
            // InitAd only when IsNewUser is already true.
            if (config.GetUserById(user.Id) == null)
                IsNewUser = true;

            IsDomainModeEnabled = !disabledFeaturesInfo.IsAdReadDisabled();
            IsDomainMode = user.IsExternal;
        }

        /// <summary>
        /// Returns groups alphabetically when TryIgnoreAdminFlag is true. Otherwise admin groups
        /// come first in config order, then the rest alphabetically; for example [Ops, Admins
        /// (admin), Audit] gives [Admins, Audit, Ops].
        /// </summary>
        private IEnumerable<UserGroup> GetSortedGroups(List<UserGroup> groups)
        {
            if (DisabledFeaturesInfo.TryIgnoreAdminFlag())
            {
                return groups.OrderBy(group => group.Name);
            }
            var admins = groups.Where(group => group.IsAdmin).ToList();
            var others = groups.Except(admins).OrderBy(group => group.Name);
#pragma warning disable 612
            var result = new List<UserGroup>();
#pragma warning restore 612
            result.AddRange(admins);
            result.AddRange(others);
            return result;
        }

        /// <summary>
        /// Opens the password dialog, titled for adding or for changing. The new password reaches
        /// this view model only through the NewPasswordNoHash event, and it is written to User only
        /// on OK.
        /// </summary>
        private void ChangePassword(object o)
        {
            string title = string.IsNullOrEmpty(PasswordToLock) ? PermissionsEditor.AddPassword : PermissionsEditor.ChangePasswordAction;
            var passwordValidator = new PasswordValidator();
            ChangeUserPasswordVm vm = new ChangeUserPasswordVm(_userInteractiveService, passwordValidator, title);
            vm.NewPasswordNoHash += newPasswordNoHash => { UserPasswordNoHash = newPasswordNoHash; };
            var opt = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
            _windowPresenter.ShowOkCancel(vm, opt);
        }

        /// <summary>
        /// In domain mode it adds every selected AD object, or for an existing entry updates only
        /// its group; in local mode it copies name, password, group and comment. Existing entries
        /// are updated on the instance the config returns for the Id, and UserEdited is raised
        /// afterwards.
        /// </summary>
        private void SaveUserAndClose()
        {
            User.Comment = Comment;

            if (IsDomainMode)
            {
                if (IsNewUser)
                {
                    foreach (var user in _selectDomainUserViewModel.GetSelectedObjects())
                    {
                        AddNewUser(user);
                    }
                }
                else
                {
                    var originalUsr = Config.GetUserById(User.Id);
                    originalUsr.Group = User.Group;
                    UserEdited?.Invoke(User.Id);
                }
            }
            else
            {
                User.Name = Name;
                // A different hash means ChangePassword ran, so the kept plain text is applied to
                // User.
                if (_userPasswordHash != User.PassHash)
                {
                    User.ApplyPassword(_userPasswordNoHash);
                }

                if (IsNewUser)
                {
                    Config.AddUser(User);
                    UserAdded?.Invoke(User.Id);
                }
                else
                {
                    var originalUsr = Config.GetUserById(User.Id);
                    originalUsr.Group = User.Group;
                    originalUsr.Name = User.Name;
                    originalUsr.PassHash = User.PassHash;
                    originalUsr.Comment = User.Comment;
                    UserEdited?.Invoke(User.Id);
                }
            }
        }

        /// <summary>
        /// The new view is cast to ICredentialsProvider and handed to its own view model, which
        /// then becomes that view's DataContext.
        /// </summary>
        private void InitAd()
        {
            AdEditor = new SelectDomainUserWindow(); 
            _selectDomainUserViewModel = new SelectDomainObjectsViewModel((ICredentialsProvider)AdEditor);

            AdEditor.DataContext = _selectDomainUserViewModel;
        }

        private void AddNewUser(User user)
        {
            // Falls back to the config's first group when none is selected.
            user.Group = SelectedUserGroup ?? Config.UserGroups.FirstOrDefault();
            try
            {
                Config.AddUser(user);
            }
            catch (Exception ex)
            {
                CommonConfig.CommonConfigLogger.LogDebugException(ex, "Ошибка при создании пользователя");
                return;
            }

            UserAdded?.Invoke(user.Id);
        }

        /// <summary>
        /// Local mode needs a valid name and a group. Editing a domain entry needs only a group,
        /// and adding domain entries also needs at least one selected AD object.
        /// </summary>
        protected override bool CanProcessOk(object o)
        {
            bool result;
            if (!IsDomainMode)
#pragma warning disable 612
                result = ErrorState == ErrorState.None && SelectedUserGroup != null;
            else if (!IsNewUser)
                result = SelectedUserGroup != null;
            else
                result = _selectDomainUserViewModel.GetSelectedObjects().Any() && SelectedUserGroup != null;
#pragma warning restore 612
            return result;
        }

        protected override Task<bool> TryProcessOkAsync()
        {
            SaveUserAndClose();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only existing users are restored; a new user was never added to the config, so its edits
        /// are simply dropped.
        /// </summary>
        protected override bool TryProcessCancel()
        {
            if (!IsNewUser)
            {
                User.CopyWithId(_originalUser);
            }
            return true;
        }
    }
}
