/*
 * Edits security map layouts and the map switchers that cycle through them, on top of a shared
 * CommonConfig that Initialize must supply before any other handler runs. Initialize fills a tree
 * of objects and channels and two observable lists that mirror the config's maps and switchers.
 * Every add, delete and reorder is applied both to the config and to the matching list. Selecting
 * a map rebuilds the grid cells from the config's channel bindings. Assigning a channel to a cell,
 * by button or by drag and drop, updates the binding in the config and then the cell's displayed
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Gardalor.Config;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Interactivity;
using System.Windows.Data;
using Gardalor.GUI;
using System.Windows.Input;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for MapsConfigEditor.xaml
    /// </summary>
    public partial class MapsConfigEditor : UserControl
    {
        private CommonConfig commonConfig;
        private String currentUser;
        /// <summary>
        /// Cell panels in grid order; a panel's index in this list is the cell index passed to
        /// BindChannelToMap and returned by MapIndexBySecMap.
        /// </summary>
        private List<ChannelGridPanel> panels = new List<ChannelGridPanel>();
        /// <summary>
        /// Observable copy of commonConfig.SecMaps shown by lbMaps and cbMapsBox; each handler
        /// changes it together with the config so both keep the same order.
        /// </summary>
        private ObservableCollection<SecMap> maps;
        /// <summary>
        /// Observable copy of commonConfig.SecMapsSwitchers shown by lbMapsSwitchers, kept in step
        /// with the config in the same way.
        /// </summary>
        private ObservableCollection<SecMapsSwitcher> mapsSwitchers;
        /// <summary>
        /// Map whose bindings the grid shows; set in lbMaps_SelectionChanged and used by every bind
        /// and unbind call.
        /// </summary>
        private SecMap curMap = null;
        /// <summary>
        /// Window-relative point of the last left press, shared by the tree and grid drag handlers
        /// to measure drag distance.
        /// </summary>
        private Point dragChannelStartPoint;
        public MapsConfigEditor()
        {
            InitializeComponent();
            sbChannelSearch.DefaultText = Localization.Strings.GUI.ChannelCheckTree.SearchBoxDefaultText;
            // Each combo item shows a small preview grid of its type beside its description; the
            // GridTypes value is stored as the item's DataContext so
            // cbGridTypes_DataContextChanged can match it to a map's GridType.
            foreach (var grid in GridTypesHelper.SortedGridTypes)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.VerticalAlignment = VerticalAlignment.Center;
                StackPanel itemPanel = new StackPanel();
                itemPanel.Orientation = Orientation.Horizontal;
                ChannelsGrid chGrid = new ChannelsGrid();
                chGrid.GridType = grid;
                chGrid.Height = 30;
                chGrid.Width = 40;
                Border br = new Border();
                br.BorderBrush = Brushes.Black;
                br.BorderThickness = new Thickness(1);
                br.Margin = new Thickness(5);
                br.Child = chGrid;
                TextBlock txt = new TextBlock();
                txt.Margin = new Thickness(5);
                txt.Text = chGrid.Description;
                txt.VerticalAlignment = VerticalAlignment.Center;
                itemPanel.Children.Add(br);
                itemPanel.Children.Add(txt);
                item.Content = itemPanel;
                item.DataContext = grid;
                cbGridTypes.Items.Add(item);
            }
            // One panel per cell slot; lbMaps_SelectionChanged clears the same 262 indexes, so the
            // two counts have to stay equal.
            for (int i = 0; i < 262; i++)
            {
                ChannelGridPanel panel = new ChannelGridPanel();
                // A click toggles the panel's selection, which bSetChannel_Click and
                // bRemoveChannel_Click read through ChannelGridPanel.GetSelected.
                panel.MouseDown += new MouseButtonEventHandler(panel_MouseDown);
                panels.Add(panel);
                this.chGrid.SetPanel(i, panel);
            }
            // The maps list and the switchers list use separate command sets, so keyboard and menu
            // commands reach the list they target.
            lbMaps.CommandBindings.Add(new CommandBinding(MapsTreeCommands.MoveUp, MapMoveUp, CanMoveUp));
            lbMaps.CommandBindings.Add(new CommandBinding(MapsTreeCommands.MoveDown, MapMoveDown, CanMoveDown));
            lbMaps.CommandBindings.Add(new CommandBinding(MapsTreeCommands.Rename, MapRename));
            lbMaps.CommandBindings.Add(new CommandBinding(MapsTreeCommands.Delete, MapDelete));

            lbMapsSwitchers.CommandBindings.Add(new CommandBinding(TemplatesTreeCommands.MoveUp, MapSwitchersMoveUp, MapSwitchersCanMoveUp));
            lbMapsSwitchers.CommandBindings.Add(new CommandBinding(TemplatesTreeCommands.MoveDown, MapSwitchersMoveDown, MapSwitchersCanMoveDown));
            lbMapsSwitchers.CommandBindings.Add(new CommandBinding(TemplatesTreeCommands.Rename, MapSwitchersRename));
            lbMapsSwitchers.CommandBindings.Add(new CommandBinding(TemplatesTreeCommands.Delete, MapSwitchersDelete));
        }

        // Устанавливаем в режим редактирования выделенный элемент
        private void SetCurrentServerItemInEditMode(Boolean EditMode)
        {
            // Finds the EditableTextBlock inside the selected list row and switches its edit mode,
            // but only when that block allows editing.
            var item = lbMaps.ItemContainerGenerator.ContainerFromIndex(lbMaps.SelectedIndex) as ListBoxItem;
            var groupName = GUIcommon.FindChild(item, "", typeof(EditableTextBlock));
            if (groupName is EditableTextBlock)
            {
                var currentName = (groupName as EditableTextBlock);
                if (currentName.IsEditable)
                {
                    currentName.IsInEditMode = EditMode;
                }
            }
        }
        
        private void MapRename(object sender, ExecutedRoutedEventArgs e)
        {
            SetCurrentServerItemInEditMode(true);
        }
        
        private void MapDelete(object sender, ExecutedRoutedEventArgs e)
        {
            bDelMap_Click(sender, e);
        }
        
        private void MapMoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns when there is nothing above the selection, including when nothing is
            // selected (index -1).
            if (lbMaps == null || lbMaps.Items.Count <= 1 || lbMaps.SelectedIndex <= 0)
                return;
            var i = lbMaps.SelectedIndex;
            var item = lbMaps.SelectedItem;
            // The config is reordered first, then the observable list moves the same item by one,
            // for example from index 2 to 1. The selection is then set back to the moved item so
            // it stays selected.
            commonConfig.MoveMapUp(lbMaps.SelectedItem as SecMap);
            maps.Move(i, i - 1);
            lbMaps.SelectedItem = item;
        }
        
        private void MapMoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            // Also returns when nothing is selected; CanMoveDown reports true for index -1, so
            // this check is what stops that case.
            if (lbMaps == null || lbMaps.Items.Count <= 1 || lbMaps.SelectedIndex >= lbMaps.Items.Count-1 || lbMaps.SelectedIndex < 0)
                return;
            var i = lbMaps.SelectedIndex;
            var item = lbMaps.SelectedItem;
            commonConfig.MoveMapDown(lbMaps.SelectedItem as SecMap);
            maps.Move(i, i + 1);
            lbMaps.SelectedItem = item;
        }
        
        private void CanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lbMaps != null && lbMaps.Items.Count > 1 && lbMaps.SelectedIndex > 0)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        
        private void CanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no selection the index is -1, which passes this test; MapMoveDown returns in
            // that case.
            if (lbMaps != null && lbMaps.Items.Count > 1 && lbMaps.SelectedIndex < lbMaps.Items.Count - 1 ) 
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
       
        /// <summary>
        /// Ctrl+Up and Ctrl+Down run the move commands with lbMaps as the target, which reaches the
        /// CommandBindings added in the constructor.
        /// </summary>
        void lbMaps_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    MapsTreeCommands.MoveUp.Execute(null, this.lbMaps);
            }
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    MapsTreeCommands.MoveDown.Execute(null, this.lbMaps);
            }
        }



        //Проверяет, есть ли у пользователя доступ к данному каналу, исходя из настроек групп доступа. Если доступ запрещен - возвращает False
        private Boolean IsAllowedThisChannel(SecChannel secChannel, String curUser, CommonConfig cmnConf)
        {
            // Looks up the current user's group by name and tests it against the channel's
            // forbidden groups. It returns false only when that group is in both the real-time
            // list and the archive list.
            var channelBindings = cmnConf.ChannelsBindings;
            // When no user matches curUser, a new UserGroup is the value searched for in both
            // lists.
            UserGroup forbiddengroup = new UserGroup();
            foreach (User user in cmnConf.Users)
                if (user.Name == curUser)
                {
                    forbiddengroup = user.Group;
                    break;
                }
            // Throws if the channel id has no entry in ChannelsBindings.
            if (!(channelBindings[secChannel.Id].ForbiddenGroupsRT.Contains(forbiddengroup)) || !(channelBindings[secChannel.Id].ForbiddenGroupsArchive.Contains(forbiddengroup)))
            {
                return true;
            }
            return false;
        }

        public void Initialize(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig)
        {
            this.commonConfig = commonConfig;
			// The user name is read before the null check, so configuratorServerInfo must carry
			// credentials even when commonConfig is null.
			this.currentUser = configuratorServerInfo.credentials.AuthInfo.UserName;
            if (commonConfig != null)
            {
                tvAllChannels.Items.Clear();
                // обход дерева 
                Queue<SecObject> qSobj = new Queue<SecObject>();
                Queue<ItemsControl> qItemsControl = new Queue<ItemsControl>();
                qSobj.Enqueue(commonConfig.ChannelsConfig.RootSecObject);
                qItemsControl.Enqueue(tvAllChannels);
                while (qSobj.Count > 0)
                {
                    var item = qSobj.Dequeue();
                    ItemsControl parItem = qItemsControl.Dequeue();
                    foreach (var child in item.childObjects)
                    {
                        qSobj.Enqueue(child);
                        qItemsControl.Enqueue(AddSecObject(parItem, child));
                    }
                    foreach (var channel in item.channels)
                    {
                        AddChannel(parItem, channel);
                    }
                }

                // The lists get observable copies, and later edits update both the copy and the
                // config.
                maps = new ObservableCollection<SecMap>(commonConfig.SecMaps);
                lbMaps.ItemsSource = maps;
                cbMapsBox.ItemsSource = maps;
                // Selects the first map and switcher when there are any, which fills the grid and
                // the switcher rows through their SelectionChanged handlers.
                if (lbMaps.Items.Count > 0)
                {
                    lbMaps.SelectedIndex = 0;
                    cbMapsBox.SelectedIndex = 0;
                }
                mapsSwitchers = new ObservableCollection<SecMapsSwitcher>(commonConfig.SecMapsSwitchers);
                lbMapsSwitchers.ItemsSource = mapsSwitchers;
                if (lbMapsSwitchers.Items.Count > 0)
                    lbMapsSwitchers.SelectedIndex = 0;
            }
        }

        private void AddChannel(ItemsControl parItem, SecChannel channel)
        {
            // A tree node with a camera icon and a TextBlock bound two-way to the channel's Name;
            // DataContext holds the channel, which the drag, search and bSetChannel_Click code
            // read.
            var treeViewItem = new TreeViewItem();
            var itemPanel = new StackPanel();
            itemPanel.Orientation = Orientation.Horizontal;
            var itemIcon = new Image();
            itemIcon.Margin = new Thickness(5,0,5,0);
            itemIcon.Width = 16;
            itemIcon.Height = 16;
            itemIcon.Stretch = Stretch.Fill;
            itemIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Images/camera.png"));
            var itemValue = new TextBlock();
            itemPanel.Children.Add(itemIcon);
            itemPanel.Children.Add(itemValue);

            treeViewItem.Header = itemPanel;
            treeViewItem.DataContext = channel;
            Binding DcToNameBinding = new Binding();
            DcToNameBinding.Source = channel;
            DcToNameBinding.Mode = BindingMode.TwoWay;
            DcToNameBinding.Path = new System.Windows.PropertyPath("Name");
            itemValue.SetBinding(TextBlock.TextProperty, DcToNameBinding);
            itemValue.Margin = new Thickness(0, 0, 5, 0);
            parItem.Items.Add(treeViewItem);
            // Each parent node is expanded as children arrive, so the whole tree opens fully after
            // Initialize.
            if (parItem is TreeViewItem)
                (parItem as TreeViewItem).IsExpanded = true;
        }

        /// <summary>
        /// Same layout as AddChannel but with a building icon. It returns the new node so
        /// Initialize can queue it as the parent for the object's own children.
        /// </summary>
        private ItemsControl AddSecObject(ItemsControl parItem, SecObject childSobj)
        {
            var treeViewItem = new TreeViewItem();
            var itemPanel = new StackPanel();
            itemPanel.Orientation = Orientation.Horizontal;
            var itemIcon = new Image();
            itemIcon.Margin = new Thickness(5, 0, 5, 0);
            itemIcon.Width = 16;
            itemIcon.Height = 16;
            itemIcon.Stretch = Stretch.Fill;
            itemIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Images/building.png"));
            var itemValue = new TextBlock();
            itemPanel.Children.Add(itemIcon);
            itemPanel.Children.Add(itemValue);

            treeViewItem.Header = itemPanel;
            treeViewItem.DataContext = childSobj;
            Binding DcToNameBinding = new Binding();
            DcToNameBinding.Source = childSobj;
            DcToNameBinding.Mode = BindingMode.TwoWay;
            DcToNameBinding.Path = new System.Windows.PropertyPath("Name");
            itemValue.SetBinding(TextBlock.TextProperty, DcToNameBinding);
            itemValue.Margin = new Thickness(0, 0, 5, 0);
            parItem.Items.Add(treeViewItem);
            if (parItem is TreeViewItem)
                (parItem as TreeViewItem).IsExpanded = true;
            return treeViewItem;
        }

        private void panel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ChannelGridPanel panel = sender as ChannelGridPanel;
            // Clicking a panel toggles its selection on and off.
            panel.IsSelected = !panel.IsSelected;
        }

        private void bAddMap_Click(object sender, RoutedEventArgs e)
        {
            SecMap map = new SecMap();
            // The name number is the list count plus one, so with two maps the new one ends in "
            // 3".
            map.Name = string.Format(Localization.Strings.Configurator.MapsConfigEditor.NewProfileDefaultName + " {0}", maps.Count + 1);
            maps.Add(map);
            commonConfig.AddMap(map);
            lbMaps.SelectedItem = map;
            // Sets the map combo to the first map when it had no selection, so a map can be added
            // to a switcher right away.
            if (cbMapsBox.SelectedIndex == -1)
                cbMapsBox.SelectedIndex = 0;
        }

        private void bDelMap_Click(object sender, RoutedEventArgs e)
        {
            // Removes the map from the config and the list, removes every reference to it in each
            // switcher, and then removes its rows from the switcher contents list.
            SecMap map = lbMaps.SelectedItem as SecMap;
            if (map == null)
                return;
            this.commonConfig.RemoveMap(map);
            this.maps.Remove(map);
            foreach(var mapsSwitcher in mapsSwitchers)
            {
                // The comparison is by reference, so only this exact SecMap instance is removed
                // from each switcher.
                mapsSwitcher.Maps.RemoveAll(obj => (object)obj == (object)map);
            }
            // Rows are found by the Tag that AddMapInSwitcher sets, and collected first because
            // Items cannot change while it is being enumerated.
            List<WrapPanel> DeletedElems = new List<WrapPanel>();
            foreach(WrapPanel Item in lbMapsInSwitcher.Items)
            {
                if(Item.Tag == (object)map)
                {
                    DeletedElems.Add(Item);
                }
            }
            foreach(var Item in DeletedElems)
            {
                lbMapsInSwitcher.Items.Remove(Item);
            }
        }

        private void lbMaps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every cell is emptied first so channels from the previously shown map do not remain.
            for (int i = 0; i < 262; i++)
                panels[i].Channel = null;
            if (lbMaps.SelectedItem != null)
            {
                curMap = lbMaps.SelectedItem as SecMap;
                // Each channel binding that includes this map puts its channel into the cell index
                // stored for the map. For example, a binding that maps curMap to index 5 fills
                // panels[5].
                foreach (Guid id in commonConfig.ChannelsBindings.Keys)
                {
                    var chBind = commonConfig.ChannelsBindings[id];
                    if (chBind.MapContainsSecMap(curMap))
                    {
                        SecChannel ch = commonConfig.ChannelsConfig.GetChannel(id);
                        panels[chBind.MapIndexBySecMap(curMap)].Channel = ch;
                    }
                }
            }
            else
            {
                // With no map selected, the grid type combo is cleared as well; curMap keeps its
                // previous value.
                cbGridTypes.SelectedItem = null;
            }
        }

        private void cbGridTypes_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Drops any cell selection whenever the map context changes, so a cell from one map is
            // not carried over to the next.
            var panel = ChannelGridPanel.GetSelected();
            if (panel != null)
                panel.IsSelected = false;
            // The new DataContext is the map whose GridType the combo should show; the matching
            // item is the one whose stored GridTypes equals it.
            SecMap map = e.NewValue as SecMap;
            if (map == null)
            {
                cbGridTypes.SelectedItem = null;
                return;
            }
            foreach (ComboBoxItem item in cbGridTypes.Items)
            {
                if ((GridTypes)item.DataContext == map.GridType)
                    cbGridTypes.SelectedItem = item;
            }
        }

        private void cbGridTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the selected cell, then stores the chosen type on the map and applies it to
            // the grid. Setting the item from cbGridTypes_DataContextChanged also comes through
            // here and writes back the same value.
            var panel = ChannelGridPanel.GetSelected();
            if (panel != null)
                panel.IsSelected = false;
            var map = cbGridTypes.DataContext as SecMap;
            if (map == null)
            {
                this.chGrid.ClearGrid();
                return;
            }
            map.GridType = (GridTypes)((e.AddedItems[0] as ComboBoxItem).DataContext);
            this.chGrid.GridType = map.GridType;
        }

        private void bSetChannel_Click(object sender, RoutedEventArgs e)
        {
            // Needs a tree selection, a selected cell and a channel node; a selected object node
            // is not a SecChannel and ends the method.
            if (tvAllChannels.SelectedItem == null)
                return;
            ChannelGridPanel panel = ChannelGridPanel.GetSelected();
            if (panel == null)
                return;
            SecChannel channel = (tvAllChannels.SelectedItem as TreeViewItem).DataContext as SecChannel;
            if (channel == null)
                return;
            // Unbinds whatever channel the selected cell holds before binding the new one, so the
            // cell ends up with only the new channel.
            bRemoveChannel_Click(null,null);
            commonConfig.BindChannelToMap(channel.Id, curMap, panels.IndexOf(panel));
            // Any other cell that showed this channel is emptied, so the channel appears in only
            // one cell of the current map.
            foreach (ChannelGridPanel gridPanel in panels)
                if (gridPanel.Channel == channel)
                    gridPanel.Channel = null;
            panel.Channel = channel;
        }

        private void bRemoveChannel_Click(object sender, RoutedEventArgs e)
        {
            // Unbinds the selected cell's channel from the current map and empties the cell; it
            // does nothing without a selected, filled cell.
            ChannelGridPanel panel = ChannelGridPanel.GetSelected();
            if (panel == null)
                return;
            var channel = panel.Channel;
            if (channel == null)
                return;
            commonConfig.UnbindChannelFromMap(channel.Id, curMap);
            panel.Channel = null;
        }

        private void bAddMapSwitcher_Click(object sender, RoutedEventArgs e)
        {
            SecMapsSwitcher map = new SecMapsSwitcher();
            // Named like new maps: default name plus the count plus one.
            map.Name = string.Format(Localization.Strings.Configurator.MapsConfigEditor.NewTemplateDefaultName + " {0}", mapsSwitchers.Count + 1);
            mapsSwitchers.Add(map);
            commonConfig.AddMapSwitcher(map);
            lbMapsSwitchers.SelectedItem = map;
        }

        private void MapSwitchersRename(object sender, ExecutedRoutedEventArgs e)
        {
            // Puts the selected switcher's name into edit mode, in the same way as
            // SetCurrentServerItemInEditMode does for maps.
            var item = lbMapsSwitchers.ItemContainerGenerator.ContainerFromIndex(lbMapsSwitchers.SelectedIndex) as ListBoxItem;
            var mapSwitcherName = GUIcommon.FindChild(item, "", typeof(EditableTextBlock));
            if (mapSwitcherName is EditableTextBlock)
            {
                var currentName = (mapSwitcherName as EditableTextBlock);
                if (currentName.IsEditable)
                {
                    currentName.IsInEditMode = true;
                }
            }
        }

        private void MapSwitchersDelete(object sender, ExecutedRoutedEventArgs e)
        {
            bDelMapSwitcher_Click(sender, e);
        }

        private void MapSwitchersMoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            // Same guard and update order as MapMoveUp: config first, then the observable list,
            // then the selection is restored.
            if (lbMapsSwitchers == null || lbMapsSwitchers.Items.Count <= 1 || lbMapsSwitchers.SelectedIndex <= 0)
                return;
            var i = lbMapsSwitchers.SelectedIndex;
            var item = lbMapsSwitchers.SelectedItem;
            commonConfig.MoveMapsSwitcherUp(lbMapsSwitchers.SelectedItem as SecMapsSwitcher);
            mapsSwitchers.Move(i, i - 1);
            lbMapsSwitchers.SelectedItem = item;
        }

        private void MapSwitchersMoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            // Also guards the -1 selection, which MapSwitchersCanMoveDown lets through.
            if (lbMapsSwitchers == null || lbMapsSwitchers.Items.Count <= 1 || lbMapsSwitchers.SelectedIndex >= lbMapsSwitchers.Items.Count - 1 || lbMapsSwitchers.SelectedIndex < 0)
                return;
            var i = lbMapsSwitchers.SelectedIndex;
            var item = lbMapsSwitchers.SelectedItem;
            commonConfig.MoveMapsSwitcherDown(lbMapsSwitchers.SelectedItem as SecMapsSwitcher);
            mapsSwitchers.Move(i, i + 1);
            lbMapsSwitchers.SelectedItem = item;
        }

        private void MapSwitchersCanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lbMapsSwitchers != null && lbMapsSwitchers.Items.Count > 1 && lbMapsSwitchers.SelectedIndex > 0)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void MapSwitchersCanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lbMapsSwitchers != null && lbMapsSwitchers.Items.Count > 1 && lbMapsSwitchers.SelectedIndex < lbMapsSwitchers.Items.Count - 1)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Targets lbMapsSwitchers with the maps command set, whose bindings sit on lbMaps.
        /// </summary>
        private void lbMapsSwitchersSwitchers_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    MapsTreeCommands.MoveUp.Execute(null, this.lbMapsSwitchers);
            }
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    MapsTreeCommands.MoveDown.Execute(null, this.lbMapsSwitchers);
            }
        }

        private void bDelMapSwitcher_Click(object sender, RoutedEventArgs e)
        {
            // The contents list is cleared because its rows belong to the switcher being removed.
            SecMapsSwitcher map = lbMapsSwitchers.SelectedItem as SecMapsSwitcher;
            if (map == null)
                return;
            this.commonConfig.RemoveMapSwitcher(map);
            lbMapsInSwitcher.Items.Clear();
            this.mapsSwitchers.Remove(map);
        }

        private void bAddMapToSwitcher_Click(object sender, RoutedEventArgs e)
        {
            // Needs both a map in the combo and a selected switcher. The map is appended to the
            // switcher's Maps and gets a row at the end of the contents list, so rows and Maps
            // keep the same order.
            if (cbMapsBox.SelectedIndex == -1)
                return;
            SecMapsSwitcher switcher = lbMapsSwitchers.SelectedItem as SecMapsSwitcher;
            if (switcher == null)
                return;
            SecMap map = cbMapsBox.SelectedItem as SecMap;
            switcher.Maps.Add(map);
            AddMapInSwitcher(map);
        }
        /// <summary>
        /// Builds one contents row. Its children are always in the order text, delete, up, down,
        /// and lbMapsInSwitcher_SelectionChanged shows and hides children 1 to 3 by these
        /// positions. Tag holds the map for bDelMap_Click.
        /// </summary>
        private void AddMapInSwitcher(SecMap map)
        {
            WrapPanel mainItemPanel = new WrapPanel();
            mainItemPanel.Tag = map;
            // One-way binding, so renaming a map updates its name in every row that shows it.
            Binding mapName = new Binding
            {
                Source = map,
                Mode = BindingMode.OneWay,
                Path = new System.Windows.PropertyPath("Name")
            };
            TextBlock myTextBlock= new TextBlock
            {
                Margin = new Thickness(4)
            };

            myTextBlock.SetBinding(TextBlock.TextProperty, mapName);
            mainItemPanel.Children.Add(myTextBlock);
            // The three buttons start hidden and are shown only on the selected row.
            var button = new Button()
            {
                Visibility = Visibility.Hidden
            };
            Image imageMyButton = new Image
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.ico"))
            };
            button.Width = 20;
            button.Height = 20;
            button.Margin = new Thickness(4, 0, 0, 0);
            button.ToolTip = Localization.Strings.Configurator.MapsConfigEditor.DeleteMapFromTemplate;
            button.Content = imageMyButton;
            // Removes the map from the switcher that is selected at click time, and then removes
            // this row.
            button.Click += (sn, arg) =>
            {
                (lbMapsSwitchers.SelectedItem as SecMapsSwitcher).Maps.Remove(map);
                lbMapsInSwitcher.Items.Remove(mainItemPanel);
            };
            mainItemPanel.Children.Add(button);
            var buttonUp = new Button()
            {
                Visibility = Visibility.Hidden
            };
            Image imageButtonUp = new Image
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/Arr1_up.jpg"))
            };
            buttonUp.Width = 20;
            buttonUp.Height = 20;
            buttonUp.Margin = new Thickness(4, 0, 0, 0);
            buttonUp.ToolTip = Localization.Strings.Configurator.MapsConfigEditor.MoveUp;
            buttonUp.Content = imageButtonUp;
            buttonUp.Click += (sn, arg) =>
            {
                // The row's position is taken from the map's index in Maps, which works because
                // the rows mirror Maps one to one. IndexOf returns the first occurrence. For
                // example, with Maps A, B, C and up pressed on C: index 2, newIndex 1, giving A,
                // C, B. The row list moves the same way.
                SecMapsSwitcher currentSwitcher = lbMapsSwitchers.SelectedItem as SecMapsSwitcher;
                int index = currentSwitcher.Maps.IndexOf(map);
                var newIndex = index - 1;
                // On the first item newIndex is -1, so nothing moves.
                if (newIndex != -1)
                {
                    var selectedSecMap = currentSwitcher.Maps[index];
                    currentSwitcher.Maps.RemoveAt(index);
                    currentSwitcher.Maps.Insert(newIndex, selectedSecMap as SecMap);
                    var selectedListView = lbMapsInSwitcher.Items[index];
                    lbMapsInSwitcher.Items.RemoveAt(index);
                    lbMapsInSwitcher.Items.Insert(newIndex, selectedListView);
                }
            };
            mainItemPanel.Children.Add(buttonUp);
            var buttonDown = new Button()
            {
                Visibility = Visibility.Hidden
            };
            Image imageButtonDown = new Image
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/Arr1_down.jpg"))
            };
            buttonDown.Width = 20;
            buttonDown.Height = 20;
            buttonDown.Margin = new Thickness(4, 0, 0, 0);
            buttonDown.ToolTip = Localization.Strings.Configurator.MapsConfigEditor.MoveDown;
            buttonDown.Content = imageButtonDown;
            buttonDown.Click += (sn, arg) =>
            {
                SecMapsSwitcher currentSwitcher = lbMapsSwitchers.SelectedItem as SecMapsSwitcher;
                int index = currentSwitcher.Maps.IndexOf(map);
                var newIndex = index + 1;
                // On the last item newIndex equals Count, so nothing moves. For example, with A,
                // B, C and down on A: index 0 goes to 1, giving B, A, C.
                if(newIndex != currentSwitcher.Maps.Count)
                {
                    var selectedSecMap = currentSwitcher.Maps[index];
                    currentSwitcher.Maps.RemoveAt(index);
                    currentSwitcher.Maps.Insert(newIndex, selectedSecMap as SecMap);
                    var selectedListView = lbMapsInSwitcher.Items[index];
                    lbMapsInSwitcher.Items.RemoveAt(index);
                    lbMapsInSwitcher.Items.Insert(newIndex, selectedListView);
                }
            };
            mainItemPanel.Children.Add(buttonDown);
            lbMapsInSwitcher.Items.Add(mainItemPanel);
        }

        private void lbMapsInSwitcher_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when the selection is cleared. Otherwise it hides the buttons on every row
            // and then shows them on the row just selected.
            if (lbMapsInSwitcher.SelectedIndex == -1)
                return;
            foreach (WrapPanel elem in lbMapsInSwitcher.Items)
            {
                var childrens = elem.Children;
                childrens[1].Visibility = Visibility.Hidden;
                childrens[2].Visibility = Visibility.Hidden;
                childrens[3].Visibility = Visibility.Hidden;

            }
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var childrens = (lbMapsInSwitcher.SelectedItem as WrapPanel).Children;
                childrens[1].Visibility = Visibility.Visible;
                childrens[2].Visibility = Visibility.Visible;
                childrens[3].Visibility = Visibility.Visible;
            }
        }

        private void lbMapsSwitchers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a switcher binds the interval box to it and rebuilds the rows from its
            // Maps in order. A selection change with no added item leaves the rows as they are.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var SSmap = e.AddedItems[0] as SecMapsSwitcher;
                tbInterval.DataContext = SSmap;
                lbMapsInSwitcher.Items.Clear();
                foreach (var map in SSmap.Maps)
                {
                    AddMapInSwitcher(map);
                }
            }
        }

        private void lbMapsSwitchers_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    TemplatesTreeCommands.MoveUp.Execute(null, this.lbMapsSwitchers);
            }
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    TemplatesTreeCommands.MoveDown.Execute(null, this.lbMapsSwitchers);
            }
        }

        private void tvAllChannels_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Window-relative start point, compared against later moves to tell a click from a
            // drag.
            dragChannelStartPoint = e.GetPosition(null);
        }

        private void tvAllChannels_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(null);
            Vector diff = dragChannelStartPoint - position;
            // A drag starts only after the pointer moves past the system minimum distance on
            // either axis while the left button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    TreeViewItem lvi = GUIcommon.FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                    if (lvi == null)
                        return;
                    // The tree node's DataContext is carried under the "chDef" format. It is a
                    // SecChannel for camera nodes and a SecObject for group nodes.
                    DataObject dragData = new DataObject("chDef", (object)lvi.DataContext);
                    DragDrop.DoDragDrop(lvi, dragData, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Handles two payloads under "chDef": a SecChannel from the tree, or a ChannelGridPanel
        /// dragged from another cell. The target cell is the panel under the drop point.
        /// </summary>
        private void chGrid_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("chDef"))
                return;
            ChannelGridPanel panel = GUIcommon.FindAncestor<ChannelGridPanel>((DependencyObject)e.OriginalSource);
            if (panel == null)
                return;
            object dataFormatString = e.Data.GetData("chDef");
            // A tree channel, or a cell dropped on an empty cell, is a plain placement; a cell
            // dropped on a filled cell is a swap.
            if (dataFormatString is SecChannel || panel.Channel == null)
            {
                SecChannel channel;
                if (dataFormatString is SecChannel)
                {
                    channel = dataFormatString as SecChannel;
                    // chGrid_DragEnter selected the target cell, so this unbinds the target's
                    // current channel. Other cells showing the dropped channel are then emptied,
                    // as in bSetChannel_Click.
                    bRemoveChannel_Click((object)null, (RoutedEventArgs)null);
                    foreach (ChannelGridPanel channelGridPanel in panels)
                    {
                        if (channelGridPanel.Channel == channel)
                            channelGridPanel.Channel = null;
                    }
                }
                else
                {
                    // Moving a filled cell to an empty one unbinds its channel from the source
                    // cell and empties the source, and then binds the channel at the target below.
                    ChannelGridPanel channelGridPanel = dataFormatString as ChannelGridPanel;
                    if (channelGridPanel == null)
                        return;
                    channel = channelGridPanel.Channel;
                    commonConfig.UnbindChannelFromMap(channelGridPanel.Channel.Id, curMap);
                    channelGridPanel.Channel = null;
                }
                commonConfig.BindChannelToMap(channel.Id, curMap, panels.IndexOf(panel));
                panel.Channel = channel;
            }
            else
            {
                // Swap: both channels are unbound, then each is bound at the other's index. For
                // example, cell 3 holding X dropped on cell 7 holding Y leaves X at 7 and Y at 3.
                ChannelGridPanel draggedPanel = dataFormatString as ChannelGridPanel;
                commonConfig.UnbindChannelFromMap(draggedPanel.Channel.Id, curMap);
                commonConfig.UnbindChannelFromMap(panel.Channel.Id, curMap);
                commonConfig.BindChannelToMap(panel.Channel.Id, curMap, panels.IndexOf(draggedPanel));
                commonConfig.BindChannelToMap(draggedPanel.Channel.Id, curMap, panels.IndexOf(panel));
                SecChannel secChannel = panel.Channel;
                panel.Channel = draggedPanel.Channel;
                draggedPanel.Channel = secChannel;
            }
            // Marking the drop handled keeps it from bubbling to UserControl_Drop, which would
            // otherwise unbind the dragged cell.
            e.Handled = true;
        }
        private void chGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(null);
            Vector diff = dragChannelStartPoint - position;
            // Same distance test as the tree drag; only cells that hold a channel can be dragged,
            // and the payload is the panel itself.
            if (e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                ChannelGridPanel lvi = GUIcommon.FindAncestor<ChannelGridPanel>((DependencyObject)e.OriginalSource);
                if (lvi == null || lvi.Channel == null)
                    return;
                DataObject dataObject = new DataObject("chDef", lvi);
                DragDrop.DoDragDrop(lvi, dataObject, DragDropEffects.Move);
            }
        }

        private void chGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragChannelStartPoint = e.GetPosition((IInputElement)null);
        }

        /// <summary>
        /// Selects the cell under the pointer as the drag enters it, which the drop handler's call
        /// to bRemoveChannel_Click relies on.
        /// </summary>
        private void chGrid_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("chDef"))
            {
                ChannelGridPanel channelGridPanel = GUIcommon.FindAncestor<ChannelGridPanel>((DependencyObject)e.OriginalSource);
                if (channelGridPanel == null)
                    return;
                channelGridPanel.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// A cell drag dropped on this control outside a grid cell never reaches a handled
        /// chGrid_Drop. Here it unbinds that cell's channel from the current map and empties the
        /// cell.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("chDef"))
                return;
            object dataFormatString = e.Data.GetData("chDef");
            if (!(dataFormatString is ChannelGridPanel))
                return;
            ChannelGridPanel panel = (ChannelGridPanel)dataFormatString;
            panel.IsSelected = false;
            SecChannel channel = panel.Channel;
            if (channel == null)
                return;
            commonConfig.UnbindChannelFromMap(channel.Id, curMap);
            panel.Channel = null;
        }

        /// <summary>
        /// A channel dragged from the tree shows a no-drop effect at control level; drops on cells
        /// are handled by the grid handlers.
        /// </summary>
        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            object q = e.Data.GetData("chDef");
            if (q == null) return;
            if (q is SecChannel) e.Effects = DragDropEffects.None;
        }

        private void sbChannelSearch_TextChangedDelayed(object sender, EventArgs e)
        {
            // Case-insensitive substring filter on channel names. A breadth-first pass sets
            // channel visibility and pushes every group node in visiting order. Popping the stack
            // handles deeper groups before their ancestors.
            string searchText = this.sbChannelSearch.Text.ToLower();
            Queue<ItemsControl> queue = new Queue<ItemsControl>();
            Stack<ItemsControl> stack = new Stack<ItemsControl>();
            queue.Enqueue(this.tvAllChannels);
            while (queue.Count > 0)
            {
                foreach (ItemsControl control in queue.Dequeue().Items)
                {
                    if (control.DataContext is SecObject)
                    {
                        queue.Enqueue(control);
                        stack.Push(control);
                    }
                    else if (control.DataContext is SecChannel)
                    {
                        SecChannel secChannel = control.DataContext as SecChannel;
                        // An empty search shows every channel.
                        control.Visibility = string.IsNullOrEmpty(searchText) || secChannel.Name.ToLower().Contains(searchText) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            // A group stays visible if any direct child is visible. Children are settled before
            // their parent, so the result passes upward. For example, with group A holding group B
            // holding channel "Gate" and the search "ga", Gate, then B, then A become visible.
            while (stack.Count > 0)
            {
                ItemsControl itemsControl = stack.Pop();
                bool showGroup = false;
                if (string.IsNullOrEmpty(searchText))
                    showGroup = true;
                else
                {
                    foreach (ItemsControl internalItem in itemsControl.Items)
                    {
                        if (internalItem.Visibility == Visibility.Visible)
                        {
                            showGroup = true;
                            break;
                        }
                    }
                }
                itemsControl.Visibility = showGroup ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
