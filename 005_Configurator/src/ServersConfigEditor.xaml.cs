/*
 * Lets a user assign configured channels to servers in three roles (main, reserved and
 * replication) and edit the related monitoring and multicast settings. Initialize stores the
 * CommonConfig and connection info, then Reinitialize builds an in-memory Group/Channel tree from
 * the config's root object and bindings. It mirrors that tree into three tree views, one per role,
 * and fills a server list whose ListBoxItems carry their SecServer in Tag. Bind and unbind
 * handlers write each change both to the shared Channel model, which drives the tree text through
 * bindings, and to CommonConfig. UpdateServerBindings then rebuilds the per-server lists and
 * UpdateReplicationAndReservedStatus switches the visible panels. Handlers that touch
 * _commonConfig need Initialize to have run with a config that has a channel root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.ConfigStorage;
using AdvancedConfigProvider = Configurator.Common.AdvancedConfigProvider;
using BindSystemWindow = Configurator.TabServers.ListServers.BindSystemWindow;
using Strings = Localization.Strings;
using GUISDK.Controls;
using GUISDK.Themes;
using Localization;

namespace Configurator
{
	public partial class ServersConfigEditor : UserControl, ICloseableContent, IDisposable, ISelectedServer
	{
		/// <summary>
		/// Set to the most recently constructed instance in the constructor and exposed through
		/// GetServersConfigEditor; a later instance replaces it.
		/// </summary>
		private static ServersConfigEditor _serversConfigEditor;
		/// <summary>
		/// Root of the model tree rebuilt by Reinitialize. It has no Id or Name and gets no tree
		/// item of its own, so its child groups and channels become the top-level items of each
		/// tree view.
		/// </summary>
		private readonly Group _rootGroup = new Group();
		/// <summary>
		/// Channels whose main server is the selected server; bound as ItemsSource of
		/// LbServerChannels and refilled from scratch by UpdateServerBindings.
		/// </summary>
		private readonly ObservableCollection<Channel> _curServerBindings = new ObservableCollection<Channel>();
		/// <summary>
		/// Servers listed in the config's monitoring info, rebuilt by FillMonitoringInfo in the
		/// order of _commonConfig.Servers.
		/// </summary>
		private readonly ObservableCollection<ServerForMonitoring> _serversToMonitoring = new ObservableCollection<ServerForMonitoring>();
		/// <summary>
		/// Channels whose reserved server is the selected server; ItemsSource of
		/// LbReservedServerChannels, refilled by UpdateServerBindings.
		/// </summary>
		private readonly ObservableCollection<Channel> _curReservedServerBindings = new ObservableCollection<Channel>();
		/// <summary>
		/// Channels whose replication server is the selected server; ItemsSource of
		/// LbReplicationServerChannels, refilled by UpdateServerBindings.
		/// </summary>
		private readonly ObservableCollection<Channel> _curReplicationServerBindings = new ObservableCollection<Channel>();
		private readonly ServersTabResources _serversTabResources = new ServersTabResources();

		/// <summary>
		/// Null until Initialize runs; every bind, unbind and refresh method reads and writes
		/// bindings through this object.
		/// </summary>
		private CommonConfig _commonConfig;
		private ConfiguratorServerInfo _configuratorServerInfo;
		/// <summary>
		/// Created anew on each Reinitialize from the stored credentials, and used by
		/// AddServer_OnClick for the address check and for the bind window.
		/// </summary>
		private AdvancedConfigProvider _connectedConfigProvider;

		/// <summary>
		/// Assigned in the constructor to a RelayCommand that runs AddServer_OnClick; the XAML
		/// reaches it through DataContext = this.
		/// </summary>
		public static readonly DependencyProperty AddServerCommandProperty = DependencyProperty.Register(nameof(AddServerCommand), typeof(ICommand), typeof(ServersConfigEditor), new PropertyMetadata());

		public ICommand AddServerCommand
		{
			get => (ICommand)GetValue(AddServerCommandProperty);
			set => SetValue(AddServerCommandProperty, value);
		}

		/// <summary>
		/// Changed through SetAddingEnabled, which marshals the assignment to the UI thread when
		/// needed.
		/// </summary>
		public static readonly DependencyProperty AddingServersIsEnabledProperty = DependencyProperty.Register("AddingServersIsEnabled", typeof(bool), typeof(ServersConfigEditor), new PropertyMetadata(false));

		public bool AddingServersIsEnabled
		{
			get => (bool)GetValue(AddingServersIsEnabledProperty);
			set => SetValue(AddingServersIsEnabledProperty, value);
		}

		/// <summary>
		/// This flag, RegularSettingsVisible and ReplicSettingsVisible are set together by
		/// UpdateReplicationAndReservedStatus, which never sets more than one of them to true.
		/// </summary>
		public static readonly DependencyProperty ReserveSettingsVisibleProperty = DependencyProperty.Register("ReserveSettingsVisible", typeof(bool), typeof(ServersConfigEditor), new PropertyMetadata(false));

		public bool ReserveSettingsVisible
		{
			get => (bool)GetValue(ReserveSettingsVisibleProperty);
			set => SetValue(ReserveSettingsVisibleProperty, value);
		}

		public static readonly DependencyProperty RegularSettingsVisibleProperty = DependencyProperty.Register("RegularSettingsVisible", typeof(bool), typeof(ServersConfigEditor), new PropertyMetadata(false));

		public bool RegularSettingsVisible
		{
			get => (bool)GetValue(RegularSettingsVisibleProperty);
			set => SetValue(RegularSettingsVisibleProperty, value);
		}

		public static readonly DependencyProperty ReplicSettingsVisibleProperty = DependencyProperty.Register("ReplicSettingsVisible", typeof(bool), typeof(ServersConfigEditor), new PropertyMetadata(false));

		public bool ReplicSettingsVisible
		{
			get => (bool)GetValue(ReplicSettingsVisibleProperty);
			set => SetValue(ReplicSettingsVisibleProperty, value);
		}

		public bool MonitoringSettingsEnabled
		{
			get => (bool) GetValue(MonitoringSettingsEnabledProperty);
			set => SetValue(MonitoringSettingsEnabledProperty, value);
		}

		/// <summary>
		/// Set once in the constructor to the inverse of the AnalyticsModule flag in
		/// DisabledFeaturesInfo.
		/// </summary>
		public static readonly DependencyProperty MonitoringSettingsEnabledProperty =
			DependencyProperty.Register("MonitoringSettingsEnabled", typeof(bool), typeof(ServersConfigEditor),
				new PropertyMetadata(false));

		public bool MonitoringSettingsFilled
		{
			get => (bool) GetValue(MonitoringSettingsFilledProperty);
			set => SetValue(MonitoringSettingsFilledProperty, value);
		}

		/// <summary>
		/// Recomputed only by FillMonitoringInfo: true when monitoring is enabled and MonitoringUrl
		/// is not null, empty or whitespace.
		/// </summary>
		public static readonly DependencyProperty MonitoringSettingsFilledProperty =
			DependencyProperty.Register("MonitoringSettingsFilled", typeof(bool), typeof(ServersConfigEditor),
				new PropertyMetadata(false));

		public CommonConfig CommonConfig => _commonConfig;

		public static ServersConfigEditor GetServersConfigEditor => _serversConfigEditor;

		/// <summary>
		/// The ItemsSource assignments and search-box texts need the named controls, so they follow
		/// InitializeComponent. DataContext = this lets XAML bindings resolve against this
		/// control's dependency properties.
		/// </summary>
		public ServersConfigEditor(DisabledFeaturesInfo disabledFeaturesInfo)
		{
			InitializeComponent();

			MonitoringSettingsEnabled = !disabledFeaturesInfo.AnalyticsModule;
			_serversConfigEditor = this;

			LbServerChannels.ItemsSource = _curServerBindings;
			LbReservedServerChannels.ItemsSource = _curReservedServerBindings;
			LbReplicationServerChannels.ItemsSource = _curReplicationServerBindings;

			SbAllChannelSearch.DefaultText = Strings.GUI.ChannelCheckTree.SearchBoxDefaultText;
			SbChannelReplicationSearch.DefaultText = Strings.GUI.ChannelCheckTree.SearchBoxDefaultText;
			SbChannelReservedSearch.DefaultText = Strings.GUI.ChannelCheckTree.SearchBoxDefaultText;

			DataContext = this;
			AddServerCommand = new RelayCommand(AddServer_OnClick);
		}

		public bool CanBeClosed => true;

		/// <summary>
		/// Live item collection of LbServers. Items added by AddServer are ListBoxItems whose Tag
		/// holds the SecServer.
		/// </summary>
		public System.Windows.Controls.ItemCollection GetServers => LbServers.Items;

		/// <summary>
		/// Both fields are stored before the check. A config with no channel root returns early, so
		/// no tree is built and ServerOptions updating is not started.
		/// </summary>
		public void Initialize(ConfiguratorServerInfo configuratorServerInfo, CommonConfig config)
		{
			_commonConfig = config;
			_configuratorServerInfo = configuratorServerInfo;
			if (_commonConfig?.ChannelsConfig?.RootSecObject == null)
				return;
			Reinitialize();
			StartServersUpdating();
		}
		
		/// <summary>
		/// Unsubscribes before stopping so the handler does not stay attached. StartServersUpdating
		/// adds it again, so calls should alternate to avoid a double subscription.
		/// </summary>
		public void StopServersUpdating()
		{
			ServerOptions.MainServerIsEnabledChanged -= MainServerIsEnabledChanged;
			ServerOptions.StopServersUpdating();
		}

		/// <summary>
		/// Reinitialize also calls ServerOptions.Initialize, so the Initialize path reaches it
		/// twice, once from Reinitialize and once here.
		/// </summary>
		public void StartServersUpdating()
		{
			ServerOptions.MainServerIsEnabledChanged += MainServerIsEnabledChanged;
			ServerOptions.Initialize(this, _commonConfig, _configuratorServerInfo);
		}

		/// <summary>
		/// Enables or disables the whole control, including every child, according to the
		/// main-server state reported by ServerOptions.
		/// </summary>
		private void MainServerIsEnabledChanged(bool b)
		{
			IsEnabled = b;
		}

		/// <summary>
		/// Runs the storage address check inside a wait dialog, captured in successCheck. The bind
		/// window opens only if the flag is true once WaitDialogWithTryCatch has returned. On
		/// failure the message box is shown through InvokeIfRequired so the UI work runs on the UI
		/// thread when needed. ButtonChangeIp stays visible only while the message box is open.
		/// </summary>
		private void AddServer_OnClick(object sender)
		{
			var successCheck = false;
			ConfiguratorStorageHelper.WaitDialogWithTryCatch(host =>
			{
				if (!_connectedConfigProvider.TryFixStorageLocalAddressIfNeedAsync(_commonConfig))
				{
					GUIcommon.InvokeIfRequired(() =>
					{
						ServerOptions.ButtonChangeIp.Visibility = Visibility.Visible;
						var selectedServer = GetSelectedServer();
						var message = string.Format(Strings.Configurator.ConfigStorage.ErrorNeedChangeIpFirst, selectedServer.Name);
						McMessageBox.Show(null, message, Strings.GUI.GUIcommon.InformationTitle, McMessageBoxButton.OK, MessageBoxType.Information);
						ServerOptions.ButtonChangeIp.Visibility = Visibility.Hidden;
					});
				}
				else
					successCheck = true;

				// The returned value is not used by this caller; only the captured flag matters.
				return null;
			}, () => { }, this);

			if (!successCheck)
				return;

			// The window is shown modally and owned by the active window, so this method returns
			// only after the window closes.
			var shell = ConfiguratorMain.GetConfiguratorMain;
			new BindSystemWindow(_connectedConfigProvider, false, _commonConfig, shell.AuthHistoryController, shell.CreateAuthenticationService(),
				new Common.UserInteractiveService(), new Common.WaitDialogWithoutAction(), _configuratorServerInfo, shell)
			{
				Owner = GUIcommon.FindActiveWindow()
			}.ShowDialog();
		}

		/// <summary>
		/// The per-role lists must be rebuilt for the new selection before ServerOptions reads the
		/// selected-server state.
		/// </summary>
		void lbServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateServerBindings();
			ServerOptions.SetSelectedServerState();
		}

		/// <summary>
		/// Возвращает выделенный в данный момент сервер
		/// </summary>
		public SecServer GetSelectedServer()
		{
			// Returns null when nothing is selected or the selected item is not a ListBoxItem;
			// otherwise the Tag set by AddServer.
			if (!(LbServers.SelectedItem is ListBoxItem selectedItem)) return null;
			return (SecServer) selectedItem.Tag;
		}

		public void SetAddingEnabled(bool isEnabled)
		{
			// Wrapped so callers on other threads can set the dependency property, which must be
			// changed on the UI thread.
			GUIcommon.InvokeIfRequired(() => { AddingServersIsEnabled = isEnabled; });
		}

		/// <summary>
		/// F2 behaves like a double click and starts renaming the selected server.
		/// </summary>
		private void lbServers_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2)
				SetCurrentServerItemInEditMode();
		}

		private void lbServers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			SetCurrentServerItemInEditMode();
		}

		/// <summary>
		/// Only EditableTextBlock children whose IsEditable is true enter edit mode. In grids built
		/// by AddServer that is only the name block, so the IP text block is never affected.
		/// </summary>
		private void SetCurrentServerItemInEditMode()
		{
			var selectedItem = LbServers.SelectedItem as ListBoxItem;
			var grid = selectedItem?.Content as Grid;
			if (grid == null)
				return;

			foreach (var item in grid.Children)
			{
				if (item is EditableTextBlock)
				{
					var etb = item as EditableTextBlock;
					if (etb.IsEditable)
					{
						etb.IsInEditMode = true;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the whole editor from _commonConfig: model tree, server list, monitoring info,
		/// the three channel trees, selection, panels and multicast tree. It is called again after
		/// replication bindings are cleared in IsReplicationServer_Unchecked.
		/// </summary>
		private void Reinitialize()
		{
			// сохранить пароль для того, чтобы забиндить новый сервер к системе
			_connectedConfigProvider =
				new AdvancedConfigProvider(_configuratorServerInfo.credentials.ServerUrl,
					_configuratorServerInfo.credentials.GetAuthInfo(), 60000);

			ServerOptions.Initialize(this, _commonConfig, _configuratorServerInfo);

			// Clearing first lets repeated calls rebuild the tree without duplicate groups or
			// channels.
			_rootGroup.Channels.Clear();
			_rootGroup.ChildGroups.Clear();
			// Two queues kept in lockstep: each dequeued SecObject belongs to the Group dequeued
			// with it, so the walk is breadth-first. Example: root with channel c0 and child A
			// holding c1 gives c0 under _rootGroup on the first pass, then c1 under A's Group on
			// the second.
			Queue<SecObject> objectsQueue = new Queue<SecObject>();
			Queue<Group> groupsQueue = new Queue<Group>();
			objectsQueue.Enqueue(_commonConfig.ChannelsConfig.RootSecObject);
			groupsQueue.Enqueue(_rootGroup);
			while (objectsQueue.Count > 0)
			{
				var secObj = objectsQueue.Dequeue();
				var curGroup = groupsQueue.Dequeue();

				foreach (var obj in secObj.childObjects)
				{
					var childGroup = new Group
					{
						Id = obj.Id
						, Name = obj.Name
					};
					curGroup.ChildGroups.Add(childGroup);
					groupsQueue.Enqueue(childGroup);
					objectsQueue.Enqueue(obj);
				}
				foreach (var ch in secObj.channels)
				{
					// Each channel starts with all three server ids empty. Only channels with an
					// entry in ChannelsBindings get ids and names, and a name stays unset when its
					// id matches no server in _commonConfig.Servers.
					var channelModel = new Channel
					{
						Id = ch.Id
						, Name = ch.Name
						, ServerId = Guid.Empty
						, ReservedServerId = Guid.Empty
						, ReplicationServerId = Guid.Empty
						, IsSoundOn = ch.IsSoundOn
						, IsPTZ = ch.IsPTZ
						, IsFaceDetectorEnabled = ch.IsFaceDetectorEnabled
						, IsInteractiveSearchEnabled = ch.IsInteractiveSearchEnabled
					};
					// Server names are found by a linear search over _commonConfig.Servers for
					// each role, stopping at the first matching id.
					if (_commonConfig.ChannelsBindings.ContainsKey(channelModel.Id))
					{
						channelModel.ServerId = _commonConfig.ChannelsBindings[channelModel.Id].ServerId;
						if (channelModel.ServerId != Guid.Empty)
						{
							foreach (var server in _commonConfig.Servers)
							{
								if (channelModel.ServerId == server.Id)
								{
									channelModel.ServerName = server.Name;
									break;
								}
							}
						}
						channelModel.ReservedServerId = _commonConfig.ChannelsBindings[channelModel.Id].ReservedServerId;
						if (channelModel.ReservedServerId != Guid.Empty)
						{
							foreach (var server in _commonConfig.Servers)
							{
								if (channelModel.ReservedServerId == server.Id)
								{
									channelModel.ReservedServerName = server.Name;
									break;
								}
							}
						}
						channelModel.ReplicationServerId = _commonConfig.ChannelsBindings[channelModel.Id].ReplicationServerId;
						if (channelModel.ReplicationServerId != Guid.Empty)
						{
							foreach (var server in _commonConfig.Servers)
							{
								if (channelModel.ReplicationServerId == server.Id)
								{
									channelModel.ReplicationServerName = server.Name;
									break;
								}
							}
						}

						if (channelModel.ServerId != Guid.Empty)
						{
							foreach (var server in _commonConfig.Servers)
							{
								if (channelModel.ServerId == server.Id)
								{
									channelModel.ServerName = server.Name;
									break;
								}
							}
						}
					}
					curGroup.Channels.Add(channelModel);
				}
			}

			// The list and all three trees are emptied before refilling so their items match the
			// freshly built model.
			LbServers.Items.Clear();
			TvAllChannels.Items.Clear();
			TvAllReservedChannels.Items.Clear();
			TvAllReplicationChannels.Items.Clear();
			foreach (var server in _commonConfig.Servers)
			{
				AddServer(server);
			}

			FillMonitoringInfo();

			// Mirrors the model into TvAllChannels with a second pair of lockstep queues. AddGroup
			// returns the new TreeViewItem, which becomes the parent for that group's own
			// children.
			var childrenGroupsQueue = new Queue<Group>();
			var childrenItemControlsQueue = new Queue<ItemsControl>();
			childrenGroupsQueue.Enqueue(_rootGroup);
			childrenItemControlsQueue.Enqueue(TvAllChannels);
			while (childrenGroupsQueue.Count > 0)
			{
				var curGroup = childrenGroupsQueue.Dequeue();
				var curItemSource = childrenItemControlsQueue.Dequeue();
				foreach (var childGroup in curGroup.ChildGroups)
				{
					childrenGroupsQueue.Enqueue(childGroup);
					childrenItemControlsQueue.Enqueue(AddGroup(curItemSource, childGroup));
				}
				foreach (var child in curGroup.Channels)
				{
					AddChannel(curItemSource, child);
				}
			}

			// Builds a separate set of TreeViewItems for the reserved tree from the same Group and
			// Channel objects. A change to a Channel therefore shows in all three trees, and
			// FindChannel finds the same model in each.
			childrenGroupsQueue = new Queue<Group>();
			childrenItemControlsQueue = new Queue<ItemsControl>();
			childrenGroupsQueue.Enqueue(_rootGroup);
			childrenItemControlsQueue.Enqueue(TvAllReservedChannels);
			while (childrenGroupsQueue.Count > 0)
			{
				var curGroup = childrenGroupsQueue.Dequeue();
				var curItemSource = childrenItemControlsQueue.Dequeue();
				foreach (var childGroup in curGroup.ChildGroups)
				{
					childrenGroupsQueue.Enqueue(childGroup);
					childrenItemControlsQueue.Enqueue(AddGroup(curItemSource, childGroup));
				}
				foreach (var child in curGroup.Channels)
				{
					AddChannel(curItemSource, child);
				}
			}

			// Third copy for the replication tree, built the same way as the other two.
			childrenGroupsQueue = new Queue<Group>();
			childrenItemControlsQueue = new Queue<ItemsControl>();
			childrenGroupsQueue.Enqueue(_rootGroup);
			childrenItemControlsQueue.Enqueue(TvAllReplicationChannels);
			while (childrenGroupsQueue.Count > 0)
			{
				var curGroup = childrenGroupsQueue.Dequeue();
				var curItemSource = childrenItemControlsQueue.Dequeue();
				foreach (var childGroup in curGroup.ChildGroups)
				{
					childrenGroupsQueue.Enqueue(childGroup);
					childrenItemControlsQueue.Enqueue(AddGroup(curItemSource, childGroup));
				}
				foreach (var child in curGroup.Channels)
				{
					AddChannel(curItemSource, child);
				}
			}


			// Resetting to -1 before choosing 0 makes the selection of the first server a real
			// change even if it was already selected.
			LbServers.SelectedIndex = -1;
			if (LbServers.Items.Count > 0)
			{
				LbServers.SelectedIndex = 0;
				// The replication checkbox starts from the first server's IsReplicationServer
				// flag.
				if ((LbServers.Items[0] as ListBoxItem)?.Tag is SecServer firstServer3)
					IsReplicationServer.IsChecked = firstServer3.IsReplicationServer;
			}
            // Both this call and the radio-button handler below run
            // UpdateReplicationAndReservedStatus, so the panels reflect the state of the newly
            // selected server.
            UpdateReplicationAndReservedStatus();
			ServerChannelTypeMainOrReservedRadioButton_Checked(this, new RoutedEventArgs());

			// A tree that was already built is cleared before Initialize fills it again. Every
			// channel is listed (the filter returns true) and its check state comes from the
			// channel's MulticastEnabled.
			if (MulticastChannelTree.IsInitialized)
				MulticastChannelTree.Clear();

			MulticastChannelTree.Initialize(_commonConfig.ChannelsConfig,
				channelGuid => true,
				channelGuid => _commonConfig.ChannelsConfig.GetChannel(channelGuid).MulticastEnabled);
        }

		/// <summary>
		/// Keeps the order of _commonConfig.Servers and adds only servers whose id appears in
		/// ServerForMonitoring; ids with no matching server are dropped.
		/// </summary>
		private void FillMonitoringInfo()
		{
			_serversToMonitoring.Clear();
			foreach (var server in _commonConfig.Servers)
			{
				if (_commonConfig.MonitoringInfo.ServerForMonitoring.Any(a => a == server.Id))
				{
					_serversToMonitoring.Add(new ServerForMonitoring
					{
						ServerId = server.Id,
						ServerName = server.Name,
						ServerUrl = server.GetServerUrl()
					});
				}
			}

			CheckBoxMonitoring.IsChecked = _commonConfig.MonitoringInfo.MonitoringIsEnabled;
			MonitoringSettingsFilled = _commonConfig.MonitoringInfo.MonitoringIsEnabled &&
			!string.IsNullOrWhiteSpace(_commonConfig.MonitoringInfo.MonitoringUrl);
		}

		/// <summary>
		/// Creates a TreeViewItem with a building icon and a text block bound TwoWay to Group.Name,
		/// tagged with the group for FindChannel and the search filter. A parent TreeViewItem is
		/// expanded, but the TreeView root has no expansion state. The returned item becomes the
		/// parent for this group's contents.
		/// </summary>
		private ItemsControl AddGroup(ItemsControl parent, Group childGroup)
		{
			var ti = new TreeViewItem();
			var sp = new StackPanel { Orientation = Orientation.Horizontal };
			Image folderImage = new Image
			{
				Width = 16,
				Height = 16,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/Images/building.png"))
			};
			var tb = new TextBlock();
			sp.Children.Add(folderImage);
			sp.Children.Add(tb);
			ti.Header = sp;
			ti.Tag = childGroup;
			ti.DataContext = childGroup;
			Binding binding = new Binding()
			{
				Source = childGroup,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("Name")
			};
			tb.SetBinding(TextBlock.TextProperty, binding);
			parent.Items.Add(ti);

			if (parent is TreeViewItem parentItem)
				parentItem.IsExpanded = true;
			return ti;
		}

		/// <summary>
		/// Creates a channel TreeViewItem whose header is a row of name text, reserved-server text,
		/// replication-server text and four feature icons, all bound OneWay or TwoWay to the
		/// Channel model. Tag and DataContext both hold the Channel: FindChannel reads Tag, the
		/// search filter reads DataContext.
		/// </summary>
		private void AddChannel(ItemsControl parent, Channel ch)
		{
			var ti = new TreeViewItem { AllowDrop = true};
			var sp = new StackPanel { Orientation = Orientation.Horizontal };
			Image folderImage = new Image
			{
				Width = 16,
				Height = 16,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/Images/camera.png"))
			};
			var tb = new TextBlock();
			var tbSpec = new TextBlock()
			{
				FontSize = 9,
				Foreground = Brushes.Red,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(5, 0, 0, 0)
			};
			var tbSpecReplic = new TextBlock()
			{
				FontSize = 9,
				Foreground = Brushes.Blue,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(5, 0, 5, 0)
			};
			Image soundImg = new Image
			{
				Margin = new Thickness(0, 0, 2, 0),
				Width = 12,
				Height = 12,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/GUI;component/Images/Skin/sound_16.png")),
				ToolTip = Strings.Configurator.ServersConfigEditor.SoundModuleIconHint
			};
			Image ptzImg = new Image
			{
				Margin = new Thickness(0, 0, 2, 0),
				Width = 12,
				Height = 12,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/GUI;component/Images/Skin/ptz_16.png")),
				ToolTip = Strings.Configurator.ServersConfigEditor.PTZModuleIconHint
			};
			Image faceDetectionImg = new Image
			{
				Margin = new Thickness(0, 0, 2, 0),
				Width = 12,
				Height = 12,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/GUI;component/Images/Skin/face_16.png")),
				ToolTip = Strings.Configurator.ServersConfigEditor.FaceDetectModuleIconHint
			};
			Image interactiveSearchImg = new Image
			{
				Margin = new Thickness(0, 0, 2, 0),
				Width = 12,
				Height = 12,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/GUI;component/Images/Skin/search_16.png")),
				ToolTip = Strings.Configurator.ServersConfigEditor.InteractiveModuleIconHint
			};
			var roleTxtBlck = new TextBlock()
			{
				FontSize = 10,
				Foreground = Brushes.DarkGreen,
				Margin = new Thickness(5,0,2,0),
				VerticalAlignment = VerticalAlignment.Center
			};
			sp.Children.Add(folderImage);
			sp.Children.Add(tb);
			sp.Children.Add(tbSpec);
			sp.Children.Add(tbSpecReplic);
			sp.Children.Add(soundImg);
			sp.Children.Add(ptzImg);
			sp.Children.Add(faceDetectionImg);
			sp.Children.Add(interactiveSearchImg);
			sp.Children.Add(roleTxtBlck);
			ti.Header = sp;
			ti.Tag = ch;
			ti.DataContext = ch;
			Binding binding = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("Text")
			};
			tb.SetBinding(TextBlock.TextProperty, binding);
			ch.ServerName = ch.ServerName;
			// IsBinded drives the foreground of all three text blocks, each with its own brush
			// pair, so one state change recolours the whole row.
			Binding bindingFore = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("IsBinded"),
				Converter = new BoolToBrushConverter(Brushes.Gray, Brushes.Black)
			};
			tb.SetBinding(TextBlock.ForegroundProperty, bindingFore);
			ch.ServerId = ch.ServerId;
			Binding bindingSpec = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("ReservedText")
			};
			tbSpec.SetBinding(TextBlock.TextProperty, bindingSpec);
			ch.ReservedServerName = ch.ReservedServerName;
			Binding bindingSpecFore = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("IsBinded"),
				Converter = new BoolToBrushConverter(Brushes.DarkRed, Brushes.Red)
			};
			tbSpec.SetBinding(TextBlock.ForegroundProperty, bindingSpecFore);
			ch.ReservedServerId = ch.ReservedServerId;

			Binding bindingSpecReplic = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("ReplicationText")
			};
			tbSpecReplic.SetBinding(TextBlock.TextProperty, bindingSpecReplic);
			ch.ReplicationServerName = ch.ReplicationServerName;
			Binding bindingSpecReplicFore = new Binding()
			{
				Source = ch,
				Mode = BindingMode.OneWay,
				Path = new PropertyPath("IsBinded"),
				Converter = new BoolToBrushConverter(Brushes.DarkBlue, Brushes.Blue)
			};
			tbSpecReplic.SetBinding(TextBlock.ForegroundProperty, bindingSpecReplicFore);
			ch.ReplicationServerId = ch.ReplicationServerId;


			// Each feature icon's visibility is bound to one boolean flag on the channel through
			// BoolToVisibilityConverter; the bindingSpec variable is reused for each binding.
			bindingSpec = new Binding()
			{
				Source = ch,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("IsSoundOn"),
				Converter = new BoolToVisibilityConverter()
			};
			soundImg.SetBinding(VisibilityProperty, bindingSpec);
			bindingSpec = new Binding()
			{
				Source = ch,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("IsPTZ"),
				Converter = new BoolToVisibilityConverter()
			};
			ptzImg.SetBinding(VisibilityProperty, bindingSpec);
			bindingSpec = new Binding()
			{
				Source = ch,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("IsFaceDetectorEnabled"),
				Converter = new BoolToVisibilityConverter()
			};
			faceDetectionImg.SetBinding(VisibilityProperty, bindingSpec);
			bindingSpec = new Binding
			{
				Source = ch,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("IsInteractiveSearchEnabled"),
				Converter = new BoolToVisibilityConverter()
			};
			interactiveSearchImg.SetBinding(VisibilityProperty, bindingSpec);

			// The item is added only after all bindings are in place. Expanding the parent makes
			// newly added channels visible without user action.
			parent.Items.Add(ti);

			if (parent is TreeViewItem parentItem)
				parentItem.IsExpanded = true;
		}

		/// <summary>
		/// Builds one server row: icon in the 40-unit column 0, name editor in column 1 bound
		/// TwoWay to SecServer.Name, and IP:port in column 2. The Loading element and the server
		/// icon get no column, so they land in column 0. The Tag holds the SecServer, which every
		/// other method reads back.
		/// </summary>
		private void AddServer(SecServer server)
		{
            var item = new ListBoxItem();
			var g = new Grid();
			g.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(40) });
			g.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
			g.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
			g.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            Image serverImage = new Image
			{
				Margin = new Thickness(2),
				Width = 32,
				Height = 32,
				Stretch = Stretch.Fill,
				Source = new BitmapImage(new Uri("pack://application:,,,/Images/server.png")), 
			};
            Grid.SetColumn(serverImage, 0);

			var etbName = new EditableTextBlock()
			{
				VerticalAlignment = VerticalAlignment.Center,
			};
			etbName.TextChanged += EtbNameOnTextChanged;
			etbName.MouseDoubleClick += EtbOnMouseDoubleClick;
			Grid.SetColumn(etbName, 1);

	        // The address text is formatted once from Ip and Port and not bound, so later changes
	        // to those values do not show until the list is rebuilt.
	        var etbipaddress = new TextBlock()
	        {
		        VerticalAlignment = VerticalAlignment.Center,
		        Tag = "ip",
				Margin = new Thickness(10, 0, 0, 0),
				Foreground = Brushes.Black,
				FontSize = 10,
				Text = $"{server.Ip}:{server.Port}"
			};


			Grid.SetColumn(etbipaddress, 2);
			var loading = _serversTabResources.ServerIcon();
			loading.Fill = StyleDictionary.LightGrayBrush;
			g.Children.Add(serverImage);
            g.Children.Add(etbName);
			g.Children.Add(etbipaddress);
			g.Children.Add(_serversTabResources.Loading());
			g.Children.Add(loading);
			item.Content = g;
            item.Tag = server;
	        item.Foreground = StyleDictionary.LightGrayBrush;
            Binding binding = new Binding()
            {
                Source = server,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("Name")
            };
            etbName.SetBinding(EditableTextBlock.TextProperty, binding);
			LbServers.Items.Add(item);
		}

		/// <summary>
		/// Acts on the selected list item rather than on the sender, so it works like F2 on the
		/// current selection.
		/// </summary>
		void EtbOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			var selectedItem = LbServers.SelectedItem as ListBoxItem;
			var grid = selectedItem?.Content as Grid;
			if (grid == null)
				return;

			foreach (var item in grid.Children)
			{
				if (item is EditableTextBlock)
				{
					var etb = item as EditableTextBlock;
					if (etb.IsEditable)
					{
						etb.IsInEditMode = true;
					}
				}
			}
		}

		/// <summary>
		/// Walks Parent links from the name block up to its ListBoxItem (Grid, then item) to get
		/// the renamed SecServer. It then copies the new name into every Channel bound to that
		/// server in each role. All three trees hold the same Channel objects, so one assignment
		/// updates every tree's text.
		/// </summary>
		void EtbNameOnTextChanged(object sender, EventArgs e)
		{
			DependencyObject dependObj = (sender as FrameworkElement).Parent;
			while (!(dependObj is ListBoxItem))
			{
				dependObj = (dependObj as FrameworkElement).Parent;
			}
			SecServer server = (dependObj as ListBoxItem).Tag as SecServer;
			foreach (Guid chId in _commonConfig.ChannelsBindings.Keys)
			{
				if (_commonConfig.ChannelsBindings[chId].ServerId == server.Id)
					(FindChannel(chId).Tag as Channel).ServerName = server.Name;
				if (_commonConfig.ChannelsBindings[chId].ReservedServerId == server.Id)
					(FindChannel(chId, true).Tag as Channel).ReservedServerName = server.Name;
				if (_commonConfig.ChannelsBindings[chId].ReplicationServerId == server.Id)
					(FindChannel(chId, false, true).Tag as Channel).ReplicationServerName = server.Name;
			}
		}

		/// <summary>
		/// Возвращает true, если канал привязан
		/// Возвращает false, если не хватает свободных лицензий
		/// </summary>
		private bool BindChannel(Channel ch, Guid serverId, bool isReservedChannel, bool isReplicationChannel)
		{
			SecServer server = null;
			foreach (var tmpServer in _commonConfig.Servers)
			{
				if (tmpServer.Id == serverId)
				{
					server = tmpServer;
					break;
				}
			}
			if (!isReservedChannel && !isReplicationChannel)
			{
				int cnt = 0;
				foreach (Guid chId in _commonConfig.ChannelsBindings.Keys)
				{
					if (_commonConfig.ChannelsBindings[chId].ServerId == server.Id && _commonConfig.ChannelsConfig.GetChannel(chId) != null && !_commonConfig.ChannelsConfig.GetChannel(chId).IsDisabled)
						cnt++;
				}
				if (cnt == server.LicParams.MaxCameras)
					return false;
			}
			// The model properties update the tree text and the config call stores the binding.
			// When both flags are true the replication branch wins because it is tested first.
			if (!isReservedChannel && !isReplicationChannel)
			{
				ch.ServerId = serverId;
				ch.ServerName = server.Name;
				_commonConfig.BindChannelToServer(ch.Id, serverId);
			}
			else if (isReplicationChannel)
			{
				ch.ReplicationServerId = serverId;
				ch.ReplicationServerName = server.Name;
				_commonConfig.BindChannelToReplicationServer(ch.Id, serverId);
			}
			else
			{
				ch.ReservedServerId = serverId;
				ch.ReservedServerName = server.Name;
				_commonConfig.BindChannelToReservedServer(ch.Id, serverId);
			}
			return true;
		}

		/// <summary>
		/// Осуществляет привязку каналов и вложенных групп к серверу
		/// </summary>
		private void BindGroup(Group gr, Guid serverId, bool isReservedChannel, bool isReplicationChannel)
		{
			var gQueue = new Queue<Group>();
			gQueue.Enqueue(gr);
			while (gQueue.Count > 0)
			{
				var curGr = gQueue.Dequeue();
				foreach (var tmpGr in curGr.ChildGroups)
				{
					gQueue.Enqueue(tmpGr);
				}
				foreach (var ch in curGr.Channels)
				{
					if (!BindChannel(ch, serverId, isReservedChannel, isReplicationChannel))
					{
						GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ServersConfigEditor.LicenceLimits,_commonConfig.GetServer(serverId).LicParams.MaxCameras));
						return;
					}
				}
			}
		}

		/// <summary>
		/// Clears the name and id on the shared model, which updates all trees, and removes the
		/// binding for that role from the config.
		/// </summary>
		private void UnbindChannel(Channel ch, bool isReservedChannel, bool isReplicationChannel)
		{
			if (!isReservedChannel && !isReplicationChannel)
			{
				ch.ServerName = "";
				ch.ServerId = Guid.Empty;
				_commonConfig.UnbindChannelFromServer(ch.Id);
			}
			else if (isReplicationChannel)
			{
				ch.ReplicationServerName = "";
				ch.ReplicationServerId = Guid.Empty;
				_commonConfig.UnbindChannelFromReplicationServer(ch.Id);
			}
			else
			{
				ch.ReservedServerName = "";
				ch.ReservedServerId = Guid.Empty;
				_commonConfig.UnbindChannelFromReservedServer(ch.Id);
			}
		}

		/// <summary>
		/// Chooses panels from the server count, the replication checkbox and the role radio
		/// buttons. With no servers everything is hidden. With one server the main role is forced
		/// and that server's replication flag and the checkbox are cleared. With two or more the
		/// checkbox shows, and either the selected server's scheduler editor or the distribution
		/// panel appears.
		/// </summary>
		private void UpdateReplicationAndReservedStatus()
        {
	        // Detached first so the scheduler editor does not keep showing a previously selected
	        // server's schedule.
	        if (ReplicationShedulEditor != null)
		        ReplicationShedulEditor.DataContext = null;
			if (LbServers == null || LbServers.Items.Count <= 0)
			{
				IsReplicationServer.IsEnabled = false;
				IsReplicationServer.Visibility = Visibility.Collapsed;
				SpDistributionSetup.Visibility = Visibility.Collapsed;
				ReserveSettingsVisible = false;
				RegularSettingsVisible = false;
				ReplicSettingsVisible = false;
				return;
			}
			if (LbServers.Items.Count < 2)
			{
				IsReplicationServer.IsEnabled = false;
				IsReplicationServer.Visibility = Visibility.Collapsed;
				if (ServerChannelTypeMainRadioButton != null)
					ServerChannelTypeMainRadioButton.IsChecked = true;
				if (ServerChannelTypeReservedRadioButton != null)
					ServerChannelTypeReservedRadioButton.IsChecked = false;
				SpDistributionSetup.Visibility = Visibility.Collapsed;
				ReserveSettingsVisible = false;
				RegularSettingsVisible = false;
				ReplicSettingsVisible = false;

				if (LbServers != null && LbServers.Items.Count > 0)
				{
					if(LbServers.Items[0] is ListBoxItem && (((ListBoxItem)LbServers.Items[0]).Tag is SecServer))
						((SecServer)((ListBoxItem)LbServers.Items[0]).Tag).IsReplicationServer = false;
				}
				IsReplicationServer.IsChecked = false;
				return;
			}

			IsReplicationServer.IsEnabled = true;
			IsReplicationServer.Visibility = Visibility.Visible;
			if (IsReplicationServer.IsChecked == true)
			{
				SpDistributionSetup.Visibility = Visibility.Collapsed;
				ReserveSettingsVisible = false;
				RegularSettingsVisible = false;
				ReplicSettingsVisible = true;

				if (LbServers.SelectedItem is ListBoxItem)
				{
					SecServer server = (SecServer)((ListBoxItem)LbServers.SelectedItem).Tag;
					ReplicationShedulEditor.DataContext = server.ReplicationSheduler;
				}
			}
			else
			{
				// A server that already holds main or reserved bindings cannot be turned into a
				// replication server, so the checkbox is disabled for it.
				if (LbServers.SelectedItem is ListBoxItem)
				{
					var hasBindings = false;
					SecServer server = (SecServer)((ListBoxItem)LbServers.SelectedItem).Tag;
					foreach (Guid chId in _commonConfig.ChannelsBindings.Keys)
					{
						if (_commonConfig.ChannelsBindings[chId].ServerId == server.Id)
						{
							hasBindings = true;
							break;
						}
						if (_commonConfig.ChannelsBindings[chId].ReservedServerId == server.Id)
						{
							hasBindings = true;
							break;
						}
					}
					if (hasBindings)
					{
						IsReplicationServer.IsEnabled = false;
					}
				}
				SpDistributionSetup.Visibility = Visibility.Visible;
				// The radio buttons decide which role panel shows; if neither is checked, the
				// three flags keep their earlier values.
				if (ServerChannelTypeMainRadioButton != null && ServerChannelTypeMainRadioButton.IsChecked == true)
				{
					ReserveSettingsVisible = false;
					RegularSettingsVisible = true;
					ReplicSettingsVisible = false;
					return;
				}
				if (ServerChannelTypeReservedRadioButton != null && ServerChannelTypeReservedRadioButton.IsChecked == true)
				{
					ReserveSettingsVisible = true;
					RegularSettingsVisible = false;
					ReplicSettingsVisible = false;
				}
			}
        }

        /// <summary>
        /// Обновляет списки привязанных камер для выбранного сервера
        /// </summary>
        private void UpdateServerBindings()
        {
            _curServerBindings.Clear();
            _curReservedServerBindings.Clear();
            _curReplicationServerBindings.Clear();
            if (LbServers.SelectedItem != null && LbServers.Items.Count >= 2)
            {
                IsReplicationServer.Visibility = Visibility.Visible;
            }
            else
            {
                IsReplicationServer.Visibility = Visibility.Collapsed;
            }
            if (LbServers.SelectedItem == null)
                return;
            SecServer server = ((ListBoxItem)LbServers.SelectedItem).Tag as SecServer;
			foreach (var chId in _commonConfig.ChannelsBindings.Keys)
			{
				if (_commonConfig.ChannelsBindings[chId].ServerId == server.Id)
					_curServerBindings.Add(FindChannel(chId).Tag as Channel);
				if (_commonConfig.ChannelsBindings[chId].ReservedServerId == server.Id)
					_curReservedServerBindings.Add(FindChannel(chId, true).Tag as Channel);
				if (_commonConfig.ChannelsBindings[chId].ReplicationServerId == server.Id)
					_curReplicationServerBindings.Add(FindChannel(chId, false, true).Tag as Channel);
			}
			SecServerSettingsPanel.DataContext = server;
			UpdateReplicationAndReservedStatus();
		}

		/// <summary>
		/// Ищет канал в дереве и возвращает контрол, контейнер канала в дереве
		/// </summary>
		private ItemsControl FindChannel(Guid chId, bool isReservedChannel = false, bool isReplicationChannel = false)
		{
			var tiQueue = new Queue<ItemsControl>();
			if (!isReservedChannel && !isReplicationChannel)
				tiQueue.Enqueue(TvAllChannels);
			else if (isReplicationChannel)
				tiQueue.Enqueue(TvAllReplicationChannels);
			else
				tiQueue.Enqueue(TvAllReservedChannels);

			while (tiQueue.Count > 0)
			{
				var curIc = tiQueue.Dequeue();
				foreach (var tmpIc in curIc.Items)
				{
					var ic = tmpIc as ItemsControl;
					if (ic.Tag is Group)
						tiQueue.Enqueue(ic);
					else if ((ic.Tag as Channel).Id == chId)
						return ic;
				}
			}
			return null;
		}

		/// <summary>
		/// A selected Group is bound through BindGroup, which reports licence limits itself. A
		/// single Channel reports the limit here using the selected server's MaxCameras.
		/// UpdateServerBindings must follow because binding does not touch the per-server lists.
		/// </summary>
		private void bBindToServer_Click(object sender, RoutedEventArgs e)
		{
			if (LbServers.SelectedItem == null || TvAllChannels.SelectedItem == null)
				return;
			SecServer server = ((ListBoxItem)LbServers.SelectedItem).Tag as SecServer;
			object obj = ((TreeViewItem)TvAllChannels.SelectedItem).Tag;
			if (server == null || obj == null)
				return;
			if (obj is Group)
			{
				BindGroup(obj as Group, server.Id, false, false);
				UpdateServerBindings();
			}
			if (obj is Channel)
			{
				if (!BindChannel(obj as Channel, server.Id, false, false))
				{
					GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ServersConfigEditor.LicenceLimits, server.LicParams.MaxCameras));
					return;
				}
				UpdateServerBindings();
				LbServerChannels.SelectedItem = obj;
			}
		}

		/// <summary>
		/// The list is rebuilt only after the loop, so the selected items being enumerated are not
		/// cleared during unbinding.
		/// </summary>
		private void bUndindFromServer_Click(object sender, RoutedEventArgs e)
		{
			foreach (Channel ch in LbServerChannels.SelectedItems)
				UnbindChannel(ch, false, false);
			UpdateServerBindings();
		}

		/// <summary>
		/// With exactly one channel selected, marks it on the shared model and scrolls its
		/// container in the main tree into view.
		/// </summary>
		private void lbServerChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (LbServerChannels.SelectedItems.Count == 1)
			{
				Channel ch = LbServerChannels.SelectedItem as Channel;
				ch.IsSelected = true;
				FindChannel(ch.Id).BringIntoView();
			}
		}

		private void tvAllChannels_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{

		}

		/// <summary>
		/// Ctrl+Up and Ctrl+Down execute the move commands with the list as target. e.Handled is
		/// not set, so the key still reaches the list box.
		/// </summary>
		private void lbServers_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
				{
					ServerTreeCommands.MoveUp.Execute(null, LbServers);
				}
			}

			if (e.Key == Key.Down)
			{
				if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
				{
					ServerTreeCommands.MoveDown.Execute(null, LbServers);
				}
			}
		}

		/// <summary>
		/// For each binding entry, unbinds the requested roles that hold a non-empty server id,
		/// using the role's own tree to find the Channel. The per-server lists are rebuilt once at
		/// the end rather than once per channel.
		/// </summary>
		private void ClearAll(bool clearMain, bool clearReserved, bool clearReplication)
		{
			Guid zero = Guid.Empty;
			foreach (Guid chId in _commonConfig.ChannelsBindings.Keys)
			{
				if (clearMain)
				{
					if (_commonConfig.ChannelsBindings[chId].ServerId != zero)
					{
						Channel ch = FindChannel(chId).Tag as Channel;
						UnbindChannel(ch, false, false);
					}
				}
				if (clearReserved)
				{
					if (_commonConfig.ChannelsBindings[chId].ReservedServerId != zero)
					{
						Channel ch = FindChannel(chId, true).Tag as Channel;
						UnbindChannel(ch, true, false);
					}
				}
				if (clearReplication)
				{
					if (_commonConfig.ChannelsBindings[chId].ReplicationServerId != zero)
					{
						Channel ch = FindChannel(chId, false, true).Tag as Channel;
						UnbindChannel(ch, false, true);
					}
				}
			}
			UpdateServerBindings();
		}

		/// <summary>
		/// After clearing, the selection is reset to -1 and then 0 so the first server's state is
		/// reapplied.
		/// </summary>
		private void bClearAll_Click(object sender, RoutedEventArgs e)
		{
			if (GUIcommon.ConfirmDlg(this, Strings.Configurator.ServersConfigEditor.ClearChannelsDistributionConfirm))
			{
				ClearAll(true, true, true);
				if (LbServers.Items.Count > 0)
				{
					LbServers.SelectedIndex = -1;
					LbServers.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Requires at least one server and no replication server, then asks for confirmation. The
		/// enabled channels are split evenly over the servers and the plan is passed to
		/// LicenseBalancer.Balance. Existing bindings are then cleared and the plan applied as main
		/// bindings, and optionally each server's channels become reserved on the server that
		/// ServerNextFrom returns.
		/// </summary>
		private void bAutoBind_Click(object sender, RoutedEventArgs e)
		{
			if (LbServers.Items.Count == 0)
			{
				GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionNoServers);
				return;
			}

			foreach (SecServer server in _commonConfig.Servers)
			{
				if (server.IsReplicationServer)
				{
					GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionImp);
					return;
				}
			}

			if (GUIcommon.ConfirmDlg(this, Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionConfirm))
			{
				// The finally block restores the cursor on every exit path, including the early
				// returns inside try.
				Cursor = Cursors.Wait;
				try
				{
					var serverCount = LbServers.Items.Count;
					if (serverCount == 0)
					{
						GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionNoServers);
						return;
					}
					var channels = new List<SecChannel>();
					foreach (var ch in _commonConfig.ChannelsConfig.SecChannels)
					{
						if (!ch.IsDisabled)
							channels.Add(ch);
					}
					// The total licence capacity of all servers must cover the enabled channels,
					// otherwise nothing is changed.
					int licenceCounterOfChannels = 0;
					foreach (var server in _commonConfig.Servers)
					{
						licenceCounterOfChannels += server.LicParams.MaxCameras;
					}
					if (licenceCounterOfChannels < channels.Count)
					{
						GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.ChannelsLimitsExceeded);
						return;
					}
					// Even split with the remainder handed out one per server in config order.
					// Example: 10 channels and 3 servers gives 3 each with remainder 1, so the
					// first server gets 4 and the others 3. serverCount comes from the list, which
					// Reinitialize fills with one item per server.
					int chPerServerCount = channels.Count / serverCount;
					int remainderChCount = channels.Count - chPerServerCount * serverCount;
					Dictionary<SecServer, List<SecChannel>> dict = new Dictionary<SecServer, List<SecChannel>>();
					int counter = 0;
					foreach (var server in _commonConfig.Servers)
					{
						// Every server loses its replication role and gets a new
						// ReplicationSheduler before channels are assigned.
						server.IsReplicationServer = false;
						server.ReplicationSheduler = new ReplicationSheduler();
						List<SecChannel> bindedChannels = new List<SecChannel>();
						int cnt = 0;
						for (; cnt < chPerServerCount; cnt++)
						{
							bindedChannels.Add(channels[counter++]);
						}
						if (remainderChCount > 0)
						{
							bindedChannels.Add(channels[counter++]);
							remainderChCount--;
						}
						dict.Add(server, bindedChannels);
					}

					var licenseBalancer = new LicenseBalancer(dict, _commonConfig, this);
					licenseBalancer.Balance();

					// All roles are cleared before applying the plan, so the main licence count in
					// BindChannel starts from zero for each server.
					ClearAll(true, true, true);
					foreach (var server in dict.Keys)
					{
						foreach (var secCh in dict[server])
						{
							var ch = FindChannel(secCh.Id).Tag as Channel;
							if (!BindChannel(ch, server.Id, false, false))
							{
								Logger.LogError("Ошибка при распределении каналов. Неожиданно закончились лицензии. oirdto84r8");
								GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionError, ch.Name, server.Name);
								return;
							}
						}
					}

					// Reserved bindings pair each server's channels with the server returned by
					// ServerNextFrom. Reserved binding skips the licence count, so the refusal
					// branch applies only if BindChannel returns false for another reason.
					if (GUIcommon.ConfirmDlg(this, Strings.Configurator.ServersConfigEditor.AutoChooseReservedChannelsConfirm))
					{
						foreach (Gardalor.Config.SecServer server in dict.Keys)
						{
							var reservedServer = _commonConfig.ServerNextFrom(server);
							foreach (var secCh in dict[server])
							{
								var ch = FindChannel(secCh.Id).Tag as Channel;
								if (!BindChannel(ch, reservedServer.Id, true, false))
								{
									Logger.LogError("Ошибка при распределении каналов. fuiw74fh");
									GUIcommon.ShowInfo(this, Strings.Configurator.ServersConfigEditor.AutoReservedChannelsDistributionError, ch.Name, reservedServer.Name);
									return;
								}
							}
						}
					}
					LbServers.SelectedIndex = -1;
					LbServers.SelectedIndex = 0;
				}
				finally
				{
					Cursor = Cursors.Arrow;
				}
			}
			// Reached only when the confirmation is declined or the distribution completes,
			// because the returns inside try leave the method.
			UpdateServerBindings();
		}

		/// <summary>
		/// Unlike the main-list handler, this one checks for null before using the selected
		/// channel.
		/// </summary>
		private void lbReservedServerChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (LbReservedServerChannels.SelectedItems.Count == 1)
			{
				Channel ch = LbReservedServerChannels.SelectedItem as Channel;
				if (ch != null)
				{
					ch.IsSelected = true;
					FindChannel(ch.Id, true).BringIntoView();
				}
			}
		}

		/// <summary>
		/// Works like the main bind button but in the reserved role, where BindChannel does not
		/// apply the licence count.
		/// </summary>
		private void bBindToReservedServer_Click(object sender, RoutedEventArgs e)
		{
			if (LbServers.SelectedItem == null || TvAllReservedChannels.SelectedItem == null)
				return;
			SecServer server = ((ListBoxItem)LbServers.SelectedItem).Tag as SecServer;
			object obj = ((TreeViewItem)TvAllReservedChannels.SelectedItem).Tag;
			if (server == null || obj == null)
				return;
			if (obj is Group)
			{
				BindGroup(obj as Group, server.Id, true, false);
				UpdateServerBindings();
			}
			if (obj is Channel)
			{
				if (!BindChannel(obj as Channel, server.Id, true, false))
				{
					GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ServersConfigEditor.LicenceLimits, server.LicParams.MaxCameras));
					return;
				}
				UpdateServerBindings();
				LbReservedServerChannels.SelectedItem = obj;
			}
		}

		private void tvAllReservedChannels_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{

		}

		/// <summary>
		/// As with the main list, rebinding of the list waits until all selected channels have been
		/// unbound.
		/// </summary>
		private void bUndindFromReservedServer_Click(object sender, RoutedEventArgs e)
		{
			foreach (Channel ch in LbReservedServerChannels.SelectedItems)
				UnbindChannel(ch, true, false);
			UpdateServerBindings();
		}

		/// <summary>
		/// Handles the main/reserved radio buttons by re-evaluating which role panel is shown.
		/// </summary>
		private void ServerChannelTypeMainOrReservedRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			UpdateReplicationAndReservedStatus();
		}

		/// <summary>
		/// Scrolls the matching container in the replication tree into view and marks the shared
		/// model as selected.
		/// </summary>
		private void lbReplicationServerChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (LbReplicationServerChannels.SelectedItems.Count == 1)
			{
				Channel ch = LbReplicationServerChannels.SelectedItem as Channel;
				ch.IsSelected = true;
				FindChannel(ch.Id, false, true).BringIntoView();
			}
		}

		/// <summary>
		/// Uses as-casts so a missing or non-item selection in either control simply returns.
		/// </summary>
		private void bBindToReplicatinServer_Click(object sender, RoutedEventArgs e)
		{
			if (LbServers.SelectedItem == null)
				return;
			var serverItem = LbServers.SelectedItem as ListBoxItem;
			if (serverItem == null) return;

			SecServer server = (SecServer)serverItem.Tag;
			var selectedItem = TvAllReplicationChannels.SelectedItem as TreeViewItem;

			if (selectedItem == null) return;

			object obj = selectedItem.Tag;
			if (server == null || obj == null)
				return;
			if (obj is Group)
			{
				BindGroup(obj as Group, server.Id, false, true);
				UpdateServerBindings();
			}
			if (obj is Channel)
			{
				if (!BindChannel(obj as Channel, server.Id, false, true))
				{
					GUIcommon.ShowInfo(this, string.Format(Strings.Configurator.ServersConfigEditor.LicenceLimits, server.LicParams.MaxCameras));
					return;
				}
				UpdateServerBindings();
				LbReplicationServerChannels.SelectedItem = obj;
			}
		}

		private void bUndindFromReplicationServer_Click(object sender, RoutedEventArgs e)
		{
			foreach (Channel ch in LbReplicationServerChannels.SelectedItems)
				UnbindChannel(ch, false, true);
			UpdateServerBindings();
		}

		/// <summary>
		/// Refreshing the bindings also reruns the status update, which shows the replication panel
		/// and its scheduler.
		/// </summary>
		private void IsReplicationServer_Checked(object sender, RoutedEventArgs e)
		{
            UpdateServerBindings();
		}

		/// <summary>
		/// If other channels still replicate to the selected server, the user must confirm.
		/// Declining sets the box back to checked. Accepting clears those ReplicationServerId
		/// values directly in the config and calls Reinitialize, because the Channel models were
		/// not updated through UnbindChannel and must be rebuilt from the config.
		/// </summary>
		private void IsReplicationServer_Unchecked(object sender, RoutedEventArgs e)
        {
			if (CommonConfig != null && LbServers.SelectedItem != null && sender is CheckBox)
			{
				var lbi = LbServers.SelectedItem as ListBoxItem;
				if (lbi != null)
				{
					SecServer server = (SecServer)lbi.Tag;
					if (server != null && CommonConfig.ChannelsBindings.Any(pair => pair.Value.ReplicationServerId == server.Id))
					{
						if (!GUIcommon.ConfirmDlg(this, Strings.Configurator.ServersConfigEditor.DeactivateReplicationServerConfirm))
						{
							((CheckBox)sender).IsChecked = true;
						}
						else
						{
							foreach (var channelsBinding in CommonConfig.ChannelsBindings)
							{
								if (channelsBinding.Value.ReplicationServerId == server.Id)
								{
									channelsBinding.Value.ReplicationServerId = System.Guid.Empty;
								}
							}

							Reinitialize();
						}
					}
				}
			}
			UpdateServerBindings();
        }

		public void Dispose()
		{
		}

		/// <summary>
		/// Filters the tree that belongs to the sender. Channel items are shown when their
		/// lowercased name contains the lowercased pattern; containers are pushed on a stack in
		/// breadth-first order. Popping reverses that order, so deeper groups are decided before
		/// their parents. Example: root, group A, group B holding a matching channel: B becomes
		/// visible, then A because B is visible.
		/// </summary>
		private void sbChannelSearch_TextChangedDelayed(object sender, EventArgs e)
		{
			var searchBox = sender as SearchBox;
			if (searchBox == null) return;
			string searchPattern = searchBox.Text.ToLower();

			Queue<ItemsControl> ics = new Queue<ItemsControl>();
			Stack<ItemsControl> stack = new Stack<ItemsControl>();

			TreeView treeView;

			if (Equals(sender, SbAllChannelSearch))
				treeView = TvAllChannels;
			else if (Equals(sender, SbChannelReservedSearch))
				treeView = TvAllReservedChannels;
			else
				treeView = TvAllReplicationChannels;

			ics.Enqueue(treeView);

			while (ics.Count > 0)
			{
				var curContainer = ics.Dequeue();
				stack.Push(curContainer);
				foreach (ItemsControl childContainer in curContainer.Items)
				{
					//Если childContainer является каналом
					if (childContainer.DataContext is Channel)
					{
						Channel ch = childContainer.DataContext as Channel;
						if (string.IsNullOrEmpty(searchPattern) || ch.Name.ToLower().Contains(searchPattern))
							childContainer.Visibility = Visibility.Visible;
						else
							childContainer.Visibility = Visibility.Collapsed;
					}
					//Иначе если childContainer является группой
					else
					{
						ics.Enqueue(childContainer);
					}
				}
			}

			// The TreeView itself is the first item pushed, so it is popped last and collapses
			// when nothing in it matches. An empty pattern shows every container.
			while (stack.Count > 0)
			{
				ItemsControl itemsControl = stack.Pop();
				Visibility visibility = Visibility.Collapsed;

				if (string.IsNullOrEmpty(searchPattern))
				{
					visibility = Visibility.Visible;
				} //Если есть видимые childContainers, контейнер видим
				else if (itemsControl.Items.Cast<ItemsControl>().Any(childIc => childIc.Visibility == Visibility.Visible))
					visibility = Visibility.Visible;

				itemsControl.Visibility = visibility;
			}
		}

		/// <summary>
		/// Writes the checkbox state straight into the config channel, without rebuilding the tree.
		/// </summary>
		private void MulticastChannelTree_ChannelStateChanged(object sender, ChannelStateChangedEventArgs e)
		{
			_commonConfig.ChannelsConfig.GetChannel(e.ChannelId).MulticastEnabled = e.IsChecked;
		}

		/// <summary>
		/// Only the enabled flag is stored; MonitoringSettingsFilled is recomputed by
		/// FillMonitoringInfo, not here.
		/// </summary>
		private void CheckMonitoring(object sender, RoutedEventArgs e)
		{
			_commonConfig.MonitoringInfo.MonitoringIsEnabled = CheckBoxMonitoring.IsChecked == true;
		}

		/// <summary>
		/// The dialog gets the current monitoring info and a list copy of the servers. Only an
		/// accepted dialog replaces MonitoringInfo and refreshes the monitored-server list and
		/// flags; `is true` treats a null result as cancel.
		/// </summary>
		private void ConfigureMonitoring_OnClick(object sender, RoutedEventArgs e)
		{
			var monitoringSettings = new MonitoringSettings(_commonConfig.MonitoringInfo, _commonConfig.Servers.ToList());
			monitoringSettings.Owner = GUIcommon.FindActiveWindow();
			monitoringSettings.ShowDialog();
			if (monitoringSettings.DialogResult is true)
			{
				_commonConfig.MonitoringInfo = monitoringSettings.MonitoringInfo;
				FillMonitoringInfo();
			}
		}
	}
}
