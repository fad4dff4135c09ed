/*
 * Fills an ExtendedTree with view-model rows that show one user group's permissions, either as
 * system rights or as object and channel rights, in read-only or editable form. System trees are
 * built one level at a time from a queue of SystemRight nodes, and each dequeued right is paired
 * with the row made for it, so children land under the right parent. Channel trees walk the
 * SecObject hierarchy recursively, adding object rows before channel rows and flipping a shared
 * color flag after every row. Row requests to edit a right are forwarded through the builder's own
 * events, and every full build first resets the tree through ClearTree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Configurator.TabPermissions.SystemTree;
using GUISDK;
using Localization.Strings.Configurator;

// ReSharper disable CyclomaticComplexity

namespace Configurator.TabPermissions
{
    internal class PermissionsTreeBuilder
    {
		/// <summary>
		/// Owns the displayed root collection; GetAllNodes reads the root from here directly
		/// instead of using the cached _root.
		/// </summary>
		private readonly ExtendedTree _treeWrapper;
        /// <summary>
        /// Passed into the constructor of every editable channel-tree row.
        /// </summary>
        private readonly bool _isConfiguring;
        /// <summary>
        /// Cached root that builders add top-level rows to; ClearTree re-reads it after the wrapper
        /// recreates its root collection, so new rows go into the current collection.
        /// </summary>
        private TreeViewModel _root;
        /// <summary>
        /// Flipped after each channel-tree row is created, so rows alternate in creation order,
        /// depth first; reset to false at the start of each full channel build.
        /// </summary>
        private bool _alternativeColor;
		
        public event Action<Guid> OpenPermissionEditorForChannel;
        public event Action<ReadOnlySystemPermissionsTreeViewModel> OpenPermissionEditorForSystemRight;

        public PermissionsTreeBuilder(ExtendedTree treeWrapper, bool isConfiguring = false)
        {
	        _treeWrapper = treeWrapper;
	        _root = _treeWrapper.GetRoot();
            _isConfiguring = isConfiguring;
        }

        /// <summary>
        /// Flattens the tree with GetAllNodes(true, false) and casts each node to T; Cast throws
        /// InvalidCastException on the first node that is not a T.
        /// </summary>
        public IList<T> GetAllNodes<T>()
            where T : TreeViewModel
        {
            return _treeWrapper.GetRoot().GetAllNodes(true, false).Cast<T>().ToList();
        }

        /// <summary>
        /// The queue is consumed: its first entry is the top-level right whose children become root
        /// rows, because the row queue is still empty then and the parent is null. Each
        /// non-combobox child is enqueued together with its row, so later dequeues pair a right
        /// with its own row. Example: R has children A and B, A has A1 and combobox C; R puts rows
        /// A and B at root, then A is dequeued with row A, A1 goes under it, and C only sets A's
        /// selected text.
        /// </summary>
        public void BuildReadOnlySystemTree(Queue<SystemRight> rightsToBuild, UserGroup currentGroup)
        {
            ClearTree();

            var nodesOnTheSameLevel = new Queue<ReadOnlySystemPermissionsTreeViewModel>();

            while (rightsToBuild.Count > 0)
            {
	            var systemRight = rightsToBuild.Dequeue();
				var parentTreeItem = nodesOnTheSameLevel.Count > 0 ? nodesOnTheSameLevel.Dequeue() : null;

                // Resets for each parent and flips after each non-combobox child, so sibling rows
                // alternate starting with no highlight.
                var shouldAddHeaderHighlight = false;
				
                foreach (var childSystemRight in systemRight.Children)
                {
                    // Combobox rights never become rows and are not enqueued, so their own
                    // children are never visited.
                    if (childSystemRight.IsCombobox)
                    {
                        SetSelectedItemInComboBox(currentGroup, parentTreeItem, childSystemRight);
                        continue;
                    }

                    var newTreeItem = new ReadOnlySystemPermissionsTreeViewModel(childSystemRight.Name, childSystemRight.IsHeader, shouldAddHeaderHighlight) { ModelContent = childSystemRight };

                    shouldAddHeaderHighlight = !shouldAddHeaderHighlight;

                    if (!newTreeItem.IsHeader)
                    {
                        // Header rows get no edit handler; other rows forward their request to
                        // OpenPermissionEditorForSystemRight.
                        newTreeItem.EditAllGroupsAccessToRightRequested += OnEditAllGroupsAccessToRightRequested;
                    }

                    if (parentTreeItem != null)
                    {
                        parentTreeItem.Children.Add(newTreeItem);
                    }
                    else
                    {
                        _root.Children.Add(newTreeItem);
                    }

                    newTreeItem.IsChecked = childSystemRight.GetRightValue(currentGroup);
                    newTreeItem.IsExpanded = true;

                    nodesOnTheSameLevel.Enqueue(newTreeItem);
                    rightsToBuild.Enqueue(childSystemRight);
                }
            }
			
			// Called only once every level has been added.
			_treeWrapper.AfterInitializeTree();
		}

        /// <summary>
        /// Uses the same level-by-level pairing as the read-only build, but combobox children
        /// become selectable options on their parent row instead of selected text.
        /// </summary>
        public void BuildEditableSystemTree(Queue<SystemRight> rightsToBuild, UserGroup currentGroup)
        {
            var nodesOnTheSameLevel = new Queue<EditableSystemPermissionsTreeViewModel>();

            ClearTree();

            while (rightsToBuild.Count > 0)
            {
                var systemRight = rightsToBuild.Dequeue();
                var parentTreeItem = nodesOnTheSameLevel.Count > 0 ? nodesOnTheSameLevel.Dequeue() : null;

                var shouldAddHeaderHighlight = false;

                foreach (var childSystemRight in systemRight.Children)
                {
                    if (childSystemRight.IsCombobox)
                    {
                        var comboBoxItem = new SystemPermissionsComboboxItem(childSystemRight.Name, childSystemRight, parentTreeItem);
                        // A combobox right at the top level has no row to attach to, so it is
                        // dropped.
                        if (parentTreeItem == null)
                        {
                            continue;
                        }

                        // The first option of a row is always checked, and later ones only when
                        // granted; checking an option makes it the parent's selection, so the last
                        // checked one wins. Example: options X (not granted) and Y (granted) leave
                        // Y selected; if neither is granted, X stays selected.
                        var setDefaultValue = parentTreeItem.PermissionOptions.Count == 0;
                        parentTreeItem.PermissionOptions.Add(comboBoxItem);
                        comboBoxItem.IsChecked = setDefaultValue || childSystemRight.GetRightValue(currentGroup);
                    }
                    else
                    {
                        var newTreeItem = new EditableSystemPermissionsTreeViewModel(childSystemRight.Name, childSystemRight.IsHeader, shouldAddHeaderHighlight) { ModelContent = childSystemRight };

                        shouldAddHeaderHighlight = !shouldAddHeaderHighlight;

                        if (parentTreeItem != null)
                        {
                            parentTreeItem.Children.Add(newTreeItem);
                        }
                        else
                        {
                            _root.Children.Add(newTreeItem);
                        }

                        newTreeItem.IsChecked = childSystemRight.GetRightValue(currentGroup);
                        newTreeItem.IsExpanded = true;

                        nodesOnTheSameLevel.Enqueue(newTreeItem);
                        rightsToBuild.Enqueue(childSystemRight);
                    }
                }
            }
        }

        /// <summary>
        /// An empty tree is built from scratch; otherwise the existing rows are kept and only their
        /// values are read again from the config.
        /// </summary>
        public void BuildReadOnlyChannelsTree(CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
	        if (!GetAllNodes<TreeViewModel>().Any())
	        {
		        CreateReadOnlyTree(commonConfig, currentGroup, disabledFeaturesInfo);
	        }
	        else
	        {
		        UpdateReadOnlyTree(commonConfig, currentGroup, disabledFeaturesInfo);
	        }
        }

        /// <summary>
        /// Always rebuilds, with no refresh-in-place path as the read-only tree has.
        /// </summary>
        public void BuildEditableChannelsTree(CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            CreateEditableTree(commonConfig, currentGroup, disabledFeaturesInfo);
        }

        /// <summary>
        /// An option that is not granted changes nothing; if several are granted, the last one's
        /// name ends up as the parent's text.
        /// </summary>
        private static void SetSelectedItemInComboBox(UserGroup currentGroup, ReadOnlySystemPermissionsTreeViewModel parentTreeItem, SystemRight systemRight)
		{
			if (!systemRight.GetRightValue(currentGroup))
			{
				return;
			}

			if (parentTreeItem != null)
			{
				parentTreeItem.SelectedItemText = systemRight.Name;
			}
		}

        /// <summary>
        /// The three assignments are bracketed by DisableSetIsChecked true and false, so whatever
        /// that flag suppresses in the row applies to each of them and is lifted afterward.
        /// </summary>
        private static void SetCheckedStates(CommonConfig config, UserGroup currentGroup, SecChannel ch, EditablePermissionsForChannelsTreeViewModel treeItem)
        {
			treeItem.DisableSetIsChecked = true;
			treeItem.IsRealTimeChecked = config.IsGrantedRtForGroup(currentGroup, ch.Id);
			treeItem.IsArchiveTimeChecked = config.IsGrantedArchiveForGroup(currentGroup, ch.Id);
			treeItem.IsConfigureChecked = config.IsGrantedConfigureForGroup(currentGroup, ch.Id);
			treeItem.DisableSetIsChecked = false;
		}

        /// <summary>
        /// The parent is the row queued by the caller, or _root when none is queued. Each object
        /// row is enqueued just before the recursive call that dequeues it, so at every entry the
        /// queue holds at most that one row and children attach to their own object. Object rows
        /// come before the channel rows of the same parent.
        /// </summary>
        private void BuildReadOnlyTree(SecObject root, Queue<SecObject> sobjsToTraverse, Queue<PermissionsForChannelsTreeViewModel> treeItems, CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            TreeViewModel parItem = treeItems.Count > 0 ? treeItems.Dequeue() : _root;

            foreach (var childSobj in root.childObjects)
            {
				CreateSecObjectReadOnlyTreeItem(sobjsToTraverse, childSobj, parItem, treeItems, commonConfig, currentGroup,  disabledFeaturesInfo);
                BuildReadOnlyTree(childSobj, sobjsToTraverse, treeItems, commonConfig, currentGroup, disabledFeaturesInfo);
            }
            foreach(var ch in root.channels)
            {
	            // Channel rows are never queued, so they stay leaves.
	            CreateSecChannelReadOnlyTreeItem(ch, parItem, commonConfig, currentGroup, disabledFeaturesInfo);
            }
        }

        /// <summary>
        /// A row made from an empty SecObject is added first, so at root level it precedes the rows
        /// for the root object's children, which go straight onto _root.
        /// </summary>
        private void CreateReadOnlyTree(CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            ClearTree();

            _alternativeColor = false;

            var sobjs = new Queue<SecObject>();
            var treeItems = new Queue<PermissionsForChannelsTreeViewModel>();
            sobjs.Enqueue(commonConfig.ChannelsConfig.RootSecObject);

            var dataTreeViewModel = new ReadOnlyPermissionsForChannelsTreeViewModel(new SecObject(), false, true, false);
            _root.Children.Add(dataTreeViewModel);

            BuildReadOnlyTree(sobjs.Dequeue(), sobjs, treeItems, commonConfig, currentGroup, disabledFeaturesInfo);

            UpdateReadOnlyChecBoxesState(currentGroup);
        }

        /// <summary>
        /// Only top-level rows of the read-only channel type are updated; other rows are skipped by
        /// the as-cast.
        /// </summary>
        private void UpdateReadOnlyChecBoxesState(UserGroup currentGroup)
        {
            var tree = _treeWrapper.GetRoot().Children;
            for (var i = 0; i < _treeWrapper.GetRoot().ChildCount; i++)
            {
                var node = tree[i] as ReadOnlyPermissionsForChannelsTreeViewModel;
                node?.UpdateCheckBoxes(currentGroup.IsOnePermission);
            }
        }

        /// <summary>
        /// Channel rows have their three rights read again, object rows their configure right.
        /// </summary>
        private void UpdateReadOnlyTree(CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            foreach (ReadOnlyPermissionsForChannelsTreeViewModel node in GetAllNodes<ReadOnlyPermissionsForChannelsTreeViewModel>())
            {
                if (!node.IsObject)
                {
                    node.IsRealTimeChecked = commonConfig.IsGrantedRtForGroup(currentGroup, node.Id);
                    node.IsArchiveTimeChecked = commonConfig.IsGrantedArchiveForGroup(currentGroup, node.Id);
                }

                node.IsConfigureChecked = commonConfig.IsGrantedConfigureForGroup(currentGroup, node.Id);

                // Unlike IsConfigureRightVisible, this reads IsOperator without a null check, so
                // currentGroup must not be null.
                node.IsConfigureRightVisible = !disabledFeaturesInfo.HardwareKeyIsDefault() && !currentGroup.IsOperator;
            }
            
            UpdateReadOnlyChecBoxesState(currentGroup);
        }

		/// <summary>
		/// Channel rows forward edit requests to OpenPermissionEditorForChannel and get all three
		/// right states from the config.
		/// </summary>
		private void CreateSecChannelReadOnlyTreeItem(SecChannel ch, TreeViewModel parItem, CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            var item = new ReadOnlyPermissionsForChannelsTreeViewModel(ch, false, false, _alternativeColor);
            _alternativeColor = !_alternativeColor;
            item.EditAllGroupsAccessToRightRequested += OpenChannelPermissionsEditor;
            parItem.Children.Add(item);
            item.IsExpanded = true;
            item.IsRealTimeChecked = commonConfig.IsGrantedRtForGroup(currentGroup, ch.Id);
            item.IsArchiveTimeChecked = commonConfig.IsGrantedArchiveForGroup(currentGroup, ch.Id);
            item.IsConfigureChecked = commonConfig.IsGrantedConfigureForGroup(currentGroup, ch.Id);
            item.IsConfigureRightVisible = !disabledFeaturesInfo.HardwareKeyIsDefault() && !currentGroup.IsOperator;
        }
		
        /// <summary>
        /// The object row is queued so the following recursive call uses it as parent; only the
        /// configure right is read, because object rows show no real-time or archive state.
        /// </summary>
        private void CreateSecObjectReadOnlyTreeItem(Queue<SecObject> sobjsToTraverse, SecObject childSobj,
	        TreeViewModel parItem, Queue<PermissionsForChannelsTreeViewModel> treeItems, CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            sobjsToTraverse.Enqueue(childSobj);
            var ch = new ReadOnlyPermissionsForChannelsTreeViewModel(childSobj, true, false, _alternativeColor);
            _alternativeColor = !_alternativeColor;
            parItem.Children.Add(ch);
            ch.IsExpanded = true;
            treeItems.Enqueue(ch);
            ch.IsConfigureChecked = commonConfig.IsGrantedConfigureForGroup(currentGroup, childSobj.Id);
            ch.IsConfigureRightVisible = !disabledFeaturesInfo.HardwareKeyIsDefault() && !currentGroup.IsOperator;
        }

        /// <summary>
        /// A null group counts as not an operator, so visibility then depends only on the
        /// hardware-key check.
        /// </summary>
        private bool IsConfigureRightVisible(IDisabledFeaturesInfo disabledFeaturesInfo, UserGroup userGroup)
        {
	        var userGroupIsOperator = false;
	        if (userGroup != null)
	        {
		        userGroupIsOperator = userGroup.IsOperator;
	        }

	        return !disabledFeaturesInfo.HardwareKeyIsDefault() && !userGroupIsOperator;
        }
		
        /// <summary>
        /// Dequeues without a fallback, so a row must be queued before each call;
        /// CreateEditableTree queues the root row and CreateHeaderItem queues each object row, and
        /// an empty queue throws InvalidOperationException.
        /// </summary>
        private void BuildEditableTree(SecObject root, Queue<SecObject> sobjsToTraverse, Queue<EditablePermissionsForChannelsTreeViewModel> treeItems, CommonConfig commonConfig, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            var parItem = treeItems.Dequeue();

            foreach (var childSobj in root.childObjects)
            {
				CreateHeaderItem(disabledFeaturesInfo, sobjsToTraverse, childSobj, parItem, treeItems);
                BuildEditableTree(childSobj, sobjsToTraverse, treeItems, commonConfig, currentGroup, disabledFeaturesInfo);
            }
            foreach(var ch in root.channels)
            {
	            CreateChildItem(commonConfig, currentGroup, disabledFeaturesInfo, ch, parItem);
            }
        }

        /// <summary>
        /// Everything hangs under one root row named with the localized header, which itself stands
        /// for the root SecObject.
        /// </summary>
        private void CreateEditableTree(CommonConfig config, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            ClearTree();

            _alternativeColor = false;

            var sobjsToTraverse = new Queue<SecObject>();
            var treeItems = new Queue<EditablePermissionsForChannelsTreeViewModel>();
            var rootSecObj = config.ChannelsConfig.RootSecObject;
            sobjsToTraverse.Enqueue(rootSecObj);
            
            var rootItem = new EditablePermissionsForChannelsTreeViewModel(rootSecObj, true, _isConfiguring, true, false)
            {
	            Name = Localization.Strings.Configurator.PermissionsEditor.AllObjectsAndCamerasHeader
            };
            _root.Children.Add(rootItem);
            rootItem.IsExpanded = true;
            treeItems.Enqueue(rootItem);
			rootItem.IsConfigureRightVisible = IsConfigureRightVisible(disabledFeaturesInfo, currentGroup);

            BuildEditableTree(sobjsToTraverse.Dequeue(), sobjsToTraverse, treeItems, config, currentGroup, disabledFeaturesInfo);
            // Runs only after all descendant rows exist and channel states are set, then the
            // checkbox update follows for the group's IsOnePermission setting.
            rootItem.UpdateParentState();
            rootItem.UpdateCheckBoxes(currentGroup.IsOnePermission);
        }

        /// <summary>
        /// The root must be re-read after ReCreateRootCollection; adding to the old reference would
        /// fill a collection the wrapper no longer shows.
        /// </summary>
        private void ClearTree()
        {
	        _treeWrapper.ReCreateRootCollection();
            _root = _treeWrapper.GetRoot();
        }
		
		private void CreateChildItem(CommonConfig config, UserGroup currentGroup, IDisabledFeaturesInfo disabledFeaturesInfo, SecChannel ch, EditablePermissionsForChannelsTreeViewModel parItem)
        {
            var childItem = new EditablePermissionsForChannelsTreeViewModel(ch, false, _isConfiguring, false, _alternativeColor);
            _alternativeColor = !_alternativeColor;
            childItem.EditAllGroupsAccessToRightRequested += OpenChannelPermissionsEditor;
            parItem.Children.Add(childItem);
            childItem.IsExpanded = true;

            // States are set after the row is attached to its parent.
            SetCheckedStates(config, currentGroup, ch, childItem);
            childItem.IsConfigureRightVisible = IsConfigureRightVisible(disabledFeaturesInfo, currentGroup);
        }

        /// <summary>
        /// Null-conditional invoke, so a request with no subscriber does nothing.
        /// </summary>
        private void OpenChannelPermissionsEditor(Guid channelId)
        {
	        OpenPermissionEditorForChannel?.Invoke(channelId);
        }

        private void OnEditAllGroupsAccessToRightRequested(ReadOnlySystemPermissionsTreeViewModel permissionTreeViewModel)
        {
	        OpenPermissionEditorForSystemRight?.Invoke(permissionTreeViewModel);
        }

        /// <summary>
        /// Object rows get no checked states here and pass a null group, so the configure right
        /// shows whenever the hardware-key check allows, even for operator groups.
        /// </summary>
        private void CreateHeaderItem(IDisabledFeaturesInfo disabledFeaturesInfo, Queue<SecObject> sobjsToTraverse, SecObject childSobj, EditablePermissionsForChannelsTreeViewModel parItem, Queue<EditablePermissionsForChannelsTreeViewModel> treeItems)
        {
            sobjsToTraverse.Enqueue(childSobj);

            var childItem = new EditablePermissionsForChannelsTreeViewModel(childSobj, true, _isConfiguring, false, _alternativeColor);
            _alternativeColor = !_alternativeColor;
            parItem.Children.Add(childItem);
            childItem.IsExpanded = true;
            treeItems.Enqueue(childItem);
            childItem.IsConfigureRightVisible = IsConfigureRightVisible(disabledFeaturesInfo, null);
        }
    }

	/// <summary>
	/// One selectable option of an editable system-rights row, linked back to that row so checking
	/// it updates the row's selection.
	/// </summary>
	internal class SystemPermissionsComboboxItem : GUISDK.Helpers.BaseViewModel
	{
		private readonly EditableSystemPermissionsTreeViewModel _parent;

		/// <summary>
		/// Setting the current value returns early with no notification; setting true with a parent
		/// makes this the parent's selected option before the change is raised, while setting false
		/// leaves the parent's selection as it is.
		/// </summary>
		public bool? IsChecked
		{
			get { return NotifyPropertyGet(() => IsChecked); }
			set
			{
				if (IsChecked == value)
				{
					return;
				}

				if (value.HasValue && value.Value && _parent != null)
				{
					_parent.SelectedPermissionOption = this;
				}

				NotifyPropertySet(() => IsChecked, value);
			}
		}

		public string Name
		{
			get { return NotifyPropertyGet(() => Name); }
			private set { NotifyPropertySet(() => Name, value); }
		}

		public SystemRight SystemRight { get; }

		/// <summary>
		/// The parent is optional; without one, checking only stores the value.
		/// </summary>
		public SystemPermissionsComboboxItem(string name, SystemRight systemRight, EditableSystemPermissionsTreeViewModel parent = null)
		{
			Name = name;
			SystemRight = systemRight;
			_parent = parent;
		}

		/// <summary>
		/// Text conversion of an option yields its right's name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
