using Gardalor;

namespace GUISDK
{
    /// <summary>A node of a channel tree: a site (TreeItemType.Object) or a channel (TreeItemType.Channel) with its description.</summary>
    public class ChannelTreeViewModel : TreeViewModel
    {
        public ChannelTreeViewModel(ISecObjectOrChanelDescription description, TreeItemType treeItemType) : base(treeItemType)
        {
            Description = description;
            Name = description.Name;
            ModelContent = description;
        }

        public ISecObjectOrChanelDescription Description { get; }
    }

    /// <summary>A channel tree node with a check box; a site's box shows its channels' state (null when mixed).</summary>
    public class CheckableChannelTreeViewModel : ChannelTreeViewModel
    {
        private bool _settingFromChildren;
        private bool _settingChildren;

        public CheckableChannelTreeViewModel(ISecObjectOrChanelDescription description, TreeItemType treeItemType, bool isRoot)
            : base(description, treeItemType)
        {
            IsRoot = isRoot;
            IsChecked = false;
        }

        public bool IsRoot { get; }

        /// <summary>False for a channel that may not be chosen here.</summary>
        public bool IsEnabled
        {
            get { return NotifyPropertyGet(() => IsEnabled); }
            set { NotifyPropertySet(() => IsEnabled, value); }
        }

        /// <summary>Checking a site checks its enabled channels; a channel's change is shown on the sites above it.</summary>
        public bool? IsChecked
        {
            get { return NotifyPropertyGet(() => IsChecked); }
            set
            {
                if (IsChecked == value)
                    return;
                NotifyPropertySet(() => IsChecked, value);
                if (value.HasValue && !_settingFromChildren)
                {
                    _settingChildren = true;
                    try
                    {
                        foreach (var child in Children)
                        {
                            var checkable = child as CheckableChannelTreeViewModel;
                            if (checkable != null && checkable.IsEnabled)
                                checkable.IsChecked = value;
                        }
                    }
                    finally
                    {
                        _settingChildren = false;
                    }
                }
                (Parent as CheckableChannelTreeViewModel)?.UpdateFromChildren();
                CheckedStateChanged?.Invoke(this);
            }
        }

        internal event System.Action<CheckableChannelTreeViewModel> CheckedStateChanged;

        private void UpdateFromChildren()
        {
            if (_settingChildren)
                return;
            bool? state = null;
            bool first = true;
            foreach (var child in Children)
            {
                var checkable = child as CheckableChannelTreeViewModel;
                if (checkable == null || !checkable.IsEnabled)
                    continue;
                if (first)
                {
                    state = checkable.IsChecked;
                    first = false;
                }
                else if (state != checkable.IsChecked)
                {
                    state = null;
                    break;
                }
            }
            if (first)
                return;
            _settingFromChildren = true;
            try
            {
                IsChecked = state;
            }
            finally
            {
                _settingFromChildren = false;
            }
        }
    }
}
