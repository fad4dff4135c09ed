/*
 * Runs the plans editing pane of the configurator. It keeps a tree of plans, a tree of security
 * objects and channels, and an image editor (PlansImageEditor) where cameras, sensors and relays
 * are placed on a plan picture. Initialize must be called first: it takes the shared CommonConfig,
 * makes sure a root plan sits at index 0, fills the channel tree, initializes the image editor,
 * builds the plan tree and registers the keyboard commands. Choosing a plan in the tree saves the
 * outgoing plan; LoadPlan then redraws the chosen plan and rebuilds the sensor and relay nodes
 * under each channel. Two drag flows exist: channels dragged onto the canvas in the "chDef"
 * format, and plans dragged inside the plan tree as their Guid string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Plans;
using Configurator.TabPlans;
using Strings = Localization.Strings;
using MessageBoxImage = System.Windows.MessageBoxImage;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;
using McMessageBox = GUISDK.Controls.McMessageBox;
using McMessageBoxButton = GUISDK.Controls.McMessageBoxButton;
using MessageBoxType = GUISDK.Controls.MessageBoxType;

namespace Configurator.Plans
{
    public partial class PlansEditor : UserControl, IPlansImageEditorHost
    {
        /// <summary>
        /// Shared configuration handed in by Initialize. Plans, channel names and sensor lists are
        /// edited in place through this object, so every change here changes the caller's
        /// configuration.
        /// </summary>
        private CommonConfig _commonConfig;
        /// <summary>
        /// Credentials of the connected user, turned into auth info once. The channel tree filter
        /// and the image editor's user lookup both use it.
        /// </summary>
        private AuthInfo _currentUserAuthInfo;
        /// <summary>
        /// Screen point where the left button went down in the channel tree. Both channel move
        /// handlers measure the pointer's travel from this point against the system drag distance
        /// before they start a drag.
        /// </summary>
        private Point _dragChannelStartPoint;
        /// <summary>
        /// Channel configuration cached from _commonConfig. It supplies the root security object
        /// for the channel tree and the object and channel counts used in default names.
        /// </summary>
        private ChannelsConfig _chConf;
        /// <summary>
        /// True while the plan tree is rebuilt or a branch is deleted.
        /// plansTree_SelectedItemChanged_New ignores selection changes while it is set, so removing
        /// or adding nodes does not trigger a save or load.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Set when a plan drag starts in the plan tree and cleared by DropList_Drop. It keeps a
        /// second drag from starting while DoDragDrop is still running, and DropList_Drop ignores
        /// drops that did not come from such a drag.
        /// </summary>
        private bool _dragPlan;
        /// <summary>
        /// An index into _commonConfig.Plans, not an Id. Index 0 is the root plan. Because it is a
        /// list position, it must be set again whenever plans before it are removed or the list is
        /// rebuilt.
        /// </summary>
        private int _currentPlanNumber;                                                                     //Текущий план
        /// <summary>
        /// Position in _planTreeViewItems of the selected plan node, with 0 as the root node. Add,
        /// delete, rename and save image all act on the node at this position, not on the node that
        /// opened the context menu.
        /// </summary>
        private int _curTreeItemNew;
        private Point _startPoint;
        /// <summary>
        /// Kept in step with _curTreeItemNew. AddPlan uses it as the parent of a new plan. It is
        /// Guid.Empty while the root plan is selected.
        /// </summary>
        private Guid _curPlanIdInTreeNew;                               //Идентификатор текущего плана
        /// <summary>
        /// Only TextBox_PreviewTextInput enforces this limit, on typed text, and that handler is
        /// attached to the names of child plans built by InitPlansChildren_New.
        /// </summary>
        private const int MaxPlansNameLength = 20;                      //Максимальная длина имени плана
        /// <summary>
        /// Passed by reference to PlansImageEditor.LoadPlan. AddPlan and SecObjHierarchy_Click set
        /// it to true before a load.
        /// </summary>
        private bool _isNewPlan;
        /// <summary>
        /// Flat registry of every plan node, in the order the nodes were created, with the root
        /// node first. _curTreeItemNew stores positions in this list, and GetTreeViewItemById_New
        /// searches it.
        /// </summary>
        private readonly List<PlanTreeViewItem> _planTreeViewItems = new List<PlanTreeViewItem>();
        /// <summary>
        /// Channel nodes registered by AddChannel. They are looked up by channel Id so that sensor
        /// and relay nodes can be hung under the matching channel.
        /// </summary>
        private readonly List<ChannelTreeViewItem> _channelTreeViewItems = new List<ChannelTreeViewItem>();
        /// <summary>
        /// Lets a right click select its plan only once per context menu cycle.
        /// tvi_MouseRightButtonDown_New clears it and TreeView_ContextMenu_Closed_New sets it
        /// again.
        /// </summary>
        private bool _treeItemContextMenuSelectingNew = true;
        /// <summary>
        /// Starts with an empty Guid and default credentials until Initialize replaces it. LoadPlan
        /// passes its credentials to the image editor.
        /// </summary>
        private ConfiguratorServerInfo _connectedServerInfo = new ConfiguratorServerInfo(Guid.Empty, new Credentials());
        /// <summary>
        /// Routed commands. SubInitialize binds three of them to Ctrl+N, Ctrl+S and Ctrl+R on the
        /// whole control. DeletePlanCommand is bound to Delete on each non-root plan node
        /// separately.
        /// </summary>
        public static RoutedCommand AddNewPlanCommand = new RoutedCommand();
        public static RoutedCommand SavePlanCommand = new RoutedCommand();
        public static RoutedCommand RenamePlanCommand = new RoutedCommand();
        public static RoutedCommand DeletePlanCommand = new RoutedCommand();

        /// <summary>
        /// Only loads the XAML. No configuration is attached until Initialize runs.
        /// </summary>
        public PlansEditor()
        {
            InitializeComponent();
            _loading = false;
        }

        /// <summary>
        /// Handles both Ctrl+N and the context menu's add item, which uses this command.
        /// </summary>
        private void ExecuteAddNewPlanCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AddPlan();
        }

        /// <summary>
        /// Enables the command only when the event's Source is a PlansEditor.
        /// </summary>
        private void CanExecuteAddNewPlanCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var plansEditor = e.Source as PlansEditor;
            e.CanExecute = plansEditor != null;
        }
        /// <summary>
        /// Ctrl+S exports the current plan as a picture file through the save image handler. It
        /// does not write the plan back to the configuration.
        /// </summary>
        private void ExecuteSavePlanCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TreeView_ContextMenuItem_SaveImageClick_New(sender, e);
        }

        private void CanExecuteSaveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var plansEditor = e.Source as PlansEditor;
            e.CanExecute = plansEditor != null;
        }
        /// <summary>
        /// Ctrl+R puts the name of the selected plan node into edit mode.
        /// </summary>
        private void ExecuteRenamePlanCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TreeView_ContextMenuItem_RenameClick_New(sender, e);
        }

        private void CanExecuteRenameCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var plansEditor = e.Source as PlansEditor;
            e.CanExecute = plansEditor != null;
        }

        /// <summary>
        /// The Delete key on a plan node deletes the selected plan and its whole subtree.
        /// </summary>
        private void ExecuteDeletePlanCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteElement_New(sender, e);
        }

        /// <summary>
        /// Unlike the other commands, delete is enabled only when its source is a tree node. This
        /// matches the per-node key binding made for plan nodes.
        /// </summary>
        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var treeViewItem = e.Source as TreeViewItem;
            e.CanExecute = treeViewItem != null;
        }
        /// <summary>
        /// When a channel drag ("chDef") enters a ChannelGridPanel, the panel under the pointer is
        /// marked selected. Events from outside any panel are left unhandled.
        /// </summary>
        private void chGrid_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("chDef"))
            {
                var chg = GUIcommon.FindAncestor<ChannelGridPanel>((DependencyObject)e.OriginalSource);
                if(chg is null) {
                    return;
                }
                chg.IsSelected = true;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Starts a drag of a ChannelGridPanel once the pointer has moved past the system minimum
        /// drag distance with the left button held. The distance is measured from
        /// _dragChannelStartPoint. The data object carries the panel itself under "chDef".
        /// </summary>
        private void chGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(null);
            var diff = _dragChannelStartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var selected = GUIcommon.FindAncestor<ChannelGridPanel>((DependencyObject)e.OriginalSource);
                    // Panels without a channel cannot be dragged.
                    if (selected is null || selected.Channel is null) return;

                    // Tells the image editor that a camera drag is in progress before the modal
                    // drag loop starts.
                    PlansImageEditor.CameraDrag = true;

                    var dragData = new DataObject("chDef", selected);
                    // DoDragDrop blocks until the drop or cancel finishes.
                    DragDrop.DoDragDrop(selected, dragData, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Places the dropped channel as a camera on the current plan at the drop point. Only
        /// SecChannel payloads are handled; other "chDef" data returns without marking the event
        /// handled. If the channel already has a camera on this plan, the user is asked whether to
        /// move it.
        /// </summary>
        private void chGrid_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("chDef")) return;

            var channel = e.Data.GetData("chDef") as SecChannel;
            if (channel == null) return;

            Guid channelId = channel.Id;
            // Both coordinates are taken relative to DrawingCanvas, so they are in the same space
            // as stored camera positions.
            double abscissa = e.GetPosition(PlansImageEditor.DrawingCanvas).X;
            double ordinata = e.GetPosition(PlansImageEditor.DrawingCanvas).Y;
            int planNumber = PlansImageEditor.CurrentPlanNum;
            // The existing camera is searched on the plan the image editor shows (CurrentPlanNum),
            // not on _currentPlanNumber.
            var plansCamera = _commonConfig.Plans[planNumber].GetCameraById(channelId);

            if (plansCamera is null)
            {
                // No camera for this channel yet, so it is drawn straight at the drop point.
                PlansImageEditor.DrawCamera(abscissa, ordinata, channelId, 0, false, false);
            }
            else
            {
                MessageBoxResult result = McMessageBox.Show(this,
                    Strings.Configurator.PlansEditor.CameraAlreadyOnThePlan,
                    Strings.Common.DialogTitle,
                    McMessageBoxButton.YesNo, MessageBoxType.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Matching canvas controls are collected first and removed afterwards, because
                    // removing them inside the loop would change the Children collection being
                    // enumerated.
                    var toRemove = new List<UIElement>();
                    var children = PlansImageEditor.DrawingCanvas.Children.OfType<TabPlans.CameraContentControl>();
                    foreach (var cameraContentControl in children)
                    {
                        // Canvas controls are matched by the plan element id of the existing
                        // camera, not by the channel Id.
                        if (cameraContentControl.PlanElementId == plansCamera.id)
                            toRemove.Add(cameraContentControl);
                    }

                    foreach (var uiElement in toRemove)
                    {
                        PlansImageEditor.DrawingCanvas.Children.Remove(uiElement);
                    }

                    // The old camera's data is removed by channel Id before the camera is drawn
                    // again at the new point. This keeps one camera per channel on the plan.
                    PlansImageEditor.RemoveCamera(plansCamera.channel_id);
                    PlansImageEditor.DrawCamera(abscissa, ordinata, channelId, 0, true, false);
                }
            }
            // Marked handled in both branches, even when the user answers No.
            e.Handled = true;
        }

        //**********Поиск узла в дереве камер**********//
        private TreeViewItem FindTreeViewItemByChannelId(Guid channelId)
        {
            // Returns the first registered channel node with this Id, or null when the channel was
            // filtered out or is not in the tree.
            return _channelTreeViewItems.FirstOrDefault(item => item.ChannelId == channelId);
        }

        //**********Добавление в дерево каналов подузла - датчика или реле*********//
        private void AttachSensorOrRelayToChannelTreeItem(PlansUserControl plansUserControl)
        {
            var treeViewItem = new TreeViewItem();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var image = new Image
            {
                Margin = new Thickness(1, 1, 5, 1),
                Width = 24,
                Height = 16,
                Stretch = Stretch.Uniform,
                Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/GUI;component/Plans/Images/{0}_deactivated.png", plansUserControl is PlansCameraSensor ? "sensor" : "relay")))
            };
            var textBlock = new TextBlock { Margin = new Thickness(0, 1, 5, 1) };
            var binding = new Binding
            {
                Source = plansUserControl,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("Name"),
            };
            textBlock.SetBinding(TextBlock.TextProperty, binding);
            panel.Children.Add(image);
            panel.Children.Add(textBlock);
            treeViewItem.Header = panel;
            // DataContext holds the element itself. The ChannelId handler below and
            // PlansImageEditor1_OnElementDeleted find this node again by comparing DataContext.
            treeViewItem.DataContext = plansUserControl;
            var channelTreeViewItem = FindTreeViewItemByChannelId(plansUserControl.ChannelId);
            channelTreeViewItem.Items.Add(treeViewItem);
            channelTreeViewItem.IsExpanded = true;
            // When the element's ChannelId changes, the handler searches every channel node for a
            // child whose DataContext is the sender. It detaches that child and re-adds it under
            // the new channel's node. If no such child is found, nothing moves.
            plansUserControl.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == "ChannelId")
                {
                    TreeViewItem movedItem = null;
                    foreach (var treeView in _channelTreeViewItems)
                    {
                        // Items are added directly rather than through ItemsSource, so
                        // SourceCollection here is the item list itself.
                        movedItem = treeView.Items.SourceCollection.Cast<TreeViewItem>().FirstOrDefault(x => x.DataContext == s);

                        if (movedItem != null)
                        {
                            treeView.Items.Remove(movedItem);
                            break;
                        }
                    }

                    if (movedItem is null)
                        return;

                    var newParentItem = FindTreeViewItemByChannelId(((PlansUserControl)s).ChannelId);
                    newParentItem.Items.Add(movedItem);
                    newParentItem.IsExpanded = true;
                }
            };
            // Clicking the node highlights the matching element on the canvas.
            treeViewItem.PreviewMouseLeftButtonDown += (s, a) =>
            {
                PlansImageEditor.UnderlineElement(plansUserControl);
            };
            // Pressing Delete on the node forwards to the image editor's DeleteElement without
            // naming an element.
            treeViewItem.KeyDown += (s, a) =>
            {
                if (a.Key == Key.Delete)
                {
                    PlansImageEditor.DeleteElement();
                }
            };
        }

        /// <summary>
        /// Creates a ChannelTreeViewItem under parItem for one channel. The node shows a camera
        /// icon and an editable name, and its text colour follows IsDisabled. Sensors and relays of
        /// the current plan that belong to this channel are hung under it, and the node is
        /// registered by channel Id.
        /// </summary>
        private void AddChannel(ItemsControl parItem, SecChannel channel)
        {
            var treeViewItem = new ChannelTreeViewItem();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var image = new Image
            {
                Margin = new Thickness(1, 0, 5, 0),
                Width = 16,
                Height = 16,
                Stretch = Stretch.Fill,
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/camera.png"))
            };
            var textBlock = new EditableTextBlock
            {
                Margin = new Thickness(0, 0, 5, 0)
            };

            panel.Children.Add(image);
            panel.Children.Add(textBlock);
            treeViewItem.Header = panel;
            treeViewItem.DataContext = channel;
            treeViewItem.ChannelId = channel.Id;
            if (string.IsNullOrEmpty(channel.Name))
            {
                // An unnamed channel gets the localized template filled with the current channel
                // count. For example, a count of 7 puts 7 into the template.
                textBlock.Text = string.Format(Strings.Configurator.ChannelsConfigEditor.ChannelName, _chConf.SecChannelsCount);
            }
            else
            {
                textBlock.Text = channel.Name;
            }
            // The shown name is written back, so a generated name becomes the channel's stored
            // name in the configuration.
            channel.Name = textBlock.Text;
            var bind = new Binding
            {
                Source = channel,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("Name"),
            };
            textBlock.SetBinding(TextBlock.TextProperty, bind);
            // IsDisabled is converted to one of the two brushes, so disabled channels are drawn in
            // a different colour from active ones.
            bind = new Binding
            {
                Source = channel,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsDisabled"),
                Converter = new BoolToBrushConverter(Brushes.Gray, Brushes.Black),
            };
            treeViewItem.SetBinding(ForegroundProperty, bind);
            parItem.Items.Add(treeViewItem);
            var item = parItem as TreeViewItem;
            // Expands the parent only when it is a tree node; the TreeView root itself has no
            // IsExpanded.
            if (item is not null)
            {
                item.IsExpanded = true;
            }
            // Uses the plan at _currentPlanNumber. During Initialize this is still the starting
            // value, before any plan has been loaded.
            foreach (var plansCameraSensor in _commonConfig.Plans[_currentPlanNumber].Sensors.Where(x => x.ChannelId == channel.Id))
            {
                AttachSensorOrRelayToChannelTreeItem(plansCameraSensor);
            }
            foreach (var plansCameraSensor in _commonConfig.Plans[_currentPlanNumber].Relays.Where(x => x.ChannelId == channel.Id))
            {
                AttachSensorOrRelayToChannelTreeItem(plansCameraSensor);
            }
            // Registers the node so that later lookups by channel Id, from LoadPlan and the add
            // buttons, can find it.
            _channelTreeViewItems.Add(treeViewItem);
        }

        /// <summary>
        /// Creates a security object node under parent and returns it, so that FillChannelsTreeView
        /// can use it as the container for that object's children.
        /// </summary>
        private TreeViewItem AddSecObject(ItemsControl parent, SecObject sobj)
        {
            var secObjItem = new SecObjectTreeViewItem();
            var panel = new StackPanel {Orientation = Orientation.Horizontal};
            var image = new Image
            {
                Width = 16,
                Height = 16,
                Stretch = Stretch.Fill,
                Source = new BitmapImage(
                    new Uri("pack://application:,,,/Images/building.png"))
            };
            var textBlock = new EditableTextBlock();

            panel.Children.Add(image);
            panel.Children.Add(textBlock);
            secObjItem.Header = panel;
            secObjItem.SecObject = sobj;

            // The insert position is the count of object nodes already under the parent, which
            // keeps objects above channel nodes. For example, a parent with 2 object nodes and 3
            // channel nodes gets the new object at position 2.
            var insertPos = parent.Items.OfType<SecObjectTreeViewItem>().Count();

            if(string.IsNullOrEmpty(sobj.Name))
            {
                // An unnamed object gets the localized template filled with the current security
                // object count, and that text is then stored as its name.
                textBlock.Text = string.Format(Strings.Configurator.ChannelsConfigEditor.SecurityObjectName, _chConf.SecObjectsCount);
            }
            else
            {
                textBlock.Text = sobj.Name;
            }
            sobj.Name = textBlock.Text;
            var bind = new Binding
            {
                Source = sobj,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("Name")
            };
            textBlock.SetBinding(EditableTextBlock.TextProperty, bind);
            parent.Items.Insert(insertPos, secObjItem);
            var item = parent as TreeViewItem;
            if (item is not null)
            {
                item.IsExpanded = true;
            }
            return secObjItem;
        }

        /// <summary>
        /// Wires the editor to a server connection and configuration. The order matters: the
        /// channel tree and the image editor must exist before the plan tree is built, and a plan
        /// is loaded only after the tree exists. It returns early, with only the new plan name
        /// filled in, when there is no channel hierarchy.
        /// </summary>
        public void Initialize(ConfiguratorServerInfo connectedServerInfo, CommonConfig config)
        {
            _currentUserAuthInfo = connectedServerInfo.credentials.GetAuthInfo();
            _commonConfig = config;
            _chConf = _commonConfig.ChannelsConfig;
            _connectedServerInfo = connectedServerInfo;
            NewPlanNameTextBox.Text = Strings.Configurator.PlansEditor.NewPlan;
            if (_commonConfig is null || _commonConfig.ChannelsConfig is null || _commonConfig.ChannelsConfig.RootSecObject is null)
            {
                return;
            }
            // With no plans, or with a root plan that has no children, the plan list is replaced
            // by a single root plan. Guid.Empty is forced as its Id because the rest of this class
            // recognises the root by that Id: the context menu, rename, save image and selection
            // all check it. Existing plans are dropped in that case.
            if (_commonConfig.Plans is null || _commonConfig.Plans.Count == 0 || _commonConfig.Plans[0].ChildrenCount == 0)
            {
                _commonConfig.Plans = new List<Gardalor.Config.Plan>();
                PlansConfigProcessor.AddPlan("   " + Strings.Configurator.PlansEditor.RootPlan + "    ", _commonConfig);
                _commonConfig.Plans[0].Id = Guid.Empty;
            }
            // The root name is always reset to the localized root label, padded with spaces on
            // both sides.
            _commonConfig.Plans[0].Name = "   " + Strings.Configurator.PlansEditor.RootPlan + "    ";
            FillChannelsTreeView();
            // The image editor receives the user found by auth info, the configuration, this
            // control as host, and the providers taken from PlansEditorForHeatmapKostyl.
            PlansImageEditor.Initialize(_commonConfig.FindUserByAuthInfo(_currentUserAuthInfo), _commonConfig, this, PlansEditorForHeatmapKostyl.DecodedVideoProviderCreator,
                PlansEditorForHeatmapKostyl.ChannelsConfigReader, PlansEditorForHeatmapKostyl.RtChannelsProvider, PlansEditorForHeatmapKostyl.PluginClientTool);
            PlansTree_Build_New();
            // A count above 1 means at least one real plan besides the root, so the plan the image
            // editor points at is loaded. Coordinate links join two real plans, which is why the
            // link button needs a count above 2.
            if (_commonConfig.Plans.Count > 1)
            {
                LoadPlan(PlansImageEditor.CurrentPlanNum);
                PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;
            }
            else
            {
                // Only the root exists, so the editing area stays hidden until a plan is added.
                PlansImageEditor.Visibility = Visibility.Collapsed;
                CamerasAndSensorsContainer.Visibility = Visibility.Collapsed;
            }

            // Command and key bindings are registered at the end of each Initialize call.
            SubInitialize();
        }

        /// <summary>
        /// Rebuilds the channel tree breadth-first. Two queues move in lockstep, pairing each
        /// security object with the tree container its children go into. An object is shown only if
        /// some channel in its subtree is allowed; channels are filtered one by one.
        /// </summary>
        private void FillChannelsTreeView()
        {
            AllChannelsTreeView.Items.Clear();

            var objects = new Queue<SecObject>();

            var panels = new Queue<ItemsControl>();

            objects.Enqueue(_chConf.RootSecObject);
            panels.Enqueue(AllChannelsTreeView);
            // The channel registry is cleared together with the tree, since every channel node is
            // created again.
            _channelTreeViewItems.Clear();
            while (objects.Count > 0)
            {
                var parentObject = objects.Dequeue();
                var panel = panels.Dequeue();
                foreach (var secObject in parentObject.childObjects)
                {
                    if (IsAllowedThisObject(secObject, _currentUserAuthInfo))
                    {
                        objects.Enqueue(secObject);
                        // AddSecObject returns the new node, which becomes the container for this
                        // object's own children when it is dequeued.
                        panels.Enqueue(AddSecObject(panel, secObject));
                    }
                }
                foreach (var secChannel in parentObject.channels)
                {
                    if (IsAllowedThisChannel(secChannel, _currentUserAuthInfo))
                    {
                        AddChannel(panel, secChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the add, save and rename commands with their shortcuts on this control, so the
        /// shortcuts work wherever keyboard focus is inside the editor.
        /// </summary>
        private void SubInitialize()
        {
            var cb = new CommandBinding(AddNewPlanCommand, ExecuteAddNewPlanCommand, CanExecuteAddNewPlanCommand);
            CommandBindings.Add(cb);
            var kb = new KeyBinding(AddNewPlanCommand, Key.N, ModifierKeys.Control);
            InputBindings.Add(kb);
            cb = new CommandBinding(SavePlanCommand, ExecuteSavePlanCommand, CanExecuteSaveCommand);
            CommandBindings.Add(cb);
            kb = new KeyBinding(SavePlanCommand, Key.S, ModifierKeys.Control);
            InputBindings.Add(kb);
            cb = new CommandBinding(RenamePlanCommand, ExecuteRenamePlanCommand, CanExecuteRenameCommand);
            CommandBindings.Add(cb);
            kb = new KeyBinding(RenamePlanCommand, Key.R, ModifierKeys.Control);
            InputBindings.Add(kb);
        }

        //**********Является ли разрешённым объект**********//
        private bool IsAllowedThisObject(SecObject secObject, AuthInfo curUser)
        {
            var q = new Queue<SecObject>();
            q.Enqueue(secObject);
            while (q.Count > 0)
            {
                var parentObject = q.Dequeue();
                foreach (var childObject in parentObject.childObjects)
                {
                    q.Enqueue(childObject);
                }
                foreach (var channel in parentObject.channels)
                {
                    if (IsAllowedThisChannel(channel, curUser))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The interface version ignores the User passed in and always checks the connected user's
        /// auth info.
        /// </summary>
        bool IPlansImageEditorHost.IsAllowedThisChannel(SecChannel secChannel, User curUser) => IsAllowedThisChannel(secChannel, _currentUserAuthInfo);

        /// <summary>
        /// Looks up the channel's bindings by Id and the user by auth info. The channel counts as
        /// allowed unless the user's group is in both ForbiddenGroupsRT and ForbiddenGroupsArchive.
        /// For example, a group forbidden for live view only still gets true.
        /// </summary>
        public bool IsAllowedThisChannel(SecChannel secChannel, AuthInfo curUser)
        {
            var allGroups = _commonConfig.ChannelsBindings;
            var currentUser = _commonConfig.FindUserByAuthInfo(curUser);
            if (!allGroups[secChannel.Id].ForbiddenGroupsRT.Contains(currentUser.Group) ||
                !allGroups[secChannel.Id].ForbiddenGroupsArchive.Contains(currentUser.Group))
                return true;
            return false;
        }

        /// <summary>
        /// Remembers where the press happened, for the drag distance check in
        /// tvAllChannels_PreviewMouseMove.
        /// </summary>
        private void tvAllChannels_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragChannelStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Once the pointer passes the drag distance, drags the DataContext of the tree's selected
        /// item. The node under the pointer is only checked to exist. Channel nodes carry their
        /// SecChannel, which chGrid_Drop accepts.
        /// </summary>
        private void tvAllChannels_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(null);
            var diff = _dragChannelStartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var treeViewItem = GUIcommon.FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                    var objectTree = AllChannelsTreeView.SelectedItem as TreeViewItem;
                    if (objectTree is null || treeViewItem is null) return;
                    var dragData = new DataObject();

                    var ok = true;
                    try
                    {
                        // The DataObject constructor throws ArgumentNullException for null data,
                        // so a node without DataContext simply cancels the drag.
                        dragData = new DataObject("chDef", objectTree.DataContext);
                    }
                    catch (ArgumentNullException)
                    {
                        ok = false;
                    }
                    if (ok)
                        DragDrop.DoDragDrop(objectTree, dragData, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Keys pressed anywhere in the editor are passed to the image editor's own key handler.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            PlansImageEditor.UserControl_KeyDown(sender, e);
        }

        /// <summary>
        /// Selects the channel node with this Id. Channel nodes at the top level are selected and
        /// expanded directly. Nodes nested under security objects are reached through
        /// GoThroughContextMenuTree, which expands their ancestors.
        /// </summary>
        public void UnderlineCameraInTheTree(Guid channelId)
        {
            foreach (var item in AllChannelsTreeView.Items.OfType<TreeViewItem>())
            {
                if (item is ChannelTreeViewItem channelTreeViewItem)
                {
                    if (channelTreeViewItem.ChannelId == channelId)
                    {
                        channelTreeViewItem.IsSelected = true;
                        channelTreeViewItem.IsExpanded = true;
                    }
                }
                else
                {
                    GoThroughContextMenuTree(item, channelId);
                }
            }
        }

        /// <summary>
        /// Recurses through non-channel nodes only; channel nodes are compared but not entered,
        /// since their children are sensor and relay nodes.
        /// </summary>
        private void GoThroughContextMenuTree(TreeViewItem tvi, Guid id)
        {
            foreach (var item in tvi.Items.OfType<TreeViewItem>())
            {
                if (item is ChannelTreeViewItem channelTreeViewItem)
                {
                    if (channelTreeViewItem.ChannelId == id)
                    {
                        ExpandParent(channelTreeViewItem);
                        channelTreeViewItem.IsSelected = true;
                    }
                }
                else
                {
                    GoThroughContextMenuTree(item, id);
                }
            }
        }
        /// <summary>
        /// Walks up the logical Parent chain, expanding each node, and stops at the first parent
        /// that is not a tree node.
        /// </summary>
        private void ExpandParent(TreeViewItem tvi)
        {
            tvi.IsExpanded = true;
            if (tvi.Parent is TreeViewItem)
            {
                ExpandParent(tvi.Parent as TreeViewItem);
            }
        }

        /// <summary>
        /// Adds a plan named from NewPlanNameTextBox as a child of the selected plan. The open plan
        /// is saved first if any real plan exists. The new node gets its context menu, right-click
        /// handler and Delete binding, and the plan is then loaded. The config tree (Children and
        /// Parent) and the UI tree are updated together.
        /// </summary>
        private void AddPlan()
        {
            _isNewPlan = true;
            if (_commonConfig.Plans.Count > 1)
            {
                SavePlan_New();
            }

            PlansConfigProcessor.AddPlan(NewPlanNameTextBox.Text, _commonConfig);
            PlansImageEditor.Visibility = Visibility.Visible;
            CamerasAndSensorsContainer.Visibility = Visibility.Visible;
            // The link button is enabled once two or more real plans exist besides the root.
            PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;
            var newPlan = _commonConfig.Plans.Last();
            // The parent is whatever plan is selected in the tree; Guid.Empty makes it a child of
            // the root.
            newPlan.Parent = _curPlanIdInTreeNew;

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var image = new Image
            {
                Margin = new Thickness(5, 0, 5, 0),
                Width = 18,
                Height = 18,
                Stretch = Stretch.Fill,
                Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/plans_plan_3.png"))
            };
            var textBlock = new EditableTextBlock
            {
                Margin = new Thickness(0, 0, 10, 0),
                Text = newPlan.Name,
            };

            panel.Children.Add(image);
            panel.Children.Add(textBlock);

            var tvi = new PlanTreeViewItem()
            {
                Header = panel,
                PlanId = newPlan.Id
            };
            tvi.MouseRightButtonDown += tvi_MouseRightButtonDown_New;
            TreeView_SetContextMenu_New(tvi);
            tvi.CommandBindings.Add(new CommandBinding(DeletePlanCommand, ExecuteDeletePlanCommand,
                CanExecuteDeleteCommand));
            tvi.InputBindings.Add(new KeyBinding(DeletePlanCommand,
                Key.Delete, ModifierKeys.None));

            _planTreeViewItems.Add(tvi);
            // The parent node is taken from the registry by _curTreeItemNew. That position stays
            // valid because the new node is appended at the end.
            _planTreeViewItems[_curTreeItemNew].Items.Add(tvi);
            // Registers the new Id in the parent plan's Children, so PlansTree_Build_New can
            // rebuild this branch later.
            PlansCommonProcessor.GetPlanById(_curPlanIdInTreeNew, _commonConfig.Plans).Children.Add(newPlan.Id);
            // The new plan is last in the list. Loading it also selects its node through
            // SelectTreeItemByPlansId_New.
            LoadPlan(_commonConfig.Plans.Count - 1);
        }

        /// <summary>
        /// Deletes the selected plan and its whole subtree. The root, at position 0, is never
        /// deleted. LoadMode stays true throughout, so selection changes raised by removing nodes
        /// do not save or load anything.
        /// </summary>
        private void DeleteElement_New(object sender, RoutedEventArgs e)
        {
            PlansImageEditor.LoadMode = true;
            MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
            // The Id comes from the selected tree node. The child check below uses the plan at
            // _currentPlanNumber, which normal selection keeps equal to that node's plan.
            var id = _planTreeViewItems[_curTreeItemNew].PlanId;
            if (_curTreeItemNew != 0)
            {
                // Confirmation is asked only when the plan has sub-plans; a leaf plan is deleted
                // without a prompt.
                if (_commonConfig.Plans[_currentPlanNumber].Children.Count > 0)
                {
                    messageBoxResult = McMessageBox.Show(this, Strings.Configurator.PlansEditor.QuestDeletePlans, Strings.Configurator.PlansEditor.DeletingPlans,
                    McMessageBoxButton.YesNo, MessageBoxType.Question);
                }
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // The delete goes ahead only when the node's parent is itself a registered
                    // plan node.
                    if (_planTreeViewItems.IndexOf((PlanTreeViewItem)_planTreeViewItems[_curTreeItemNew].Parent) >= 0)
                    {
                        // The plan is unlinked from its parent's Children before the branch is
                        // removed, so the parent no longer lists it.
                        var indexOld = PlansCommonProcessor.GetPlansIndexById(PlansCommonProcessor.GetPlanById(id, _commonConfig.Plans).Parent, _commonConfig.Plans);
                        _commonConfig.Plans[indexOld].Children.Remove(id);
                        _loading = true;
                        // _loading suppresses the selection handler while the nodes of the branch
                        // are being removed.
                        ClearBranch_New(_curPlanIdInTreeNew);
                        _loading = false;
                        // Afterwards the root node is selected and focused.
                        var plansTreeItem = (TreeViewItem)PlansTreeView.Items[0];
                        plansTreeItem.IsSelected = true;
                        plansTreeItem.Focus();

                        // Only the root is left: the editor is hidden, the canvas is reset to 700
                        // by 450 on white, and the selection fields point back at the root.
                        if (_commonConfig.Plans.Count < 2)
                        {
                            PlansImageEditor.Visibility = Visibility.Collapsed;
                            CamerasAndSensorsContainer.Visibility = Visibility.Collapsed;
                            PlansImageEditor.DrawingCanvas.Children.Clear();
                            PlansImageEditor.DrawingCanvas.Width = 700;
                            PlansImageEditor.DrawingCanvas.Height = 450;
                            PlansImageEditor.DrawingCanvas.Background = Brushes.White;
                            _curTreeItemNew = 0;
                            _curPlanIdInTreeNew = _commonConfig.Plans[0].Id;
                        }
                        else
                        {
                            // Otherwise the first real plan, at index 1, is loaded.
                            _currentPlanNumber = 1;
                            PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
                            LoadPlan(_currentPlanNumber);
                            // With fewer than two real plans left, link adding is switched off and
                            // its toggle cleared.
                            if (_commonConfig.Plans.Count < 3)
                            {
                                PlansImageEditor.AddCoordLinkButton.IsEnabled = false;
                                PlansImageEditor.IsLinksAddingChecked = false;
                            }
                        }
                    }
                }
            }
            PlansImageEditor.LoadMode = false;
        }

        /// <summary>
        /// Writes the open plan's picture, size and displayed name back through
        /// PlansConfigProcessor.SavePlan. Nothing happens when only the root exists or when the
        /// root node is selected. Callers use it before switching away from a plan.
        /// </summary>
        public void SavePlan_New()
        {
            if (_commonConfig.Plans.Count > 1 && _curTreeItemNew != 0)
            {
                // Unfinished editing states and a half-made coordinate link are closed before the
                // canvas is reset and captured.
                PlansImageEditor.Close();
                PlansImageEditor.CancelSecondCoordLink();
                // The name is read from the EditableTextBlock in the plan's tree header; if there
                // are several, the last one wins. An Id that is not found falls back to the root
                // node's header.
                var panel = (StackPanel)_planTreeViewItems[GetTreeViewItemById_New(_commonConfig.Plans[_currentPlanNumber].Id)].Header;
                var name = "";

                foreach (var value in panel.Children)
                {
                    if (value is not EditableTextBlock)
                    {
                        continue;
                    }
                    name = (value as EditableTextBlock)!.Text;
                }
                if (_currentPlanNumber != 0)
                {
                    // The canvas is returned to its initial state before its image and size are
                    // handed to SavePlan.
                    PlansImageEditor.CanvasInitialState();
                    PlansConfigProcessor.SavePlan(_commonConfig.Plans[_currentPlanNumber], PlansImageEditor.CurrentPlanImage, 
                                                  Convert.ToDouble(PlansImageEditor.PlanHeight), 
                                                  Convert.ToDouble(PlansImageEditor.PlanWidth), name);
                }
            }
        }

        /// <summary>
        /// A right click selects the plan under the pointer, so that the context menu commands act
        /// on it. After that, further right clicks are ignored until the menu closes.
        /// </summary>
        private void tvi_MouseRightButtonDown_New(object sender, MouseButtonEventArgs e)
        {
            if (_treeItemContextMenuSelectingNew)
            {
                _treeItemContextMenuSelectingNew = false;
                var item = (PlanTreeViewItem)sender;
                SelectTreeItemByPlansId_New(item.PlanId);
            }
        }

        /// <summary>
        /// Each node gets its own PlanContextMenu tagged with its PlanId. The items are built again
        /// every time the menu opens.
        /// </summary>
        private void TreeView_SetContextMenu_New(PlanTreeViewItem tvi)
        {
            tvi.ContextMenu = new PlanContextMenu { PlanId = tvi.PlanId };
            tvi.ContextMenu.Opened += TreeView_ContextMenu_Constructing_New;
            tvi.ContextMenu.Closed += TreeView_ContextMenu_Closed_New;
        }

        /// <summary>
        /// Makes plan num the current one and asks the image editor to load it. The sensor and
        /// relay nodes under every channel are rebuilt from the plan. Elements whose channel no
        /// longer exists are removed from the plan data. The matching tree node is selected unless
        /// the same plan is being reloaded. Ends by clearing the image editor's LoadMode.
        /// </summary>
        public void LoadPlan(int num, bool reloadingSamePlan = false, bool undoOrRedo = false)
        {
            _currentPlanNumber = num;
            var path = _commonConfig.Plans[num];
            // _isNewPlan is passed by reference, so the image editor may change it during the
            // load.
            PlansImageEditor.LoadPlan(path, _connectedServerInfo.credentials, ref _isNewPlan, reloadingSamePlan, undoOrRedo);
            foreach (var channelTreeViewItem in _channelTreeViewItems)
            {
                // Old sensor and relay nodes are cleared first, so that nodes from the previous
                // plan do not stay under the channels.
                channelTreeViewItem.Items.Clear();
            }
            // Orphaned sensors are collected and removed after the loop, since removing from
            // path.Sensors inside the foreach would throw.
            var camerasToRemove = new List<PlansCameraSensor>();
            foreach (var plansSensor in path.Sensors)
            {
                if (_commonConfig.ChannelsConfig.GetChannel(plansSensor.ChannelId) == null)
                {
                    camerasToRemove.Add(plansSensor);
                }
                else
                {
                    PlansImageEditor.DrawSensor(plansSensor);
                    AttachSensorOrRelayToChannelTreeItem(plansSensor);
                }
            }
            foreach (var plansCameraSensor in camerasToRemove)
            {
                path.Sensors.Remove(plansCameraSensor);
            }

            // Relays go through the same orphan check and removal as sensors.
            var relaysToRemove = new List<PlansCameraRelay>();
            foreach (var plansSensor in path.Relays)
            {
                if (_commonConfig.ChannelsConfig.GetChannel(plansSensor.ChannelId) == null)
                {
                    relaysToRemove.Add(plansSensor);
                }
                else
                {
                    PlansImageEditor.DrawRelay(plansSensor);
                    AttachSensorOrRelayToChannelTreeItem(plansSensor);
                }
            }
            foreach (var plansCameraSensor in relaysToRemove)
            {
                path.Relays.Remove(plansCameraSensor);
            }
            // A reload of the same plan keeps the current tree selection instead of selecting the
            // node again.
            if (!reloadingSamePlan)
            {
                SelectTreeItemByPlansId_New(path.Id);
            }

            // Clears LoadMode on every load, including one that a caller set before calling.
            PlansImageEditor.LoadMode = false;
        }

        /// <summary>
        /// Points the image editor at the plan's index, then expands, selects and focuses the
        /// matching node. It also updates _curPlanIdInTreeNew and _curTreeItemNew. An unknown Id
        /// leaves the tree and both fields unchanged.
        /// </summary>
        private void SelectTreeItemByPlansId_New(Guid planId)
        {
            PlansImageEditor.CurrentPlanNum = PlansCommonProcessor.GetPlansIndexById(planId, _commonConfig.Plans);

            foreach (PlanTreeViewItem item in _planTreeViewItems)
            {
                if (item.PlanId == planId)
                {
                    ExpandParent(item);
                    item.IsSelected = true;
                    item.Focus();
                    _curPlanIdInTreeNew = item.PlanId;
                    _curTreeItemNew = _planTreeViewItems.IndexOf(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the menu each time it opens. Add is always present; rename, save image and
        /// delete appear only for real plans (PlanId not Guid.Empty). Add goes through the routed
        /// command; the other items use click handlers that act on the node at _curTreeItemNew.
        /// </summary>
        private void TreeView_ContextMenu_Constructing_New(object sender, RoutedEventArgs e)
        {
            var cm = (PlanContextMenu)sender;
            cm.Items.Clear();

            var miAdd = new MenuItem
            {
                Header = Strings.Configurator.PlansEditor.AddPLan,
                InputGestureText = "Ctrl+N",
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/plans_plan_3.png")),
                    Width = 18,
                    Height = 18
                },
                Command = AddNewPlanCommand
            };
            cm.Items.Add(miAdd);

            if (cm.PlanId != Guid.Empty)
            {
                var miRename = new MenuItem { Header = Strings.Configurator.PlansEditor.RenamePlan, InputGestureText = "Ctrl+R" };
                miRename.Click += TreeView_ContextMenuItem_RenameClick_New;
                cm.Items.Add(miRename);

                var miSaveImg = new MenuItem { Header = Strings.Configurator.PlansEditor.SavePlansImage };
                miSaveImg.Click += TreeView_ContextMenuItem_SaveImageClick_New;
                // InputGestureText only shows the shortcut; the shortcut itself is the key binding
                // made in SubInitialize.
                miSaveImg.InputGestureText = "Ctrl+S";
                cm.Items.Add(miSaveImg);

                var miDelete = new MenuItem
                {
                    Header = Strings.Configurator.PlansEditor.DeletePlan,
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/delete.ico")),
                        Width = 16,
                        Height = 16
                    },
                    InputGestureText = "Del"
                };

                miDelete.Click += TreeView_ContextMenuItem_DeleteClick_New;
                cm.Items.Add(miDelete);
            }
        }

        /// <summary>
        /// Lets the next right click select a plan again.
        /// </summary>
        private void TreeView_ContextMenu_Closed_New(object sender, RoutedEventArgs e)
        {
            _treeItemContextMenuSelectingNew = true;
        }

        /// <summary>
        /// Puts the first editable name block in the selected node's header into edit mode. The
        /// root is skipped.
        /// </summary>
        private void TreeView_ContextMenuItem_RenameClick_New(object sender, RoutedEventArgs e)
        {
            var tvi = _planTreeViewItems[_curTreeItemNew];
            if (tvi.PlanId == Guid.Empty) return;
            var panel = (StackPanel)tvi.Header;
            var editableTextBlock = panel?.Children.OfType<EditableTextBlock>().FirstOrDefault(x => x.IsEditable);
            if (editableTextBlock != null) editableTextBlock.IsInEditMode = true;
        }
        /// <summary>
        /// Exports the selected plan's canvas as jpg, bmp or png. Camera controls and coordinate
        /// links are removed first, so the file shows only the rest of the canvas. The cameras and
        /// links are drawn again from the plan data afterwards. The root plan is skipped.
        /// </summary>
        private void TreeView_ContextMenuItem_SaveImageClick_New(object sender, RoutedEventArgs e)
        {
            if (_planTreeViewItems[_curTreeItemNew].PlanId == Guid.Empty) return;
            var drawingCanvas = PlansImageEditor.DrawingCanvas;
            var toRemove = new List<UIElement>();

            // Matches are collected first and removed after the loop, since changing Children
            // during the foreach is not allowed.
            foreach (var child in drawingCanvas.Children)
            {
                if (child is TabPlans.CoordLinkControl coordLinkControl)
                {
                    toRemove.Add(coordLinkControl);
                }

                if (child is TabPlans.CameraContentControl cameraContentControl)
                {
                    toRemove.Add(cameraContentControl);
                }
            }

            foreach (var uiElement in toRemove)
            {
                drawingCanvas.Children.Remove(uiElement);
            }

            // Convert.ToInt32 rounds the actual size to the nearest integer, with halves going to
            // the even number. For example, 700.5 gives 700 and 701.5 gives 702.
            var width = Convert.ToInt32(drawingCanvas.ActualWidth);
            var height = Convert.ToInt32(drawingCanvas.ActualHeight);

            // The bitmap is rendered at 96 dpi, so one pixel equals one device-independent unit of
            // the canvas.
            var rtb = new RenderTargetBitmap(width,
                                                height,
                                                96,  //dpi
                                                96,  //dpi
                                                PixelFormats.Pbgra32);

            // Measure and Arrange at the bitmap size place the canvas at the origin of the render
            // target, so the render fills the bitmap.
            drawingCanvas.Measure(new Size(width, height));
            drawingCanvas.Arrange(new Rect(new Size(width, height)));
            rtb.Render(drawingCanvas);

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                FileName = "plan",
                DefaultExt = ".jpg",
                Filter = "jpg|*.jpg|bmp|*.bmp|png|*.png"
            };
            if (dlg.ShowDialog() == true)
            {
                string filename = dlg.FileName;
                // Only the exact lowercase extensions offered by the filter match one of these
                // branches.
                if (Path.GetExtension(filename) == ".jpg")
                {
                    // Quality level 100 is the highest JPEG quality.
                    var enc = new JpegBitmapEncoder { QualityLevel = 100 };
                    enc.Frames.Add(BitmapFrame.Create(rtb));
                    var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    enc.Save(fs);
                    fs.Close();
                }

                if (Path.GetExtension(filename) == ".bmp")
                {
                    var enc = new BmpBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(rtb));
                    var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    enc.Save(fs);
                    fs.Close();
                }
                if (Path.GetExtension(filename) == ".png")
                {
                    var enc = new PngBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(rtb));
                    var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    enc.Save(fs);
                    fs.Close();
                }
            }
            // LoadMode is set while the removed controls are drawn again and cleared afterwards.
            PlansImageEditor.LoadMode = true;
            var path = _commonConfig.Plans[_currentPlanNumber];
            // Cameras are drawn again from the plan data with their stored ids, and links with
            // their stored positions.
            foreach (var plansCamera in path.cameras)
            {
                PlansImageEditor.DrawCamera(plansCamera.abscissa, plansCamera.ordinata, plansCamera.channel_id, plansCamera.id, false, false);
            }
            foreach (var link in path.coord_links)
            {
                PlansImageEditor.DrawCoordLink(link.abscissa, link.ordinata, link.id);
            }
            PlansImageEditor.LoadMode = false;
        }

        private void TreeView_ContextMenuItem_DeleteClick_New(object sender, RoutedEventArgs e)
        {
            DeleteElement_New(sender, e);
        }

        /// <summary>
        /// Empties a plan's content while leaving the plan itself in the list. For each coordinate
        /// link, the reverse link (id2) is deleted from the target plan; a target that no longer
        /// exists (index -1) is skipped. The plan's stored image is set to an empty byte array.
        /// </summary>
        public void ClearPlan_New(Guid id)
        {
            var idx = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
            Gardalor.Config.Plan path = _commonConfig.Plans[idx];
            path.cameras.Clear();
            path.Relays.Clear();
            path.Sensors.Clear();

            for (int j = 0; j < path.CoordLinksCount; j++)
            {
                var index = PlansCommonProcessor.GetPlansIndexById(path.coord_links[j].target_plan, _commonConfig.Plans);

                if (index != -1)
                {
                    _commonConfig.Plans[index].DeleteCoordLink(path.coord_links[j].id2);
                }
            }

            path.coord_links.Clear();
            PlansConfigProcessor.ImageArrays[path.ImageId] = new byte[0];
        }

        /// <summary>
        /// Removes a plan and its descendants, children first. For each plan, the tree node is
        /// taken out of its parent node and the registry, the content is cleared, and the plan is
        /// removed from the configuration. The recursion removes entries from the plan list but
        /// does not change this plan's Children list.
        /// </summary>
        private void ClearBranch_New(Guid id)
        {
            var cur = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
            for (var i = 0; i < _commonConfig.Plans[cur].Children.Count; i++)
            {
                ClearBranch_New(_commonConfig.Plans[cur].Children[i]);
            }

            for (int i = 0; i < _planTreeViewItems.Count; i++)
            {
                if (_planTreeViewItems[i].PlanId == id)
                {
                    if (_planTreeViewItems[i].Parent is TreeViewItem parentItem)
                    {
                        parentItem.Items.Remove(_planTreeViewItems[i]);
                    }
                    _planTreeViewItems.RemoveAt(i);
                }
            }
         
            // The content is cleared while the plan is still in the list, because ClearPlan_New
            // looks the plan up by Id.
            ClearPlan_New(id);
            _commonConfig.Plans.RemoveAt(PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans));
        }

        /// <summary>
        /// Rebuilds the plan tree from the configuration. The root node is made from Plans[0], then
        /// the children are built recursively. _loading suppresses the selection handler during the
        /// rebuild. The root node gets a context menu but no Delete binding.
        /// </summary>
        private void PlansTree_Build_New()
        {
            _loading = true;
            _planTreeViewItems.Clear();
            PlansTreeView.Items.Clear();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var image = new Image
            {
                Margin = new Thickness(5, 0, 5, 0),
                Width = 20,
                Height = 20,
                Stretch = Stretch.Fill,
                Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/open_plan_3.png"))
            };
            var textBlock = new EditableTextBlock {Margin = new Thickness(0, 0, 10, 0), Text = _commonConfig.Plans[0].Name};

            panel.Children.Add(image);
            panel.Children.Add(textBlock);
            var tvi = new PlanTreeViewItem {Header = panel, PlanId = _commonConfig.Plans[0].Id};
            TreeView_SetContextMenu_New(tvi);
            tvi.MouseRightButtonDown += tvi_MouseRightButtonDown_New;
            PlansTreeView.Items.Add(tvi);
            _planTreeViewItems.Add(tvi);
            InitPlansChildren_New(tvi);
            _loading = false;
        }

        /// <summary>
        /// Builds the child nodes of tvi depth-first, in Children order, so the registry ends up in
        /// pre-order. Each child gets the name length limit, a context menu, the right-click
        /// handler and a Delete binding.
        /// </summary>
        private void InitPlansChildren_New(PlanTreeViewItem tvi)
        {
            int curIndex = PlansCommonProcessor.GetPlansIndexById(tvi.PlanId, _commonConfig.Plans);

            for (int i = 0; i < _commonConfig.Plans[curIndex].Children.Count; i++)
            {
                Guid planId = _commonConfig.Plans[curIndex].Children[i];
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                var image = new Image
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    Width = 18,
                    Height = 18,
                    Stretch = Stretch.Fill,
                    Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/plans_plan_3.png"))
                };
                var textBlock = new EditableTextBlock
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    Text = _commonConfig.Plans[PlansCommonProcessor.GetPlansIndexById(planId, _commonConfig.Plans)].Name,
                };
                textBlock.PreviewTextInput += TextBox_PreviewTextInput;
                panel.Children.Add(image);
                panel.Children.Add(textBlock);
                var tviChild = new PlanTreeViewItem { Header = panel, PlanId = planId };
                TreeView_SetContextMenu_New(tviChild);
                tviChild.MouseRightButtonDown += tvi_MouseRightButtonDown_New;
                tviChild.CommandBindings.Add(new CommandBinding(DeletePlanCommand, ExecuteDeletePlanCommand,
                    CanExecuteDeleteCommand));
                tviChild.InputBindings.Add(new KeyBinding(DeletePlanCommand,
                    Key.Delete, ModifierKeys.None));

                _planTreeViewItems.Add(tviChild);
                tvi.Items.Add(tviChild);
                InitPlansChildren_New(tviChild);
            }
        }

        /// <summary>
        /// Ignored when nothing is selected, during _loading, or while the editor is in LoadMode.
        /// The outgoing plan is saved only if the canvas has been laid out with a nonzero size. A
        /// real plan is then loaded and shown. Selecting the root only updates the index fields and
        /// hides the editing area.
        /// </summary>
        private void plansTree_SelectedItemChanged_New(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (PlansTreeView.SelectedValue != null && !_loading && !PlansImageEditor.LoadMode)
            {

                if (PlansImageEditor.DrawingCanvas.ActualHeight > 0 && PlansImageEditor.DrawingCanvas.ActualWidth > 0)
                {
                    if (_currentPlanNumber != -1 && _commonConfig.Plans.Count > 0)
                    {
                        SavePlan_New();
                    }
                }

                var item = (PlanTreeViewItem)PlansTreeView.SelectedItem;
                Guid id = item.PlanId;
                if (!id.Equals(Guid.Empty))
                {
                    _currentPlanNumber = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
                    PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
                    LoadPlan(_currentPlanNumber);
                    _curPlanIdInTreeNew = id;
                    _curTreeItemNew = _planTreeViewItems.IndexOf(item);
                    PlansImageEditor.Visibility = Visibility.Visible;
                    CamerasAndSensorsContainer.Visibility = Visibility.Visible;
                }
                else
                {
                    // Looking up Guid.Empty finds the root plan, whose Id was forced to Guid.Empty
                    // in Initialize.
                    _currentPlanNumber = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
                    PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
                    _curPlanIdInTreeNew = id;
                    _curTreeItemNew = _planTreeViewItems.IndexOf(item);
                    PlansImageEditor.Visibility = Visibility.Collapsed;
                    CamerasAndSensorsContainer.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns the registry position of the node with this Id, or 0, the root node, when no
        /// node matches.
        /// </summary>
        private int GetTreeViewItemById_New(Guid id)
        {
            for (int i = 0; i < _planTreeViewItems.Count; i++)
            {
                if (_planTreeViewItems[i].PlanId == id)
                {
                    return i;
                }
            }
            return 0;
        }

        //**********Управление вводом текста в поля форм**********//

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox)
            {
                e.Handled = !AreAllValidNumericChars(((TextBox)sender).Text + e.Text);
            }
            if (sender is EditableTextBlock)
            {
                e.Handled = !AreAllValidNumericChars(((EditableTextBlock)sender).Text + e.Text);
            }
            OnPreviewTextInput(e);
        }

        /// <summary>
        /// Checks only the length against MaxPlansNameLength; any characters are accepted.
        /// </summary>
        private bool AreAllValidNumericChars(string str)
        {
            if (str.Length > MaxPlansNameLength) return false;
            return true;
        }
        /**********Вспомогательная процедура для перемещения плана был нажат левый бутон мыши, процедура запоминает координаты нажатия указателя мыши**********/
        private void plansTree2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }
        /**********Вспомогательная процедура для перемещения плана - указатель переместился  запись для перетаскивания  при условии что нажата левая клавиша мыши**********/
        private void plansTree2_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(null);
            var diff = _startPoint - mousePos;
            var isMouseMoved = Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                               Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance;
            if (e.LeftButton == MouseButtonState.Pressed && isMouseMoved)
            {
                PlanTreeViewItem item = FindAnchestor<PlanTreeViewItem>((DependencyObject)e.OriginalSource);
                if (item is not null && !_dragPlan)
                {
                    _dragPlan = true;
                    try
                    {
                        DragDrop.DoDragDrop(item, item.PlanId.ToString(), (DragDropEffects.Move));
                    }
                    catch (COMException exception)
                    {
                        McMessageBox.Show(this, exception.Message, "Ошибка во время перетаскивания планов в дереве", McMessageBoxButton.OK, MessageBoxType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from current, returning the first element of type T, including
        /// current itself, or null once the top is reached.
        /// </summary>
        private T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current is not null);
            return null;
        }

        /**********Вспомогательная процедура для перемещения плана -  процедура выполняется когда пользователь отпустил клавишу мыши**********/
        private void DropList_Drop(object sender, DragEventArgs e)
        {
            if (!_dragPlan) return;
            _dragPlan = false;
            PlanTreeViewItem item = FindAnchestor<PlanTreeViewItem>((DependencyObject)e.OriginalSource);
            if (item is null) return;
            // Only string data with a Move effect is accepted, which matches what
            // plansTree2_MouseMove starts.
            if (e.Data.GetDataPresent(DataFormats.StringFormat) && e.Effects == DragDropEffects.Move)
            {
                Guid id = Guid.Parse((string)e.Data.GetData(DataFormats.StringFormat));
                //план который мы сдвигаем
                int oldPlanIndex = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
                //план, в  который мы сдвигаем
                int newPlanIndex = PlansCommonProcessor.GetPlansIndexById(item.PlanId, _commonConfig.Plans);
                // The old parent is found through the moved plan's stored Parent Id.
                int oldParentPlanIndex = PlansCommonProcessor.GetPlansIndexById(_commonConfig.Plans[oldPlanIndex].Parent, _commonConfig.Plans);
                PlanTreeViewItem oldTreeParent = _planTreeViewItems[GetTreeViewItemById_New(_commonConfig.Plans[oldPlanIndex].Parent)];
                PlanTreeViewItem newTreeParent = _planTreeViewItems[GetTreeViewItemById_New(item.PlanId)];
                TreeViewItem moveTreeItem = _planTreeViewItems[GetTreeViewItemById_New(id)];
                // The call is true when the target is the moved node or one of its descendants.
                // For example, dropping plan A onto its child B walks up from B, reaches A, and
                // nothing moves.
                if (!IsParentOfTargetItem(newTreeParent, moveTreeItem))
                {
                    _commonConfig.Plans[oldParentPlanIndex].Children.Remove(id);
                    _commonConfig.Plans[newPlanIndex].Children.Add(id);
                    oldTreeParent.Items.Remove(moveTreeItem);
                    newTreeParent.Items.Add(moveTreeItem);
                    // Parent is updated last, after both Children lists and both tree nodes have
                    // been changed.
                    _commonConfig.Plans[oldPlanIndex].Parent = newTreeParent.PlanId;
                }
            }
        }

        /**********Вспомогательная процедура для перемещения плана -*********/
        private bool IsParentOfTargetItem(TreeViewItem child, TreeViewItem parent)
        {
            if (child == parent) return true;
            while (child.Parent is TreeViewItem p)
            {
                if (p == parent) return true;
                child = p;
            }
            return false;
        }

        /// <summary>
        /// Generates a plan for each named security object, mirroring the object hierarchy, with
        /// each plan's Id equal to its object's Id. Every plan is then loaded and saved in turn.
        /// Nothing happens when there are no security objects.
        /// </summary>
        private void SecObjHierarchy_Click(object sender, RoutedEventArgs e)
        {
            if (_commonConfig.ChannelsConfig.SecObjectsCount == 0) { return; }
            if (_commonConfig.Plans.Count > 0)
            {
                SavePlan_New();
            }
            BuildHierarchyOnSecObj(_chConf.RootSecObject);
            PlansImageEditor.Visibility = Visibility.Visible;
            CamerasAndSensorsContainer.Visibility = Visibility.Visible;
            PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;
            // Each plan is loaded with _isNewPlan set and then saved, so the editor ends with the
            // last plan in the list loaded.
            for (int i = 0; i < _commonConfig.Plans.Count; i++)
            {
                _isNewPlan = true;
                LoadPlan(i);
                SavePlan_New();
            }
        }

        //**********Рекурсивная процедура построения иерархии*********//
        private void BuildHierarchyOnSecObj(SecObject secObject)
        {
            foreach (var secChild in secObject.childObjects)
            {
                if (secChild.Name is not null)
                {
                    var iPrev = 0;
                    var jPrev = 0;
                    if (secObject.Id != _chConf.RootSecObject.Id)
                    {
                        jPrev = GetTreeViewItemById_New(secObject.Id);
                        iPrev = PlansCommonProcessor.GetPlansIndexById(secObject.Id, _commonConfig.Plans);
                    }
                    if (!_commonConfig.Plans[iPrev].Children.Contains(secChild.Id))
                    {
                        PlansConfigProcessor.AddPlan(secChild.Name, _commonConfig);
                        var newPlan = _commonConfig.Plans.Last();
                        // The object's Id becomes the plan Id. This is what lets the next
                        // recursion level find the parent plan and node by object Id.
                        newPlan.Id = secChild.Id;

                        var panel = new StackPanel { Orientation = Orientation.Horizontal };
                        var image = new Image
                        {
                            Margin = new Thickness(5, 0, 5, 0),
                            Width = 18,
                            Height = 18,
                            Stretch = Stretch.Fill,
                            Source = new BitmapImage(new Uri("pack://application:,,,/Plans/Images/plans_plan_3.png"))
                        };
                        var textBlock = new EditableTextBlock
                        {
                            Margin = new Thickness(0, 0, 10, 0),
                            Text = newPlan.Name,
                        };

                        panel.Children.Add(image);
                        panel.Children.Add(textBlock);

                        var tvi = new PlanTreeViewItem()
                        {
                            Header = panel,
                            PlanId = newPlan.Id
                        };
                        tvi.MouseRightButtonDown += tvi_MouseRightButtonDown_New;
                        TreeView_SetContextMenu_New(tvi);
                        _planTreeViewItems.Add(tvi);
                        newPlan.Parent = _commonConfig.Plans[iPrev].Id;
                        _planTreeViewItems[jPrev].Items.Add(tvi);
                        _commonConfig.Plans[iPrev].Children.Add(newPlan.Id);
                    }
                    // The recursion runs even when the plan already existed, so deeper objects
                    // added since the last run are still picked up.
                    BuildHierarchyOnSecObj(secChild);
                }
            }
        }


        /// <summary>
        /// The dialog fills in name, channel and input number, with input 1 as the default. If the
        /// same channel and input are already used on the current plan, the user must confirm. The
        /// sensor is then created, drawn and added to the channel tree.
        /// </summary>
        private void AddSensor_Click(object sender, RoutedEventArgs e)
        {
            string? name = null;
            Guid channelId = Guid.Empty;
            int inputNumber = 1;
            if (SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, TabPlans.ElementTypeToAdjust.Sensor, ref name, ref channelId, ref inputNumber))
            {
                // Because of short-circuit evaluation, the warning appears only when a duplicate
                // exists.
                if (!_commonConfig.Plans[_currentPlanNumber].Sensors.Any(x => x.ChannelId == channelId && x.InputNumber == inputNumber) ||
                    McMessageBox.Show(this, Strings.Configurator.PlansEditor.SensorAlreadyAddedText, Strings.Configurator.PlansEditor.SensorAlreadyAddedCaption, McMessageBoxButton.YesNo, MessageBoxType.Warning) == MessageBoxResult.Yes)
                {
                    var newSensor = PlansImageEditor.CreateSensor(name, channelId, inputNumber);
                    PlansImageEditor.DrawSensor(newSensor);
                    AttachSensorOrRelayToChannelTreeItem(newSensor);
                }
            }
        }

        /// <summary>
        /// Same flow as sensors, but it matches on output number and reuses the sensor warning
        /// texts.
        /// </summary>
        private void AddRelay_Click(object sender, RoutedEventArgs e)
        {
            string? name = null;
            Guid channelId = Guid.Empty;
            int outputNumber = 1;
            if (SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, TabPlans.ElementTypeToAdjust.Relay, ref name, ref channelId, ref outputNumber))
            {
                if (!_commonConfig.Plans[_currentPlanNumber].Relays.Any(x => x.ChannelId == channelId && x.OutputNumber == outputNumber) ||
                    McMessageBox.Show(this, Strings.Configurator.PlansEditor.SensorAlreadyAddedText, Strings.Configurator.PlansEditor.SensorAlreadyAddedCaption, McMessageBoxButton.YesNo, MessageBoxType.Warning) == MessageBoxResult.Yes)
                {
                    var newRelay = PlansImageEditor.CreateRelay(name, channelId, outputNumber);
                    PlansImageEditor.DrawRelay(newRelay);
                    AttachSensorOrRelayToChannelTreeItem(newRelay);
                }
            }
        }

        /// <summary>
        /// When the image editor deletes an element, its node is removed from the channel tree.
        /// Only a ContentControl whose Tag is a PlansUserControl is handled. First throws if no
        /// child node holds the element, so the element must have been attached to its channel node
        /// earlier.
        /// </summary>
        private void PlansImageEditor1_OnElementDeleted(object sender, EventArgs arg)
        {
            if (((EventArg<UIElement>)arg).Value is not ContentControl contentControl) { return; }
            if (contentControl.Tag is not PlansUserControl puc) { return; }
            var channelItem = FindTreeViewItemByChannelId(puc.ChannelId);
            if (channelItem is not null)
            {
                channelItem.Items.Remove(channelItem.Items.Cast<TreeViewItem>().First(x => x.DataContext == puc));
            }
        }
    }
}
