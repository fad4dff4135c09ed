/*
 * Builds and maintains a two-level tree under a caller-supplied root, with group nodes whose
 * children are user nodes, mirroring the users and groups in a CommonConfig. Build fills the tree
 * from the config, and the Add, Remove and Edit methods patch single nodes by Guid after the
 * config has changed. Selection and context-menu events of every node created here are routed back
 * to this class, which re-raises them as SelectionChanged and ContextMenuActionExecuted. Unless
 * the junior-admin feature is disabled, user changes also refresh which admin nodes may be
 * deleted.
 */
using System;
using System.Linq;
using Gardalor.ActiveDirectory;
using Gardalor.Config;
using GUISDK;

namespace Configurator.TabPermissions
{
	internal class UsersAndGroupsTreeBuilder
	{
		public event Action<UsersAndGroupsTreeViewModel> SelectionChanged;
		public event Action<ContextMenuActionWithInitiator> ContextMenuActionExecuted;

		private readonly CommonConfig _config;
		private readonly TreeViewModel _root;
		private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
		/// <summary>
		/// Read once here, while the node factories call IsJuniorAdminDisabled again for each node.
		/// </summary>
		private readonly bool _isJuniorAdminDisabled;

		public UsersAndGroupsTreeBuilder(TreeViewModel rootTree, CommonConfig config,
			DisabledFeaturesInfo disabledFeaturesInfo)
		{
			_root = rootTree;
			_config = config;
			_disabledFeaturesInfo = disabledFeaturesInfo;
			_isJuniorAdminDisabled = disabledFeaturesInfo.IsJuniorAdminDisabled();
		}

		/// <summary>
		/// Groups must exist before users, because FillUsers attaches each user to an existing
		/// group node; Build adds to whatever the root already holds and does not clear it.
		/// </summary>
		public void Build()
		{
			FillGroups();
			FillUsers();
			ExpandAllGroups();
			SelectFirstGroup();
			if (!_isJuniorAdminDisabled)
				UpdateAdminUserItems();
		}

		public void AddUser(Guid newUserId)
		{
			// The user must already be in the config and its group node in the tree, otherwise
			// GetGroupTreeItemById throws GardalorException.
			var user = _config.GetUserById(newUserId);
			var newUser = CreateUserTreeItem(user);
			var userGroup = GetGroupTreeItemById(user.Group.Id);
			InsertAlphabeticallyExceptAdmin(userGroup, newUser);
			newUser.SelectionChanged += RaiseNewItemWasSelected;
			newUser.IsSelectedInEditor = true;
			newUser.Parent.IsExpanded = true;
			if (!_isJuniorAdminDisabled)
				UpdateAdminUserItems();
		}

		public void AddGroup(Guid groupId)
		{
			var group = _config.GetGroupById(groupId);
			var newGroup = CreateGroupTreeItem(group);
			InsertAlphabeticallyExceptAdmin(_root, newGroup);
			newGroup.SelectionChanged += RaiseNewItemWasSelected;
			newGroup.IsSelectedInEditor = true;
		}

		public void RemoveUserTreeItem(Guid userToDeleteId, Guid groupId)
		{
			// An unknown group throws, while a user that is missing from a known group is silently
			// ignored.
			var groupTreeItem = GetGroupTreeItemById(groupId);
			UsersAndGroupsTreeViewModel userToDelete;
			if (!TryGetUserTreeItemByIdInGroup(userToDeleteId, groupTreeItem, out userToDelete))
				return;
			groupTreeItem.Children.Remove(userToDelete);
			if(!_isJuniorAdminDisabled)
				UpdateAdminUserItems();
		}

		public void RemoveGroupTreeItem(Guid groupId)
		{
			var groupTreeItem = GetGroupTreeItemById(groupId);
			while (groupTreeItem.ChildCount > 0)
				groupTreeItem.Children.RemoveAt(0);
			_root.Children.Remove(groupTreeItem);
		}

		public void EditGroup(Guid groupId)
		{
			// A fresh node is built from the config only to copy its fields onto the existing
			// node, which keeps its children, subscriptions and admin flags.
			var group = _config.GetGroupById(groupId);
			var updatedGroupTreeItem = CreateGroupTreeItem(group);
			UpdateGroupTreeItem(updatedGroupTreeItem);
		}

		public void EditUser(Guid userId)
		{
			var user = _config.GetUserById(userId);
			var newParent = GetGroupTreeItemById(user.Group.Id);
			// The old parent is found by searching the whole tree, so the user node must still be
			// present.
			var oldParent = GetUserTreeItemById(userId).Parent;
			var updatedUserGroupTreeItem = CreateUserTreeItem(user);
			UpdateUserTreeItem(oldParent, newParent, updatedUserGroupTreeItem);
			if (!_isJuniorAdminDisabled)
				UpdateAdminUserItems();
		}

		public void UpdateAdminUserItems()
		{
			// Counts admin users in the config, not the tree, so external users hidden by
			// FillUsers still count: with one admin canDelete is false, and with two it is true
			// for each admin node.
			var adminCount = _config.Users.Count(user => user.Group.IsAdmin);
			var canDelete = adminCount > 1;
			_root.PerformActionOnNodes(model =>
			{
				var item = model as UsersAndGroupsTreeViewModel;
				// Group nodes also carry IsAdmin, so the admin group node gets the same flag.
				if (item == null || !item.IsAdmin)
					return;
				item.IsDeleteItemEnabled = canDelete;
			}, recursive: true);
		}

		public void SelectFirstGroup()
		{
			if (_root.ChildCount > 0)
				_root.Children[0].IsSelectedInEditor = true;
		}

		private void UpdateGroupTreeItem(UsersAndGroupsTreeViewModel updatedGroupTreeItem)
		{
			var groupToUpdate = GetGroupTreeItemById(updatedGroupTreeItem.Id);
			groupToUpdate.Name = updatedGroupTreeItem.Name;
			groupToUpdate.Comment = updatedGroupTreeItem.Comment;
			groupToUpdate.IsBlocked = updatedGroupTreeItem.IsBlocked;
			groupToUpdate.CreationDate = updatedGroupTreeItem.CreationDate;
			groupToUpdate.IsInternal = updatedGroupTreeItem.IsInternal;
		}

		/// <summary>
		/// If the user stays in the same group, the new node replaces the old one at the same
		/// index. If it moves, the old node is removed and the new one is appended to the end of
		/// the new group, which is then expanded. If no match is found, the node is also appended.
		/// </summary>
		private void UpdateUserTreeItem(TreeViewModel oldParent, TreeViewModel newParent, UsersAndGroupsTreeViewModel updatedUserGroupTreeItem)
		{
			for (var i = 0; i < oldParent.ChildCount; i++)
			{
				var userGroupItemToUpdate = oldParent.Children[i] as UsersAndGroupsTreeViewModel;
				if (userGroupItemToUpdate == null || userGroupItemToUpdate.Id != updatedUserGroupTreeItem.Id)
					continue;
				oldParent.Children.RemoveAt(i);
				if (newParent != oldParent)
					break;
				newParent.Children.Insert(i, updatedUserGroupTreeItem);
				updatedUserGroupTreeItem.SelectionChanged += RaiseNewItemWasSelected;
				updatedUserGroupTreeItem.IsSelectedInEditor = true;
				return;
			}
			newParent.Children.Add(updatedUserGroupTreeItem);
			newParent.IsExpanded = true;
			updatedUserGroupTreeItem.SelectionChanged += RaiseNewItemWasSelected;
			updatedUserGroupTreeItem.IsSelectedInEditor = true;
		}

		/// <summary>
		/// Searches only the root's direct children, the group nodes.
		/// </summary>
		private UsersAndGroupsTreeViewModel GetGroupTreeItemById(Guid groupId)
		{
			for (var i = 0; i < _root.ChildCount; i++)
			{
				var group = _root.Children[i] as UsersAndGroupsTreeViewModel;
				if (group != null && group.Id == groupId)
					return group;
			}
			throw new Gardalor.GardalorException("Not found group in the tree with id " + groupId);
		}

		private UsersAndGroupsTreeViewModel GetUserTreeItemById(Guid userId)
		{
			for (var i = 0; i < _root.ChildCount; i++)
			{
				UsersAndGroupsTreeViewModel userGroupTreeItem;
				if (TryGetUserTreeItemByIdInGroup(userId, _root.Children[i], out userGroupTreeItem))
					return userGroupTreeItem;
			}
			throw new Gardalor.GardalorException("Not found user in the tree with id " + userId);
		}

		/// <summary>
		/// Searches only the direct children of one group and returns the first Id match.
		/// </summary>
		private bool TryGetUserTreeItemByIdInGroup(Guid userId, TreeViewModel groupTreeItem, out UsersAndGroupsTreeViewModel foundUserTreeItem)
		{
			foundUserTreeItem = null;
			for (var i = 0; i < groupTreeItem.ChildCount; i++)
			{
				var user = groupTreeItem.Children[i] as UsersAndGroupsTreeViewModel;
				if (user == null || user.Id != userId)
					continue;
				foundUserTreeItem = user;
				return true;
			}
			return false;
		}

		private void ExpandAllGroups()
		{
			_root.SetExpandRecursiveFromParent(true);
		}

		private void FillGroups()
		{
			// Because admin groups are each inserted at index 0, several of them end up in reverse
			// name order: admin groups A and B give B, A, followed by the other groups in name
			// order.
			var groupsSortedBy = from g in _config.UserGroups orderby g.Name select g;
			foreach (var group in groupsSortedBy)
			{
				var userGroupTreeItem = CreateGroupTreeItem(group);
				if (group.IsAdmin)
					_root.Children.Insert(0, userGroupTreeItem);
				else
					_root.Children.Add(userGroupTreeItem);
				userGroupTreeItem.SelectionChanged += RaiseNewItemWasSelected;
			}
		}

		private void FillUsers()
		{
			var usersSortedBy = from u in _config.Users orderby u.Name select u;
			foreach (var user in usersSortedBy)
			{
				// External users are left out of the tree when Active Directory is disabled.
				if (UserIsActiveDirectoryButFeatureIsDisabled(user))
					continue;
				for (int i = 0; i < _root.ChildCount; i++)
				{
					var userGroupTreeItem = _root.Children[i] as UsersAndGroupsTreeViewModel;
					// A user whose group node is not found is not shown.
					if (userGroupTreeItem == null || userGroupTreeItem.Id != user.Group.Id)
						continue;
					var userTreeItem = CreateUserTreeItem(user);
					userGroupTreeItem.Children.Add(userTreeItem);
					userTreeItem.SelectionChanged += RaiseNewItemWasSelected;
				}
			}
		}

		private UsersAndGroupsTreeViewModel CreateUserTreeItem(User user)
		{
			// The blocked mark is shown only while remote desktop is not disabled.
			var isBlocked = user.IsBlocked && !_disabledFeaturesInfo.IsRemoteDesktopDisabled();
			var userName = user.Name;
			var type = TreeItemType.Nunit;
			// Local users keep their own name. External users take FullUserName or GroupName
			// depending on their runtime type, otherwise they keep user.Name.
			if (user.IsExternal)
			{
				if (user is ActiveDirectoryUser)
				{
					userName = ((ActiveDirectoryUser) user).FullUserName;
				}
				else if (user is ActiveDirectoryGroup)
				{
					userName = ((ActiveDirectoryGroup) user).GroupName;
				}
				type = TreeItemType.Bkvk;
			}
			var newUser =
				new UsersAndGroupsTreeViewModel(type, userName, user.Id, user.Comment,
					_disabledFeaturesInfo.IsJuniorAdminDisabled(), !user.IsExternal, false, user.Group.Name, isBlocked)
				{
					CreationDate = user.CreationDateUtcInCurrentCulture,
					IsAdmin = user.Group.IsAdmin,
					IsJuiniorAdmin = user.Group.IsJuniorAdmin
				};
			// Called after the object initializer has set IsAdmin and IsJuiniorAdmin.
			newUser.FillContextMenuItems();
			newUser.ContextMenuActionExecuted += OnContextMenuActionExecuted;
			return newUser;
		}

		private void OnContextMenuActionExecuted(ContextMenuActionWithInitiator contextMenuActionWithInitiator)
		{
			// Only actions whose initiator is a UsersAndGroupsTreeViewModel are forwarded.
			if (!(contextMenuActionWithInitiator.TreeViewModel is UsersAndGroupsTreeViewModel))
				return;
			var handler = ContextMenuActionExecuted;
			handler?.Invoke(contextMenuActionWithInitiator);
		}

		private UsersAndGroupsTreeViewModel CreateGroupTreeItem(UserGroup userGroup)
		{
			var group =
				new UsersAndGroupsTreeViewModel(TreeItemType.Bkzk, userGroup.Name, userGroup.Id, userGroup.Comment,
					_disabledFeaturesInfo.IsJuniorAdminDisabled(), false, true)
				{
					IsAdmin = userGroup.IsAdmin,
					IsJuiniorAdmin = userGroup.IsJuniorAdmin
				};
			group.FillContextMenuItems();
			group.ContextMenuActionExecuted += OnContextMenuActionExecuted;
			return group;
		}

		private bool UserIsActiveDirectoryButFeatureIsDisabled(User user)
		{
			return user.IsExternal && _disabledFeaturesInfo.IsActiveDirectoryDisabled();
		}

		private void RaiseNewItemWasSelected(TreeViewModel treeItem, bool isSelected)
		{
			var item = treeItem as UsersAndGroupsTreeViewModel;
			// Deselections are not forwarded.
			if (isSelected && item != null)
				SelectionChanged?.Invoke(item);
		}

		/// <summary>
		/// Inserts before the first child that IsCorrectPlaceToInsert accepts, or appends when none
		/// does.
		/// </summary>
		private void InsertAlphabeticallyExceptAdmin(TreeViewModel parentNode, UsersAndGroupsTreeViewModel newNode)
		{
			bool added = false;
			for (int i = 0; i < parentNode.ChildCount; i++)
			{
				if (!IsCorrectPlaceToInsert(parentNode, newNode, i))
					continue;
				parentNode.Children.Insert(i, newNode);
				added = true;
				break;
			}
			if (!added)
				parentNode.Children.Add(newNode);
		}

		/// <summary>
		/// Within the same admin flag, compares names ordinally, so "Zed" sorts before "alpha",
		/// unlike the default orderby used in FillGroups. When the flags differ, an admin node goes
		/// before the first non-admin node. Example: for the children [admin group, "beta",
		/// "delta"] and a new non-admin "charlie", index 0 fails, "beta" fails, and "delta" is
		/// greater, so the node is inserted at 2.
		/// </summary>
		private bool IsCorrectPlaceToInsert(TreeViewModel parrentNode, UsersAndGroupsTreeViewModel newNode, int index)
		{
			var currentNode = parrentNode.Children.ElementAt(index) as UsersAndGroupsTreeViewModel;
			if (currentNode?.IsAdmin == newNode.IsAdmin)
				return string.CompareOrdinal(currentNode.Name, newNode.Name) > 0;
			return newNode.IsAdmin;
		}
	}
}
