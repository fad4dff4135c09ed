/*
 * Edits the PTZ tours of one SecChannel through a list box of tours and a tree of the selected
 * tour's preset states. Assigning Channel copies the channel's PTZTours into an observable
 * collection bound to the list. Every later add, delete or move is applied to both that collection
 * and chDef.PTZTours, so the two keep the same order. Selecting a tour makes it the DataContext,
 * syncs the continue-type combo box and rebuilds the preset tree with one AddPreset call per
 * state. Tour commands are routed through command bindings on the list box, with Ctrl+Up and
 * Ctrl+Down as shortcuts for the move commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Tour;

namespace Configurator
{
    /// <summary>
    /// Static routed UI commands for the tour list, with localized texts. They are created once in
    /// the static constructor, so every binding and every caller shares the same command objects.
    /// </summary>
    public class ToursTreeCommands
    {
        private static RoutedUICommand moveUp;
        private static RoutedUICommand moveDown;
        private static RoutedUICommand rename;
        private static RoutedUICommand delete;

        static ToursTreeCommands()
        {
            moveUp = new RoutedUICommand(Localization.Strings.Configurator.ToursControl.MoveUp,
                                         "MoveUp", typeof(MapsTreeCommands));
            moveDown = new RoutedUICommand(Localization.Strings.Configurator.ToursControl.MoveDown,
                                         "MoveDown", typeof(MapsTreeCommands));
            rename = new RoutedUICommand(Localization.Strings.Configurator.ToursControl.Rename,
                                         "Rename", typeof(MapsTreeCommands));
            delete = new RoutedUICommand(Localization.Strings.Configurator.ToursControl.Delete,
                                         "Delete", typeof(MapsTreeCommands));
        }

        public static RoutedUICommand MoveUp
        {
            get { return moveUp; }
        }

        public static RoutedUICommand MoveDown
        {
            get { return moveDown; }
        }

        public static RoutedUICommand Rename
        {
            get { return rename; }
        }

        public static RoutedUICommand Delete
        {
            get { return delete; }
        }
    }

    /// <summary>
    /// Interaction logic for ToursControl.xaml
    /// </summary>
    public partial class ToursControl : UserControl
    {
        /// <summary>
        /// Channel being edited. It must be set before the add, delete or move handlers run,
        /// because they write to chDef.PTZTours.
        /// </summary>
        SecChannel chDef = null;
        public SecChannel Channel
        {
            get { return chDef; }
            set
            {
                chDef = value;
                // Clearing first drops any tours shown for a previously assigned channel.
                tours.Clear();
                foreach (var t in chDef.PTZTours)
                    tours.Add(t);
            }
        }

        /// <summary>
        /// Observable mirror of chDef.PTZTours that feeds lbTours. Its order must match the
        /// channel's list, because the move handlers use the same index in both.
        /// </summary>
        ObservableCollection<PtzTour> tours = new ObservableCollection<PtzTour>();

        public ToursControl()
        {
            InitializeComponent();

            lbTours.ItemsSource = tours;

            // These bindings on lbTours handle the commands when lbTours or an element inside it
            // is the target. Only the two move commands get CanExecute handlers here.
            lbTours.CommandBindings.Add(new CommandBinding(ToursTreeCommands.MoveUp,
                                new ExecutedRoutedEventHandler(ToursMoveUp), new CanExecuteRoutedEventHandler(CanMoveUp)));
            lbTours.CommandBindings.Add(new CommandBinding(ToursTreeCommands.MoveDown,
                                new ExecutedRoutedEventHandler(ToursMoveDown), new CanExecuteRoutedEventHandler(CanMoveDown)));
            lbTours.CommandBindings.Add(new CommandBinding(ToursTreeCommands.Rename,
                                new ExecutedRoutedEventHandler(TourRename)));
            lbTours.CommandBindings.Add(new CommandBinding(ToursTreeCommands.Delete,
                                new ExecutedRoutedEventHandler(TourDelete)));
        }

        /// <summary>
        /// Builds one tree item for a tour state and appends it to tvPresetsView. The header holds
        /// the preset number box and the delete, up and down buttons, and a child item holds the
        /// staying interval. The handlers are closures over preset and presetItem, so each button
        /// acts on its own state and item.
        /// </summary>
        void AddPreset(PtzTourState preset)
        {
            TreeViewItem presetItem = new TreeViewItem();

            presetItem.Margin = new Thickness(4);

            StackPanel namePanel = new StackPanel();
            namePanel.Orientation = Orientation.Horizontal;

            FilteredTextBox presetBox = new FilteredTextBox();
            presetBox.Height = 23;
            presetBox.Width = 40;
            presetBox.TextAlignment = TextAlignment.Right;
            presetBox.Type = FilteredTextBoxType.Integer;
            presetBox.Text = preset.PresetNum.ToString();
            presetBox.TextChanged += delegate(object s, TextChangedEventArgs a)
            {
                int pn;
                // Text that is empty or not a number leaves PresetNum unchanged, so the model
                // keeps the last valid number while the user types.
                if (int.TryParse(presetBox.Text, out pn))
                {
                    preset.PresetNum = pn;
                }
            };
            Label presetLabel = new Label();
            presetLabel.Content = Localization.Strings.Configurator.ToursControl.PresetNumber;
            presetLabel.VerticalAlignment = VerticalAlignment.Center;

            namePanel.Children.Add(presetLabel);
            namePanel.Children.Add(presetBox);

            Button delButton = new Button();
            delButton.Visibility = Visibility.Hidden;
            Image deleteImage = new Image();
            deleteImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/delete.ico"));
            delButton.Width = 20;
            delButton.Height = 20;
            delButton.Margin = new Thickness(4, 0, 0, 0);
            delButton.ToolTip = Localization.Strings.Configurator.ToursControl.DeletePreset;
            delButton.Content = deleteImage;
            delButton.Click += delegate(object sn, RoutedEventArgs arg)
            {
                (lbTours.SelectedItem as PtzTour).RemoveState(preset);
                // The state is removed from the selected tour, whose states are what the tree
                // shows, and then the tree item is dropped, so both stay aligned.
                tvPresetsView.Items.Remove(presetItem); 
            };
            namePanel.Children.Add(delButton);

            Button arrowUpButton = new Button();
            arrowUpButton.Visibility = Visibility.Hidden;
            Image arrowUpImage = new Image();
            arrowUpImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/Arr1_up.jpg"));
            arrowUpButton.Width = 20;
            arrowUpButton.Height = 20;
            arrowUpButton.Margin = new Thickness(4, 0, 0, 0);
            arrowUpButton.ToolTip = Localization.Strings.Configurator.ToursControl.MoveUp;
            arrowUpButton.Content = arrowUpImage;
            arrowUpButton.Click += delegate(object sn, RoutedEventArgs arg)
            {
                // The index is looked up at click time because earlier swaps may have moved this
                // item. The first item cannot move up.
                int idx = tvPresetsView.Items.IndexOf(presetItem);
                if (idx == 0)
                    return;
                SwapPresets(idx, idx - 1);
            };
            namePanel.Children.Add(arrowUpButton);

            Button arrowDownButton = new Button();
            arrowDownButton.Visibility = Visibility.Hidden;
            Image arrowDownImage = new Image();
            arrowDownImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/Arr1_down.jpg"));
            arrowDownButton.Width = 20;
            arrowDownButton.Height = 20;
            arrowDownButton.Margin = new Thickness(4, 0, 0, 0);
            arrowDownButton.ToolTip = Localization.Strings.Configurator.ToursControl.MoveDown;
            arrowDownButton.Content = arrowDownImage;
            arrowDownButton.Click += delegate(object sn, RoutedEventArgs arg)
            {
                int idx = tvPresetsView.Items.IndexOf(presetItem);
                // The last item cannot move down; for example, with three items idx 2 returns
                // here.
                if (idx == tvPresetsView.Items.Count - 1)
                    return;
                SwapPresets(idx, idx + 1);
            };
            namePanel.Children.Add(arrowDownButton);

            presetItem.Header = namePanel;
            // The action buttons stay Hidden rather than Collapsed until the item is selected, so
            // they keep their space and the header width does not change on selection.
            presetItem.Selected += delegate(object s, RoutedEventArgs e)
            {
                delButton.Visibility = Visibility.Visible;
                arrowDownButton.Visibility = Visibility.Visible;
                arrowUpButton.Visibility = Visibility.Visible;
            };
            presetItem.Unselected += delegate(object s, RoutedEventArgs e)
            {
                delButton.Visibility = Visibility.Hidden;
                arrowDownButton.Visibility = Visibility.Hidden;
                arrowUpButton.Visibility = Visibility.Hidden;
            };

            TreeViewItem statItem = new TreeViewItem();
            statItem.Margin = new Thickness(4);

            namePanel = new StackPanel();
            namePanel.Orientation = Orientation.Horizontal;
            presetLabel = new Label();
            presetLabel.Content = Localization.Strings.Configurator.ToursControl.StayingInterval;
            presetLabel.VerticalAlignment = VerticalAlignment.Center;
            FilteredTextBox intervalBox = new FilteredTextBox();
            intervalBox.Height = 23;
            intervalBox.TextAlignment = TextAlignment.Right;
            intervalBox.Type = FilteredTextBoxType.Integer;
            intervalBox.Width = 40;
            intervalBox.Text = preset.StayingInterval.ToString();
            intervalBox.TextChanged += delegate(object s, TextChangedEventArgs a)
            {
                int pn;
                // As with the preset box, invalid text leaves StayingInterval as it was.
                if (int.TryParse(intervalBox.Text, out pn))
                {
                    preset.StayingInterval = pn;
                }
            };

            namePanel.Children.Add(presetLabel);
            namePanel.Children.Add(intervalBox);

            presetLabel = new Label();
            presetLabel.Content = Localization.Strings.Configurator.ToursControl.DefaultTimeUnits;
            presetLabel.VerticalAlignment = VerticalAlignment.Center;

            namePanel.Children.Add(presetLabel);

            statItem.Header = namePanel;
            presetItem.Items.Add(statItem);

            tvPresetsView.Items.Add(presetItem);
        }

        /// <summary>
        /// Moves a preset in both the tree and the selected tour's States so the two keep the same
        /// order. For example, from 2 to 1 takes tree item 2 out and inserts it at 1, then removes
        /// state 2 and reinserts it at 1. Callers pass adjacent indices already checked to be in
        /// range.
        /// </summary>
        void SwapPresets(int from, int to)
        {
            object presetItem = tvPresetsView.Items[from];
            tvPresetsView.Items.RemoveAt(from);
            tvPresetsView.Items.Insert(to, presetItem);
            PtzTour ht = lbTours.SelectedItem as PtzTour;
            // The state at from is read before RemoveStateAt, because after the removal that index
            // points to the next state.
            PtzTourState hs = ht.States.ElementAt(from);
            ht.RemoveStateAt(from);
            ht.InsertState(to, hs);
        }

        /// <summary>
        /// Adds a new state to the selected tour and to its tree, and does nothing when no tour is
        /// selected.
        /// </summary>
        private void bAddPreset_Click(object sender, RoutedEventArgs e)
        {
            if (lbTours.SelectedItem == null)
                return;
            int def;
            // A default interval box that is empty or not numeric falls back to the number kept as
            // a string in the box's Tag.
            if (string.IsNullOrEmpty(ftbDefaultInterval.Text) || !int.TryParse(ftbDefaultInterval.Text, out def))
            {
                def = int.Parse(ftbDefaultInterval.Tag as string);
            }

            PtzTour curt = lbTours.SelectedItem as PtzTour;

            // A new preset number follows the last state's number: if the last has PresetNum 5,
            // the new one gets 6. An empty tour starts at 1.
            int preset = 1;
            if (curt.States.Count() != 0)
                preset = curt.States.Last().PresetNum + 1;

            PtzTourState st = new PtzTourState(preset, def);

            curt.AddState(st);
            // The state is appended to the tour and its item to the tree, so both lists end with
            // it at the same index.
            AddPreset(st);
        }

        /// <summary>
        /// Ctrl+Up and Ctrl+Down, with either Ctrl key, run the move commands with lbTours as the
        /// target, which reaches the bindings set up in the constructor.
        /// </summary>
        private void EditableListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    ToursTreeCommands.MoveUp.Execute(null, lbTours);
            }
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    ToursTreeCommands.MoveDown.Execute(null, lbTours);
            }
        }

        private void SetCurrentServerItemInEditMode(bool EditMode)
        {
            // Finds the EditableTextBlock inside the selected item's generated container. Edit
            // mode changes only when that block is editable.
            DependencyObject dependencyObject = GUIcommon.FindChild((lbTours.ItemContainerGenerator.ContainerFromIndex(lbTours.SelectedIndex) as ListBoxItem), "", typeof(EditableTextBlock));

            if (dependencyObject is EditableTextBlock)
            {
                EditableTextBlock editableTextBlock = dependencyObject as EditableTextBlock;
                if (editableTextBlock.IsEditable)
                    editableTextBlock.IsInEditMode = EditMode;
            }
        }

        private void TourRename(object sender, ExecutedRoutedEventArgs e)
        {
            SetCurrentServerItemInEditMode(true);
        }

        private void TourDelete(object sender, ExecutedRoutedEventArgs e)
        {
            bDelTour_Click(sender, e);
        }

        private void ToursMoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            // Needs at least two tours and a selection below the top. For example, selected index
            // 2 moves to 1 in the observable list, and the same tour is removed at 2 and
            // reinserted at 1 in chDef.PTZTours.
            if (lbTours != null && lbTours.Items.Count > 1 && lbTours.SelectedIndex > 0)
            {
                int curind = lbTours.SelectedIndex;
                object curItem = lbTours.SelectedItem;
                tours.Move(curind, curind - 1);
                chDef.PTZTours.RemoveAt(curind);
                chDef.PTZTours.Insert(curind - 1, curItem as PtzTour);
                // Selecting the moved tour again keeps it selected, so repeated Ctrl+Up keeps
                // moving the same tour.
                lbTours.SelectedItem = curItem;
            }
        }

        private void ToursMoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            // The SelectedIndex >= 0 check keeps the no-selection case (-1) from moving anything,
            // and the last tour cannot move down.
            if (lbTours != null && lbTours.Items.Count > 1 && 
                lbTours.SelectedIndex < lbTours.Items.Count - 1 && lbTours.SelectedIndex >= 0)
            {
                int curind = lbTours.SelectedIndex;
                object curItem = lbTours.SelectedItem;
                tours.Move(curind, curind + 1);
                chDef.PTZTours.RemoveAt(curind);
                chDef.PTZTours.Insert(curind + 1, curItem as PtzTour);
                lbTours.SelectedItem = curItem;
            }
        }

        /// <summary>
        /// Enables Move Up under the same conditions that ToursMoveUp checks before moving.
        /// </summary>
        private void CanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lbTours != null && lbTours.Items.Count > 1 && lbTours.SelectedIndex > 0)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lbTours != null && lbTours.Items.Count > 1 && lbTours.SelectedIndex < lbTours.Items.Count - 1)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Removes the selected tour from both lists, and does nothing when there is no selection.
        /// Removing the selected item from the bound collection clears the list selection, so
        /// lbTours_SelectionChanged empties the preset tree.
        /// </summary>
        private void bDelTour_Click(object sender, RoutedEventArgs e)
        {
            PtzTour ct = lbTours.SelectedItem as PtzTour;
            if (ct == null)
                return;
            tours.Remove(ct);
            chDef.PTZTours.Remove(ct);
        }

        private void bAddTour_Click(object sender, RoutedEventArgs e)
        {
            // The default name numbers the tour by the count plus one: with 3 tours the new one
            // gets the default name followed by 4.
            PtzTour st = new PtzTour(
                            string.Format("{0} {1}", Localization.Strings.Configurator.ToursControl.NewTourDefaultName, chDef.PTZTours.Count + 1));
            tours.Add(st);
            chDef.PTZTours.Add(st);

            // When nothing is selected, index 0 is selected so that a tour is shown right away.
            if (lbTours.SelectedItem == null)
                lbTours.SelectedIndex = 0;
        }

        private void lbTours_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No added item means the selection was cleared, so the tree and DataContext are reset
            // and no stale tour stays editable.
            if (e.AddedItems == null || e.AddedItems.Count == 0)
            {
                tvPresetsView.Items.Clear();
                this.DataContext = null;
            }
            else
            {
                PtzTour tour = e.AddedItems[0] as PtzTour;
                // DataContext is set before the combo box index because changing SelectedIndex
                // fires cbContinueType_SelectionChanged, which writes to the DataContext tour. In
                // the other order, the previous tour would receive this tour's type.
                this.DataContext = tour;
                // Index 0 stands for Cycle, and index 1 for any other continue type.
                cbContinueType.SelectedIndex = tour.ContinueType == PtzTourContinueType.Cycle ? 0 : 1;
                tvPresetsView.Items.Clear();
                // Rebuilding in States order keeps each tree index equal to its state index, which
                // SwapPresets relies on.
                foreach (PtzTourState state in tour.States)
                {
                    AddPreset(state);
                }
            }
        }

        /// <summary>
        /// Writes the choice back to the current tour: index 1 gives FromCurrent and any other
        /// index gives Cycle. Nothing happens while no tour is the DataContext.
        /// </summary>
        private void cbContinueType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is PtzTour))
                return;
            (DataContext as PtzTour).ContinueType =
                cbContinueType.SelectedIndex == 1 ? PtzTourContinueType.FromCurrent : PtzTourContinueType.Cycle;
        }
    }
}
