using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using GUISDK;
using Strings = Localization.Strings.Configurator.PermissionsEditor;

namespace Configurator.TabPermissions
{
    /// <summary>A group or a user in the tree of the permissions screen, with the context menu of its kind.</summary>
    internal class UsersAndGroupsTreeViewModel : TreeViewModel
    {
        public UsersAndGroupsTreeViewModel(TreeItemType type, string name, Guid id, string comment, bool isJuniorAdminDisabled,
            bool isInternal, bool isGroup, string groupName = null, bool isBlocked = false)
            : base(type)
        {
            Name = name;
            Id = id;
            Comment = comment;
            IsJuniorAdminDisabled = isJuniorAdminDisabled;
            IsInternal = isInternal;
            IsGroup = isGroup;
            GroupName = groupName;
            IsBlocked = isBlocked;
            IsDeleteItemEnabled = true;
            CanDeleteUser = true;
        }

        public event Action<ContextMenuActionWithInitiator> ContextMenuActionExecuted;

        public Guid Id { get; }

        public bool IsGroup { get; }

        public string GroupName { get; }

        public bool IsJuniorAdminDisabled { get; }

        public string Comment
        {
            get { return NotifyPropertyGet(() => Comment); }
            set { NotifyPropertySet(() => Comment, value); }
        }

        public bool IsBlocked
        {
            get { return NotifyPropertyGet(() => IsBlocked); }
            set { NotifyPropertySet(() => IsBlocked, value); }
        }

        /// <summary>When the user was entered (empty for groups and users of older configurations).</summary>
        public string CreationDate
        {
            get { return NotifyPropertyGet(() => CreationDate); }
            set { NotifyPropertySet(() => CreationDate, value); }
        }

        /// <summary>A user of the system itself (not of the domain).</summary>
        public bool IsInternal
        {
            get { return NotifyPropertyGet(() => IsInternal); }
            set { NotifyPropertySet(() => IsInternal, value); }
        }

        public bool IsAdmin
        {
            get { return NotifyPropertyGet(() => IsAdmin); }
            set { NotifyPropertySet(() => IsAdmin, value); }
        }

        public bool IsJuiniorAdmin
        {
            get { return NotifyPropertyGet(() => IsJuiniorAdmin); }
            set { NotifyPropertySet(() => IsJuiniorAdmin, value); }
        }

        public bool CanDeleteUser
        {
            get { return NotifyPropertyGet(() => CanDeleteUser); }
            set { NotifyPropertySet(() => CanDeleteUser, value); }
        }

        /// <summary>The Remove line of the menu is on (the last administrator may not be removed).</summary>
        public bool IsDeleteItemEnabled
        {
            get { return NotifyPropertyGet(() => IsDeleteItemEnabled); }
            set
            {
                NotifyPropertySet(() => IsDeleteItemEnabled, value);
                var remove = ContextMenuItems?.FirstOrDefault(i => i.Action == ContextMenuAction.Remove);
                if (remove != null)
                    remove.IsEnabled = value;
            }
        }

        /// <summary>Groups: edit, copy, add a user, remove; users: edit, remove.</summary>
        public void FillContextMenuItems()
        {
            var items = new ObservableCollection<ContextMenuItem> { ContextMenuItem.CreateContextMenuItem(Strings.ContextMenuEdit, ContextMenuAction.Edit) };
            if (IsGroup)
            {
                items.Add(ContextMenuItem.CreateContextMenuItem(Strings.ContextMenuCopyGroup, ContextMenuAction.Copy));
                items.Add(ContextMenuItem.CreateContextMenuItem(Strings.ContextMenuAddUser, ContextMenuAction.AddUser));
            }
            var remove = ContextMenuItem.CreateContextMenuItem(Strings.ContextMenuRemove, ContextMenuAction.Remove);
            remove.IsEnabled = IsDeleteItemEnabled;
            items.Add(remove);
            foreach (var item in items)
                item.ActionExecuted += action => ContextMenuActionExecuted?.Invoke(new ContextMenuActionWithInitiator(action, this));
            ContextMenuItems = items;
        }
    }

    /// <summary>
    /// A node with a check box whose state goes down to all nodes under it and comes up from them: checked when all
    /// are checked, unchecked when none is, null when some are.
    /// </summary>
    internal abstract class CheckableTreeViewModel : TreeViewModel
    {
        private bool? _isChecked = false;
        private bool _updating;

        protected CheckableTreeViewModel(string name, TreeItemType type = TreeItemType.Item)
            : base(type)
        {
            Name = name;
            Children.CollectionChanged += (s, e) => UpdateFromChildren();
        }

        public event Action<CheckableTreeViewModel> CheckedChanged;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                var state = value ?? false;
                SetChecked(state, true);
                (Parent as CheckableTreeViewModel)?.UpdateFromChildren();
            }
        }

        /// <summary>The nodes with no children under this one (this one when it has none) that are checked.</summary>
        public List<CheckableTreeViewModel> GetCheckedLeafs()
        {
            return GetLeafs().Where(l => l.IsChecked == true).ToList();
        }

        public List<CheckableTreeViewModel> GetLeafs()
        {
            if (Children.Count == 0)
                return new List<CheckableTreeViewModel> { this };
            return Children.OfType<CheckableTreeViewModel>().SelectMany(c => c.GetLeafs()).ToList();
        }

        private void SetChecked(bool? value, bool toChildren)
        {
            if (toChildren && value.HasValue)
            {
                _updating = true;
                foreach (var child in Children.OfType<CheckableTreeViewModel>())
                    child.SetChecked(value, true);
                _updating = false;
            }
            if (_isChecked == value)
                return;
            _isChecked = value;
            OnPropertyChanged(nameof(IsChecked));
            CheckedChanged?.Invoke(this);
        }

        private void UpdateFromChildren()
        {
            if (_updating)
                return;
            var children = Children.OfType<CheckableTreeViewModel>().ToList();
            if (children.Count == 0)
                return;
            bool? state = children.All(c => c.IsChecked == true) ? true : children.All(c => c.IsChecked == false) ? (bool?)false : null;
            SetChecked(state, false);
            (Parent as CheckableTreeViewModel)?.UpdateFromChildren();
        }
    }

    /// <summary>A plan (or the "all plans" node, with the empty id) that the group may open, in the editable plans tree.</summary>
    internal class EditablePlanPermissionsTreeViewModel : CheckableTreeViewModel
    {
        public EditablePlanPermissionsTreeViewModel(string name, Guid planId, bool isRoot, bool alternativeColor)
            : base(name)
        {
            PlanId = planId;
            IsRoot = isRoot;
            AlternativeColor = alternativeColor;
        }

        public Guid PlanId { get; }

        public bool IsRoot { get; }

        public bool AlternativeColor { get; }
    }

    /// <summary>A plan in the read-only plans tree.</summary>
    internal class ReadOnlyPlanPermissionsTreeViewModel : CheckableTreeViewModel
    {
        public ReadOnlyPlanPermissionsTreeViewModel(string name, bool alternativeColor)
            : base(name)
        {
            AlternativeColor = alternativeColor;
        }

        public bool AlternativeColor { get; }
    }
}
