/*
 * Edits the hierarchy of security objects and channels in a ChannelsConfig. The tree mirrors the
 * hierarchy in TreeViewItems whose Tag is the model object, and either a channel editor or an
 * object editor is shown for the selection. Initialize must run first: it stores the configs and
 * builds the tree breadth-first. Commands then add, delete, move, copy, cut, paste, save and load
 * nodes, changing the model before the tree; drag and drop reuses the buffer steps. While the
 * channel editor holds unsaved stream changes, nearly every input handler swallows its event and
 * shows a warning instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.IO;
using Microsoft.Win32;

using System.Runtime.Serialization.Formatters.Binary;

using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.GUI;
using Gardalor.Action_;
using Gardalor.Scenario;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.IO.Pipes;
using System.Diagnostics;
using Gardalor.GUI.BalloonTips;
using Localization;
using Configurator.CamDiscovery;
using GUISDK.Helpers;
using System.CodeDom.Compiler;
using System.Windows.Markup;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for ChannelsConfigEditor.xaml
    /// </summary>
    public partial class ChannelsConfigEditor : UserControl, IMcLoggable, IDisposable
    {
        /// <summary>
        /// Set by Initialize. It supplies the users, channel bindings, plans and the ChannelsConfig
        /// edited here.
        /// </summary>
        private CommonConfig _cmnConf;
        /// <summary>
        /// The ChannelsConfig being edited, and every tree change is mirrored into it. It is null
        /// when Initialize received no CommonConfig.
        /// </summary>
        private ChannelsConfig _chConf;
        /// <summary>
        /// User name taken from the server credentials. The client-only version uses it to filter
        /// the tree by channel permissions.
        /// </summary>
        private string _currentUser = null;
        /// <summary>
        /// Which of the two editors currently sits in editorPlace. Null means the placeholder is
        /// empty, so the selection handler picks an editor and inserts it again.
        /// </summary>
        private UserControl _curChannelTreeEditor;

        private readonly ChannelSettingsEditor _channelEditor;
        private readonly SecObjectSettingsEditor _soEditor;

        /// <summary>
        /// Channel last shown in the channel editor. addChannelBinding_Executed deep-clones it as
        /// the template for the next new channel.
        /// </summary>
        private SecChannel _lastSecChannel;
        /// <summary>
        /// Ticks 35 seconds after ShowChangedStreamSettingsWarningLock, and the tick runs the
        /// unlock, which also stops the timer.
        /// </summary>
        private readonly DispatcherTimer _unlockTime;
        private IConfiguratorBehaviour _behaviour;

        /// <summary>
        /// Kept so the object editor can be reinitialized on each selection.
        /// </summary>
        private ConfiguratorServerInfo _configuratorServerInfo;

        /// <summary>
        /// Item under the pointer at the last preview mouse-down of any button. The expand,
        /// collapse and open-in-browser commands act on this item, not on the selection.
        /// </summary>
        private ItemsControl _curClickedItem;
        /// <summary>
        /// True from the start of DoDragDrop until ReleaseDragAndDrop. It keeps chTree_MouseMove
        /// from starting a second drag.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Point of the last left press, in chTree coordinates. A drag starts only after the
        /// pointer moves more than 15 pixels from it on either axis.
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Row pressed at the start of a possible drag. It is cleared on button up, by every
        /// warning guard and after a drag ends.
        /// </summary>
        private TreeViewItem _dragItem;
        private DragAdorner _adorner;
        private AdornerLayer _layer;
        /// <summary>
        /// Object row under the pointer during a drag. It is highlighted and becomes the drop
        /// target.
        /// </summary>
        private ItemsControl _dragTarget;
        /// <summary>
        /// Copy if Ctrl was held at the last DragOver, otherwise Move. It decides whether a drop
        /// deletes the source row.
        /// </summary>
        private DragDropEffects _dragEffects;
        /// <summary>
        /// Cache filled lazily by the ScrollViewer property.
        /// </summary>
        private ScrollViewer _mScrollViewer;
        /// <summary>
        /// In-memory clipboard. CopyToBuffer fills it with an extracted ChannelsConfig, and
        /// PasteFromBuffer consumes it and sets it to null, so each copy or cut can be pasted once.
        /// </summary>
        private ChannelsConfig _bufferChConfig;

        /// <summary>
        /// Both editors are created once and reused for every selection; after edits they call
        /// RefreshIcons through RefreshDelegate. In non-full builds the client version hides
        /// wpTreeButton, and any other non-full version hides the add and delete buttons.
        /// </summary>
        public ChannelsConfigEditor(FrameDecodingService frameDecodingService)
        {
            InitializeComponent();

            _channelEditor = new ChannelSettingsEditor(frameDecodingService);
            _channelEditor.RefreshDelegate = RefreshIcons;
            _soEditor = new SecObjectSettingsEditor();
            _soEditor.RefreshDelegate = RefreshIcons;
            chTree.AllowDrop = true;

            if (!ConfiguratorMain.IsFullVersion)
            {
                if (ConfiguratorMain.IsClientVersion)
                {
                    wpTreeButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    bAddChannel.Visibility = Visibility.Collapsed;
                    bAddSecObject.Visibility = Visibility.Collapsed;
                    bDelElement.Visibility = Visibility.Collapsed;
                }
            }
            
            /// Localization {
            sbChannelSearch.DefaultText = Localization.Strings.GUI.ChannelCheckTree.SearchBoxDefaultText;

            // ApplicationCommands are static. These assignments therefore change the Delete, Cut,
            // Copy and Paste labels across the whole application, not only in this control.
            ApplicationCommands.Delete.Text = Localization.Strings.Configurator.ChannelsConfigEditor.DeleteMenuItem;
            ApplicationCommands.Cut.Text = Localization.Strings.Configurator.ChannelsConfigEditor.CutMenuItem;
            ApplicationCommands.Copy.Text = Localization.Strings.Configurator.ChannelsConfigEditor.CopyMenuItem;
            ApplicationCommands.Paste.Text = Localization.Strings.Configurator.ChannelsConfigEditor.PasteMenuItem;
            /// } Localization

            _unlockTime = new DispatcherTimer(new TimeSpan(0, 0, 0, 35),
                SDKCommon.DefaultPluginDispatcherPriority,
                (a, b) =>
                {
                    ShowChangedStreamSettingsWarningUnlock();
                }, Dispatcher.CurrentDispatcher);
            // This DispatcherTimer constructor overload starts the timer, so it is stopped at
            // once. It then runs only from a Lock until the next Unlock or its own tick.
            _unlockTime.Stop();
        }

        /// <summary>
        /// True when the channel editor reports unsaved stream setting changes and the behaviour
        /// does not suppress warnings. It reads _behaviour, which Initialize sets, so callers rely
        /// on Initialize having run. Nearly every handler below checks this first and returns early
        /// when it is true.
        /// </summary>
        public bool ShowChangedStreamSettingsWarningIsShould()
        {
            return !_behaviour.SuppressWarningsInChannelSettingsEditor
                && _channelEditor != null && _channelEditor.ShowChangedStreamSettingsWarningIsShould();
        }

        /// <summary>
        /// Показать предупреждение конец
        /// </summary>
        public void ShowChangedStreamWarningReset()
        {
            // Warnings are suppressed by the behaviour, so this reset is skipped in that case.
            // delElement_Executed calls the reset before its confirmation dialog, so a pending
            // warning does not block a delete.
            if (!_behaviour.SuppressWarningsInChannelSettingsEditor
                && _channelEditor != null)
            {
                _channelEditor.ShowChangedStreamWarningReset();
            }
        }

        /// <summary>
        /// Показать предупреждение
        /// </summary>
        public void ShowChangedStreamSettingsWarning()
        {
            // Shows the warning synchronously. The input handlers in this class use the
            // BeginInvoke variant instead.
            if (_channelEditor != null)
            {
                _channelEditor.ShowChangedStreamSettingsWarning();
            }
        }

        /// <summary>
        /// Показать предупреждение асинхронно
        /// </summary>
        public void ShowChangedStreamSettingsWarningBeginInvoke()
        {
            if (_channelEditor != null)
            {
                _channelEditor.ShowChangedStreamSettingsWarningBeginInvoke();
            }
        }

        /// <summary>
        /// Заблокировать деревья
        /// </summary>
        public void ShowChangedStreamSettingsWarningLock()
        {
            // Switches the tree column to Auto width and disables the tree panel and the splitter,
            // so the user cannot move to another node. The timer re-enables them after 35 seconds
            // unless Unlock runs first. Unlock does not restore the column width.
            if (chGrid != null)
            {
                if (!chGrid.ColumnDefinitions[0].Width.IsAuto)
                {
                    chGrid.ColumnDefinitions[0].Width = GridLength.Auto;
                }
            }
            if (dpChTree != null)
            {
                dpChTree.IsEnabled = false;
            }
            if (gridSplitter1 != null)
            {
                gridSplitter1.IsEnabled = false;
            }
            _unlockTime.Start();
        }

        /// <summary>
        /// Разблокировать деревья
        /// </summary>
        public void ShowChangedStreamSettingsWarningUnlock()
        {
            // Only controls that are actually disabled are touched. Stopping the timer afterwards
            // keeps a pending tick from running the unlock again.
            if (dpChTree != null && !dpChTree.IsEnabled)
            {
                dpChTree.IsEnabled = true;
            }
            if (gridSplitter1 != null && !gridSplitter1.IsEnabled)
            {
                gridSplitter1.IsEnabled = true;
            }
            _unlockTime.Stop();
        }

        /// <summary>
        /// Logging goes through the application-wide configurator logger.
        /// </summary>
        public IMcLogger LoggerInstance
        {
            get { return ConfiguratorMain.Logger; }
        }

        #region IMcLoggerInfo Members

        /// <summary>
        /// Log text passes through unchanged.
        /// </summary>
        public string GetFormattedLogStr(string info)
        {
            return info;
        }

        #endregion

        /// <summary>
        /// Finds the group of curUser by exact name among the configured users; if no user matches,
        /// a newly constructed UserGroup is used. The method returns true when that group is absent
        /// from at least one of the channel's two forbidden lists, real-time or archive. A channel
        /// forbidden only for archive is therefore still shown. The channel must have an entry in
        /// ChannelsBindings.
        /// </summary>
        private bool IsAllowedThisChannel(SecChannel secChannel, string curUser)
        {
            Dictionary<Guid, ChannelBindings> channelsBindings = _cmnConf.ChannelsBindings;
            UserGroup userGroup = new UserGroup();
            foreach (User user in _cmnConf.Users)
            {
                if (user.Name == curUser)
                {
                    userGroup = user.Group;
                    break;
                }
            }
            if (!channelsBindings[secChannel.Id].ForbiddenGroupsRT.Contains(userGroup) ||
                !channelsBindings[secChannel.Id].ForbiddenGroupsArchive.Contains(userGroup))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the object's subtree breadth-first and returns true at the first channel the
        /// current user may see. An object is shown if any descendant channel is allowed, and an
        /// object with no channels anywhere below it is hidden.
        /// </summary>
        private bool IsAllowedThisObject(SecObject secObject)
        {
            Queue<SecObject> tmpSecObjectQueue = new Queue<SecObject>();
            tmpSecObjectQueue.Enqueue(secObject);
            while (tmpSecObjectQueue.Count > 0)
            {
                SecObject curSecObject = tmpSecObjectQueue.Dequeue();
                foreach (SecObject childSecObject in curSecObject.childObjects)
                    tmpSecObjectQueue.Enqueue(childSecObject);
                foreach (SecChannel childSecChannel in curSecObject.channels)
                {
                    if (IsAllowedThisChannel(childSecChannel, _currentUser))
                        return true;
                }                  
            }
            return false;
        }

        /// <summary>
        /// Stores the server info, user name and config, and reads the behaviour that the warning
        /// checks depend on. With a null CommonConfig the tree is not built and _chConf is set to
        /// null. The loading indicator is shown and hidden around a build that runs on the same
        /// thread.
        /// </summary>
        public void Initialize(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig)
        {
            _configuratorServerInfo = configuratorServerInfo;
            _currentUser = configuratorServerInfo.credentials.UserName;
            _cmnConf = commonConfig;
            _behaviour = ConfiguratorMain.ConfiguratorBehaviour;
            if (commonConfig != null)
            {
                LoadingIndicator.Visibility = Visibility.Visible;
                InitChannelsTree(configuratorServerInfo, commonConfig);
                LoadingIndicator.Visibility = Visibility.Hidden;
            }
            else
            {
                _chConf = null;
            }
        }

        /// <summary>
        /// Initializes the channel editor and, in the viewer edition, disables the PTZ, face
        /// detector and interactive search checkboxes. It then builds the tree breadth-first with
        /// two queues dequeued in step, so each SecObject is paired with the tree item created for
        /// it and its children land under the right node. At each level objects are added before
        /// channels. In the client-only version disallowed objects and channels are skipped, and
        /// the subtree of a skipped object is never visited.
        /// </summary>
        private void InitChannelsTree(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig)
        {
            _channelEditor.Initialize(commonConfig, configuratorServerInfo);
            if (commonConfig.SystemEdition == SystemEditions.GardalorViewer) // просмотровая версия
            {
                _channelEditor.ChbIsPtz.IsEnabled = false;
                _channelEditor.ChbIsFaceDetectorEnabled.IsEnabled = false;
                _channelEditor.CbInteractiveSearchEnabled.IsEnabled = false;
            }

            _chConf = _cmnConf.ChannelsConfig;
            // The tree control itself stands for the root object. GetCurParent, loading and
            // pasting at top level therefore resolve to RootSecObject through chTree.Tag.
            chTree.Tag = _chConf.RootSecObject;

            Queue<SecObject> tmpSecObjectQueue = new Queue<SecObject>();
            Queue<ItemsControl> tmpItemQueue = new Queue<ItemsControl>();
            tmpSecObjectQueue.Enqueue(_chConf.RootSecObject);
            tmpItemQueue.Enqueue(chTree);

            while (tmpSecObjectQueue.Count > 0)
            {
                SecObject curSecObject = tmpSecObjectQueue.Dequeue();
                ItemsControl curTreeItem = tmpItemQueue.Dequeue();

                foreach (SecObject childSecObject in curSecObject.childObjects)
                {
                    if (!ConfiguratorMain.IsFullVersion && ConfiguratorMain.IsClientVersion)
                    {
                        if (IsAllowedThisObject(childSecObject))
                        {
                            tmpSecObjectQueue.Enqueue(childSecObject);
                            TreeViewItem childTVI = AddSecObject(curTreeItem, childSecObject);
                            tmpItemQueue.Enqueue(childTVI);
                        }
                    }
                    else
                    {
                        tmpSecObjectQueue.Enqueue(childSecObject);
                        TreeViewItem childTVI = AddSecObject(curTreeItem, childSecObject);
                        tmpItemQueue.Enqueue(childTVI);
                    }
                }

                foreach (SecChannel childSecChannel in curSecObject.channels)
                {
                    if (!ConfiguratorMain.IsFullVersion && ConfiguratorMain.IsClientVersion)
                    {
                        if (IsAllowedThisChannel(childSecChannel, _currentUser))
                            AddChannel(curTreeItem, childSecChannel);
                    }
                    else
                        AddChannel(curTreeItem, childSecChannel);
                }
            }

            // Если в конфигурации нет объектов, то показывается подсказка "Найдите камеры"
            if (_chConf.RootSecObject.ChannelsCount == 0 && _chConf.RootSecObject.childObjects.Count == 0)
            {
                // The balloon that points at the camera discovery button appears only when the
                // root has neither channels nor sub-objects.
                BalloonTip.TryShow(bCamDiscoveryElement,
                    Localization.Strings.Configurator.ChannelsConfigEditor.ClickHereFindCamerasBallon,
                    System.Drawing.SystemIcons.Information);
            }

            // True when the whole configuration holds exactly one channel. The owning
            // CommonConfigEditor may be absent, hence the null-conditional call.
            bool hasOnlyLocalSourcesIp = _cmnConf.ChannelsConfig.SecChannels.Count() == 1;

            var ownerEditor = this.FindAncestor<CommonConfigEditor>();
            ownerEditor?.ShowSaveConfigHelpIfNeeded(hasOnlyLocalSourcesIp);
        }

        /// <summary>
        /// Callback for the help panel's add-camera button. It calls the add-channel handler with
        /// null event args, which that handler never reads.
        /// </summary>
        private void AddChannelFromHelp(object obj)
        {
            addChannelBinding_Executed(this, null);
        }
        
        /// <summary>
        /// Only channel rows are refreshed. The row's logical children are walked two levels deep:
        /// the header StackPanel, then its elements. Each Visibility binding found is re-read from
        /// its SecChannel source, and then the row's Foreground binding, so the feature icons and
        /// the gray disabled colour match the model.
        /// </summary>
        void RefreshChannelIcons(TreeViewItem tvi)
        {
            if (!(tvi.Tag is SecChannel)) return;

            foreach (DependencyObject sp in LogicalTreeHelper.GetChildren(tvi))
            {
                foreach (var tb in LogicalTreeHelper.GetChildren(sp))
                {
                    var visibilityBinding = BindingOperations.GetBindingExpression((DependencyObject)tb, UIElement.VisibilityProperty);
                    if (visibilityBinding != null)
                    {
                        visibilityBinding.UpdateTarget();
                    }
                }
            }

            var be = tvi.GetBindingExpression(Control.ForegroundProperty);
            if (be != null)
            {
                be.UpdateTarget();
            }
        }

        /// <summary>
        /// Обновляет иконки в дереве
        /// </summary>
        void RefreshIcons(object sender, EventArgs e)
        {
            // With a selection, only the selected row and its descendants are refreshed. Without
            // one, every root row and its whole subtree are refreshed.
            if (chTree.SelectedItem != null)
            {
                (chTree.SelectedItem as TreeViewItem).ApplyActionToAllTreeHierarchy(RefreshChannelIcons);
            }
            else
            {
                foreach (TreeViewItem tvi in chTree.Items)
                {
                    tvi.ApplyActionToAllTreeHierarchy(RefreshChannelIcons);
                }
            }
        }

        /// <summary>
        /// Переводит в режим редактирования имени узла в дереве
        /// </summary>
        private void SetCurrentItemInEditMode(bool editMode)
        {
            // Nothing happens without a selection. Only EditableTextBlocks in the selected row's
            // header StackPanel whose IsEditable is set change mode.
            if (chTree.SelectedItem == null)
            {
                return;
            }

            StackPanel sp = (chTree.SelectedItem as TreeViewItem).Header as StackPanel;
            foreach (UIElement ui in sp.Children)
            {
                if (ui is EditableTextBlock)
                {
                    EditableTextBlock etb = (ui as EditableTextBlock);
                    if (etb.IsEditable)
                    {
                        etb.IsInEditMode = editMode;
                    }
                }
            }
        }

        /// <summary>
        /// Dropping the drag candidate keeps a press that a warning guard blocked from later
        /// turning into a drag.
        /// </summary>
        private void ClearDragItem()
        {
            _dragItem = null;
        }

        /// <summary>
        /// While a stream warning is pending, the event is marked handled and the warning is shown.
        /// Otherwise the current editor is removed when the selection is cleared or switches
        /// between a channel and an object. The matching editor is then chosen, and filling its
        /// DataContext is deferred to a dispatcher call.
        /// </summary>
        private void chTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            // нужно для правильного гашения окон настроек при переходе с канала на объект и обратно
            TreeViewItem oldTvi = e.OldValue as TreeViewItem;
            TreeViewItem newTvi = e.NewValue as TreeViewItem;
            if (_curChannelTreeEditor != null)
            {
                // Kinds are compared by the Tag type name. Moving from one channel to another
                // keeps the same editor in place, and only its DataContext changes below.
                if (newTvi == null || oldTvi == null || oldTvi.Tag.GetType().Name != newTvi.Tag.GetType().Name)
                {
                    // Clearing DataContext before removing the editor detaches its bindings from
                    // the old object.
                    if (editorPlace.Content is FrameworkElement)
                    {
                        (editorPlace.Content as FrameworkElement).DataContext = null;
                    }
                    editorPlace.Content = null;
                    _curChannelTreeEditor = null;
                }
            }

            // A channel always gets the channel editor. The object editor is used for an object or
            // an empty selection only in full and non-client versions, so in the client-only
            // version selecting an object leaves the placeholder empty.
            if (_curChannelTreeEditor == null)
            {
                if (newTvi != null && newTvi.Tag is SecChannel)
                {
                    _curChannelTreeEditor = _channelEditor;
                }

                if (ConfiguratorMain.IsFullVersion || (!ConfiguratorMain.IsFullVersion && !ConfiguratorMain.IsClientVersion))
                {
                    if (newTvi == null || newTvi.Tag is SecObject)
                    {
                        _curChannelTreeEditor = _soEditor;
                    }
                }

                if (_curChannelTreeEditor != null)
                {
                    // NaN restores automatic sizing, so the editor fills editorPlace.
                    _curChannelTreeEditor.Width = double.NaN;
                    _curChannelTreeEditor.Height = double.NaN;

                    editorPlace.Content = _curChannelTreeEditor;
                }
            }

            // Runs after the current event at the shared plugin dispatcher priority. With no
            // selection, the root object is the data shown.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_curChannelTreeEditor != null)
                {
                    object curData = (newTvi != null ? newTvi.Tag : _chConf.RootSecObject);

                    if (curData is SecChannel)
                    {
                        // A channel selected again is first given a blank SecChannel as
                        // DataContext. Like any channel, the editor is then cleared and given the
                        // channel, so each selection passes through fresh DataContext changes.
                        if (_curChannelTreeEditor.DataContext == curData)
                        {
                            _curChannelTreeEditor.DataContext = null;
                            _curChannelTreeEditor.DataContext = new SecChannel();
                        }

                        _curChannelTreeEditor.DataContext = null;
                        _curChannelTreeEditor.DataContext = curData;

                        // Remembered as the template for the next added channel.
                        _lastSecChannel = curData as SecChannel;
                    }
                    if (curData is SecObject)
                    {
                        SecObjectSettingsEditor soEditor = _curChannelTreeEditor as SecObjectSettingsEditor;
                        if (soEditor != null)
                        {
                            // The object editor gets the object and both configs on each
                            // selection. For the root object it shows a fixed localized "all
                            // selected" caption instead of a name.
                            soEditor.CurSecObject = curData as SecObject;
                            soEditor.ReInitialize(_cmnConf, _configuratorServerInfo);

                            if (curData as SecObject == _chConf.RootSecObject)
                                soEditor.SetSecObjectName(Localization.Strings.Configurator.ChannelsConfigEditor.AllSecurityObjectsAndChannelsSelected);
                        }
                    }
                }
            }
            ), Gardalor.SDKCommon.DefaultPluginDispatcherPriority, null);
        }

        /// <summary>
        /// Maps a channel row to the row that holds it, because channels cannot contain children.
        /// Objects and the tree map to themselves. If a channel's Parent is not an ItemsControl,
        /// chTree is used.
        /// </summary>
        private ItemsControl GetParentForItem(ItemsControl ic)
        {
            if (ic.Tag is SecChannel)
            {
                ic = ic.Parent as ItemsControl;
                if (ic == null)
                {
                    ic = chTree;
                }
            }

            return ic;
        }

        /// <summary>
        /// Returns the container for the add, load and paste commands: the selected object, the
        /// parent of a selected channel, or the tree root when nothing is selected.
        /// </summary>
        private ItemsControl GetCurParent()
        {
            ItemsControl ic = chTree.SelectedItem as ItemsControl;
            if (ic == null)
            {
                return chTree;
            }

            return GetParentForItem(ic);
        }

        /// <summary>
        /// Builds a channel row from a camera icon, the editable name, the ONVIF, sound, sound
        /// transmission, PTZ, face detection and interactive search icons, and a green IP label.
        /// Each icon is bound to the channel so it appears only while its feature is on.
        /// RefreshChannelIcons depends on this header layout.
        /// </summary>
        private TreeViewItem AddChannel(ItemsControl parent, SecChannel ch)
        {
            TreeViewItem childItem = new TreeViewItem();
            childItem.AllowDrop = true;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            Image img = new Image();
            img.Width = 16;
            img.Height = 16;
            img.Stretch = Stretch.Fill;
            img.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/camera.png"));

            EditableTextBlock etb = new EditableTextBlock();
            etb.Margin = new Thickness(0, 0, 10, 0);
            etb.MaxWidth = 200;             

            Image imgSound = new Image();
            imgSound.Margin = new Thickness(0, 0, 2, 0);
            imgSound.Width = 12;
            imgSound.Height = 12;
            imgSound.Stretch = Stretch.Fill;
            imgSound.Source = new BitmapImage(new Uri(@"pack://application:,,,/GUI;component/Images/Skin/sound_16.png"));
            imgSound.ToolTip = Localization.Strings.GUI.ChannelCheckTree.SoundModule;

            Image imgPTZ = new Image();
            imgPTZ.Margin = new Thickness(0, 0, 2, 0);
            imgPTZ.Width = 12;
            imgPTZ.Height = 12;
            imgPTZ.Stretch = Stretch.Fill;
            imgPTZ.Source = new BitmapImage(new Uri(@"pack://application:,,,/GUI;component/Images/Skin/ptz_16.png"));
            imgPTZ.ToolTip = Localization.Strings.GUI.ChannelCheckTree.PTZModule;

            Image img1 = new Image();
            img1.Margin = new Thickness(0, 0, 2, 0);
            img1.Width = 12;
            img1.Height = 12;
            img1.Stretch = Stretch.Fill;
            img1.Source = new BitmapImage(new Uri(@"pack://application:,,,/GUI;component/Images/Skin/face_16.png"));
            img1.ToolTip = Localization.Strings.GUI.ChannelCheckTree.FaceDetectionModule;

            Image img2 = new Image();
            img2.Margin = new Thickness(0, 0, 2, 0);
            img2.Width = 12;
            img2.Height = 12;
            img2.Stretch = Stretch.Fill;
            img2.Source = new BitmapImage(new Uri(@"pack://application:,,,/GUI;component/Images/Skin/search_16.png"));
            img2.ToolTip = Localization.Strings.GUI.ChannelCheckTree.InteractiveSearchModule;

            Image imgSndTransmission = new Image();
            imgSndTransmission.Margin = new Thickness(0, 0, 2, 0);
            imgSndTransmission.Width = 12;
            imgSndTransmission.Height = 12;
            imgSndTransmission.Stretch = Stretch.Fill;
            imgSndTransmission.Source = new BitmapImage(
                new Uri(@"pack://application:,,,/GUI;component/Images/Skin/microphone.ico"));
            imgSndTransmission.ToolTip = Localization.Strings.GUI.ChannelCheckTree.TransmitSound;

            Image imgOnvifReady = new Image();
            imgOnvifReady.Margin = new Thickness(0, 0, 2, 0);
            imgOnvifReady.Width = 12;
            imgOnvifReady.Height = 12;
            imgOnvifReady.Stretch = Stretch.Fill;
            imgOnvifReady.Source = new BitmapImage(
                new Uri(@"pack://application:,,,/Images/continue.ico"));
            imgOnvifReady.ToolTip = Localization.Strings.GUI.ChannelCheckTree.OnvifReady;

            TextBlock tbLabel = new TextBlock();
            tbLabel.FontSize = 10;
            tbLabel.Foreground = Brushes.DarkGreen;
            tbLabel.Margin = new Thickness(5, 0, 2, 0);
            tbLabel.VerticalAlignment = VerticalAlignment.Center;
            tbLabel.MaxWidth = 150;

            // The order of these children is the left-to-right order on screen.
            sp.Children.Add(img);
            sp.Children.Add(etb);
            sp.Children.Add(imgOnvifReady);
            sp.Children.Add(imgSound);
            sp.Children.Add(imgSndTransmission);
            sp.Children.Add(imgPTZ);
            sp.Children.Add(img1);
            sp.Children.Add(img2);
            sp.Children.Add(tbLabel);

            childItem.Header = sp;
            childItem.Tag = ch;

            // An empty name becomes the localized channel pattern filled with the config's current
            // channel count; with 4 channels the pattern receives 4. The text is written back so
            // the model is never left unnamed.
            etb.Text = (String.IsNullOrEmpty(ch.Name)) ? String.Format(Localization.Strings.Configurator.ChannelsConfigEditor.ChannelName, _chConf.SecChannelsCount) : ch.Name;
            ch.Name = etb.Text;

            // The IP label binding is one-way. The other bindings are two-way, and converters turn
            // the flags into Visibility and IsDisabled into a gray or black foreground.
            Binding binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath("Ip", null)
            };
            tbLabel.SetBinding(TextBlock.TextProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("Name", null)
            };
            etb.SetBinding(EditableTextBlock.TextProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsSoundOn", null),
                Converter = new BoolToVisibilityConverter()
            };
            imgSound.SetBinding(UIElement.VisibilityProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsTransmitSoundOn", null),
                Converter = new BoolToVisibilityConverter()
            };
            imgSndTransmission.SetBinding(UIElement.VisibilityProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsPTZ", null),
                Converter = new BoolToVisibilityConverter()
            };
            imgPTZ.SetBinding(UIElement.VisibilityProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsFaceDetectorEnabled", null),
                Converter = new BoolToVisibilityConverter()
            };
            img1.SetBinding(UIElement.VisibilityProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsInteractiveSearchEnabled", null),
                Converter = new BoolToVisibilityConverter()
            };
            img2.SetBinding(UIElement.VisibilityProperty, binding);

            // The ONVIF icon's visibility depends on whether OnvifSettings is null, through
            // NullCheckToVisibilityConverter.
            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("OnvifSettings", null),
                Converter = new NullCheckToVisibilityConverter()
            };
            imgOnvifReady.SetBinding(UIElement.VisibilityProperty, binding);

            binding = new Binding()
            {
                Source = ch,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsDisabled", null),
                Converter = new BoolToBrushConverter(Brushes.Gray, Brushes.Black)
            };
            childItem.SetBinding(Control.ForegroundProperty, binding);

            // Channel rows are appended, so they follow the parent's object rows. The move
            // commands rely on that order.
            parent.Items.Add(childItem);
            if (parent is TreeViewItem)
            {
                (parent as TreeViewItem).IsExpanded = true;
            }
            // The channel search box is reset every time a row is added.
            sbChannelSearch.Text = String.Empty;

            // BringIntoView exceptions are logged and swallowed, so a failed scroll never aborts
            // adding the row.
            try
            {
                childItem.BringIntoView();
            }
            catch (Exception ex)
            {
                ex.CatchWithLogError("fiddfldf,dfglfgll");
            }

            return childItem;
        }

        /// <summary>
        /// Builds an object row from a building icon and an editable name bound two-way to the
        /// object's Name.
        /// </summary>
        private TreeViewItem AddSecObject(ItemsControl parent, SecObject sobj)
        {
            TreeViewItem childItem = new TreeViewItem();
            childItem.AllowDrop = true;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            Image img = new Image();
            img.Width = 16;
            img.Height = 16;
            img.Stretch = Stretch.Fill;
            img.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/building.png"));

            EditableTextBlock etb = new EditableTextBlock();
            etb.MaxWidth = 200;

            sp.Children.Add(img);
            sp.Children.Add(etb);

            childItem.Header = sp;
            childItem.Tag = sobj;

            // Counts the leading object rows so a new object goes after the existing objects and
            // before any channel. For example, items [object, object, channel] give nPos 2. Every
            // item is cast to TreeViewItem.
            int nPos = 0;
            for (int i = 0; i < parent.Items.Count; i++)
            {
                if (!(((TreeViewItem)parent.Items[i]).Tag is SecObject))
                    break;
                nPos++;
            }

            // An unnamed object gets the localized object pattern filled with the config's object
            // count, and the text is written back to the model.
            if (sobj.Name == null || sobj.Name == string.Empty)
            {
                etb.Text = String.Format(Localization.Strings.Configurator.ChannelsConfigEditor.SecurityObjectName, _chConf.SecObjectsCount);
            }
            else
            {
                etb.Text = sobj.Name;
            }
            sobj.Name = etb.Text;

            Binding binding = new Binding();
            binding.Source = sobj;
            binding.Mode = BindingMode.TwoWay;
            binding.Path = new PropertyPath("Name", null);
            etb.SetBinding(EditableTextBlock.TextProperty, binding);

            parent.Items.Insert(nPos, childItem);
            if (parent is TreeViewItem)
            {
                (parent as TreeViewItem).IsExpanded = true;
            }
            sbChannelSearch.Text = String.Empty;

            try
            {
                childItem.BringIntoView();
            }
            catch (Exception ex)
            {
                ex.CatchWithLogError("fiddfldf,dfglfgll");
            }
            return childItem;
        }


        /// <summary>
        /// Mirrors an added ChannelsConfig into the tree under icParent. It uses the same paired
        /// breadth-first walk as InitChannelsTree but applies no permission filtering. The model
        /// must already hold these objects, so callers run ChannelsConfig.AddChannelsConfig first.
        /// Each channel goes through CommonConfig.CheckAndUpgradeIpDeviceConfig before its row is
        /// built.
        /// </summary>
        private void AddChannelsConfig(ItemsControl icParent, ChannelsConfig addedConfig)
        {
            Queue<SecObject> tmpSecObjectQueue = new Queue<SecObject>();
            Queue<ItemsControl> tmpItemQueue = new Queue<ItemsControl>();

            tmpSecObjectQueue.Enqueue(addedConfig.RootSecObject);
            tmpItemQueue.Enqueue(icParent);
            while (tmpSecObjectQueue.Count > 0)
            {
                SecObject curSecObject = tmpSecObjectQueue.Dequeue();
                ItemsControl curTreeItem = tmpItemQueue.Dequeue();

                foreach (SecObject childSecObject in curSecObject.childObjects)
                {
                    tmpSecObjectQueue.Enqueue(childSecObject);
                    TreeViewItem childTVI = AddSecObject(curTreeItem, childSecObject);
                    tmpItemQueue.Enqueue(childTVI);
                }
                foreach (SecChannel childSecChannel in curSecObject.channels)
                {
                    CommonConfig.CheckAndUpgradeIpDeviceConfig(childSecChannel);
                    AddChannel(curTreeItem, childSecChannel);
                }
            }
        }

        /// <summary>
        /// Adds a channel under the current parent. Without a template, a fresh SecChannel is used,
        /// and if the device structure lists exactly one manufacturer, that manufacturer's first
        /// model becomes its device type. With a template, the last shown channel is deep-cloned
        /// and stripped of its identity and per-channel data.
        /// </summary>
        private void addChannelBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            ItemsControl curTreeItem = GetCurParent();

            SecChannel sc = null;
            if (_lastSecChannel == null)
            {
                sc = new SecChannel();
                if (CameraServiceFactory.GetDeviceStructure().ModelsByManufacturer.Count == 1)
                {
                    sc.DevTypeId = CameraServiceFactory.GetDeviceStructure().ModelsByManufacturer.Values.First().First();
                }
            }
            else
            {
                // The clone gets a new Id and an empty name, and AddChannel later fills in the
                // default name.
                sc = ObjectCloner.DeepClone(_lastSecChannel);
                sc.Id = Guid.NewGuid();
                sc.Name = string.Empty;

                // Zones are copied to a separate list first, so the removal loop does not
                // enumerate the collection that RemoveZone changes.
                List<MDZoneDef> ss = new List<MDZoneDef>();
                foreach (MDZoneDef z in sc.Zones)
                {
                    ss.Add(z);
                }
                foreach (MDZoneDef zz in ss)
                {
                    sc.RemoveZone(zz);
                }
                sc.SheduledTasksList.Clear();
                sc.PTZTours.Clear();
                // A cloned ONVIF channel drops its ONVIF settings, and both its streams switch to
                // using the camera's own compression, frame rate and resolution.
                if (sc.OnvifSettings != null)
                {
                    sc.MainStreamSettings.IsUsingCamCompressionSetting = true;
                    sc.MainStreamSettings.IsUsingCamFrameRateSetting = true;
                    sc.MainStreamSettings.IsUsingCamResolutionSetting = true;
                    sc.AlternativeStreamSettings.IsUsingCamCompressionSetting = true;
                    sc.AlternativeStreamSettings.IsUsingCamFrameRateSetting = true;
                    sc.AlternativeStreamSettings.IsUsingCamResolutionSetting = true;
                    sc.OnvifSettings = null;
                }
                sc.EventHandlers.Clear();
                sc.ExternalNetworkPorts = new Dictionary<int, ExternalNetworkPortInfo>();
                // After clearing, the clone gets one new MDZoneDef with the localized default
                // name.
                MDZoneDef md = new MDZoneDef();
                md.Name = Localization.Strings.Configurator.ChannelsConfigEditor.MDZoneDefaultName;
                sc.AddZone(md);
            }

            // Builds default scenario handlers. Each event description that is usable in scenarios
            // and has default actions gets a list keyed by its GUID. The list holds up to four
            // actions, each owned by and aimed only at this channel, without broadcast: alarm,
            // start recording by trigger, stop recording by trigger, and add to the events log, as
            // the defaults list. If none of an event's defaults matches these four types, the
            // event still gets an empty list.
            foreach (EventDescription curEventDescription in CameraServiceFactory.GetInstance().EventDescriptions.Values)
            {
                if (curEventDescription.NotUseInScenarios)
                    continue;
                if (!curEventDescription.ActionsByDefault.Any())
                    continue;
                List<ScenarioAction> scActions = new List<ScenarioAction>();

                if (curEventDescription.ActionsByDefault.Any(x => x is EventGeneratesAlarmByDefault))
                {
                    ScenarioAction _gaAction = new ScenarioAction();
                    _gaAction.OwnerChannelId = sc.Id;
                    _gaAction.ChannelIdList.Add(sc.Id);
                    _gaAction.UseBroadcast = false;
                    _gaAction.Action = new GenerateAlarmAction();
                    scActions.Add(_gaAction);
                }

                if (curEventDescription.ActionsByDefault.Any(x => x is EventEnableRecordingByDefault))
                {
                    ScenarioAction _onrAction = new ScenarioAction();
                    _onrAction.OwnerChannelId = sc.Id;
                    _onrAction.ChannelIdList.Add(sc.Id);
                    _onrAction.UseBroadcast = false;
                    _onrAction.Action = new EnableRecAction(RecordInitiatorTypes.ByTrigger);
                    scActions.Add(_onrAction);
                }

                if (curEventDescription.ActionsByDefault.Any(x => x is EventDisableRecordingByDefault))
                {
                    ScenarioAction _disableRecAction = new ScenarioAction();
                    _disableRecAction.OwnerChannelId = sc.Id;
                    _disableRecAction.ChannelIdList.Add(sc.Id);
                    _disableRecAction.UseBroadcast = false;
                    _disableRecAction.Action = new DisableRecAction(RecordInitiatorTypes.ByTrigger);
                    scActions.Add(_disableRecAction);
                }

                if (curEventDescription.ActionsByDefault.Any(x => x is EventAddToDoorphoneLogByDefault))
                {
                    ScenarioAction _doorphoneRecACtion = new ScenarioAction();
                    _doorphoneRecACtion.OwnerChannelId = sc.Id;
                    _doorphoneRecACtion.ChannelIdList.Add(sc.Id);
                    _doorphoneRecACtion.UseBroadcast = false;
                    _doorphoneRecACtion.Action = new AddToEventsLogAction();
                    scActions.Add(_doorphoneRecACtion);
                }

                sc.EventHandlers.Add(curEventDescription.GUID, scActions);
            }

            // The model is updated and change listeners are notified before the row is built.
            // Selecting the row opens the new channel in the channel editor.
            _chConf.AddChannel(curTreeItem.Tag as SecObject, sc);
            _cmnConf.NotifyChannelsConfigChanged();
            TreeViewItem tvi = AddChannel(curTreeItem, sc);
            tvi.IsSelected = true;
        }

        /// <summary>
        /// Adds a new empty object to the model under the current parent and then its row. The new
        /// row is not selected.
        /// </summary>
        private void addSecObject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            ItemsControl curTreeItem = GetCurParent();

            SecObject so = new SecObject();
            _chConf.AddSingleSecObject(curTreeItem.Tag as SecObject, so);
            AddSecObject(curTreeItem, so);
        }

        /// <summary>
        /// Removes the row's model object from _chConf first, and a channel is also removed from
        /// every plan. The row is then taken out of the tree root or out of its parent row, and the
        /// tree regains focus. The Tag must be a SecObject or a SecChannel.
        /// </summary>
        private void DelElement(ItemsControl ic)
        {
            if (ic.Tag is SecObject)
            {
                _chConf.RemoveSecObject((ic.Tag as SecObject).Id);
            }
            else
            {
                _chConf.RemoveSecChannel((ic.Tag as SecChannel).Id);

                for (int nCount = 0; nCount < _cmnConf.Plans.Count; nCount++)
                {
                    _cmnConf.Plans[nCount].DeleteCamera((ic.Tag as SecChannel).Id);
                }
            }

            if (chTree.Items.Contains(ic))
            {
                chTree.Items.Remove(ic);
            }
            else
            {
                (ic.Parent as ItemsControl).Items.Remove(ic);
            }

            chTree.Focus();
        }

        /// <summary>
        /// Does nothing without a selection or while the tree panel is locked. It resets the
        /// pending stream warning and asks for confirmation before deleting.
        /// </summary>
        private void delElement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (chTree.SelectedItem == null)
            {
                return;
            }

            if (!dpChTree.IsEnabled)
                return;

            ShowChangedStreamWarningReset();

            if (!GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialog,
                    Localization.Strings.Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialogTitle))
                return;

            DelElement(chTree.SelectedItem as ItemsControl);
        }

        /// <summary>
        /// Adding an object is always enabled.
        /// </summary>
        private void addSecObject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Delete is enabled only while a row is selected.
        /// </summary>
        private void delElement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = chTree != null && chTree.SelectedItem != null;
            }
            catch (Exception)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// When the command comes from a Button, the whole config is saved. Otherwise a config
        /// extracted from the selected object or channel is saved, so that path needs a selection.
        /// The file is written in .ChConf format with BinaryFormatter.
        /// </summary>
        private void saveChannelsConfig_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            ChannelsConfig chConf = null;
            if (e.OriginalSource is Button)
            {
                chConf = _chConf;
            }
            else
            {
                SecObject[] sobjs = null;
                SecChannel[] chs = null;
                if ((chTree.SelectedItem as TreeViewItem).Tag is SecObject)
                {
                    sobjs = new SecObject[] { (chTree.SelectedItem as TreeViewItem).Tag as SecObject };
                }
                if ((chTree.SelectedItem as TreeViewItem).Tag is SecChannel)
                {
                    chs = new SecChannel[] { (chTree.SelectedItem as TreeViewItem).Tag as SecChannel };
                }

                chConf = ChannelsConfig.ExtractChannelsConfig(sobjs, chs);
            }

            // Normalizes the archive flags before saving. Order matters, because the second line
            // reads the sync flag the first line has just corrected. With IsUseDeviceArchive, sync
            // and registrator-only all true, sync stays true and registrator-only becomes false.
            // With IsUseDeviceArchive false, all four flags become false.
            foreach (SecChannel ch in chConf.SecChannels)
            {
                ch.DeviceArchiveSynchronization = (ch.DeviceArchiveSynchronization && ch.IsUseDeviceArchive);
                ch.IsOnlyRegistratorChannel = (ch.IsOnlyRegistratorChannel && ch.IsUseDeviceArchive && !ch.DeviceArchiveSynchronization);

                ch.SDVideoStabilizationEnabled = ch.SDVideoStabilizationEnabled && ch.IsUseDeviceArchive;
                ch.SDVideoCorrectionEnabled = ch.SDVideoCorrectionEnabled && ch.IsUseDeviceArchive;
            }


            SaveFileDialog dlg = new SaveFileDialog();
            dlg.InitialDirectory = ConfiguratorMain.InitialPath;
            dlg.FileName = "";
            dlg.DefaultExt = ".ChConf";
            dlg.Filter = Localization.Strings.Configurator.ChannelsConfigEditor.ChannelsConfigDialogFilter+"|*.ChConf";

            if (dlg.ShowDialog() == true)
            {
                // The chosen folder becomes the starting folder of the next file dialog.
                ConfiguratorMain.InitialPath = Path.GetDirectoryName(dlg.FileName);

                string fName = dlg.FileName;
                try
                {
                    // The config is serialized to memory and then written in one call, so a
                    // serialization failure writes nothing. Errors are logged and reported in a
                    // message box.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Serialize(ms, chConf);
                        File.WriteAllBytes(fName, ms.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    ex.CatchWithLogError(this, "Ошибка записи конфигурации в файл.");
                    MessageBox.Show(Localization.Strings.Configurator.ChannelsConfigEditor.ChannelsConfigSaveError, Localization.Strings.Configurator.ChannelsConfigEditor.Error, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Loads a .ChConf file into an object. From a Button, it replaces the whole tree: every
        /// top-level row is deleted, model included, and the file's content goes under the root.
        /// From elsewhere, the content is merged into the selected object or into the parent of the
        /// selected channel.
        /// </summary>
        private void loadChannelsConfig_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            ItemsControl curTreeItem = null;
            bool bClean = false;
            if (e.OriginalSource is Button)
            {
                curTreeItem = chTree;
                bClean = true;
            }
            else
            {
                curTreeItem = GetCurParent();
            }

            Object curItem = curTreeItem.Tag;
            // Only an object can receive the loaded config.
            if (curItem == null || !(curItem is SecObject))
            {
                return;
            }

            SecObject so = curItem as SecObject;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = ConfiguratorMain.InitialPath;
            dlg.FileName = "";
            dlg.DefaultExt = ".ChConf";
            dlg.Filter = Localization.Strings.Configurator.ChannelsConfigEditor.ChannelsConfigDialogFilter + "|*.ChConf";

            if (dlg.ShowDialog() == true)
            {
                ConfiguratorMain.InitialPath = Path.GetDirectoryName(dlg.FileName);

                if (bClean)
                {
                    // Top-level rows are copied to a list first because DelElement removes them
                    // from chTree.Items. This clearing happens before the file is read, so a
                    // failed read leaves the tree empty.
                    List<ItemsControl> ics = new List<ItemsControl>();
                    foreach (ItemsControl ic in chTree.Items)
                    {
                        ics.Add(ic);
                    }
                    foreach (ItemsControl ic in ics)
                    {
                        DelElement(ic);
                    }
                }

                string fileName = dlg.FileName;
                try
                {
                    using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName)))
                    {
                        // ChannelsConfigBinder is the type binder for deserialization. The loaded
                        // config is merged into the model first and then mirrored into the tree.
                        BinaryFormatter bf = new BinaryFormatter { Binder = new ChannelsConfigBinder() };
                        ChannelsConfig loadedConfig = (ChannelsConfig)bf.Deserialize(ms);
                        _chConf.AddChannelsConfig(so, loadedConfig);
                        AddChannelsConfig(curTreeItem, loadedConfig);
                        sbChannelSearch.Text = String.Empty;
                    }
                }
                catch (Exception ex)
                {
                    ex.CatchWithLogError(this, "Ошибка загрузки конфигурации.");
                    MessageBox.Show(Localization.Strings.Configurator.ChannelsConfigEditor.ChannelsConfigLoadError, Localization.Strings.Configurator.ChannelsConfigEditor.Error, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }


        /// <summary>
        /// F2 starts renaming, and Ctrl+Up or Ctrl+Down runs the move commands on the tree. None of
        /// this runs while a stream warning is pending.
        /// </summary>
        private void chTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            if (e.Key == Key.F2)
            {
                SetCurrentItemInEditMode(true);
            }

            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl)
                    || Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    ChannelTreeCommands.MoveUp.Execute(null, chTree);
                }
            }

            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl)
                    || Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    ChannelTreeCommands.MoveDown.Execute(null, chTree);
                }
            }
        }

        /// <summary>
        /// Right-click selects the row before its context menu opens. The event is marked handled
        /// so that ancestor rows' handlers for it do not run as well.
        /// </summary>
        private void TreeViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            (sender as TreeViewItem).IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Double-click starts renaming the selected row.
        /// </summary>
        private void chTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            SetCurrentItemInEditMode(true);
        }

        /// <summary>
        /// Records the row under the pointer for any mouse button; the context menu commands use
        /// it.
        /// </summary>
        private void chTree_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            _curClickedItem = GetItemAtLocation<ItemsControl>(e.GetPosition(chTree));
        }

        /// <summary>
        /// A left press on empty space, neither a row nor a scrollbar, clears the selection. A
        /// press on a row focuses the tree. The press point and the row are recorded as a drag
        /// candidate.
        /// </summary>
        private void chTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            TreeViewItem curTarget = GetItemAtLocation<TreeViewItem>(e.GetPosition(chTree));
            bool bIsScrollBar = (GetItemAtLocation<System.Windows.Controls.Primitives.ScrollBar>(e.GetPosition(chTree)) != null);
            if (curTarget == null && !bIsScrollBar)
            {
                if (chTree.SelectedItem != null)
                {
                    (chTree.SelectedItem as TreeViewItem).IsSelected = false;
                }
            }
            else
            {
                chTree.Focus();
            }

            _dragStartPoint = e.GetPosition(chTree);
            _dragItem = GetItemAtLocation<TreeViewItem>(e.GetPosition(chTree));
        }

        /// <summary>
        /// Clears keyboard focus on any left press that reaches this handler.
        /// </summary>
        private void chTree_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Ctrl held means Copy, anything else means Move. chTree_DragOver calls this on every
        /// DragOver.
        /// </summary>
        DragDropEffects GetDragDropEffects()
        {
            DragDropEffects effects = DragDropEffects.None;

            bool isCtrlKeyDown = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool isShiftKeyDown = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));


            if (isCtrlKeyDown)
            {
                effects |= DragDropEffects.Copy;
            }
            else
            {
                effects |= DragDropEffects.Move;
            }

            return effects;
        }

        /// <summary>
        /// A drag starts only when the pressed row is the selected one. A half-opacity adorner of
        /// the row is added to the tree's adorner layer, and DoDragDrop then blocks until the drop
        /// ends. The finally block always removes the adorner and resets the drag state.
        /// </summary>
        void StartDragInProcAdorner(MouseEventArgs e)
        {
            if (_dragItem != null)
            {
                FrameworkElement fe = chTree;
                UIElement realDragSource = chTree.SelectedItem as UIElement;
                if (realDragSource == null)
                {
                    return;
                }
                if (_dragItem != realDragSource)
                    return;

                _adorner = new DragAdorner(fe, realDragSource, true, 0.5);
                _layer = AdornerLayer.GetAdornerLayer(fe);
                _layer.Add(_adorner);
                _isDragging = true;
                try
                {
                    // The data carried is the TreeViewItem itself, which chTree_Drop reads back by
                    // that type.
                    DragDrop.DoDragDrop(this, _dragItem, DragDropEffects.Move | DragDropEffects.Copy);
                }
                finally
                {
                    ReleaseDragAndDrop();
                }
            }
        }

        T GetItemAtLocation<T>(Point location) where T : DependencyObject
        {
            return GUIcommon.GetItemAtLocation<T>(location, chTree);
        }

        /// <summary>
        /// Starts a drag once the left button is down, no drag is running and the pointer has moved
        /// more than 15 pixels from the press on either axis. A press at (100,50) followed by a
        /// move to (110,66) starts one, because 66 - 50 = 16 &gt; 15.
        /// </summary>
        private void chTree_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
            {
                Point position = e.GetPosition(chTree);
                if (Math.Abs(position.X - _dragStartPoint.X) > 15 || Math.Abs(position.Y - _dragStartPoint.Y) > 15)
                {
                    if (_dragItem != null)
                    {
                        StartDragInProcAdorner(e);
                    }
                }
            }
        }

        /// <summary>
        /// Releasing the button cancels the drag candidate.
        /// </summary>
        private void chTree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragItem = null;
        }

        /// <summary>
        /// Finds the tree's ScrollViewer by a breadth-first search of the visual tree, enqueuing
        /// only elements that have children, and caches the result. It returns null until one is
        /// found, so later calls search again.
        /// </summary>
        private ScrollViewer ScrollViewer
        {
            get
            {
                if (_mScrollViewer == null)
                {
                    Queue<DependencyObject> treeQueue = new Queue<DependencyObject>();
                    treeQueue.Enqueue(chTree);

                    while (treeQueue.Count > 0)
                    {
                        DependencyObject curElement = treeQueue.Dequeue();

                        if (curElement is ScrollViewer)
                        {
                            _mScrollViewer = curElement as ScrollViewer;
                            break;
                        }

                        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(curElement); i++)
                        {
                            DependencyObject curChild = VisualTreeHelper.GetChild(curElement, i);
                            if (curChild is ScrollViewer)
                            {
                                _mScrollViewer = curChild as ScrollViewer;
                                return _mScrollViewer;
                            }
                            else if (VisualTreeHelper.GetChildrenCount(curChild) > 0)
                            {
                                treeQueue.Enqueue(curChild);
                            }
                        }
                    }
                }
                return _mScrollViewer;
            }
        }

        /// <summary>
        /// Auto-scrolls during a drag when the pointer is within 20 pixels of the viewport's bottom
        /// or top. Each DragOver scrolls 3 units, clamped to 0..ScrollableHeight. For example, an
        /// offset of 10 with the pointer at y 5 becomes 7, and an offset of 1 becomes 0.
        /// </summary>
        private void ScrollIfNeeded(Point mouseLocation)
        {
            if (ScrollViewer != null)
            {
                double scrollOffset = 0;
                if (ScrollViewer.ViewportHeight - mouseLocation.Y < 20)
                {
                    scrollOffset = +3;
                }
                else if (mouseLocation.Y < 20)
                {
                    scrollOffset = -3;
                }

                if (scrollOffset != 0)
                {
                    scrollOffset += ScrollViewer.VerticalOffset;
                    if (scrollOffset < 0) { scrollOffset = 0; }
                    else if (scrollOffset > ScrollViewer.ScrollableHeight) { scrollOffset = ScrollViewer.ScrollableHeight; }
                    ScrollViewer.ScrollToVerticalOffset(scrollOffset);
                }
            }
        }

        /// <summary>
        /// Moves the adorner with the pointer and highlights in light blue the object row that
        /// would receive the drop; a channel under the pointer resolves to its parent. The previous
        /// highlight is cleared, and the Copy or Move effect is refreshed.
        /// </summary>
        private void chTree_DragOver(object sender, DragEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            Point currentPosition = MouseUtilities.GetMousePosition(chTree);

            if (_adorner != null)
            {
                _adorner.LeftOffset = e.GetPosition(chTree).X + _adorner.ActualWidth / 2 - 10;
                _adorner.TopOffset = e.GetPosition(chTree).Y + _adorner.ActualHeight / 2 - 10;
            }

            ItemsControl ic = GetParentForItem(GetItemAtLocation<ItemsControl>(currentPosition));
            if (ic != null && ic != _dragTarget)
            {
                if (_dragTarget != null && _dragTarget is TreeViewItem)
                {
                    _dragTarget.Background = Brushes.Transparent;
                }

                if (ic is TreeViewItem)
                {
                    ic.Background = Brushes.LightBlue;
                }

                _dragTarget = ic;
            }

            _dragEffects = GetDragDropEffects();
            e.Effects = _dragEffects;

            ScrollIfNeeded(currentPosition);
        }

        /// <summary>
        /// Acts only while a drag is running. It clears the target highlight, removes the adorner
        /// and forgets the drag row.
        /// </summary>
        private void ReleaseDragAndDrop()
        {
            if (_isDragging)
            {
                _isDragging = false;
                if (_dragTarget != null && _dragTarget is TreeViewItem)
                {
                    _dragTarget.Background = Brushes.Transparent;
                }

                AdornerLayer.GetAdornerLayer(chTree).Remove(_adorner);
                _adorner = null;
                _dragItem = null;
            }
        }

        /// <summary>
        /// Moves or copies the dragged row into the highlighted object. Dropping onto the row
        /// itself or onto one of its descendants does nothing. The row's config goes to the buffer,
        /// the source is deleted unless _dragEffects is Copy (Ctrl held), and the buffer is pasted
        /// into the target. If an object is then selected, the selection handler runs again to
        /// refresh its editor.
        /// </summary>
        private void chTree_Drop(object sender, DragEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            ItemsControl ic = _dragTarget;
            if (ic == null)
            {
                return;
            }
            if (e.Data.GetDataPresent(typeof(TreeViewItem)))
            {
                ItemsControl dragItem = (ItemsControl)e.Data.GetData(typeof(TreeViewItem));
                ItemsControl dragItemParent = (ItemsControl)dragItem.Parent;

                if (dragItem.IsAncestorOf(ic))
                {
                    return;
                }

                if (dragItem != ic)
                {
                    CopyToBuffer(dragItem);

                    if (_dragEffects != DragDropEffects.Copy)
                    {
                        DelElement(dragItem);
                    }

                    PasteFromBuffer(ic);

                    if (chTree.SelectedItem != null && (chTree.SelectedItem as TreeViewItem).Tag is SecObject)
                    {
                        chTree_SelectedItemChanged(this,
                                                    new RoutedPropertyChangedEventArgs<Object>(chTree.SelectedItem,
                                                                                                chTree.SelectedItem));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the buffer with a ChannelsConfig extracted from the row's object or channel.
        /// The object branch tests ic.Tag, but the channel branch tests the tree's selected row, so
        /// a selection must exist when this runs.
        /// </summary>
        private void CopyToBuffer(ItemsControl ic)
        {
            SecObject[] sobjs = null;
            SecChannel[] chs = null;
            if (ic.Tag is SecObject)
            {
                sobjs = new SecObject[] { ic.Tag as SecObject };
            }
            if ((chTree.SelectedItem as TreeViewItem).Tag is SecChannel)
            {
                chs = new SecChannel[] { ic.Tag as SecChannel };
            }

            _bufferChConfig = ChannelsConfig.ExtractChannelsConfig(sobjs, chs);
        }

        /// <summary>
        /// Copy needs a selection and only fills the buffer.
        /// </summary>
        private void bufferCopy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            if (chTree.SelectedItem == null)
            {
                return;
            }

            CopyToBuffer(chTree.SelectedItem as ItemsControl);
        }

        /// <summary>
        /// Cut fills the buffer, then deletes the row from both model and tree without any
        /// confirmation.
        /// </summary>
        private void bufferCut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }

            if (chTree.SelectedItem == null)
            {
                return;
            }

            ItemsControl ic = chTree.SelectedItem as ItemsControl;
            CopyToBuffer(ic);

            DelElement(ic);
        }

        /// <summary>
        /// Pasting works only into an object. The buffer is merged into the model, mirrored into
        /// the tree and then cleared, so the paste command disables itself afterwards.
        /// </summary>
        private void PasteFromBuffer(ItemsControl target)
        {
            object curItem = target.Tag;
            if (curItem == null || !(curItem is SecObject))
            {
                return;
            }

            SecObject so = curItem as SecObject;
            _chConf.AddChannelsConfig(so, _bufferChConfig);
            AddChannelsConfig(target, _bufferChConfig);
            _bufferChConfig = null;
        }

        /// <summary>
        /// Paste needs a filled buffer and a selection. Content goes into the selected object or
        /// into the selected channel's parent.
        /// </summary>
        private void bufferPaste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_bufferChConfig == null)
            {
                return;
            }

            if (chTree.SelectedItem == null)
            {
                return;
            }

            ItemsControl curTreeItem = GetCurParent();

            PasteFromBuffer(curTreeItem);
        }

        private void bufferPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_bufferChConfig != null);
        }

        /// <summary>
        /// Moves the selected row one place up among its siblings. Channel rows follow the parent's
        /// object rows, so the tree index is shifted into the channel list for MoveChannelUp and
        /// then back. Example: with 2 objects, a channel at tree index 3 is channel index 1; if the
        /// model moves it, the row is removed at 3 and reinserted at 2. The tree changes only when
        /// the model reports a move.
        /// </summary>
        private void moveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ItemsControl selectedItem = chTree.SelectedItem as ItemsControl;
            if (selectedItem == null)
            {
                return;
            }
            ItemsControl parentItem = selectedItem.Parent as ItemsControl;
            if (parentItem != null)
            {
                int posOfSelectedItem = parentItem.Items.IndexOf(selectedItem);
                SecObject parentSecObject = parentItem.Tag as SecObject;
                bool bMoved = false;
                if (selectedItem.Tag is SecChannel)
                {
                    posOfSelectedItem -= parentSecObject.childObjects.Count;
                    bMoved = parentSecObject.MoveChannelUp(posOfSelectedItem);
                    posOfSelectedItem += parentSecObject.childObjects.Count;
                }
                else
                {
                    bMoved = parentSecObject.MoveObjectUp(posOfSelectedItem);
                }

                if (bMoved)
                {
                    parentItem.Items.RemoveAt(posOfSelectedItem);
                    parentItem.Items.Insert(posOfSelectedItem - 1, selectedItem);
                    (selectedItem as TreeViewItem).IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Mirrors moveUp_Executed one place down. After RemoveAt(i) the row is reinserted at i +
        /// 1, which puts it just after its former next sibling.
        /// </summary>
        private void moveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ItemsControl selectedItem = chTree.SelectedItem as ItemsControl;
            if (selectedItem == null)
            {
                return;
            }
            ItemsControl parentItem = selectedItem.Parent as ItemsControl;
            if (parentItem != null)
            {
                int posOfSelectedItem = parentItem.Items.IndexOf(selectedItem);
                SecObject parentSecObject = parentItem.Tag as SecObject;
                bool bMoved = false;
                if (selectedItem.Tag is SecChannel)
                {
                    posOfSelectedItem -= parentSecObject.childObjects.Count;
                    bMoved = parentSecObject.MoveChannelDown(posOfSelectedItem);
                    posOfSelectedItem += parentSecObject.childObjects.Count;
                }
                else
                {
                    bMoved = parentSecObject.MoveObjectDown(posOfSelectedItem);
                }

                if (bMoved)
                {
                    parentItem.Items.RemoveAt(posOfSelectedItem);
                    parentItem.Items.Insert(posOfSelectedItem + 1, selectedItem);
                    (selectedItem as TreeViewItem).IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Expands or collapses the clicked row's whole subtree. If the last press was not on a
        /// row, it does so for every root row's subtree.
        /// </summary>
        private void SetIsExpandedForClickedItem(bool value)
        {
            TreeViewItem tItem = _curClickedItem as TreeViewItem;
            if (tItem != null)
            {
                tItem.ApplyActionToAllTreeHierarchy(item =>
                {
                    item.IsExpanded = value;
                });
            }

            if (tItem == null)
            {
                foreach (TreeViewItem rootItem in chTree.Items)
                {
                    rootItem.ApplyActionToAllTreeHierarchy(item =>
                {
                    item.IsExpanded = value;
                });
                }
            }
        }

        private void expandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetIsExpandedForClickedItem(true);
        }

        /// <summary>
        /// Expand is enabled only when the last press hit an object row.
        /// </summary>
        private void expandAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _curClickedItem != null
                            && _curClickedItem.Tag != null && _curClickedItem.Tag is SecObject;
        }

        private void collapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetIsExpandedForClickedItem(false);
        }

        private void rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetCurrentItemInEditMode(true);
        }

        private void openInBrowser_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_curClickedItem == null)
            {
                return;
            }
            SecChannel ch = _curClickedItem.Tag as SecChannel;
            if (ch == null)
            {
                return;
            }

            string cmd = String.Format("http://{0}", ch.Ip);
            if (!Uri.IsWellFormedUriString(cmd, UriKind.Absolute))
            {
                return;
            }

            try
            {
                Process.Start("iexplore.exe", cmd);
            }
            catch (Exception ex)
            {
                ex.CatchWithLogError(String.Empty);
                try
                {
                    Process.Start(cmd);
                }
                catch (Exception ex1)
                {
                    ex1.CatchWithLogError(String.Empty);
                }
            }
        }

        /// <summary>
        /// Enabled only for a clicked channel row.
        /// </summary>
        private void openInBrowser_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _curClickedItem != null
                            && _curClickedItem.Tag != null && _curClickedItem.Tag is SecChannel;
        }

        /// <summary>
        /// Disposes the channel editor and stops the unlock timer. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_channelEditor != null)
                {
                    _channelEditor.Dispose();
                }
                if (_unlockTime != null)
                {
                    _unlockTime.Stop();
                }
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                ex.CatchWithLogError("dffvmdfkdk");
            }
        }

        /// <summary>
        /// Filters channel rows by a case-insensitive substring match on the name, using ToLower on
        /// both sides. A breadth-first pass sets each channel row's visibility and pushes every
        /// object row onto a stack. Popping reverses that order, so deeper objects are decided
        /// before their ancestors; an object stays visible only if some direct child is visible.
        /// Example: with filter "gate", object A holding object B, which holds channel "Gate 1", B
        /// becomes visible first and then A. An empty filter shows every row.
        /// </summary>
        private void sbChannelSearch_TextChangedDelayed(object sender, EventArgs e)
        {
            String filter = sbChannelSearch.Text.ToLower();
            Queue<ItemsControl> tmpItemQueue = new Queue<ItemsControl>();
            Stack<ItemsControl> tmpItemStack = new Stack<ItemsControl>();
            tmpItemQueue.Enqueue(chTree);
            while (tmpItemQueue.Count > 0)
            {
                ItemsControl curTreeItem = tmpItemQueue.Dequeue();
                foreach (ItemsControl tmpTreeItem in curTreeItem.Items)
                {
                    if (tmpTreeItem.Tag is SecObject)
                    {
                        tmpItemQueue.Enqueue(tmpTreeItem);
                        tmpItemStack.Push(tmpTreeItem);
                        continue;
                    }

                    if (tmpTreeItem.Tag is SecChannel)
                    {
                        SecChannel sc = tmpTreeItem.Tag as SecChannel;
                        // sc.Name is read without a null check, and AddChannel gives every channel
                        // row a name.
                        tmpTreeItem.Visibility = String.IsNullOrEmpty(filter) || sc.Name.ToLower().Contains(filter)
                                                        ? Visibility.Visible
                                                        : Visibility.Collapsed;
                    }
                }
            }

            while (tmpItemStack.Count > 0)
            {
                ItemsControl curItemsControl = tmpItemStack.Pop();
                bool bIsVisible = false;
                if (String.IsNullOrEmpty(filter))
                {
                    bIsVisible = true;
                }
                else
                {
                    foreach (ItemsControl icChild in curItemsControl.Items)
                    {
                        if (icChild.Visibility == Visibility.Visible)
                        {
                            bIsVisible = true;
                            break;
                        }
                    }
                }

                curItemsControl.Visibility = bIsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Opens camera discovery as a modal, non-resizable window sized to its content and titled
        /// like the main window. Found cameras come back through AddChannelsFromDiscovery. A
        /// failure to set Owner is ignored so the dialog still opens, and any other failure is
        /// logged.
        /// </summary>
        private void camDiscovery_Executed(object sender, EventArgs e)
        {
            try
            {
                if (ShowChangedStreamSettingsWarningIsShould())
                {
                    ShowChangedStreamSettingsWarningBeginInvoke();
                    return;
                }

                var discoveryWindow = new Window();
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    discoveryWindow.Title = Application.Current.MainWindow.Title;
                }

                discoveryWindow.Width = 640;
                discoveryWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                discoveryWindow.SizeToContent = SizeToContent.WidthAndHeight;
                discoveryWindow.ResizeMode = ResizeMode.NoResize;
                discoveryWindow.ShowInTaskbar = true;

                var template = new SelectActionTemplate();
                template.Title = Localization.Strings.Configurator.ChannelsConfigEditor.CameraSearchTitle;
                template.SubTitle = Localization.Strings.Configurator.ChannelsConfigEditor.CameraSearchSubTitle;
                template.TemplateContent = new CamDiscoveryViewer(AddChannelsFromDiscovery, _chConf, discoveryWindow);

                discoveryWindow.Content = template;
                try
                {
                    discoveryWindow.Owner = this.FindAncestor<Window>();
                }
                catch (Exception)
                { }
                discoveryWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                ex.CatchWithLogError("Исключение при создании окна автопоиска");
            }
        }

        /// <summary>
        /// Adds discovered channels under the current parent. A channel without event handlers gets
        /// the same default scenario actions that addChannelBinding_Executed builds, and a channel
        /// that already has handlers keeps them. Each channel is added to the model, listeners are
        /// notified and its row is built; only the last row is selected.
        /// </summary>
        private void AddChannelsFromDiscovery(IEnumerable<SecChannel> channels)
        {
            ItemsControl curTreeItem = GetCurParent();
            TreeViewItem tvi = new TreeViewItem();
            foreach (var channel in channels)
            {
                if (channel.EventHandlers.Count == 0)
                {
                    var eventAlgs = CameraServiceFactory.GetInstance().EventDescriptions;
                    foreach (EventDescription curEventDescription in eventAlgs.Values)
                    {
                        if (curEventDescription.NotUseInScenarios)
                            continue;
                        if (!curEventDescription.ActionsByDefault.Any())
                            continue;
                        List<ScenarioAction> scActions = new List<ScenarioAction>();

                        if (curEventDescription.ActionsByDefault.Any(x => x is EventGeneratesAlarmByDefault))
                        {
                            ScenarioAction _gaAction = new ScenarioAction();
                            _gaAction.OwnerChannelId = channel.Id;
                            _gaAction.ChannelIdList.Add(channel.Id);
                            _gaAction.UseBroadcast = false;
                            _gaAction.Action = new GenerateAlarmAction();
                            scActions.Add(_gaAction);
                        }

                        if (curEventDescription.ActionsByDefault.Any(x => x is EventEnableRecordingByDefault))
                        {
                            ScenarioAction _onrAction = new ScenarioAction();
                            _onrAction.OwnerChannelId = channel.Id;
                            _onrAction.ChannelIdList.Add(channel.Id);
                            _onrAction.UseBroadcast = false;
                            _onrAction.Action = new EnableRecAction(RecordInitiatorTypes.ByTrigger);
                            scActions.Add(_onrAction);
                        }

                        if (curEventDescription.ActionsByDefault.Any(x => x is EventDisableRecordingByDefault))
                        {
                            ScenarioAction _disableRecAction = new ScenarioAction();
                            _disableRecAction.OwnerChannelId = channel.Id;
                            _disableRecAction.ChannelIdList.Add(channel.Id);
                            _disableRecAction.UseBroadcast = false;
                            _disableRecAction.Action = new DisableRecAction(RecordInitiatorTypes.ByTrigger);
                            scActions.Add(_disableRecAction);
                        }

                        if (curEventDescription.ActionsByDefault.Any(x => x is EventAddToDoorphoneLogByDefault))
                        {
                            ScenarioAction _doorphoneRecACtion = new ScenarioAction();
                            _doorphoneRecACtion.OwnerChannelId = channel.Id;
                            _doorphoneRecACtion.ChannelIdList.Add(channel.Id);
                            _doorphoneRecACtion.UseBroadcast = false;
                            _doorphoneRecACtion.Action = new AddToEventsLogAction();
                            scActions.Add(_doorphoneRecACtion);
                        }

                        channel.EventHandlers.Add(curEventDescription.GUID, scActions);
                    }
                }

                _chConf.AddChannel(curTreeItem.Tag as SecObject, channel);
                _cmnConf.NotifyChannelsConfigChanged();
                tvi = AddChannel(curTreeItem, channel);
            }
            // With an empty sequence, only the TreeViewItem created at the start is selected, and
            // it is not in the tree.
            tvi.IsSelected = true;
        }

        /// <summary>
        /// This handler and the similar ones that follow only block their input while a stream
        /// warning is pending; otherwise they let the event through unchanged.
        /// </summary>
        private void chTree_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void ContextMenu_ContextMenuOpening_1(object sender, ContextMenuEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        private void chTree_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ShowChangedStreamSettingsWarningIsShould())
            {
                e.Handled = true;
                ClearDragItem();
                ShowChangedStreamSettingsWarningBeginInvoke();
                return;
            }
        }

        /// <summary>
        /// When the loaded control has no channels at all, the owning CommonConfigEditor, if there
        /// is one, shows help with a button that adds a channel. This reads _cmnConf, so Initialize
        /// must already have run with a config.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_cmnConf.ChannelsConfig.SecChannels.Any())
                return;

            var ownerEditor = this.FindAncestor<CommonConfigEditor>();
            ownerEditor?.ShowConfiguratorHelp(
                Localization.Strings.Configurator.CommonConfigEditor.ConfiguratorHelpHeaderNoCameras,
                Localization.Strings.Configurator.CommonConfigEditor.ConfiguratorHelpTextNoCameras,
                Localization.Strings.Configurator.CommonConfigEditor.ConfiguratorHelpButtonTextAddCamera,
                AddChannelFromHelp);
        }

        /// <summary>
        /// Forwards the call to the channel editor, if there is one.
        /// </summary>
        public void DetachOldEvents()
        {
            _channelEditor?.DetachOldEvents();
        }
    }
}
