/*
 * Lets the user pick one schedulable action type, configure it and get it back through Result
 * after OK. The constructor adds one combo item for each server action type that needs no event
 * argument. Each item's Tag holds an action object. For the type that matches the action being
 * edited, this is a deep copy of that action. For every other type, it is a fresh, initialized
 * instance. Selecting an item makes its Tag the current action and shows that action's settings
 * control. OK is accepted only when that action reports itself configured.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Schedule;
using GUISDK.Controls;
using CommonTools;
using Localization.Strings.Configurator.ScheduleWizardFolder;

namespace Configurator.TabAutomation.TabSchedule
{
    /// <summary>
    /// Interaction logic for ScheduleActionSelector.xaml
    /// </summary>
    public partial class ScheduleActionSelector : Window
    {
        /// <summary>
        /// Replaced with the selected item's Tag on every selection change; Result returns it.
        /// </summary>
        private IAction _currentAction;
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly SecChannel _chDef;
        private readonly IPluginClientToolSet _pluginClientToolSet;

        public ScheduleActionSelector(IActionHost actionHost, SecChannel chDef, IPluginClientToolSet pluginClientToolSet, IActionSettingsControlFactory actionSettingsControlFactory, IAction action = null)
        {
            // The selection handler reads this factory, _chDef and _pluginClientToolSet, and all
            // three are set before the loop below assigns SelectedIndex.
            _actionSettingsControlFactory = actionSettingsControlFactory;
            InitializeComponent();

            _chDef = chDef;
            _pluginClientToolSet = pluginClientToolSet;
            Guid? actionGuid = null;

            // With a null action, actionGuid stays null, the GUID comparison below is false for
            // every type, and every item gets a fresh instance.
            if (action != null)
                actionGuid = action.GetType().GUID;

            foreach (var actDescr in PluginManager.Instance.ServerActionTypes.Values)
            {
                if (!actDescr.NeedsEventArgument)
                {
                    var combItem = new ComboBoxItem { Content = actDescr.Name };
                    int index = ActionsComboBox.Items.Add(combItem);
                    if (actionGuid == actDescr.ActionType.GUID)
                    {
                        // Editing works on a deep copy, so the caller's action is left as it was;
                        // the copy gets the host but goes through no initiator change.
                        var actionCopy = ObjectCopier.DeepCopy(action);
                        actionCopy.Initialize(actionHost);
                        combItem.Tag = actionCopy;
                        ActionsComboBox.SelectedIndex = index;
                    }
                    else
                    {
                        // Each item keeps its own instance in Tag, so settings entered for one
                        // action survive switching to another and back. If the type is not an
                        // IAction, the item gets no Tag.
                        var act = (Activator.CreateInstance(actDescr.ActionType) as IAction);
                        ActionDependencyInjector.InjectDependencies(act as InternalAction);
                        if (act != null)
                        {
                            act.Initialize(actionHost);
                            AssignInitiatorOfActionToScheduleTask(act);
                            combItem.Tag = act;
                        }
                    }
                    
                }
            }



            // SelectedValue is still null when no item matched the edited action's type, and the
            // first listed action is then preselected.
            if (ActionsComboBox.SelectedValue == null &&
                ActionsComboBox.Items.Count > 0)
                ActionsComboBox.SelectedIndex = 0;
        }

        private void actionsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {        

            _currentAction = (IAction)((ComboBoxItem)ActionsComboBox.SelectedValue).Tag;

            // A new provider is built on each selection; when it returns no control for the
            // action, the settings area is collapsed.
            var aSettingsGuiProvider = new ActionSettingsGuiControlProvider(_actionSettingsControlFactory);
            object gui = aSettingsGuiProvider.GetGuiControlForAction(_currentAction);

            if (gui != null)
            {
                // Settings controls for report actions also get the plugin tool set and channel
                // given to the constructor.
                if (_currentAction is ISendScheduledReportAction)
                {
                    var scheduleReportControl = (ISendScheduledReportActionSettingsControl)gui;
                    scheduleReportControl.PluginClientToolSet = _pluginClientToolSet;
                    scheduleReportControl.SecChannel = _chDef;
                }
                PathSettingsBox.Visibility = Visibility.Visible;
                PathSettingsBox.Content = gui;
            }
            else
            {
                PathSettingsBox.Visibility = Visibility.Collapsed;
            }
            
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (ActionsComboBox.SelectedIndex == -1)
                return;

            // An action that is not fully configured keeps the dialog open with an error message
            // instead of returning.
            if (!_currentAction.IsConfigurated)
            {
                McMessageBox.Show(this, Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleActionSelector.ActionIncorrectConfigured,
                                  Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleActionSelector.ActionIncorrectConfiguredTitle,
                                  McMessageBoxButton.Button0, MessageBoxType.Error);
                return;
            }
            DialogResult = true;
        }

        /// <summary>
        /// Set on every selection, so it holds the last selected action even after Cancel; it is
        /// the copy or fresh instance from the combo box, never the object passed in.
        /// </summary>
        public IAction Result
        {
            get { return _currentAction; }
        }

        /// <summary>
        /// Marks enable and disable recording actions as started by a scheduled task, leaving other
        /// types unchanged; only freshly created instances pass through here.
        /// </summary>
        private void AssignInitiatorOfActionToScheduleTask(IAction action)
        {
            if (action is EnableRecAction)
                ((EnableRecAction)action).Initiator = RecordInitiatorTypes.Task;
            else if (action is DisableRecAction)
                ((DisableRecAction)action).Initiator = RecordInitiatorTypes.Task;
        }
    }
}
