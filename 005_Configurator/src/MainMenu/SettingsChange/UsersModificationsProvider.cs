/*
 * Reports users added, removed or changed between the current and initial configurations as
 * entries with the Users category and stage. Users are matched by id through GetUserById.
 * GetModifications stores both configs and then materializes added, removed and changed entries in
 * that order. A user present in both configs counts as changed only when one of six fields
 * differs, compared field by field rather than by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.MainMenu.SettingsChange
{
    internal class UsersModificationsProvider : IModificationsProvider
    {
        private CommonConfig _initialConfig;
        private CommonConfig _currentConfig;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _currentConfig = currentConfig;
            _initialConfig = initialConfig;

            var addedModifications = GetAddedModifications(GetAddedUsers());
            var removedModifications = GetRemovedModifications(GetRemovedUsers());
            var changedModifications = GetChangedModifications(GetChangedUsers());

            var result = new List<ModificationInfo>();
            result.AddRange(addedModifications);
            result.AddRange(removedModifications);
            result.AddRange(changedModifications);

            return result;
        }

        private IEnumerable<User> GetAddedUsers()
        {
            return _currentConfig.Users.Where(IsUserNotInInitialConfig);
        }

        private IEnumerable<User> GetRemovedUsers()
        {
            return _initialConfig.Users.Where(IsUserNotInCurrentConfig);
        }

        private IEnumerable<User> GetChangedUsers()
        {
            return _currentConfig.Users.Where(IsUserModified);
        }

        /// <summary>
        /// A null lookup marks the user as added here and, in the next method, a missing one as
        /// removed.
        /// </summary>
        private bool IsUserNotInInitialConfig(User currentUser)
        {
            return _initialConfig.GetUserById(currentUser.Id) == null;
        }

        private bool IsUserNotInCurrentConfig(User initialUser)
        {
            return _currentConfig.GetUserById(initialUser.Id) == null;
        }

        private bool IsUserModified(User currentUser)
        {
            // New users are skipped, so a user is never reported as both Added and Changed.
            if (IsUserNotInInitialConfig(currentUser))
            {
                return false;
            }

            var oldUser = _initialConfig.GetUserById(currentUser.Id);

            // Only these six fields are checked, and any other User property can change without
            // producing an entry. Name is compared with ordinal equality, so a change of case
            // alone counts as a rename.
            var isUserNameChanged = oldUser.Name != currentUser.Name;
            var isUserPassChanged = oldUser.PassHash != currentUser.PassHash;
            var isUserCreationDateChanged = oldUser.CreationDateUtcInCurrentCulture != currentUser.CreationDateUtcInCurrentCulture;
            var isUserCommentChanged = oldUser.Comment != currentUser.Comment;
            var isUserBlockedChanged = oldUser.IsBlocked != currentUser.IsBlocked;
            var isExternalUserChanged = oldUser.IsExternal != currentUser.IsExternal;

            return isUserNameChanged || isUserPassChanged || isUserCreationDateChanged || isUserCommentChanged || isUserBlockedChanged || isExternalUserChanged;
        }

        private static IEnumerable<ModificationInfo> GetAddedModifications(IEnumerable<User> addedUsers)
        {
            return addedUsers.Select(user => GetModificationInfo(user, ModificationType.Added));
        }

        private static IEnumerable<ModificationInfo> GetRemovedModifications(IEnumerable<User> removedUsers)
        {
            return removedUsers.Select(user => GetModificationInfo(user, ModificationType.Removed));
        }

        private static IEnumerable<ModificationInfo> GetChangedModifications(IEnumerable<User> modifiedUsers)
        {
            return modifiedUsers.Select(user => GetModificationInfo(user, ModificationType.Changed));
        }

        private static ModificationInfo GetModificationInfo(User user, ModificationType modificationType)
        {
            // The user name becomes SourceName, which IsEqual compares. Renaming a user again
            // therefore makes the detector report the old Changed entry as removed and a new one
            // as added.
            return new ModificationInfo(SettingsCategory.Users, ConfigStages.Users, modificationType, user.Id, user.Name);
        }
    }
}
