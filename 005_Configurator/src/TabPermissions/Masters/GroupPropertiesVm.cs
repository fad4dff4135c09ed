/*
 * Backs the general-settings stage of the group editor: it edits a user group's name, comment and
 * category, and writes them back into that group object. Each GroupName change is checked against
 * the other groups in the shared configuration, and the outcome is recorded in ErrorState. Each
 * Category change immediately calls SaveChanges and then raises CategoryChanged, so subscribers
 * see the group's updated access flags. The constructor loads the fields from the group in a fixed
 * order so that the SaveChanges call from the Category setter writes back the loaded name and
 * comment rather than empty values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Gardalor.Config;
using GUISDK.Helpers;

namespace Configurator.TabPermissions.Masters
{
    internal class GroupPropertiesVm : BaseViewModel, IStage
    {
        /// <summary>
        /// The group being edited; SaveChanges writes into this object directly.
        /// </summary>
        private readonly UserGroup _currentGroup;

        /// <summary>
        /// Holds all user groups; used only to look for name clashes.
        /// </summary>
        private readonly CommonConfig _config;

        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

        /// <summary>
        /// Set by the editor when this stage becomes or stops being the selected one.
        /// </summary>
        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        /// <summary>
        /// Stage caption; the constructor picks it based on whether the junior-admin feature is
        /// disabled.
        /// </summary>
        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            private set { NotifyPropertySet(() => Name, value); }
        }

        public ErrorState ErrorState
        {
            get { return NotifyPropertyGet(() => ErrorState); }
            set { NotifyPropertySet(() => ErrorState, value); }
        }

        public string GroupName
        {
            get { return NotifyPropertyGet(() => GroupName); }
            // Checks run in order and the first one that fails sets the state. For example, say
            // group A is named "Ops" and group B is named "Guards". Typing "Guards" into A gives
            // NameAlreadyExist, while keeping "Ops" passes, because A's own Id is excluded from
            // the clash check.
            set
            {
                NotifyPropertySet(() => GroupName, value);
                if (string.IsNullOrEmpty(GroupName))
                {
                    ErrorState = ErrorState.EmptyName;
                    return;
                }

                if (_config.UserGroups.Any(a => a.Name == GroupName && a.Id != _currentGroup.Id))
                {
                    ErrorState = ErrorState.NameAlreadyExist;
                    return;
                }

                // A true result here means the name contains symbols that are not allowed.
                if (UserExtensions.CheckNameForExceptionalSymbols(GroupName))
                {
                    ErrorState = ErrorState.InvalidCharactersInName;
                    return;
                }

                ErrorState = ErrorState.None;
            }
        }

        public string Comment
        {
            get { return NotifyPropertyGet(() => Comment); }
            set { NotifyPropertySet(() => Comment, value); }
        }

        public GroupCategory Category
        {
            get { return NotifyPropertyGet(() => Category); }
            // SaveChanges runs before the event is raised, so a handler that reads the group's
            // flags sees the new category already applied.
            set
            {
                NotifyPropertySet(() => Category, value);
                SaveChanges();
                CategoryChanged?.Invoke(this, _currentGroup);
            }
        }

        /// <summary>
        /// The category choice is offered only when the junior-admin feature is enabled.
        /// </summary>
        public bool CategoryVisibility => !_disabledFeaturesInfo.DisableJuniorAdmin();

        public event EventHandler<UserGroup> CategoryChanged;

        public GroupPropertiesVm(UserGroup currentGroup, CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            _currentGroup = currentGroup;

            _disabledFeaturesInfo = disabledFeaturesInfo;
            _config = config;

            // The caption is "group settings" when junior admins are disabled, and "name and role"
            // otherwise.
            Name = disabledFeaturesInfo.DisableJuniorAdmin()
                ? Localization.Strings.Configurator.PermissionsEditor.GroupSettings
                : Localization.Strings.Configurator.PermissionsEditor.NameAndRole;

            if (currentGroup != null)
            {
                // Name and Comment must be assigned before Category, because the Category setter
                // calls SaveChanges, which copies both of them into the group.
                GroupName = currentGroup.Name;
                Comment = currentGroup.Comment;
                if (currentGroup.IsOperator)
                {
                    // The CategoryChanged raised here reaches no editor handler, because the
                    // editor subscribes only after this constructor returns.
                    Category = GroupCategory.Operator;
                }
                else
                {
                    Category = GroupCategory.JuniorAdmininstartor;
                }
            }
        }

        /// <summary>
        /// Always copies name and comment. Access flags are changed only when the junior-admin
        /// feature is enabled. Junior administrator sets CanConfigure true and clears
        /// FullConfigAccess and CanAccessNewCamera. Operator clears CanConfigure, sets
        /// FullConfigAccess, and leaves CanAccessNewCamera unchanged.
        /// </summary>
        public void SaveChanges()
        {
            _currentGroup.Name = GroupName;
            _currentGroup.Comment = Comment;
            if (!_disabledFeaturesInfo.DisableJuniorAdmin())
            {
                if (Category == GroupCategory.JuniorAdmininstartor)
                {
                    _currentGroup.CanConfigure = true;
                    _currentGroup.FullConfigAccess = false;
                    _currentGroup.CanAccessNewCamera = false;
                    return;
                }

                if (Category == GroupCategory.Operator)
                {
                    _currentGroup.CanConfigure = false;
                    _currentGroup.FullConfigAccess = true;
                }
            }
        }

        /// <summary>
        /// This stage keeps no derived state, so there is nothing to reload when it is selected
        /// again.
        /// </summary>
        public void Reinitialize()
        {
        }
    }
}
