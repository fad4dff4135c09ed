/*
 * Header rows in the permissions lists keep a tri-state "all" checkbox in step with the rows under
 * them. Each header wraps its children in small ICheckableItem adapters and hands them to a
 * ChildParentStateManager. When a child raises RightIsActiveChanged, the manager recomputes the
 * header's value from the enabled non-header children and reports it through
 * ParentCheckedStateChanged. When the header's own value is set, an overridden hook asks the
 * manager to push that value down to each enabled child. Two guard flags in the manager stop the
 * recompute and the push-down from setting each other off, and the user group header runs one
 * manager per right.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GUISDK.Helpers;

namespace Configurator.TabPermissions
{
    /// <summary>
    /// A caption/value pair; both are plain auto-properties, so later changes do not go through
    /// NotifyPropertySet.
    /// </summary>
    internal class UserInfoItemVm : BaseViewModel
    {
        public UserInfoItemVm(string caption, string value)
        {
            Caption = caption;
            Value = value;
        }

        public string Caption { get; set; }

        public string Value { get; set; }
    }

    internal class CheckableItemWithHeader : BaseViewModel
    {
        /// <summary>
        /// Raised with no arguments after every IsChecked assignment; header rows subscribe to it
        /// on their children.
        /// </summary>
        public event Action RightIsActiveChanged;

        public bool? IsChecked
        {
            get
            {
                return NotifyPropertyGet(() => IsChecked);
            }
            // There is no equality check, so assigning the current value still runs the children
            // hook and raises the event; the hook runs first, so a header has pushed its value
            // down before listeners hear of it.
            set
            {
                NotifyPropertySet(() => IsChecked, value);
                UpdateCheckedStateForChildren(value);

                RightIsActiveChanged?.Invoke();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return NotifyPropertyGet(() => IsReadOnly);
            }
            protected set
            {
                NotifyPropertySet(() => IsReadOnly, value);
            }
        }

        public bool IsHeader
        {
            get
            {
                return NotifyPropertyGet(() => IsHeader);
            }
            protected set
            {
                NotifyPropertySet(() => IsHeader, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return NotifyPropertyGet(() => IsEnabled);
            }
            set
            {
                NotifyPropertySet(() => IsEnabled, value);
            }
        }

        public string TextDescription
        {
            get
            {
                return NotifyPropertyGet(() => TextDescription);
            }
            protected set
            {
                NotifyPropertySet(() => TextDescription, value);
            }
        }

        /// <summary>
        /// Empty here; header rows override it to push the new value to their children, and the
        /// value may be null for the indeterminate state.
        /// </summary>
        protected virtual void UpdateCheckedStateForChildren(bool? newValue)
        {
        }
    }

    internal class HeaderSystemPermissionsItemVm : SystemPermissionsItemVm
    {
        /// <summary>
        /// Adapts a system permission row for the state manager; IsEnabled maps to
        /// AllowedToChangePermissions, so rows the user may not change are ignored both when the
        /// header value is computed and when it is pushed down.
        /// </summary>
        private class ItemCheckable : ICheckableItem
        {
            private readonly SystemPermissionsItemVm _itemVm;

            public ItemCheckable(SystemPermissionsItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get
                {
                    return _itemVm.IsChecked;
                }
                set
                {
                    _itemVm.IsChecked = value;
                }
            }

            public bool IsHeader
            {
                get
                {
                    return _itemVm.IsHeader;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return _itemVm.AllowedToChangePermissions;
                }
            }
        }

        private readonly ObservableCollection<SystemPermissionsItemVm> _childs;
        /// <summary>
        /// Builds a fresh list of adapters on every access, so each call sees the current contents
        /// of _childs.
        /// </summary>
        private IEnumerable<ICheckableItem> CheckableChilds => _childs.Select(itemVm => new ItemCheckable(itemVm)).Cast<ICheckableItem>().ToList();
        private readonly ChildParentStateManager _itemChecker = new ChildParentStateManager();

        public HeaderSystemPermissionsItemVm(ObservableCollection<SystemPermissionsItemVm> childs) :
            base(Localization.Strings.Configurator.PermissionsEditor.AllGroups, true, Guid.Empty, false)
        {
            _childs = childs;

            foreach (var child in _childs)
            {
                // Every child change makes the header recompute its own state.
                child.RightIsActiveChanged += ChildItemOnRightIsActiveChanged;
            }

            // Assigning IsChecked here also runs UpdateCheckedStateForChildren, but the manager
            // holds its children guard while it reports, so nothing is pushed back down.
            _itemChecker.ParentCheckedStateChanged += (b =>
            {
                IsChecked = b;
            });

            // Gives the header its starting value from the children as they are at construction.
            _itemChecker.SetStateForParent(CheckableChilds);

            IsHeader = true;
        }

        private void ChildItemOnRightIsActiveChanged()
        {
            _itemChecker.SetStateForParent(CheckableChilds);
        }

        /// <summary>
        /// A null value is ignored by the manager, so moving the header to indeterminate leaves
        /// every child as it was.
        /// </summary>
        protected override void UpdateCheckedStateForChildren(bool? newValue)
        {
            _itemChecker.SetStatesForChildren(newValue, CheckableChilds);
        }
    }

    internal class HeaderUserGroupItemVm : UserGroupItemVm
    {
        /// <summary>
        /// Adapter for the real-time right; its setter turns on DisableGenerateEvent around the
        /// assignment, so a pushed value does not make the child raise RightIsActiveChanged, while
        /// the archive and configure adapters leave the event on and rely on the manager's parent
        /// guard.
        /// </summary>
        private class RealTimeCheckableItem : ICheckableItem
        {
            private readonly UserGroupItemVm _itemVm;

            public RealTimeCheckableItem(UserGroupItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get
                {
                    return _itemVm.RealTimeRightIsActive;
                }
                set
                {
                    _itemVm.DisableGenerateEvent = true;
                    _itemVm.RealTimeRightIsActive = value;
                    _itemVm.DisableGenerateEvent = false;
                }
            }

            public bool IsHeader
            {
                get
                {
                    return _itemVm.IsHeader;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return _itemVm.AllowedToChangePermissions;
                }
            }
        }

        private class ArchiveCheckableItem : ICheckableItem
        {
            private readonly UserGroupItemVm _itemVm;

            public ArchiveCheckableItem(UserGroupItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get
                {
                    return _itemVm.ArchiveRightIsActive;
                }
                set
                {
                    _itemVm.ArchiveRightIsActive = value;
                }
            }

            public bool IsHeader
            {
                get
                {
                    return _itemVm.IsHeader;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return _itemVm.AllowedToChangePermissions;
                }
            }
        }

        private class ConfigureCheckableItem : ICheckableItem
        {
            private readonly UserGroupItemVm _itemVm;

            public ConfigureCheckableItem(UserGroupItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get
                {
                    return _itemVm.ConfigureRightIsActive;
                }
                set
                {
                    _itemVm.ConfigureRightIsActive = value;
                }
            }

            public bool IsHeader
            {
                get
                {
                    return _itemVm.IsHeader;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    // Also requires IsConfigureAvailable, so groups without the configure option
                    // neither count toward the header's configure state nor receive values pushed
                    // from it.
                    return _itemVm.AllowedToChangePermissions && _itemVm.IsConfigureAvailable;
                }
            }
        }

        private readonly ObservableCollection<UserGroupItemVm> _childs;
        /// <summary>
        /// Each of these three properties wraps the same children, but each adapter reads and
        /// writes a different right.
        /// </summary>
        private IEnumerable<ICheckableItem> ArchiveChilds => _childs.Select(userGroupItemVm => new ArchiveCheckableItem(userGroupItemVm)).Cast<ICheckableItem>().ToList();
        private IEnumerable<ICheckableItem> RealTimeChilds => _childs.Select(userGroupItemVm => new RealTimeCheckableItem(userGroupItemVm)).Cast<ICheckableItem>().ToList();
        private IEnumerable<ICheckableItem> ConfigureChilds => _childs.Select(userGroupItemVm => new ConfigureCheckableItem(userGroupItemVm)).Cast<ICheckableItem>().ToList();
        /// <summary>
        /// Separate managers keep the guard flags of one right from blocking updates to another.
        /// </summary>
        private readonly ChildParentStateManager _realTimeChecker = new ChildParentStateManager();
        private readonly ChildParentStateManager _archiveChecker = new ChildParentStateManager();
        private readonly ChildParentStateManager _configureChecker = new ChildParentStateManager();

        public HeaderUserGroupItemVm(ObservableCollection<UserGroupItemVm> childs) : base(Localization.Strings.Configurator.PermissionsEditor.AllGroups, Guid.Empty, true, false, true)
        {
            _childs = childs;

            foreach (var child in _childs)
            {
                child.RightIsActiveChanged += ChildItemOnRightIsActiveChanged;
            }

            // Each result sets the matching right on the header; that setter calls the matching
            // Update...CheckerChildren override, which the manager ignores because its children
            // guard is on.
            _realTimeChecker.ParentCheckedStateChanged += (b =>
            {
                RealTimeRightIsActive = b;
            });
            _archiveChecker.ParentCheckedStateChanged += (b =>
            {
                ArchiveRightIsActive = b;
            });
            _configureChecker.ParentCheckedStateChanged += (b =>
            {
                ConfigureRightIsActive = b;
            });

            // Gives all three header rights their starting values from the children.
            SetStateForArchive();
            SetStateForRealTime();
            SetStateForConfigure();
        }

        /// <summary>
        /// The row passed in is not used; all three rights are recomputed whichever one changed.
        /// </summary>
        private void ChildItemOnRightIsActiveChanged(UserGroupItemVm userGroupItemVm)
        {
            SetStateForArchive();
            SetStateForRealTime();
            SetStateForConfigure();
        }

        private void SetStateForArchive()
        {
            _archiveChecker.SetStateForParent(ArchiveChilds);
        }

        private void SetStateForRealTime()
        {
            _realTimeChecker.SetStateForParent(RealTimeChilds);
        }

        private void SetStateForConfigure()
        {
            _configureChecker.SetStateForParent(ConfigureChilds);
        }

        /// <summary>
        /// The three overrides below are called by the UserGroupItemVm setters whenever the
        /// header's value changes, and push that value to the enabled children.
        /// </summary>
        protected override void UpdateRealTimeCheckerChildren(bool? newValue)
        {
            _realTimeChecker.SetStatesForChildren(newValue, RealTimeChilds);
        }

        protected override void UpdateConfigureCheckerChildren(bool? newValue)
        {
            _configureChecker.SetStatesForChildren(newValue, ConfigureChilds);
        }

        protected override void UpdateArchiveCheckerChildren(bool? newValue)
        {
            _archiveChecker.SetStatesForChildren(newValue, ArchiveChilds);
        }
    }

    internal class ChildParentStateManager
    {
        public event Action<bool?> ParentCheckedStateChanged;

        /// <summary>
        /// Returns at once while a push-down is running, so the change events fired by each child
        /// during that loop do not recompute the parent halfway through.
        /// </summary>
        public void SetStateForParent(IEnumerable<ICheckableItem> childs)
        {
            if (_ignoreCheckStateForParent)
                return;

            // Set while the result is reported, because setting the parent's value calls back into
            // SetStatesForChildren, which must not push the computed value down again.
            _ignoreCheckStateForChildren = true;

            var itemIsChecked = false;
            var itemIsUnchecked = false;
            var itemIsEmpty = false;

            // Sorts each enabled non-header child as checked, unchecked or null; header and
            // disabled items are skipped.
            foreach (var itemVm in childs)
            {
                if (!itemVm.IsHeader  && 
                    (itemVm.IsChecked.GetValueOrDefault() == true && itemVm.IsChecked.HasValue) && itemVm.IsEnabled)
                    itemIsChecked = true;
                else if (!itemVm.IsHeader  && 
                    (itemVm.IsChecked.GetValueOrDefault() == false && itemVm.IsChecked.HasValue) && itemVm.IsEnabled)
                    itemIsUnchecked = true;
                else if (!itemVm.IsHeader && itemVm.IsEnabled)
                    itemIsEmpty = true;
            }

            // Children true, true give true; false, false give false; true, false give null; any
            // null child gives null. With no enabled children, no flag is set and the result is
            // true.
            if (!itemIsUnchecked && !itemIsEmpty)
                ParentCheckedStateChanged?.Invoke(true);
            else if (!itemIsChecked && !itemIsEmpty)
                ParentCheckedStateChanged?.Invoke(false);
            else ParentCheckedStateChanged?.Invoke(null);
                

            _ignoreCheckStateForChildren = false;
        }

        /// <summary>
        /// Does nothing for a null parent value, a null list, or a call made while a parent value
        /// is being reported.
        /// </summary>
        public void SetStatesForChildren(bool? newCheckedValueForParent, IEnumerable<ICheckableItem> childs)
        {
            if (!newCheckedValueForParent.HasValue || childs == null || _ignoreCheckStateForChildren)
                return;

            _ignoreCheckStateForParent = true;

            foreach (var item in childs)
            {
                // Only enabled non-header items are set, which matches the items SetStateForParent
                // counts.
                if (!item.IsHeader && item.IsEnabled)
                    item.IsChecked = newCheckedValueForParent;
            }

            _ignoreCheckStateForParent = false;
        }

        /// <summary>
        /// The two flags are set only for the length of one method call each, and each method
        /// checks the other's flag on entry.
        /// </summary>
        private bool _ignoreCheckStateForChildren = false;
        private bool _ignoreCheckStateForParent = false;
    }
}
