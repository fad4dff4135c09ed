/*
 * Holds one user group's editable system rights as a stage. Reinitialize builds SystemRight nodes
 * under two header levels and passes them to the tree builder. SaveChanges walks the builder's
 * view-model nodes breadth-first and writes each check state back to the group through the node's
 * SaveRightAction. SaveChanges does nothing until PermissionsTreeBuilder is set, and Reinitialize
 * builds nothing without one.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using GUISDK;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.SystemTree
{
	internal class EditableSystemPermissionsTreeVm : BaseViewModel, IStage
	{
		private readonly UserGroup _currentGroup;
		private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

		#region  properties

		public bool IsStageChecked
		{
			get => NotifyPropertyGet(() => IsStageChecked);
			set => NotifyPropertySet(() => IsStageChecked, value);
		}

		public string Name
		{
			get => NotifyPropertyGet(() => Name);
			private set => NotifyPropertySet(() => Name, value);
		}
		
		#endregion

		public PermissionsTreeBuilder PermissionsTreeBuilder { get; set; }

		public EditableSystemPermissionsTreeVm(UserGroup currentGroup,
			DisabledFeaturesInfo disabledFeaturesInfo)
		{
			Name = Strings.Configurator.PermissionsEditor.SystemRigths1;
			_currentGroup = currentGroup;
			_disabledFeaturesInfo = disabledFeaturesInfo;
		}

		public void SaveChanges()
		{
			if (PermissionsTreeBuilder == null)
			{
				return;
			}
			// These nodes seed the queue, and each dequeued node adds its children, so the walk
			// goes level by level.
			var nodes = PermissionsTreeBuilder.GetAllNodes<EditableSystemPermissionsTreeViewModel>();
			var queue = new Queue<EditableSystemPermissionsTreeViewModel>();
			foreach (var node in nodes)
			{
				queue.Enqueue(node);
			}

			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				var modelContents = (SystemRight)node.ModelContent;
				// An indeterminate (null) state counts as unchecked, so its right is saved as
				// false.
				var isChecked = node.IsChecked.HasValue && node.IsChecked.Value;

				// Each option is first saved as false, then the selected one as true. For enum
				// options false is a no-op and true writes the value, so the selected value is the
				// one stored.
				if (isChecked && node.PermissionOptions.Count > 0)
				{
					foreach (var o in node.PermissionOptions.Cast<SystemPermissionsComboboxItem>())
					{
						o.SystemRight.SaveRightAction(false, _currentGroup);
					}
					((SystemPermissionsComboboxItem)node.SelectedPermissionOption).SystemRight.SaveRightAction(true, _currentGroup);
				}
				// Always saved, even for combobox nodes. For header nodes the save action does
				// nothing.
				modelContents.SaveRightAction(isChecked, _currentGroup);
				foreach (var child in node.Children)
				{
					queue.Enqueue(child as EditableSystemPermissionsTreeViewModel);
				}
			}
		}

		public void Reinitialize()
		{
			var systemTree = SystemTreeBuilder.CreateSystemTree(_disabledFeaturesInfo, _currentGroup);
			var header = SystemRight.CreateHeaderRight(Strings.Configurator.PermissionsEditor.AllSystemRigths);
			// An unnamed outer header wraps the "all system rights" header, so the builder gets
			// one root.
			var headerForHeader = SystemRight.CreateHeaderRight("");
			headerForHeader.Children.Add(header);
			var queue = new Queue<SystemRight>();
			header.Children.AddRange(systemTree);
			queue.Enqueue(headerForHeader);

			PermissionsTreeBuilder?.BuildEditableSystemTree(queue, _currentGroup);
		}
	}
}
