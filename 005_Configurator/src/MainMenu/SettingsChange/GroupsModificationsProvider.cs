/*
 * Reports user groups that were changed, added or removed between an initial and a current
 * configuration, in that order, under the Groups category and UserGroups stage. Groups are matched
 * by Id via GetGroupById on the other configuration. A group present in both counts as changed
 * when EqualityHelper.AreObjectsTheSame finds the two objects different.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Gardalor.Util;
	using System.Collections.Generic;
	using System.Linq;

	internal class GroupsModificationsProvider : IModificationsProvider
	{
		private CommonConfig _initialConfig;

		private CommonConfig _currentConfig;

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_initialConfig = initialConfig;
			_currentConfig = currentConfig;
			// These calls only build lazy queries; the configurations are read when AddRange
			// enumerates them, so the fields set above must still hold the same configurations
			// then.
			IEnumerable<ModificationInfo> addedModifications = GetAddedModifications(GetAddedGroups());
			IEnumerable<ModificationInfo> removedModifications = GetRemovedModifications(GetRemovedGroups());
			IEnumerable<ModificationInfo> changedModifications = GetChangedModifications(GetModifiedGroups());
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			// Changed entries come first here, unlike the cameras, plans and maps providers, which
			// list added ones first.
			modifications.AddRange(changedModifications);
			modifications.AddRange(addedModifications);
			modifications.AddRange(removedModifications);
			return modifications;
		}

		private IEnumerable<UserGroup> GetModifiedGroups()
		{
			return from currentGroup in _currentConfig.UserGroups
				   where IsGroupModified(currentGroup)
				   select currentGroup;
		}

		/// <summary>
		/// A group missing from the initial configuration returns false here, so an added group is
		/// never also reported as changed.
		/// </summary>
		private bool IsGroupModified(UserGroup currentGroup)
		{
			if (IsGroupNotInInitialConfig(currentGroup))
			{
				return false;
			}
			UserGroup initialGroup = _initialConfig.GetGroupById(currentGroup.Id);
			return !EqualityHelper.AreObjectsTheSame(initialGroup, currentGroup);
		}

		private IEnumerable<UserGroup> GetRemovedGroups()
		{
			return _initialConfig.UserGroups.Where(IsGroupNotInCurrentConfig);
		}

		private IEnumerable<UserGroup> GetAddedGroups()
		{
			return _currentConfig.UserGroups.Where(IsGroupNotInInitialConfig);
		}

		private bool IsGroupNotInInitialConfig(UserGroup userGroup)
		{
			return _initialConfig.GetGroupById(userGroup.Id) == null;
		}

		private bool IsGroupNotInCurrentConfig(UserGroup userGroup)
		{
			return _currentConfig.GetGroupById(userGroup.Id) == null;
		}

		/// <summary>
		/// Uses the Id and Name from whichever configuration the group came from, so removed groups
		/// carry their initial values.
		/// </summary>
		private static ModificationInfo GetModificationInfo(UserGroup userGroup, ModificationType modificationType)
		{
			return new ModificationInfo(SettingsCategory.Groups, ConfigStages.UserGroups, modificationType, userGroup.Id, userGroup.Name);
		}

		private static IEnumerable<ModificationInfo> GetAddedModifications(IEnumerable<UserGroup> addedGroups)
		{
			return from userGroup in addedGroups
				   select GetModificationInfo(userGroup, ModificationType.Added);
		}

		private static IEnumerable<ModificationInfo> GetRemovedModifications(IEnumerable<UserGroup> removedGroups)
		{
			return from userGroup in removedGroups
				   select GetModificationInfo(userGroup, ModificationType.Removed);
		}

		private static IEnumerable<ModificationInfo> GetChangedModifications(IEnumerable<UserGroup> modifiedGroups)
		{
			return from userGroup in modifiedGroups
				   select GetModificationInfo(userGroup, ModificationType.Changed);
		}
	}
}
