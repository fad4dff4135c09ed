/*
 * Lets the user build a scheduled task's ordered action list, adding and editing entries through
 * ScheduleActionSelector dialogs and deleting or reordering them in a list box. Initialize must
 * run first: it keeps the task's own action list and builds one ListBoxItem per action, tagged
 * with that action. Each handler changes actionsList and the list box together so that index i
 * refers to the same action in both, then calls CheckSettings to update the wizard's Next button.
 * Apply hands the list back to the output task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Gardalor.Schedule;
using Gardalor.Config;
using Gardalor.Action_;

namespace Configurator
{
    public partial class ScheduleWizardActionsPage : UserControl, IScheduleWizardPage
    {
        private ScheduleWizard parentWizard = null;
        /// <summary>
        /// Same List instance as the initial task's Actions, so adds, removes, swaps and
        /// replacements made here also change that task's list.
        /// </summary>
        private List<IAction> actionsList = null;
        private SecChannel chDef = null;
        private IActionHost actionHost = null;

        public ScheduleWizardActionsPage()
        {
            InitializeComponent();
        }

        public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask)
        {
            parentWizard = parent;
            actionsList = initTask.Actions;

            actionsListBox.Items.Clear();
            this.chDef = chDef;
            this.actionHost = actionHost;

            foreach (IAction act in actionsList)
            {
                ListBoxItem newItem = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                TextBlock nameBlock = new TextBlock();
                // The display name comes from the registry entry looked up by the action's runtime
                // type GUID; the description follows it in green.
                nameBlock.Text = TypeRegistry.GetInstance().ServerActionTypes[((IAction)act).GetType().GUID].GUIName;
                TextBlock descrBlock = new TextBlock();
                descrBlock.Margin = new Thickness(4, 0, 0,0);
                descrBlock.Foreground = System.Windows.Media.Brushes.Green;
                // A null or empty description gives empty text, while "Backup" becomes "[Backup]".
                descrBlock.Text = String.IsNullOrEmpty(act.Description) ? String.Empty : "[" + act.Description + "]";

                sp.Children.Add(nameBlock);
                sp.Children.Add(descrBlock);
                newItem.Content = sp;
                newItem.Tag = (IAction)act;
                actionsListBox.Items.Add(newItem);
            }

            CheckSettings();
        }


        public void Apply(ref ScheduledTask outTask)
        {
            outTask.Actions = actionsList;
        }

        private void bAddAction_Click(object sender, RoutedEventArgs e)
        {
            // A null second argument opens the selector for a new action, whereas the edit handler
            // passes the existing one.
            ScheduleActionSelector actSel = new ScheduleActionSelector(this.actionHost, null);
            actSel.Owner = Gardalor.GUI.GUIcommon.FindActiveWindow();
            if (actSel.ShowDialog() == true)
            {
                IAction action = actSel.Result;
                actionsList.Add(action);

                ListBoxItem newItem = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                TextBlock nameBlock = new TextBlock();
                nameBlock.Text = TypeRegistry.GetInstance().ServerActionTypes[action.GetType().GUID].GUIName;
                TextBlock descrBlock = new TextBlock();
                descrBlock.Margin = new Thickness(4, 0, 0, 0);
                descrBlock.Foreground = System.Windows.Media.Brushes.Green;
                descrBlock.Text = String.IsNullOrEmpty(action.Description) ? String.Empty : "["+action.Description+"]";

                sp.Children.Add(nameBlock);
                sp.Children.Add(descrBlock);
                newItem.Content = sp;
                newItem.Tag = action;
                actionsListBox.Items.Add(newItem);
            }

            CheckSettings();
        }

        private void CheckSettings()
        {
            // parentWizard is null until Initialize runs; Next stays enabled only while the list
            // holds at least one action.
            if (parentWizard != null)
                parentWizard.CanGoNextPage = (actionsList.Count != 0);
        }

        private void bDelActions_Click(object sender, RoutedEventArgs e)
        {
            if (actionsListBox.SelectedIndex == -1)
                return;

            // Removes by the same index from both collections, which relies on them being kept in
            // the same order.
            actionsList.RemoveAt(actionsListBox.SelectedIndex);
            actionsListBox.Items.Remove(actionsListBox.SelectedItem);
            CheckSettings();
        }

        /// <summary>
        /// Callers pass the selected index as from and an adjacent index as to. The list entries
        /// are swapped, then the selected item is removed and reinserted at to, which for
        /// neighbours equals a swap. Example: [A,B,C] with B selected, move up (1 to 0): the list
        /// becomes [B,A,C]; the box removes index 1 giving [A,C], inserts B at 0 giving [B,A,C],
        /// and selects index 0.
        /// </summary>
        private void SwapItems(int from, int to)
        {
            object tmp = actionsList[to];
            actionsList[to] = actionsList[from];
            actionsList[from] = (IAction)tmp;

            object sel = actionsListBox.SelectedItem;
            actionsListBox.Items.RemoveAt(from);
            actionsListBox.Items.Insert(to, sel);
            actionsListBox.SelectedIndex = to;
        }

        private void bMoveUp_Click(object sender, RoutedEventArgs e)
        {
            // No selection (-1) or the top item (0) cannot move up.
            if (actionsListBox.SelectedIndex < 1)
                return;

            SwapItems(actionsListBox.SelectedIndex, actionsListBox.SelectedIndex-1);
        }

        private void bMoveDown_Click(object sender, RoutedEventArgs e)
        {
            // No selection or the last item cannot move down.
            if (actionsListBox.SelectedIndex < 0 || actionsListBox.SelectedIndex == actionsListBox.Items.Count-1)
                return;

            SwapItems(actionsListBox.SelectedIndex, actionsListBox.SelectedIndex + 1);
        }

        private void bEditAction_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedItem = actionsListBox.SelectedValue as ListBoxItem;
            if (selectedItem == null)
                return;

            ScheduleActionSelector actSel = new ScheduleActionSelector(this.actionHost, selectedItem.Tag as IAction);
            if (actSel.ShowDialog() == true)
            {
                IAction action = actSel.Result;

                (((StackPanel)selectedItem.Content).Children[0] as TextBlock).Text = TypeRegistry.GetInstance().ServerActionTypes[action.GetType().GUID].GUIName;
                (((StackPanel)selectedItem.Content).Children[1] as TextBlock).Text = String.IsNullOrEmpty(action.Description) ? String.Empty : "[" + action.Description + "]";
                // Finds the old action by its tagged reference and replaces it in place, keeping
                // the list order.
                actionsList[actionsList.IndexOf(selectedItem.Tag as IAction)] = action;
                selectedItem.Tag = action;
            }
            CheckSettings();
        }

        private void actionsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the edit handler; with nothing selected it returns without opening a dialog.
            bEditAction_Click(sender, new RoutedEventArgs());
        }

    }
}
