/*
 * Shows a group's system rights read-only and opens an editor dialog when the tree builder asks to
 * edit a right. Assigning PermissionsTreeBuilder moves the edit-request handler from the old
 * builder to the new one. InitializeReadonlyTree looks up the group in the config and builds the
 * tree. After the dialog reports success, the tree is rebuilt for the same group so it shows the
 * saved values.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.SystemTree
{
	internal class ReadOnlySystemPermissionsTreeVm : BaseViewModel
	{

		#region field

		private PermissionsTreeBuilder _permissionsTreeBuilder;
		private UserGroup _currentGroup;
		private readonly CommonConfig _config;
		private readonly IWindowPresenter _windowPresenter;
		private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

		#endregion

		#region property

		public PermissionsTreeBuilder PermissionsTreeBuilder
		{
			get => _permissionsTreeBuilder;
			set
			{
				// Unhooks the replaced builder first, so its requests no longer open dialogs for
				// this view model.
				if (_permissionsTreeBuilder != null)
				{
					_permissionsTreeBuilder.OpenPermissionEditorForSystemRight -= OnEditAllGroupsAccessToRightRequested;
				}
				_permissionsTreeBuilder = value;
				_permissionsTreeBuilder.OpenPermissionEditorForSystemRight += OnEditAllGroupsAccessToRightRequested;
			}
		}

		#endregion

		public ReadOnlySystemPermissionsTreeVm(DisabledFeaturesInfo disabledFeaturesInfo,
			CommonConfig config, IWindowPresenter windowPresenter)
		{
			_config = config;
			_windowPresenter = windowPresenter;
			_disabledFeaturesInfo = disabledFeaturesInfo;
		}

		public void InitializeReadonlyTree(Guid currentGroupId)
		{
			// An unknown group id leaves the tree unbuilt; _currentGroup stays null and a later
			// edit request opens nothing.
			_currentGroup = _config.GetGroupById(currentGroupId);
			if (_currentGroup == null)
			{
				return;
			}
			var systemTree = SystemTreeBuilder.CreateSystemTree(_disabledFeaturesInfo, _currentGroup);
			// An unnamed header holds the whole system tree, so the builder gets a single root.
			var header = SystemRight.CreateHeaderRight("");
			var queue = new Queue<SystemRight>();
			header.Children.AddRange(systemTree);
			queue.Enqueue(header);

			// If no builder is set yet, the group is still stored but no tree is built.
			PermissionsTreeBuilder?.BuildReadOnlySystemTree(queue, _currentGroup);
		}

		private void OnEditAllGroupsAccessToRightRequested(ReadOnlySystemPermissionsTreeViewModel permissionTreeViewModel)
		{
			// Requests for nodes that hold no SystemRight are ignored.
			var right = permissionTreeViewModel.ModelContent as SystemRight;
			if (right == null || _currentGroup == null)
			{
				return;
			}

			var name = string.Format(Strings.Configurator.PermissionsEditor.RigthOnSystemRigth, permissionTreeViewModel.Name);

			var systemPermissionVm = new SystemPermissionsEditorVm(_config, right, _currentGroup.Id, _disabledFeaturesInfo, name);
			// Reads _currentGroup when the event fires, so it rebuilds for whatever group is
			// current at that moment.
			systemPermissionVm.SuccesfullyOk += () => InitializeReadonlyTree(_currentGroup.Id);

			var opt = new WindowPresenterOptions(false, default(WindowBottomButtons), false);
			// The rebuild runs only when the dialog raises SuccesfullyOk.
			_windowPresenter.ShowOkCancel(systemPermissionVm, opt);
		}
		
	}
}
