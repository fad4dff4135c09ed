/*
 * Drives the channel's scenario tab, with one ScenarioItemVm for each event that has handlers on
 * the channel, each listing its actions. The list is rebuilt from PluginManager's event
 * descriptions and the channel's EventHandlers after each add, delete or closed action editor,
 * rather than patched in place, and the selection is restored afterwards. Adding a task or an
 * action runs an AddScenarioVm dialog, builds a new action of the chosen type and opens
 * ScenarioActionEditorVm in adding mode, which puts the action into the channel only on Ok.
 * Editing an existing action opens the same editor in edit mode with the action's index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization.Strings.Configurator;
using Localization.Strings.Configurator.ScheduleWizardFolder;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ScenarioListVm : BaseViewModel
    {
        private readonly SecChannel _chDef;
        private readonly IWindowPresenter _windowPresenter;
        private readonly CommonConfig _commonConfig;
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly IUserInteractiveService _userInteractiveService;

        public ScenarioListVm(IChannelGeneralSettings channelGeneralSettings, IWindowPresenter windowPresenter
                              , CommonConfig commonConfig, IActionSettingsControlFactory actionSettingsControlFactory
                              , bool canModifyScenarios, IUserInteractiveService userInteractiveService)
        {
            // Only the concrete ChannelGeneralSettings exposes the SecChannel this view model
            // edits, so any other implementation is rejected.
            if (channelGeneralSettings is not ChannelGeneralSettings channelBase)
            {
                throw new ArgumentException("expected ChannelGeneralSettings");
            }

            _chDef = channelBase.SecChannel;
            _windowPresenter = windowPresenter;
            _commonConfig = commonConfig;
            _actionSettingsControlFactory = actionSettingsControlFactory;
            _userInteractiveService = userInteractiveService;
            CanModifyScenarios = canModifyScenarios;
            Scenarios = new ObservableCollection<ScenarioItemVm>();
            // Scenarios must exist before the rebuild fills it; afterwards the first scenario is
            // selected, or none when the channel has no handled events.
            ReInitializeScenarios();

            AddTaskCommand = new RelayCommand(AddTask);
            AddActionCommand = new RelayCommand(AddAction);

            SelectedScenario = Scenarios.FirstOrDefault();
        }
        
        public ICommand AddTaskCommand { get; }
        
        public ICommand AddActionCommand { get; }
        
        public ObservableCollection<ScenarioItemVm> Scenarios
        {
            get => NotifyPropertyGet(() => Scenarios);
            private set => NotifyPropertySet(() => Scenarios, value);
        }

        public ScenarioItemVm SelectedScenario
        {
            get => NotifyPropertyGet(() => SelectedScenario);
            set => NotifyPropertySet(() => SelectedScenario, value);
        }

        public bool CanModifyScenarios
        {
            get => NotifyPropertyGet(() => CanModifyScenarios);
            private set => NotifyPropertySet(() => CanModifyScenarios, value);
        }

        private void AddTask(object o)
        {
            var vm = new AddScenarioVm(ScheduleWizardActionsPage.TaskAdding, _chDef, null);
            
            // isOk is set only by the SuccesfullyOk handler; if it is still false after
            // ShowOkCancel returns, nothing is added.
            var isOk = false;
            vm.SuccesfullyOk += () => isOk = true;
            var options = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
            _windowPresenter.ShowOkCancel(vm, options);
            if (!isOk)
            {
                return;
            }

            AddActionInScenario(vm);
        }
        
        private void AddAction(object o)
        {
            // Reads the selected scenario's event id and name, so a scenario must be selected
            // before this command runs.
            var forAddScenarioVm = new ScenarioItemForAddVm(SelectedScenario.EventDescription.GUID, SelectedScenario.Name);
            var vm = new AddScenarioVm(ScheduleWizardActionsPage.ActionAdding, _chDef, forAddScenarioVm);
            
            var isOk = false;
            vm.SuccesfullyOk += () => isOk = true;
            var options = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
            _windowPresenter.ShowOkCancel(vm, options);

            if (!isOk)
            {
                return;
            }

            AddActionInScenario(vm);
        }

        private void AddActionInScenario(AddScenarioVm addScenario)
        {
            var newScenario = addScenario.SelectedScenario;
            var actionItemForAddVm = addScenario.SelectedAction;
            var item = GetItemOnAddAction(actionItemForAddVm);

            // Index -1 goes with adding mode, where the editor adds the action to the event's list
            // on Ok. The rebuild then shows the result, and the scenario is selected by its event
            // id, or nothing is selected if no rebuilt item has that id.
            OpenEditingAction(newScenario.ScenarioId, item, true, -1, actionItemForAddVm.Name);

            ReInitializeScenarios();

            var scenarioItemVm = Scenarios.FirstOrDefault(a => a.EventDescription.GUID == newScenario.ScenarioId);

            SelectedScenario = scenarioItemVm;
        }

        private Gardalor.Scenario.ScenarioAction GetItemOnAddAction(ActionItemForAddVm scenarioActionToAdd)
        {
            Type type = scenarioActionToAdd.ActionType;
            var scenarioAction = new Gardalor.Scenario.ScenarioAction();

            // The action is created through the type's parameterless constructor; an exception
            // here or in the steps below is logged and the method returns null.
            try
            {
                scenarioAction.Action = Activator.CreateInstance(type) as IAction;
                ActionDependencyInjector.InjectDependencies(scenarioAction.Action as InternalAction);

                // Type-specific defaults: record enable and disable actions get Programm as their
                // initiator, camera output actions get a repeat interval of 1 ms and mobile push
                // actions one of 60000 ms. Other types keep their defaults.
                if (scenarioAction.Action is EnableRecAction enableRecAction)
                {
                    enableRecAction.Initiator = RecordInitiatorTypes.Programm;
                }
                else if (scenarioAction.Action is DisableRecAction disableRecAction)
                {
                    disableRecAction.Initiator = RecordInitiatorTypes.Programm;
                }
                else if (scenarioAction.Action is SetCameraOutputAction)
                {
                    scenarioAction.RepeatIntervalMs = 1;
                }
                else if (scenarioAction.Action is MobilePushServiceAction)
                {
                    scenarioAction.RepeatIntervalMs = 60000;
                }

                // The new action is owned by this channel and also lists it as a target channel.
                scenarioAction.OwnerChannelId = _chDef.Id;
                scenarioAction.ChannelIdList.Add(_chDef.Id);

                return scenarioAction;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "error initial action");
                return null;
            }
        }

        private void ItemOnDeleteMenuActionExecuted(ScenarioItemVm scenarioItemVm)
        {
            // Drops the event's whole entry with all of its actions, then rebuilds and selects the
            // first remaining scenario.
            _chDef.EventHandlers.Remove(scenarioItemVm.EventDescription.GUID);
            ReInitializeScenarios();
            SelectedScenario = Scenarios.FirstOrDefault();
        }

        private void OnCancelEditAction()
        {
            // Runs after the editor closes with either Ok or Cancel. The selected event id and
            // action position are captured before the rebuild replaces every item view model, and
            // are then used to find the matching new ones.
            var selectedScenario = SelectedScenario?.EventDescription.GUID;
            var selectedActionIndex = SelectedScenario?.ScenarioActions.IndexOf(SelectedScenario.SelectedAction);

            ReInitializeScenarios();
            var scenarioItemVm = Scenarios.FirstOrDefault(a => a.EventDescription.GUID == selectedScenario);
            SelectedScenario = scenarioItemVm;
            if (SelectedScenario != null && selectedActionIndex.HasValue)
            {
                // If the old position no longer exists, the indexer throws and the first action,
                // or null, is selected instead. For example, IndexOf gives -1 when no action was
                // selected.
                try
                {
                    var scenarioActionItemVm = SelectedScenario.ScenarioActions[selectedActionIndex.Value];
                    SelectedScenario.SelectedAction = scenarioActionItemVm;
                }
                catch (Exception)
                {
                    SelectedScenario.SelectedAction = SelectedScenario.ScenarioActions.FirstOrDefault();
                }
            }
        }

        private void ItemOnActionEdited(ScenarioItemVm scenarioItemVm, ScenarioActionItemVm scenarioActionItemVm)
        {
            // The position in the view list equals the position in the channel's handler list,
            // which the editor's Cancel uses to put the original back.
            var selectedActionIndex = scenarioItemVm.ScenarioActions.IndexOf(scenarioActionItemVm);
            OpenEditingAction(scenarioItemVm.EventDescription.GUID, scenarioActionItemVm.Action, false, selectedActionIndex, scenarioActionItemVm.Name);
        }

        private void ReInitializeScenarios()
        {
            // Everything is rebuilt from scratch. Events without a display name, events marked as
            // not used in scenarios and events with no handler entry on this channel get no item.
            Scenarios.Clear();
            foreach (var eventDescription in PluginManager.Instance.EventDescriptions.Values)
            {
                if (string.IsNullOrEmpty(eventDescription.GUIName))
                {
                    continue;
                }

                if (eventDescription.NotUseInScenarios)
                {
                    continue;
                }

                if (!_chDef.EventHandlers.TryGetValue(eventDescription.GUID, out var scenarioActions))
                {
                    continue;
                }

                // Scenarios follow the order of PluginManager's event descriptions, and actions
                // the order of the channel's handler list.
                var scenarioItemVm = new ScenarioItemVm(eventDescription.GUIName, eventDescription, _chDef
                                                       , CanModifyScenarios, _userInteractiveService);
                scenarioItemVm.DeleteMenuActionExecuted += ItemOnDeleteMenuActionExecuted;
                scenarioItemVm.ActionEdited += ItemOnActionEdited;

                Scenarios.Add(scenarioItemVm);
                foreach (var action in scenarioActions)
                {
                    // The display name comes from the server action type registered under the GUID
                    // of the action's runtime type.
                    var name = PluginManager.Instance.ServerActionTypes[action.Action.GetType().GUID].Name;
                    var scenarioActionItemVm = new ScenarioActionItemVm(name, action, CanModifyScenarios);
                    scenarioItemVm.AddAction(scenarioActionItemVm);
                }

                // Empty scenarios get no flags and no selection; otherwise the first action is
                // selected.
                if (scenarioItemVm.ScenarioActions.Count > 0)
                {
                    scenarioItemVm.ScenarioActions[scenarioItemVm.ScenarioActions.Count - 1].IsLastItem = true;
                    scenarioItemVm.ScenarioActions[0].IsFirstItem = true;
                    scenarioItemVm.SelectedAction = scenarioItemVm.ScenarioActions.First();
                }
            }
        }
        
        private void OpenEditingAction(Guid eventId, Gardalor.Scenario.ScenarioAction sa, bool isAddingMode, int selectedActionIndex, string actionName)
        {
            // Mobile push actions get their own caption; other actions get the action settings
            // caption followed by the action name.
            var captionTitleMessage = sa.Action is MobilePushServiceAction ? 
                Localization.Strings.Configurator.ChannelSettingsEditor.MobilePushScenarioActionHintCaption :
                string.Format(Localization.Strings.Configurator.ScenarioControl.ActionSettings + " " + actionName);
            
            // The using declaration disposes the editor when this method returns, after
            // ShowOkCancel. Both Ok and Cancel call OnCancelEditAction, so the list is rebuilt
            // either way. Guid.Empty is passed as the object id.
            using var vm = new ScenarioActionEditorVm(_chDef, eventId, sa, captionTitleMessage, _commonConfig,
                                           isAddingMode, selectedActionIndex, _actionSettingsControlFactory, Guid.Empty);
            vm.SuccesfullyOk += OnCancelEditAction;
            vm.SuccesfullyCancel += OnCancelEditAction;
            var options = new WindowPresenterOptions(false, WindowBottomButtons.None, true);
            _windowPresenter.ShowOkCancel(vm, options);
        }
    }
}
