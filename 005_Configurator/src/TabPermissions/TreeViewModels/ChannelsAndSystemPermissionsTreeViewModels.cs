using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabPermissions
{
    /// <summary>
    /// A row of a group's rights to the objects and cameras: an object (IsObject) or a camera, with the group's live
    /// (real-time), archive and configure rights to it.
    /// </summary>
    internal abstract class PermissionsForChannelsTreeViewModel : TreeViewModel
    {
        protected PermissionsForChannelsTreeViewModel(object secObjectOrChannel, bool isObject, bool alternativeColor)
            : base(TreeItemType.Item)
        {
            IsObject = isObject;
            AlternativeColor = alternativeColor;
            ModelContent = secObjectOrChannel;
            var channel = secObjectOrChannel as SecChannel;
            var secObject = secObjectOrChannel as SecObject;
            Id = channel?.Id ?? secObject?.Id ?? Guid.Empty;
            Name = channel?.Name ?? secObject?.Name;
            EditAllGroupsAccessToRightCommand = new RelayCommand(o => EditAllGroupsAccessToRightRequested?.Invoke(Id));
        }

        /// <summary>Asks for the editor of every group's rights to this camera.</summary>
        public event Action<Guid> EditAllGroupsAccessToRightRequested;

        public ICommand EditAllGroupsAccessToRightCommand { get; }

        public Guid Id { get; }

        public bool IsObject { get; }

        public bool AlternativeColor { get; }

        public virtual bool? IsRealTimeChecked
        {
            get { return NotifyPropertyGet(() => IsRealTimeChecked); }
            set { NotifyPropertySet(() => IsRealTimeChecked, value); }
        }

        public virtual bool? IsArchiveTimeChecked
        {
            get { return NotifyPropertyGet(() => IsArchiveTimeChecked); }
            set { NotifyPropertySet(() => IsArchiveTimeChecked, value); }
        }

        public virtual bool? IsConfigureChecked
        {
            get { return NotifyPropertyGet(() => IsConfigureChecked); }
            set { NotifyPropertySet(() => IsConfigureChecked, value); }
        }

        public bool IsConfigureRightVisible
        {
            get { return NotifyPropertyGet(() => IsConfigureRightVisible); }
            set { NotifyPropertySet(() => IsConfigureRightVisible, value); }
        }

        /// <summary>True when live and archive are one right for the group: the row shows one check box for both.</summary>
        public bool IsOnePermission
        {
            get { return NotifyPropertyGet(() => IsOnePermission); }
            set { NotifyPropertySet(() => IsOnePermission, value); }
        }

        /// <summary>Shows one or two check boxes for live and archive on this row and every row under it.</summary>
        public void UpdateCheckBoxes(bool isOnePermission)
        {
            IsOnePermission = isOnePermission;
            foreach (var child in Children.OfType<PermissionsForChannelsTreeViewModel>())
                child.UpdateCheckBoxes(isOnePermission);
        }
    }

    /// <summary>A row of the rights that the permissions tab shows for the selected group (not edited here).</summary>
    internal class ReadOnlyPermissionsForChannelsTreeViewModel : PermissionsForChannelsTreeViewModel
    {
        /// <param name="isHeader">The row of the columns' titles, first under the root.</param>
        public ReadOnlyPermissionsForChannelsTreeViewModel(object secObjectOrChannel, bool isObject, bool isHeader, bool alternativeColor)
            : base(secObjectOrChannel, isObject, alternativeColor)
        {
            IsHeader = isHeader;
        }

        public bool IsHeader { get; }
    }

    /// <summary>
    /// A row of the group editor's rights to the objects and cameras. A right checked or unchecked on a row goes to every
    /// row under it; a row with rows under it is checked when all of them are, unchecked when none is, and undetermined
    /// (null) otherwise. With one permission, live and archive change together.
    /// </summary>
    internal class EditablePermissionsForChannelsTreeViewModel : PermissionsForChannelsTreeViewModel
    {
        private enum Right
        {
            RealTime,
            Archive,
            Configure
        }

        public EditablePermissionsForChannelsTreeViewModel(object secObjectOrChannel, bool isObject, bool isConfiguring, bool isRoot, bool alternativeColor)
            : base(secObjectOrChannel, isObject, alternativeColor)
        {
            IsConfiguring = isConfiguring;
            IsRoot = isRoot;
        }

        /// <summary>The tree of the configure rights (else of the live and archive rights).</summary>
        public bool IsConfiguring { get; }

        public bool IsRoot { get; }

        /// <summary>While true a right is only stored: it goes neither down to the rows under it nor up to its parents.</summary>
        public bool DisableSetIsChecked { get; set; }

        public override bool? IsRealTimeChecked
        {
            get { return base.IsRealTimeChecked; }
            set
            {
                Set(Right.RealTime, value);
                if (IsOnePermission && !DisableSetIsChecked)
                    Set(Right.Archive, value);
            }
        }

        public override bool? IsArchiveTimeChecked
        {
            get { return base.IsArchiveTimeChecked; }
            set
            {
                Set(Right.Archive, value);
                if (IsOnePermission && !DisableSetIsChecked)
                    Set(Right.RealTime, value);
            }
        }

        public override bool? IsConfigureChecked
        {
            get { return base.IsConfigureChecked; }
            set { Set(Right.Configure, value); }
        }

        /// <summary>The cameras under this row (this row when it is one) whose live right is checked.</summary>
        public List<EditablePermissionsForChannelsTreeViewModel> GetRealTimeLeafs()
        {
            return GetChannelLeafs().Where(l => l.IsRealTimeChecked == true).ToList();
        }

        public List<EditablePermissionsForChannelsTreeViewModel> GetArchiveLeafs()
        {
            return GetChannelLeafs().Where(l => l.IsArchiveTimeChecked == true).ToList();
        }

        public List<EditablePermissionsForChannelsTreeViewModel> GetConfigureLeafs()
        {
            return GetChannelLeafs().Where(l => l.IsConfigureChecked == true).ToList();
        }

        /// <summary>Works out the state of this row and of every row under it from the cameras under them.</summary>
        public void UpdateParentState()
        {
            var children = Children.OfType<EditablePermissionsForChannelsTreeViewModel>().ToList();
            foreach (var child in children)
                child.UpdateParentState();
            if (children.Count == 0)
                return;
            foreach (Right right in Enum.GetValues(typeof(Right)))
                Store(right, Combine(children.Select(c => c.Get(right))));
        }

        /// <summary>
        /// Live and archive become one right (or two) on this row; as one, the archive right takes the live one's state.
        /// </summary>
        public void ChangeCheckBoxOnePermissionValue(bool isOnePermission)
        {
            IsOnePermission = isOnePermission;
            if (isOnePermission && IsArchiveTimeChecked != IsRealTimeChecked)
                Store(Right.Archive, IsRealTimeChecked);
        }

        private IEnumerable<EditablePermissionsForChannelsTreeViewModel> GetChannelLeafs()
        {
            if (!IsObject)
                return new[] { this };
            return Children.OfType<EditablePermissionsForChannelsTreeViewModel>().SelectMany(c => c.GetChannelLeafs());
        }

        private void Set(Right right, bool? value)
        {
            if (DisableSetIsChecked)
            {
                Store(right, value);
                return;
            }

            // A click on an undetermined row unchecks it (as the check box gives it).
            var state = value ?? false;
            SetDown(right, state);
            (Parent as EditablePermissionsForChannelsTreeViewModel)?.UpdateUp(right);
        }

        private void SetDown(Right right, bool value)
        {
            Store(right, value);
            foreach (var child in Children.OfType<EditablePermissionsForChannelsTreeViewModel>())
                child.SetDown(right, value);
        }

        private void UpdateUp(Right right)
        {
            var children = Children.OfType<EditablePermissionsForChannelsTreeViewModel>().ToList();
            if (children.Count > 0)
                Store(right, Combine(children.Select(c => c.Get(right))));
            (Parent as EditablePermissionsForChannelsTreeViewModel)?.UpdateUp(right);
        }

        private static bool? Combine(IEnumerable<bool?> states)
        {
            var list = states.ToList();
            if (list.All(s => s == true))
                return true;
            if (list.All(s => s == false))
                return false;
            return null;
        }

        private bool? Get(Right right)
        {
            switch (right)
            {
                case Right.RealTime:
                    return IsRealTimeChecked;
                case Right.Archive:
                    return IsArchiveTimeChecked;
                default:
                    return IsConfigureChecked;
            }
        }

        private void Store(Right right, bool? value)
        {
            switch (right)
            {
                case Right.RealTime:
                    base.IsRealTimeChecked = value;
                    break;
                case Right.Archive:
                    base.IsArchiveTimeChecked = value;
                    break;
                default:
                    base.IsConfigureChecked = value;
                    break;
            }
        }
    }

    /// <summary>A system right of the selected group as the permissions tab shows it (not edited here).</summary>
    internal class ReadOnlySystemPermissionsTreeViewModel : TreeViewModel
    {
        public ReadOnlySystemPermissionsTreeViewModel(string name, bool isHeader, bool shouldAddHeaderHighlight)
            : base(TreeItemType.Item)
        {
            Name = name;
            IsHeader = isHeader;
            ShouldAddHeaderHighlight = shouldAddHeaderHighlight;
            EditAllGroupsAccessToRightCommand = new RelayCommand(o => EditAllGroupsAccessToRightRequested?.Invoke(this));
        }

        /// <summary>Asks for the editor of every group's access to this right.</summary>
        public event Action<ReadOnlySystemPermissionsTreeViewModel> EditAllGroupsAccessToRightRequested;

        public ICommand EditAllGroupsAccessToRightCommand { get; }

        public bool IsHeader { get; }

        public bool ShouldAddHeaderHighlight { get; }

        public bool? IsChecked
        {
            get { return NotifyPropertyGet(() => IsChecked); }
            set { NotifyPropertySet(() => IsChecked, value); }
        }

        /// <summary>The option of the right that the group holds (for a right with options).</summary>
        public string SelectedItemText
        {
            get { return NotifyPropertyGet(() => SelectedItemText); }
            set { NotifyPropertySet(() => SelectedItemText, value); }
        }
    }

    /// <summary>
    /// A system right in the group editor: checked on a row goes to the rights under it and comes up from them (see
    /// CheckableTreeViewModel); a right with options has one of them selected.
    /// </summary>
    internal class EditableSystemPermissionsTreeViewModel : CheckableTreeViewModel
    {
        public EditableSystemPermissionsTreeViewModel(string name, bool isHeader, bool shouldAddHeaderHighlight)
            : base(name)
        {
            IsHeader = isHeader;
            ShouldAddHeaderHighlight = shouldAddHeaderHighlight;
            PermissionOptions = new ObservableCollection<SystemPermissionsComboboxItem>();
        }

        public bool IsHeader { get; }

        public bool ShouldAddHeaderHighlight { get; }

        public ObservableCollection<SystemPermissionsComboboxItem> PermissionOptions { get; }

        /// <summary>The selected option: selecting one unchecks the others.</summary>
        public object SelectedPermissionOption
        {
            get { return NotifyPropertyGet(() => SelectedPermissionOption); }
            set
            {
                NotifyPropertySet(() => SelectedPermissionOption, value);
                foreach (var option in PermissionOptions.Where(o => o != value))
                    option.IsChecked = false;
            }
        }
    }
}
