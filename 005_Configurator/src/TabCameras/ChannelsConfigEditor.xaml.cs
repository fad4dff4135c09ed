/*
 * Hosts the camera tree editor: a tree of objects and channels built from the shared CommonConfig,
 * with a side panel that shows either a channel settings editor or an object info panel for the
 * current selection. Initialize must run first, because it resolves the current user's group,
 * wires the tree, drag-and-drop and context-menu events, and builds the tree. Each edit (add,
 * clone, delete, move, cut/copy/paste, drag-and-drop, file import/export) updates the
 * ChannelsConfig model first and then mirrors the change in the tree view models, notifying
 * CommonConfig where channels change. Copy, cut and drag all pass through one in-memory
 * ChannelsConfig buffer. Per-channel validation status held in the testing storage drives each
 * channel node's visual state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Controls;
using System.Windows.Input;
using GUISDK;
using Gardalor.Config;
using Microsoft.Win32;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.MainMenu;
using Configurator.TabPermissions;
using Configurator.TabCamerasForSecObject;
using Gardalor;
using Gardalor.GUI;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Styles;
using GUISDK.Validators;
using System.ComponentModel;
using System.Windows;
using Configurator.CamDiscovery;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TestConnection;
using Configurator.TabServers;
using Localization;
using System.Windows.Media;
using System.Windows.Threading;
using ChannelsConfigEditorStrings = Localization.Strings.Configurator.ChannelsConfigEditor;
using ChannelTabStrings = Localization.Strings.Configurator.ChannelTab;
using ConfiguratorExecutionProtocol = Configurator.Common.ConfiguratorUsageLogging;
using McLogger = Configurator.LogManager;
using NodeExpander = System.Windows.Controls.Primitives.ToggleButton;

namespace Configurator.TabCameras
{
    public partial class ChannelsConfigEditor : UserControl, IDisposable, IMcLoggable, IDragAndDropable, IAccessRightProvider
	{
		/// <summary>
		/// Only loads the XAML; the control stays unwired until Initialize is called.
		/// </summary>
		public ChannelsConfigEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the drag-and-drop helper and the tree builder; an exception from either call is
		/// logged and not propagated to the caller.
		/// </summary>
		public void Dispose()
		{
			try
			{
				_dragAndDropHelper?.Dispose();
                _channelsTreeBuilderWithEditingAndIcons.Dispose();
			}
			catch (Exception e)
			{
				McLogger.LogError(e, "dffvmdfkdk");
			}
		}

		/// <summary>
		/// Raised with a server id when the channel editor asks to configure an archive; forwarded
		/// from the current channel editor view model by RaiseConfigureArchiveExecuted.
		/// </summary>
		public event Action<Guid> ConfigureArchiveExecuted;

		private IDeviceInfoProvider _deviceInfoProvider;
		private IChannelsTestingStatusStorage _channelsTestingStatusStorage;
		private IChannelServerProvider _channelServerProvider;
		private ICamerasViewModelsFactory _viewModelsFactory;
        private DisabledFeaturesInfo _disabledFeaturesInfo;

		private ConfiguratorServerInfo _configuratorServerInfo;
		private AuthInfo _currentAuthInfo;

		/// <summary>
		/// Name generator built from the channels config in Initialize; in this control it is used
		/// to fill default actions for discovered channels that have none.
		/// </summary>
		private LocalObjectsNamesGenerator _newObjectsGenerator;
		private UserGroup _currentUserGroup;

		private CommonConfig _cmnConf;
		private ChannelsConfig _chConf;

		private ChannelSettings _channelSettings;

		private ChannelSettingsEditorVm _channelEditorVm;
		private ObjectInfoVm _soEditorVm;

		private ChannelsTreeBuilderWithEditingAndIcons _channelsTreeBuilderWithEditingAndIcons;
        /// <summary>
        /// Static, so the last folder used for import or export is shared by every instance and
        /// becomes the next dialog's starting folder.
        /// </summary>
        private static string _initialPath = PathHolder.ConfiguratorTempPath;
        private DragAndDropHelper _dragAndDropHelper;
        /// <summary>
        /// Set and cleared by the drag-and-drop helper's start and finish events; exposed through
        /// IsDragDropStarted.
        /// </summary>
        private bool _isDragDropStarted;

        /// <summary>
        /// In-memory clipboard for copy, cut and drag-and-drop; null means there is nothing to
        /// paste. PasteFromBuffer clears it, so one copy can be pasted once.
        /// </summary>
        private ChannelsConfig _bufferChConfig;

		/// <summary>
		/// Created in InitChannelsTree; supplies generated names for new channels and objects and
		/// default actions for new channels.
		/// </summary>
		private LocalObjectsNamesGenerator _channelConfigNewObjectsGenerator;

		/// <summary>
		/// Effect chosen in the last DragOver (Copy with Ctrl held, otherwise Move); the Drop
		/// handler reads it to decide whether the source node is removed.
		/// </summary>
		private DragDropEffects _dragEffects;

		/// <summary>
		/// Cache for the ScrollViewer property, filled on the first successful lookup.
		/// </summary>
		private ScrollViewer _mScrollViewer;

		/// <summary>
		/// The tree's selected node; the context-menu expand and collapse commands act on it.
		/// </summary>
		private ConfigureChannelsTreeViewModel CurClickedItem => TreeChannelsEditor.SelectedItem as ConfigureChannelsTreeViewModel;

        public bool IsDragDropStarted => _isDragDropStarted;

        public IMcLogger LoggerInstance => McLogger.GetLogger("Configurator");

        /// <summary>
        /// Must be called once before the control is used. If the current user is not found in the
        /// config and this is not a fake connect, the error is logged and the method returns before
        /// any event is wired or the tree is built. With a fake connect an unknown user is
        /// synthesized from the connection credentials and placed in the first user group.
        /// </summary>
        internal void Initialize(ICamerasViewModelsFactory camerasViewModelsFactory, ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig, bool isFakeConnect, DisabledFeaturesInfo disabledFeaturesInfo, IChannelsTestingStatusStorage channelsTestingStatusStorage, IChannelServerProvider channelServerProvider, IDeviceInfoProvider deviceInfoProvider)
		{
			_deviceInfoProvider = deviceInfoProvider;
			_channelServerProvider = channelServerProvider;
			_channelsTestingStatusStorage = channelsTestingStatusStorage;
			_configuratorServerInfo = configuratorServerInfo;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _viewModelsFactory = camerasViewModelsFactory;

            ChannelsConfig chConf = commonConfig.ChannelsConfig;
			_newObjectsGenerator = new LocalObjectsNamesGenerator(chConf);

			_currentAuthInfo = configuratorServerInfo.Credentials.GetAuthInfo();
			User curUser = commonConfig.FindUserByAuthInfo(_currentAuthInfo);
			if (curUser == null && isFakeConnect == false)
			{
				McLogger.LogError("Не удалось найти информацию о текущем пользователе");
				return;
			}

			if (curUser == null)
			{
				AuthInfo authInfo = configuratorServerInfo.Credentials.GetAuthInfo();
				curUser = new User { Name = authInfo.UserName, PassHash = authInfo.Password, Group = commonConfig.UserGroups.First() };
			}
            
			// ApplicationCommands are static WPF commands, so these captions apply wherever those
			// commands are shown in the application.
			ApplicationCommands.Delete.Text = ChannelsConfigEditorStrings.DeleteMenuItem;
			ApplicationCommands.Cut.Text = ChannelsConfigEditorStrings.CutMenuItem;
			ApplicationCommands.Copy.Text = ChannelsConfigEditorStrings.CopyMenuItem;
			ApplicationCommands.Paste.Text = ChannelsConfigEditorStrings.PasteMenuItem;

			// All tree interaction (drop, drag-over scrolling, F2 and Delete keys, selection,
			// click-to-select) is routed through the inner items selector.
			var mainTreeViewItemsSelector = TreeChannelsEditor.GetItemsSelector();
			mainTreeViewItemsSelector.Drop += MainTreeViewOnDrop;
			mainTreeViewItemsSelector.DragOver += chTree_DragOver;
			mainTreeViewItemsSelector.PreviewKeyDown += chTree_KeyDown;
			mainTreeViewItemsSelector.SelectionChanged += OnChannelsTreeSelectionChanged;
			mainTreeViewItemsSelector.MouseLeftButtonDown += OnChannelsTreeLeftButtonDown;

			_dragAndDropHelper = new DragAndDropHelper(this);
			_dragAndDropHelper.DragAndDropStarted += DragAndDropHelperOnDragAndDropStarted;
			_dragAndDropHelper.DragAndDropFinished += DragAndDropHelperOnDragAndDropFinished;

            _currentUserGroup = curUser.Group;
			_cmnConf = commonConfig;
			// The tree builder receives the group's remove and add rights up front; channel edit
			// rights are supplied as a delegate below.
			var canRemoveNodes = _currentUserGroup.CanRemoveChannels;
			var canAddCameras = _currentUserGroup.CanAddCameras;
			_channelsTreeBuilderWithEditingAndIcons = new ChannelsTreeBuilderWithEditingAndIcons(canRemoveNodes, canAddCameras);
			_channelsTreeBuilderWithEditingAndIcons.ContextMenuActionExecuted += OnContextMenuActionExecuted;
			// When some features are disabled, every channel is treated as read-only in the tree,
			// whatever the group's rights.
			if (!CanModifyChannelSettings())
			{
				_channelsTreeBuilderWithEditingAndIcons.CanCurrentUserModifyChannelSettings = guid => false;
			}
			else
			{
				_channelsTreeBuilderWithEditingAndIcons.CanCurrentUserModifyChannelSettings = CanCurrentUserModifyChannelSettings;
			}
			InitChannelsTree(_cmnConf);
		}

		/// <summary>
		/// True when there is no disabled-features info or all features are enabled.
		/// </summary>
		private bool CanModifyChannelSettings()
		{
			DisabledFeaturesInfo disabledFeaturesInfo = _disabledFeaturesInfo;
			if (disabledFeaturesInfo == null || disabledFeaturesInfo.AreAllFeaturesEnabled())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Re-evaluates on the UI thread whether the selected node's channel editor stays enabled
		/// once a config has been applied.
		/// </summary>
		public void NotifyConfigApplyed()
        {
            Invoking.InvokeIfRequired(() =>
			{
				if (TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel node)
				{
					ChannelSettingsEditor.IsEnabled = CanCurrentUserModifyChannelSettings(node.Description.Id);
				}
			});
        }

        /// <summary>
        /// A channel absent from the server's initial channel list counts as added during this
        /// session.
        /// </summary>
        private bool IsCameraJustAddedByThisUser(Guid channelId)
		{
			if (_configuratorServerInfo.InitialChannels.Contains(channelId) == false)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Channels added in this session are always editable; otherwise the group's
		/// CanModifyCameras decides, defaulting to true when no group is set.
		/// </summary>
		public bool CanCurrentUserModifyChannelSettings(Guid channelId)
		{
			if (IsCameraJustAddedByThisUser(channelId))
			{
				return true;
			}

			return _currentUserGroup?.CanModifyCameras ?? true;
		}

		public bool CanCurrentUserModifyGeneralServer(Guid channelId)
		{
			return CanCurrentUserModifyServer(channelId, BindingToServerType.ToRegular);
		}

		public bool CanCurrentUserModifyReservedServer(Guid channelId)
		{
			return CanCurrentUserModifyServer(channelId, BindingToServerType.ToReservedServer);
		}

		public bool CanCurrentUserModifyReplicationServer(Guid channelId)
		{
			return CanCurrentUserModifyServer(channelId, BindingToServerType.ToReplicationServer);
		}

		/// <summary>
		/// Returns the text unchanged; this IMcLoggable formatting hook adds nothing.
		/// </summary>
		public string GetFormattedLogStr(string info)
		{
			return info;
		}

		/// <summary>
		/// Adding is forbidden only when features are restricted and the group explicitly lacks
		/// CanAddCameras; a null group or unrestricted features allow it.
		/// </summary>
		private bool IsAddForbidden()
		{
			if (_disabledFeaturesInfo == null || _disabledFeaturesInfo.AreAllFeaturesEnabled())
			{
				return false;
			}

			return _currentUserGroup?.CanAddCameras == false;
		}

        private void DragAndDropHelperOnDragAndDropFinished()
        {
            _isDragDropStarted = false;
        }

        private void DragAndDropHelperOnDragAndDropStarted()
        {
            _isDragDropStarted = true;
        }

        /// <summary>
        /// Marshals to the UI thread, since it also handles the channel editor's
        /// ValidationResultChanged event.
        /// </summary>
        private void UpdateSelectedNodeVisualState()
		{
			Invoking.InvokeIfRequired(UpdateSelectedNodeVisualStateInternal);
		}

		/// <summary>
		/// Only channel nodes are handled: the storage recomputes the channel's validation status,
		/// then the node's visuals are redrawn from it.
		/// </summary>
		private void UpdateSelectedNodeVisualStateInternal()
		{
            if(!(_channelsTreeBuilderWithEditingAndIcons.SelectedItem is ConfigureChannelsTreeViewModel nodeVm) || nodeVm.TreeItemType != TreeItemType.Channel)
				return;

            _channelsTestingStatusStorage.UpdateChannelValidationStatus(nodeVm.Description.Id);
            RefreshVisualStateForChannel(nodeVm);
		}

		/// <summary>
		/// Without CanConfigureServers the result is false. Otherwise the provider looks up the
		/// regular, replication or reserving server binding and its out flag is returned; any other
		/// binding type leaves the result false.
		/// </summary>
		private bool CanCurrentUserModifyServer(Guid channelId, BindingToServerType type)
		{
            if (!_currentUserGroup.CanConfigureServers)
			{
				return false;
			}

            bool syncIsEnabled = false;
            switch (type)
            {
                case BindingToServerType.ToRegular:
                    _channelServerProvider.GetServerByChannelId(channelId, out syncIsEnabled);
                    break;
                case BindingToServerType.ToReplicationServer:
                    _channelServerProvider.GetReplicationServer(channelId, out syncIsEnabled);
                    break;
                case BindingToServerType.ToReservedServer:
                    _channelServerProvider.GetReservingServer(channelId, out syncIsEnabled);
                    break;
            }

            return syncIsEnabled;
		}

		/// <summary>
		/// Copies a renamed node's text back into the underlying object or channel model.
		/// </summary>
		private void MainTreeControlOnItemTextChanged(ConfigureChannelsTreeViewModel node)
		{
			if (node.Description is SecObject secObject)
			{
				secObject.Name = node.Name;
				return;
			}

			if (node.Description is SecChannel secChannel)
			{
				secChannel.Name = node.Name;
				return;
			}
		}

		/// <summary>
		/// Hit-tests the click point to find the row under the mouse and selects its node, so a
		/// click anywhere in the row selects it. Nodes of TreeItemType.None are ignored and errors
		/// are logged.
		/// </summary>
		private void OnChannelsTreeLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				var treeViewItem = (FrameworkElement)sender;
				var srcElement = treeViewItem.InputHitTest(e.GetPosition(treeViewItem)) as FrameworkElement;
				var node = srcElement?.FindAncestor<TreeListViewItem>()?.Node;
				if (!(node is ConfigureChannelsTreeViewModel channelOrObjectTreeViewModel) ||
				    channelOrObjectTreeViewModel.TreeItemType == TreeItemType.None)
					return;

				TreeChannelsEditor.SetSelectedNode(channelOrObjectTreeViewModel);
			}
			catch (Exception exception)
			{
				McLogger.LogError(exception, "error while trying change selected channel or object");
			}
		}

		/// <summary>
		/// Nodes at NodeDepth 1 are never deleted. With askConfirm a Yes/No warning naming the item
		/// is shown, and deletion happens only on Yes.
		/// </summary>
		private void TryDelElement(ConfigureChannelsTreeViewModel item, bool askConfirm)
		{
			if (item.NodeDepth == 1)
			{
				return;
			}

			if (!askConfirm)
			{
				DelElement(item);
				return;
			}

			var message = ChannelsConfigEditorStrings.DeleteMenuItem + " \"" + item.Name + "\"?";
			var title = ChannelsConfigEditorStrings.ElementDeleteConfirmDialogTitle;
			var messageBoxResult = McMessageBox.Show(this, message, title, McMessageBoxButton.YesNo, MessageBoxType.Warning);

			if (messageBoxResult == MessageBoxResult.Yes)
			{
				DelElement(item);
			}
			return;
		}

		/// <summary>
		/// Dispatches tree context-menu commands and ignores a target that is not a
		/// ConfigureChannelsTreeViewModel. Rename, expand/collapse, copy/cut/paste, move and add
		/// act on the current selection, while clone, delete, import and export receive the clicked
		/// node.
		/// </summary>
		private void OnContextMenuActionExecuted(ContextMenuActionWithInitiator contextMenuActionWithInitiator)
		{
			var targetNode = contextMenuActionWithInitiator.TreeViewModel as ConfigureChannelsTreeViewModel;
			if (targetNode == null)
				return;

			switch (contextMenuActionWithInitiator.ContextMenuAction)
			{
				case ContextMenuAction.AddCopyBinding:
					OnCopyChannel(targetNode);
					break;

				case ContextMenuAction.DeleteChannelOrServerBinding:
					TryDelElement(targetNode, true);
					break;

				case ContextMenuAction.PasteConfiguratorSettings:
					LoadChannelsConfig(targetNode);
					break;

				case ContextMenuAction.SaveConfiguratorSettings:
					SaveChannelsConfig(targetNode);
					break;

				// After an inline rename the new name is pushed to the model and to whichever
				// editor panel exists.
				case ContextMenuAction.EditChannelSettings:
					MainTreeControlOnItemTextChanged(targetNode);
					_channelEditorVm?.OnChannelNameChanged(targetNode);
					_soEditorVm?.SetObjectName(targetNode.Description);
					break;

				case ContextMenuAction.EnableSecChannel:
					_channelEditorVm.IsChannelEnabled = true;
					break;

				case ContextMenuAction.DisableSecChannel:
					_channelEditorVm.IsChannelEnabled = false;
					break;

				case ContextMenuAction.Paste:
					if (_bufferChConfig != null)
                        bufferPaste_Executed();
					break;

				case ContextMenuAction.Cut:
					bufferCut_Executed();
					break;

				case ContextMenuAction.Copy:
					bufferCopy_Executed();
					break;

				case ContextMenuAction.MoveDown:
					moveDown_Executed();
					break;

				case ContextMenuAction.MoveUp:
					moveUp_Executed();
					break;

				case ContextMenuAction.AddObject:
					addSecObject_Executed(this, null);
					break;

				case ContextMenuAction.AddChannel:
					AddChannelBinding_Executed(this, null);
					break;

				case ContextMenuAction.ExpandTreeItemChildren:
					SetIsExpandedForClickedItem(true);
					break;

				case ContextMenuAction.CollapseTreeItemChildren:
					SetIsExpandedForClickedItem(false);
					break;

				case ContextMenuAction.Rename:
					SetCurrentItemInEditMode(true);
					break;

				// Attach and detach are accepted but do nothing here.
				case ContextMenuAction.DetachChannel:
				case ContextMenuAction.AttachChannel:
					break;
			}
		}

		/// <summary>
		/// Builds the tree from the root object, then refreshes validation visuals for the whole
		/// visible tree by passing Guid.Empty.
		/// </summary>
		private void InitChannelsTree(CommonConfig commonConfig)
		{
			_chConf = _cmnConf.ChannelsConfig;
			_channelConfigNewObjectsGenerator = new LocalObjectsNamesGenerator(_chConf);
			SecObject rootSecObject = commonConfig.ChannelsConfig.RootSecObject;
			_channelsTreeBuilderWithEditingAndIcons.BuildChannelsTree(TreeChannelsEditor, rootSecObject);
			RefreshSubTreeVisualStates(Guid.Empty);
		}

		/// <summary>
		/// Guid.Empty targets TopVisibleNode; any other id is searched among all nodes under
		/// TopVisibleNode by description id, and if none matches nothing is refreshed. Each visited
		/// node whose TreeItemType is the enum's zero value gets its validation status recomputed
		/// and its visuals redrawn.
		/// </summary>
		private void RefreshSubTreeVisualStates(Guid targetId)
		{
			ChannelTreeViewModel subroot = null;
			if (targetId == Guid.Empty)
			{
				subroot = _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode;
			}
			else
			{
				TreeViewModel treeViewModel = _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode.GetAllNodes().FirstOrDefault(delegate (TreeViewModel node)
				{
					if (!(node is ConfigureChannelsTreeViewModel configureChannelsTreeViewModel))
					{
						return false;
					}
					return configureChannelsTreeViewModel.Description.Id == targetId;
				});
				if (treeViewModel is ConfigureChannelsTreeViewModel subroot2)
				{
					subroot = subroot2;
				}
			}

			if (subroot != null)
			{
				subroot.PerformActionOnNodes(delegate (TreeViewModel node)
				{
					if (!(node is ConfigureChannelsTreeViewModel configureChannelsTreeViewModel))
					{
						return;
					}
					if (node.TreeItemType != 0)
					{
						return;
					}
					Guid id = configureChannelsTreeViewModel.Description.Id;
					_channelsTestingStatusStorage.UpdateChannelValidationStatus(id);
					RefreshVisualStateForChannel(configureChannelsTreeViewModel);
				});
			}
		}

		private void SetCurrentItemInEditMode(bool editMode)
		{
			if (TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel configureChannelsTreeViewModel)
			{
				configureChannelsTreeViewModel.IsInEditMode = editMode;
			}
		}

		/// <summary>
		/// Rebuilds the side panel for the newly selected node. A channel gets a fresh
		/// ChannelSettingsEditorVm; anything else, including an empty selection, gets a fresh
		/// ObjectInfoVm for the selected object, which is null when nothing is selected.
		/// </summary>
		private void OnChannelsTreeSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				ConfigureChannelsTreeViewModel selectedTreeItem = null;
				if (e.AddedItems.Count > 0)
				{
					selectedTreeItem = e.AddedItems[0] as ConfigureChannelsTreeViewModel;
				}
				ISecObjectOrChanelDescription selectedItem = ((selectedTreeItem != null) ? selectedTreeItem.Description : null);
				if (selectedItem is SecChannel selected2)
				{
					// The connection-test preview of the previous channel is cleared before its
					// editor is replaced.
					StopChannelTesting();
					// Handlers are detached before disposal so the old view model can no longer
					// call back into this control.
					if (_channelEditorVm != null)
					{
						_channelEditorVm.ConfigureArchiveExecuted -= RaiseConfigureArchiveExecuted;
						_channelEditorVm.TreeSettingsChanged -= ChannelEditorVmOnTreeSettingsChanged;
                        _channelEditorVm.TestableSettingsChanged -= ChannelSettingsEditorVmOnTestableSettingsChanged;
                        _channelEditorVm.ValidationResultChanged -= UpdateSelectedNodeVisualState;
						_channelEditorVm.Dispose();
					}
					// The editor chain is built from the selected channel and the shared config:
					// channel settings, basic camera settings and per-channel permissions.
					_channelSettings = new ChannelSettings(selected2, _cmnConf);
					var callback = new BasicCameraSettingsVm(false, _channelSettings.ChannelConnectionSettings, _channelSettings.ChannelMotionDetectionSettings, _deviceInfoProvider, new ChannelBasicSettings(selected2));
					var permissionsSettings = new PermissionsToOneChannelSettings(selected2.Id, _cmnConf);
					_channelEditorVm = _viewModelsFactory.CreateChannelSettingsEditorVm(callback, _channelSettings, permissionsSettings, _deviceInfoProvider);
					ChannelSettingsEditor.DataContext = _channelEditorVm;
					_channelEditorVm.InitViewModels();
					_channelEditorVm.ConfigureArchiveExecuted += RaiseConfigureArchiveExecuted;
					_channelEditorVm.TreeSettingsChanged += ChannelEditorVmOnTreeSettingsChanged;
                    _channelEditorVm.TestableSettingsChanged += ChannelSettingsEditorVmOnTestableSettingsChanged;
                    _channelEditorVm.ValidationResultChanged += UpdateSelectedNodeVisualState;
                    ChannelSettingsEditor.CheckSelectedTab();
					// Visuals are refreshed at once so the node reflects the new editor's
					// validation state.
					UpdateSelectedNodeVisualState();
					ChannelSettingsEditor.Visibility = Visibility.Visible;
					ObjectInfo.Visibility = Visibility.Collapsed;
					// Both the panel and inline renaming of the node follow the channel edit
					// rights.
					ChannelSettingsEditor.IsEnabled = CanCurrentUserModifyChannelSettings(selected2.Id);
					selectedTreeItem.IsEditable = ChannelSettingsEditor.IsEnabled;
					return;
				}
                // The previous object panel's handlers are detached before a new one is created.
                if (_soEditorVm != null)
                {
                    _soEditorVm.AddCameraRequested -= AddChannelFromHelp;
                    _soEditorVm.SettingsApplied -= RefreshSubTreeVisualStates;
                    _soEditorVm.AutoSearchRequested -= OpenCamerasAutoSearch;
                }
                var selected1 = selectedItem as SecObject;
				_soEditorVm = _viewModelsFactory.CreateObjectInfoVm(selected1, _deviceInfoProvider, this);
				_soEditorVm.AddCameraRequested += AddChannelFromHelp;
				_soEditorVm.SettingsApplied += RefreshSubTreeVisualStates;
				_soEditorVm.AutoSearchRequested += OpenCamerasAutoSearch;
				ObjectInfo.DataContext = _soEditorVm;
                ChannelSettingsEditor.Visibility = Visibility.Collapsed;
				ObjectInfo.Visibility = Visibility.Visible;
			}
			catch (Exception exception)
			{
				McLogger.LogError(exception, "error while trying change selected channel or object");
			}
		}

		public void AddChannelFromHelp()
		{
			AddChannelBinding_Executed(this, null);
		}

		/// <summary>
		/// Only clears the preview of the current channel's connection test; does nothing when no
		/// editor or testing view model exists.
		/// </summary>
		public void StopChannelTesting()
		{
			_channelEditorVm?.ChannelConnectionTestingVm?.ClearPreview();
		}

		/// <summary>
		/// Recursively searches the whole tree for a channel node with this id and selects it; with
		/// no match the selection is left unchanged.
		/// </summary>
		public void ChangeSelection(Guid channelId)
		{
			TreeViewModel node = TreeChannelsEditor.GetRoot().GetNodesByPredicate(iter => iter is ChannelTreeViewModel && (iter as ChannelTreeViewModel).Description?.Id == channelId, useRecursion: true).FirstOrDefault();
			if (node != null)
			{
				TreeChannelsEditor.SetSelectedNode(node);
			}
		}

		/// <summary>
		/// A change to settings the connection test depends on resets the selected channel's test
		/// status to NotYetRun.
		/// </summary>
		private void ChannelSettingsEditorVmOnTestableSettingsChanged()
        {
            ConfigureChannelsTreeViewModel selectedNode = _channelsTreeBuilderWithEditingAndIcons.SelectedItem as ConfigureChannelsTreeViewModel;
            if (selectedNode == null || selectedNode.TreeItemType != TreeItemType.Channel)
                return;

            _channelsTestingStatusStorage.ChangeChannelTestingStatus(selectedNode.Description.Id, ChannelConnectionTestStatus.NotYetRun);
        }

		private void RaiseConfigureArchiveExecuted(Guid serverId)
		{
			this.ConfigureArchiveExecuted?.Invoke(serverId);
		}

		private void ChannelEditorVmOnTreeSettingsChanged(Guid channelId)
		{
			RefreshSubTreeVisualStates(channelId);
		}

		/// <summary>
		/// Picks where new items go: a selected object itself, a selected channel's parent object,
		/// or otherwise TopVisibleNode.
		/// </summary>
		private ConfigureChannelsTreeViewModel GetCurParent()
		{
			if (TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel vm && vm.TreeItemType == TreeItemType.Object)
			{
				return vm;
			}
			if (TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel sel && sel.TreeItemType == TreeItemType.Channel)
			{
				return sel.Parent as ConfigureChannelsTreeViewModel;
			}
			return (ConfigureChannelsTreeViewModel)_channelsTreeBuilderWithEditingAndIcons.TopVisibleNode;
		}

		private ISecObjectDescription BuildDescrBySecObject(SecObject sourceSecObject)
        {
			return sourceSecObject;
        }

		/// <summary>
		/// Upgrades each imported channel's IP device config before building tree nodes for the
		/// imported root under the target node.
		/// </summary>
		internal void AddChannelsConfig(SecObject sourceRoot, ConfigureChannelsTreeViewModel targetNodeObject)
		{
			foreach (SecChannel secChannel in sourceRoot.GetAllChannels())
			{
				CommonConfig.CheckAndUpgradeIpDeviceConfig(secChannel);
			}
			ISecObjectDescription rootDescr = BuildDescrBySecObject(sourceRoot);
			_channelsTreeBuilderWithEditingAndIcons.BuildSubtree(rootDescr, targetNodeObject, new HashSet<Guid>());
		}

		/// <summary>
		/// With no source, creates a default channel and preselects its device type when the
		/// licence allows exactly one device group. With a source, deep-clones it under a new id
		/// and strips per-channel data (motion zones, scheduled tasks, PTZ tours, event handlers),
		/// leaving one default motion zone. Both paths then fill default actions and a generated
		/// name.
		/// </summary>
		private SecChannel CloneSecChannel(SecChannel lastSecChannel, bool shouldRemoveOnvifSettings)
		{
			SecChannel outputSecChannel;

			if (lastSecChannel == null)
			{
				outputSecChannel = new SecChannel();

				if (LicenseProvider.Instance().AllowedDevices.Count == 1)
				{
					outputSecChannel.DevTypeId = LicenseProvider.Instance().AllowedDevices.Values.First().First();
				}
			}
			else
			{
				outputSecChannel = ObjectCloner.DeepClone(lastSecChannel);
				outputSecChannel.Id = Guid.NewGuid();
				outputSecChannel.Name = "";
				// Zones are copied to a separate list first so RemoveZone does not change the
				// collection being enumerated.
				List<MDZoneDef> zonesForRemove = new List<MDZoneDef>();
				foreach (MDZoneDef zonesDef in outputSecChannel.Zones)
				{
					zonesForRemove.Add(zonesDef);
				}
				foreach (MDZoneDef zonesForRemoveDef in zonesForRemove)
				{
					outputSecChannel.RemoveZone(zonesForRemoveDef);
				}
				outputSecChannel.SheduledTasksList.Clear();
				outputSecChannel.PTZTours.Clear();
				// Dropping ONVIF settings switches both streams to the camera's own compression,
				// frame rate and resolution.
				if (outputSecChannel.OnvifSettings != null && shouldRemoveOnvifSettings)
				{
					outputSecChannel.MainStreamSettings.IsUsingCamCompressionSetting = true;
					outputSecChannel.MainStreamSettings.IsUsingCamFrameRateSetting = true;
					outputSecChannel.MainStreamSettings.IsUsingCamResolutionSetting = true;
					outputSecChannel.AlternativeStreamSettings.IsUsingCamCompressionSetting = true;
					outputSecChannel.AlternativeStreamSettings.IsUsingCamFrameRateSetting = true;
					outputSecChannel.AlternativeStreamSettings.IsUsingCamResolutionSetting = true;
					outputSecChannel.OnvifSettings = null;
				}
				outputSecChannel.EventHandlers.Clear();
				outputSecChannel.ExternalNetworkPorts = ObjectCloner.DeepClone(lastSecChannel.ExternalNetworkPorts);
				MDZoneDef zoneDef = new MDZoneDef
				{
					Name = ChannelsConfigEditorStrings.MDZoneDefaultName
				};
				outputSecChannel.AddZone(zoneDef);
			}

			_channelConfigNewObjectsGenerator.FillDefaultActionsForSecChannel(outputSecChannel);
			outputSecChannel.Name = _channelConfigNewObjectsGenerator.GetDefaultNewName();

			return outputSecChannel;
		}

		/// <summary>
		/// A new channel is bound to a server automatically only when exactly one server exists;
		/// otherwise it stays unbound.
		/// </summary>
		private void TryAttachNewChannelToServer(Guid newSecChannelId)
		{
			if (_cmnConf.ServersCount == 1)
			{
				var onlyServer = _cmnConf.Servers.First();
				_cmnConf.BindChannelToServer(newSecChannelId, onlyServer.Id);
			}
		}

		/// <summary>
		/// The channel is added to the model, bound and registered in the testing storage before
		/// its node is built and its visual state is read from that storage. If the builder returns
		/// no node, the channel stays in the model without a tree node. A new node is selected and
		/// made read-only when the user cannot modify it.
		/// </summary>
		private void AddChannelIntoTree(SecChannel newSecChannel, ConfigureChannelsTreeViewModel parentNodeObject)
		{
			var parentSecObject = parentNodeObject.Description as SecObject;
			_chConf.AddChannel(parentSecObject, newSecChannel);
			_cmnConf.NotifyChannelsConfigChanged(_currentUserGroup);
			TryAttachNewChannelToServer(newSecChannel.Id);
			_channelsTestingStatusStorage.AddNewChannel(newSecChannel.Id);
			
			var channelTreeViewModel = _channelsTreeBuilderWithEditingAndIcons.InitializeChannelItem(newSecChannel, parentNodeObject);
			if (channelTreeViewModel == null)
				return;
			parentNodeObject.Children.Add(channelTreeViewModel);
			if (channelTreeViewModel is ConfigureChannelsTreeViewModel newNode)
			{
				if(newNode.IsEditable && CanCurrentUserModifyChannelSettings(newSecChannel.Id) == false)
				{
					newNode.IsEditable = false;
				}
				_channelsTreeBuilderWithEditingAndIcons.SetSelectedNode(channelTreeViewModel);
				RefreshVisualStateForChannel(newNode);
			}

		}

		/// <summary>
		/// The new object is added to the model, then its node is inserted at the position the
		/// builder gives among the parent's children, expanded and selected; its Paste state is set
		/// from whether the buffer is empty.
		/// </summary>
		private void AddSecObjectIntoTree(SecObject newSecObject, ConfigureChannelsTreeViewModel parentNodeObject)
		{
			var parentSecObject = (parentNodeObject as ConfigureChannelsTreeViewModel)?.Description as SecObject;
			_chConf.AddSingleSecObject(parentSecObject, newSecObject);

            var secObjectTreeViewModel = _channelsTreeBuilderWithEditingAndIcons.InitializeObjectItem(newSecObject, parentNodeObject);
            (secObjectTreeViewModel as ConfigureChannelsTreeViewModel)?.UpdatePasteItemState(_bufferChConfig == null);

            var positionToInsert = _channelsTreeBuilderWithEditingAndIcons.GetInsertionPositionForChildSecObject(parentNodeObject);
			parentNodeObject?.Children?.Insert(positionToInsert, secObjectTreeViewModel);
			secObjectTreeViewModel.IsExpanded = true;
			_channelsTreeBuilderWithEditingAndIcons.SetSelectedNode(secObjectTreeViewModel);
		}

		/// <summary>
		/// Clones the clicked channel while keeping ONVIF settings, but inserts the clone under
		/// GetCurParent, which follows the current selection.
		/// </summary>
		private void OnCopyChannel(ConfigureChannelsTreeViewModel configureChannelsTreeViewModel)
        {
            var cameraDescription = (configureChannelsTreeViewModel as ConfigureChannelsTreeViewModel)?.Description as SecChannel;
			SecChannel newSecChannel = CloneSecChannel(cameraDescription, shouldRemoveOnvifSettings: false);
			AddChannelIntoTree(newSecChannel, GetCurParent());
			ConfiguratorExecutionProtocol.LogConfiguratorAction("CloneCamera");
		}

		/// <summary>
		/// Adds a default channel under the current parent; shouldRemoveOnvifSettings has no effect
		/// when the source is null.
		/// </summary>
		private void AddChannelBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SecChannel newSecChannel = CloneSecChannel(null, shouldRemoveOnvifSettings: true);
			AddChannelIntoTree(newSecChannel, GetCurParent());
			ConfiguratorExecutionProtocol.LogConfiguratorAction("AddCamera");
		}

		private void addSecObject_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SecObject newSecObject = new SecObject { Name = _channelConfigNewObjectsGenerator.GetDefaultNewObject() };
			AddSecObjectIntoTree(newSecObject, GetCurParent());
		}

		/// <summary>
		/// isElementTransfering marks a move by drag-and-drop, during which channels stay in plans.
		/// After deletion TopVisibleNode is selected, any test preview is cleared and focus returns
		/// to the tree.
		/// </summary>
		private void DelElement(ConfigureChannelsTreeViewModel node, bool isElementTransfering = false)
		{
			if (node.Description is SecObject)
			{
				DeleteSecObject(node, isElementTransfering);
            }
			else
			{
				DeleteSecChannel(node, isElementTransfering);
            }
			_channelsTreeBuilderWithEditingAndIcons.SetSelectedNode(_channelsTreeBuilderWithEditingAndIcons.TopVisibleNode, false);
            StopChannelTesting();
            TreeChannelsEditor.Focus();
		}

		/// <summary>
		/// Non-channel nodes are ignored. The channel leaves the model, CommonConfig is notified,
		/// and unless this is a transfer every plan drops the camera; finally the node leaves its
		/// parent's children.
		/// </summary>
		private void DeleteSecChannel(ConfigureChannelsTreeViewModel node, bool isSecChannelTransfering)
		{
			if (!(node.Description is SecChannel secChannel))
			{
				return;
			}
			_chConf.RemoveSecChannel(secChannel.Id);
			_cmnConf.NotifyChannelsConfigChanged(_currentUserGroup);
			if (!isSecChannelTransfering)
			{
				foreach (Plan plan in _cmnConf.Plans)
				{
					plan.DeleteCamera(secChannel.Id);
				}
			}

			((node.Parent as ConfigureChannelsTreeViewModel)?.Children)?.Remove(node);

        }
		
		/// <summary>
		/// Pops each object from the stack built by FillStackWithChildsSecObjects, deletes its
		/// channels through DeleteSecChannel, then removes the object from the model and its node
		/// from the tree. Node lookups search only within the node being deleted.
		/// </summary>
		private void DeleteSecObject(ConfigureChannelsTreeViewModel node, bool isSecObjectTransfering)
		{
			Stack<SecObject> childSecObjectStack = ((SecObject)node.Description).FillStackWithChildsSecObjects();

			while (childSecObjectStack.Count > 0)
			{
				SecObject firstChildObj = childSecObjectStack.Pop();
				foreach (IChannelDescription channel in firstChildObj.Channels)
				{
					var channelNode = GetChildChannelsTreeNodeById(channel.Id, node);
					if (channelNode != null)
					{
						// На случай, если у нас есть привязки в секобъекте
						DeleteSecChannel(channelNode, isSecObjectTransfering);
					}
				}
				var objNode = GetChildChannelsTreeNodeById(firstChildObj.Id, node);
				_chConf.RemoveSecObject(firstChildObj.Id);
				(objNode.Parent as ConfigureChannelsTreeViewModel)?.Children?.Remove(objNode);
			}
		}

		/// <summary>
		/// Breadth-first search by description id that starts with parent itself; returns null when
		/// nothing matches.
		/// </summary>
		private ConfigureChannelsTreeViewModel GetChildChannelsTreeNodeById(Guid id, ConfigureChannelsTreeViewModel parent)
		{
			if (parent.Description.Id == id)
				return parent;

			var queue = new Queue<ConfigureChannelsTreeViewModel>();
			queue.Enqueue(parent);

			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				for (var i = 0; i < node.ChildCount; i++)
				{
					var child = node.Children[i] as ConfigureChannelsTreeViewModel;
					if (child?.Description.Id == id)
					{
						return child;
					}

					queue.Enqueue(child);
				}
			}

			return null;
		}

        /// <summary>
        /// Opens a modal channel-state check window at the maximum window width; checking starts
        /// before the dialog is shown.
        /// </summary>
        private void OpenChannelsState_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double widthForWindow = GuiSize.GetMaxWidthForWindow();
            var window = new CheckChannelsStatesForm
            {
                Width = widthForWindow
            };
            window.StartChecking(_cmnConf);
            window.ShowDialog();
        }

		/// <summary>
		/// Exports the clicked node: for TopVisibleNode its direct child objects and channels,
		/// otherwise the node itself. Cancelling the dialog writes nothing; write errors are logged
		/// and shown.
		/// </summary>
		private void SaveChannelsConfig(ConfigureChannelsTreeViewModel nodeToSave)
		{
			ConfiguratorExecutionProtocol.LogConfiguratorAction("ExportCameras");
			if (nodeToSave == null)
			{
				this.LogError("Не выбран узел дерева для сохранения");
				MessageBox.Show(ChannelsConfigEditorStrings.ChannelsConfigSaveError, ChannelsConfigEditorStrings.Error, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			List<SecObject> parentSecObjects = new();
			List<SecChannel> secChannels = new();

			if (nodeToSave == _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode)
			{
				if (nodeToSave.Children != null)
				{
					for (var index = 0; index < nodeToSave.Children.Count; index++)
					{
						var child = nodeToSave.Children[index];
						if ((child as ConfigureChannelsTreeViewModel)?.Description is SecObject)
						{
							parentSecObjects.Add((child as ConfigureChannelsTreeViewModel)?.Description as SecObject);
						}

						if ((child as ConfigureChannelsTreeViewModel)?.Description is SecChannel)
						{
							secChannels.Add((child as ConfigureChannelsTreeViewModel)?.Description as SecChannel);
						}
					}
				}

			}
			else
			{
				var secObjectOrChannel = nodeToSave.Description as ISecObjectOrChanelDescription;
				if (secObjectOrChannel is SecObject)
				{
					parentSecObjects.Add(secObjectOrChannel as SecObject);
				}
				if (secObjectOrChannel is SecChannel)
				{
					secChannels.Add(secObjectOrChannel as SecChannel);
				}
			}
			
			ChannelsConfig newChConfig = ChannelsConfig.ExtractChannelsConfig(parentSecObjects, secChannels);

			// Normalises device-archive flags in the extracted config: each feature survives only
			// when IsUseDeviceArchive is set, and only-registrator also needs synchronization off.
			// Example: IsUseDeviceArchive false turns all four false; with it true and
			// synchronization true, IsOnlyRegistratorChannel becomes false. Synchronization is
			// computed first so the registrator check sees its normalised value.
			foreach (var channel in newChConfig.SecChannels)
			{
				channel.DeviceArchiveSynchronization = channel.DeviceArchiveSynchronization && channel.IsUseDeviceArchive;
				channel.IsOnlyRegistratorChannel = channel.IsOnlyRegistratorChannel && channel.IsUseDeviceArchive && !channel.DeviceArchiveSynchronization;
				channel.SDVideoStabilizationEnabled = channel.SDVideoStabilizationEnabled && channel.IsUseDeviceArchive;
				channel.SDVideoCorrectionEnabled = channel.SDVideoCorrectionEnabled && channel.IsUseDeviceArchive;
			}
			
			var saveFileDialog = new SaveFileDialog
			{
				InitialDirectory = _initialPath,
				FileName = "",
				DefaultExt = ".ChConf",
				Title = ChannelTabStrings.SaveConfig,
				Filter = ChannelsConfigEditorStrings.ChannelsConfigDialogFilter + "|*.ChConf"
			};

			if (saveFileDialog.ShowDialog() == true)
			{
				_initialPath = Path.GetDirectoryName(saveFileDialog.FileName);
				string path = saveFileDialog.FileName;
				try
				{
					// Serialized into memory first, so the file is written in a single call only
					// after serialization has succeeded.
					using var memStream = new MemoryStream();

					memStream.SerializeForLocalWithType(newChConfig);

					File.WriteAllBytes(path, memStream.ToArray());
				}
				catch (Exception ex)
				{
					this.LogError(ex, "Ошибка записи конфигурации в файл.");
					MessageBox.Show(ChannelsConfigEditorStrings.ChannelsConfigSaveError, ChannelsConfigEditorStrings.Error, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}

		/// <summary>
		/// Imports a .ChConf file into the clicked node's object, or into the root object when the
		/// clicked node is not an object. The file is deserialized with a custom binder, its
		/// channels are updated by ConfigUpdater, merged into the model, built into the tree under
		/// the clicked node, and CommonConfig is notified. Errors are logged and shown; the object
		/// panel is refreshed after any confirmed dialog, failure included.
		/// </summary>
		private void LoadChannelsConfig(ConfigureChannelsTreeViewModel targetNodeObject)
		{
			ConfiguratorExecutionProtocol.LogConfiguratorAction("ImportCameras");
			SecObject targetSecObject = targetNodeObject.Description as SecObject;

			if (targetSecObject is null)
				targetSecObject = _cmnConf.ChannelsConfig.RootSecObject;

			var openFileDialog = new OpenFileDialog
			{
				InitialDirectory = _initialPath,
				FileName = "",
				DefaultExt = ".ChConf",
				Title = ChannelTabStrings.LoadConfig,
				Filter = ChannelsConfigEditorStrings.ChannelsConfigDialogFilter + "|*.ChConf"
			};

			bool? dialogResult = openFileDialog.ShowDialog();
			if (dialogResult == true)
			{
				_initialPath = Path.GetDirectoryName(openFileDialog.FileName);
				string path = openFileDialog.FileName;
				try
				{
					using var memStream = new MemoryStream(File.ReadAllBytes(path));
					var loadedChConfig = (ChannelsConfig)new BinaryFormatter { Binder = new ChannelsConfigBinder() }.Deserialize(memStream);
					ConfigUpdater.UpdateConfig(loadedChConfig.SecChannels);
					_chConf.AddChannelsConfig(targetSecObject, loadedChConfig);
					AddChannelsConfig(loadedChConfig.RootSecObject, targetNodeObject);
					_cmnConf.NotifyChannelsConfigChanged(_currentUserGroup);
				}
				catch (Exception ex)
				{
					this.LogError(ex, "Ошибка загрузки конфигурации.");
					MessageBox.Show(ChannelsConfigEditorStrings.ChannelsConfigLoadError, ChannelsConfigEditorStrings.Error, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}

				_soEditorVm?.NotifyAboutObjectChanged();
			}
		}

		/// <summary>
		/// F2 starts inline rename. Delete removes the selected node after confirmation, but only
		/// for groups with CanRemoveChannels and not while the node is being renamed.
		/// </summary>
		private void chTree_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2)
			{
				SetCurrentItemInEditMode(true);
			}
			else if (e.Key == Key.Delete)
			{
				if (!_currentUserGroup.CanRemoveChannels)
					return;
				if (!(TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel selected))
				{
					return;
				}
				if (!selected.IsInEditMode)
				{
					TryDelElement(selected, true);
				}
			}
		}

		/// <summary>
		/// Either Ctrl key held means Copy, otherwise Move; the two flags are never combined.
		/// </summary>
		private DragDropEffects GetDragDropEffects()
		{
			var result = DragDropEffects.None;

			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				result |= DragDropEffects.Copy;
			}
			else
			{
				result |= DragDropEffects.Move;
			}

			return result;
		}

		/// <summary>
		/// Finds the tree's first ScrollViewer by a breadth-first walk of the visual tree from
		/// TreeChannelsEditor and caches it. A miss is not cached, so the search repeats on the
		/// next access.
		/// </summary>
		private ScrollViewer ScrollViewer
		{
			get
			{
				if (_mScrollViewer == null)
				{
					var objectQueue = new Queue<DependencyObject>();
					objectQueue.Enqueue(this.TreeChannelsEditor);
					while (objectQueue.Count > 0)
					{
						var visual = objectQueue.Dequeue();
						if (visual is ScrollViewer)
						{
							_mScrollViewer = visual as ScrollViewer;
							break;
						}

						for (var i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
						{
							var child = VisualTreeHelper.GetChild(visual, i);
							if (child is ScrollViewer)
							{
								_mScrollViewer = child as ScrollViewer;
								return _mScrollViewer;
							}

							if (VisualTreeHelper.GetChildrenCount(child) > 0)
							{
								objectQueue.Enqueue(child);
							}
						}
					}
				}

				return _mScrollViewer;
			}
		}

		/// <summary>
		/// Auto-scrolls while dragging: within 20 units of the bottom edge it scrolls down by 3,
		/// within 20 of the top up by 3, clamped to 0..ScrollableHeight. Example: height 300, mouse
		/// Y 290 and offset 50 give a new offset of 53.
		/// </summary>
		private void ScrollIfNeeded(Point mouseLocation)
		{
			if (ScrollViewer == null)
				return;

			var scrollToValue = 0.0;
			if (ScrollViewer.ActualHeight - mouseLocation.Y < 20)
			{
				scrollToValue = 3;
			}
			else if (mouseLocation.Y < 20)
			{
				scrollToValue = -3;
			}

			if (Math.Abs(scrollToValue) > 0.01)
			{
				scrollToValue += ScrollViewer.VerticalOffset;
				if (scrollToValue < 0)
				{
					scrollToValue = 0;
				}
				else if (scrollToValue > ScrollViewer.ScrollableHeight)
				{
					scrollToValue = ScrollViewer.ScrollableHeight;
				}
				ScrollViewer.ScrollToVerticalOffset(scrollToValue);
			}
		}
		/// <summary>
		/// Records the current effect for the Drop handler and scrolls when the pointer is near an
		/// edge of the tree.
		/// </summary>
		private void chTree_DragOver(object sender, DragEventArgs e)
		{
			_dragEffects = GetDragDropEffects();
			e.Effects = _dragEffects;

			// The position is taken relative to the items selector, the space the edge checks in
			// ScrollIfNeeded are measured in.
			var mousePos = MouseUtilities.GetMousePosition(TreeChannelsEditor.GetItemsSelector());

			ScrollIfNeeded(mousePos);
		}


        /// <summary>
        /// Replaces the buffer with a config extracted from the node: an object or a single
        /// channel, with null passed for the other kind. Every node's Paste state is then updated.
        /// </summary>
        private void CopyToBuffer(ConfigureChannelsTreeViewModel sourceNode)
        {
			SecObject[] parentSecObject = null;
			SecChannel[] secChannel = null;
           
			if (sourceNode.Description is SecObject)
			{
				parentSecObject = new []{ sourceNode.Description as SecObject };
			}
			else if (sourceNode.Description is SecChannel)
			{
				secChannel = new [] { sourceNode.Description as SecChannel };
			}

			_bufferChConfig = ChannelsConfig.ExtractChannelsConfig(parentSecObject, secChannel);

			UpdateBufferState();
        }

        /// <summary>
        /// Tells every node under TopVisibleNode whether the buffer is empty, passing true when it
        /// is null.
        /// </summary>
        private void UpdateBufferState()
        {
			ChannelTreeViewModel topNode = _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode;

			if (topNode == null)
				return;

			topNode.PerformActionOnNodes(model =>
			{
				if (!(model is ConfigureChannelsTreeViewModel configureChannelsTreeViewModel)) return;
				configureChannelsTreeViewModel.UpdatePasteItemState(_bufferChConfig == null);
			}, false);
        }

        private void bufferCopy_Executed()
		{
			if (TreeChannelsEditor.SelectedItem is not ConfigureChannelsTreeViewModel sourceNode)
				return;

			CopyToBuffer(sourceNode);
		}

		/// <summary>
		/// Cut is a copy followed by deletion without confirmation; since it is not a transfer,
		/// plans drop the deleted channels.
		/// </summary>
		private void bufferCut_Executed()
		{
			if (TreeChannelsEditor.SelectedItem is not ConfigureChannelsTreeViewModel sourceNode)
                return;

            CopyToBuffer(sourceNode);
            TryDelElement(sourceNode, askConfirm: false);
        }

        /// <summary>
        /// Pastes only into object nodes. The buffer is merged into the model and the tree,
        /// CommonConfig is notified, the buffer is cleared so a second paste does nothing until the
        /// next copy, and the target's subtree visuals are refreshed.
        /// </summary>
        private void PasteFromBuffer(ConfigureChannelsTreeViewModel target)
        {
			if (!(target.Description is SecObject targetSecObject))
				return;

			ChangeNameOfBufferedRootObjectIfNeeded();

            _chConf.AddChannelsConfig(targetSecObject, _bufferChConfig);
            AddChannelsConfig(_bufferChConfig.RootSecObject, target);
            _cmnConf.NotifyChannelsConfigChanged(_currentUserGroup);

			_bufferChConfig = null;
			UpdateBufferState();

			RefreshSubTreeVisualStates(target.Description.Id);
        }

		/// <summary>
		/// Reads the channel's validation result from the storage and applies its status to the
		/// node; failures are logged and leave the visuals unchanged.
		/// </summary>
		private void RefreshVisualStateForChannel(ConfigureChannelsTreeViewModel channelNode)
        {
            try
            {
                GUISDK.Validators.ValidationResult validationResult = _channelsTestingStatusStorage.GetChannelValidationResult(channelNode.Description.Id);
                channelNode.RefreshVisualState(validationResult.Status);
            }
            catch (Exception e)
            {
                McLogger.LogError(e, "исключение RefreshVisualStateForChannel oneChannelValidationResultProvider.GetValidationResult()");
            }
           
        }
        
        /// <summary>
        /// When the buffer's first child object has the same id as TopVisibleNode, it receives a
        /// newly generated object name before pasting; an empty child list skips this.
        /// </summary>
        private void ChangeNameOfBufferedRootObjectIfNeeded()
		{
			SecObject rootSecObject = _bufferChConfig.RootSecObject;
			if (rootSecObject.ChildObject.Count is 0)
				return;

			var firstChildOfRootSecObject = rootSecObject.ChildObject[0] as SecObject;
			Guid idOfTopVisibleNode = _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode.Description.Id;

			if (firstChildOfRootSecObject != null && firstChildOfRootSecObject.Id == idOfTopVisibleNode)
			{
				firstChildOfRootSecObject.Name = _channelConfigNewObjectsGenerator.GetDefaultNewObject();
			}
		}

        /// <summary>
        /// Requires a buffer and a selected tree node; the target is GetCurParent, so pasting on a
        /// channel goes to its parent object.
        /// </summary>
        private void bufferPaste_Executed()
        {
            if (_bufferChConfig is null)
            {
                return;
            }
            
            var selected = TreeChannelsEditor.SelectedItem;
            if (!(selected is ConfigureChannelsTreeViewModel))
            {
                return;
            }

            ConfigureChannelsTreeViewModel curParent = GetCurParent();
            PasteFromBuffer(curParent);
        }

        /// <summary>
        /// Moves the selected node up within an object parent, first in the model and then, only if
        /// the model move succeeds, in the tree.
        /// </summary>
        private void moveUp_Executed()
        {
            if (!(TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel selected))
            {
                return;
            }
            ConfigureChannelsTreeViewModel selParent = selected.Parent as ConfigureChannelsTreeViewModel;
            if (selParent == null || selParent.TreeItemType != TreeItemType.Object)
            {
                return;
            }
            int selIndex = selParent.Children.IndexOf(selected);
            var secObjectOrChannel = (selParent as ConfigureChannelsTreeViewModel)?.Description as SecObject;
            if (secObjectOrChannel == null)
            {
                return;
            }
            bool moveResult;
            // The tree index minus the number of child objects is used as the channel's index,
            // matching a children list with objects first and channels after. Example: with 2
            // objects and 3 channels, the second channel at tree index 3 becomes channel index 1,
            // then is restored to 3 for the tree move.
            if (selected.Description is SecChannel)
            {
                selIndex -= secObjectOrChannel.childObjects.Count;
                moveResult = secObjectOrChannel.MoveChannelUp(selIndex);
                selIndex += secObjectOrChannel.childObjects.Count;
            }
            else
            {
                moveResult = secObjectOrChannel.MoveObjectUp(selIndex);
            }
            // The node is removed and reinserted one place higher (3 to 2 in the example) and
            // re-selected.
            if (moveResult)
            {
                selParent.Children.RemoveAt(selIndex);
                selParent.Children.Insert(selIndex - 1, selected);
                selected.IsSelectedInEditor = true;
            }
        }

        /// <summary>
        /// Mirror of moveUp_Executed, moving the node one place down with the same index
        /// conversion.
        /// </summary>
        private void moveDown_Executed()
        {
            if (!(TreeChannelsEditor.SelectedItem is ConfigureChannelsTreeViewModel selected))
            {
                return;
            }
            ConfigureChannelsTreeViewModel selParent = selected.Parent as ConfigureChannelsTreeViewModel;
            if (selParent == null || selParent.TreeItemType != TreeItemType.Object)
            {
                return;
            }
            int selIndex = selParent.Children.IndexOf(selected);
            var secObjectOrChannel = (selParent as ConfigureChannelsTreeViewModel)?.Description as SecObject;
            if (secObjectOrChannel == null)
            {
                return;
            }
            bool moveResult;
            if (selected.Description is SecChannel)
            {
                selIndex -= secObjectOrChannel.childObjects.Count;
                moveResult = secObjectOrChannel.MoveChannelDown(selIndex);
                selIndex += secObjectOrChannel.childObjects.Count;
            }
            else
            {
                moveResult = secObjectOrChannel.MoveObjectDown(selIndex);
            }
            if (moveResult)
            {
                selParent.Children.RemoveAt(selIndex);
                selParent.Children.Insert(selIndex + 1, selected);
                selected.IsSelectedInEditor = true;
            }
        }
		private void SetIsExpandedForClickedItem(bool value)
		{
			CurClickedItem.IsExpanded = value;
		}

		/// <summary>
		/// Opens the camera auto-search as a modal, resizable, non-minimizable window at 900x600,
		/// returning discovered channels through AddChannelsFromDiscovery. Its owner is first the
		/// active window, then the enclosing Window; if setting the latter fails it is logged and
		/// the first owner stays.
		/// </summary>
		private void CamDiscoveryExecuted(object sender, EventArgs e)
        {
            try
            {
                var window = new McStyledWindow
                {
                    Owner = GUIcommon.FindActiveWindow(),
					Height = 600,
					Width = 900,
					MinHeight = 600,
					MinWidth = 900,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.CanResize,
                    ShowInTaskbar = true
				};

				window.SetValue(WindowStyleDependencyObject.MinimizeEnabledProperty, false);

                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    window.Title = ChannelsConfigEditorStrings.CameraSearchTitle;
                }

                window.Content = new CamDiscoveryViewer(AddChannelsFromDiscovery, _chConf, window);

                try
                {
                    window.Owner = this.FindAncestor<Window>();
                }
                catch (Exception ex)
                {
                    McLogger.LogError(ex, "error while set window owner");
                }

                window.ShowDialog();
            }
            catch (Exception exception)
            {
                McLogger.LogError(exception, "Исключение при создании окна автопоиска");
            }
        }

        /// <summary>
        /// Each discovered channel gets default actions if it has none, then is cloned with a new
        /// id and name (keeping ONVIF settings) and added under GetCurParent.
        /// </summary>
        private void AddChannelsFromDiscovery(IEnumerable<SecChannel> channels)
        {
            foreach (SecChannel discovered in channels)
            {
                if (discovered.EventHandlers.Count == 0)
                {
                    _newObjectsGenerator.FillDefaultActionsForSecChannel(discovered);
                }
                SecChannel newSecChannel = CloneSecChannel(discovered, shouldRemoveOnvifSettings: false);
                AddChannelIntoTree(newSecChannel, GetCurParent());
            }
        }
    

    UserControl IDragAndDropable.DragAndDropableUserControl => this;

    /// <summary>
    /// Decides what a mouse press starts dragging: a press on an expander toggle starts nothing,
    /// and TopVisibleNode cannot be dragged; null means no drag.
    /// </summary>
    public DragAndDropableItem GetItemByMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
        var treeViewItem = (FrameworkElement)sender;
        var srcElement = treeViewItem.InputHitTest(e.GetPosition(treeViewItem)) as FrameworkElement;

		if (srcElement?.FindAncestor<NodeExpander>() != null)
            return null;

		ConfigureChannelsTreeViewModel dataItem = null;
		if (srcElement?.FindAncestor<TreeListViewItem>()?.Node is ConfigureChannelsTreeViewModel model &&
		    model != _channelsTreeBuilderWithEditingAndIcons.TopVisibleNode)
		{
			dataItem = model;
		}

		return GenerateDragAndDropItemWithDataContext(dataItem);
    }

    /// <summary>
    /// The item carries the node's id and, in the TextBlock's DataContext, the node itself, which
    /// MainTreeViewOnDrop reads back as the source.
    /// </summary>
    private DragAndDropableItem GenerateDragAndDropItemWithDataContext(ConfigureChannelsTreeViewModel dataContext)
    {
        if (dataContext == null)
            return null;

        return new DragAndDropableItem
        {
	        Id = dataContext.Description.Id,
	        Content = new TextBlock { Text = dataContext.Description.Id.ToString(), DataContext = dataContext }
        };
    }

    /// <summary>
    /// True when target is the source's direct parent, or is the source itself or lies in its
    /// subtree, found by walking up from target. Moving there would change nothing or place a node
    /// inside itself.
    /// </summary>
    private bool IsNodeParentFor(ConfigureChannelsTreeViewModel sourceNode, ConfigureChannelsTreeViewModel targetNode)
    {
        var sourceParent = sourceNode.Parent;
        if (ReferenceEquals(targetNode, sourceParent))
            return true;

        for(TreeViewModel node = targetNode; node != null; node = node.Parent)
        {
            if (ReferenceEquals(node, sourceNode))
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// Drops onto an object, or onto a channel's parent object when the pointer is over a channel.
    /// A move onto the node itself, its parent or its subtree is ignored; a copy is ignored only
    /// onto the node itself.
    /// </summary>
    private void MainTreeViewOnDrop(object sender, DragEventArgs e)
    {
	    var treeViewItem = (FrameworkElement)e.OriginalSource;
	    var srcElement = treeViewItem.InputHitTest(e.GetPosition(treeViewItem)) as FrameworkElement;
	    var targetNode = srcElement?.FindAncestor<TreeListViewItem>()?.Node as ConfigureChannelsTreeViewModel;
	    if (targetNode == null || targetNode.TreeItemType != TreeItemType.Object)
	    {
		    targetNode = targetNode?.Parent as ConfigureChannelsTreeViewModel;
	    }

	    if (targetNode == null)
		    return;

	    if (!(e.Data.GetData(typeof(DragAndDropableItem)) is DragAndDropableItem dataItem &&
	          dataItem.Content.DataContext is ConfigureChannelsTreeViewModel sourceNode))
        	return;
        
	    bool isCopyCommand = _dragEffects == DragDropEffects.Copy;
	    if (ReferenceEquals(sourceNode, targetNode) ||
	        IsNodeParentFor(sourceNode, targetNode) && !isCopyCommand)
        	return;

        // The drop reuses the clipboard buffer, so earlier Copy or Cut content is replaced and
        // then cleared by the paste. A move deletes the source as a transfer, keeping plan
        // references, before pasting.
        CopyToBuffer(sourceNode);

        if(!isCopyCommand)
        {
	        DelElement(sourceNode, true);
        }

        PasteFromBuffer(targetNode);

        if(sourceNode != null)
            this.ChangeSelection(sourceNode.Description.Id);
    }

	/// <summary>
	/// Enables the add commands unless IsAddForbidden.
	/// </summary>
	private void addChannel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = !IsAddForbidden();
	}

	/// <summary>
	/// Handler for the object panel's auto-search request; passes no sender or event args.
	/// </summary>
	private void OpenCamerasAutoSearch()
	{
		CamDiscoveryExecuted(null, null);
	}
	}
}
