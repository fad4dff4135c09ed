/*
 * Dialog view model for choosing an event and an action for one channel. The constructor always
 * fills Actions from the plugin server action types marked for scenario use. Without a
 * scenarioItem it also lists every usable event and sets IsEdit to true; with one, that item is
 * the only entry and is preselected, and IsEdit is false. OK is enabled only when both an event
 * and an action are selected. Processing OK writes into the channel's EventHandlers, so the
 * SecChannel passed in is changed directly.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Configurator.Properties;
using GUISDK.GuiEngine;

namespace Configurator.TabAutomation.TabScenario
{
    /// <summary>
    /// Вью-модель для добавления события или действия.
    /// Если добавляем событие, то оно без действия (действие добавится через контекстное меню).
    /// Если добавляем действие, то оно автоматом добавляет в себя текущее событие.
    /// </summary>
    [View(typeof(AddScenario))]
    internal class AddScenarioVm : ViewModelWithOkCancelOptions
    {
        /// <summary>
        /// Channel whose EventHandlers dictionary is updated when OK is processed.
        /// </summary>
        private readonly SecChannel _chDef;

        public AddScenarioVm(string header, SecChannel chDef, ScenarioItemForAddVm scenarioItem = null)
            : base(header)
        {
            _chDef = chDef;
            // Created before either branch below, because both InitializeScenarios and the
            // single-item branch add to it.
            Scenarios = new ObservableCollection<ScenarioItemForAddVm>();
            InitializeActions();
            // Если добавляем сценарий.
            if (scenarioItem == null)
            {
                IsEdit = true;
                InitializeScenarios();
            }
            // добавляем действие
            else
            {
                IsEdit = false;
                Scenarios.Add(scenarioItem);
                SelectedScenario = scenarioItem;
            }
        }

        /// <summary>
        /// Добавляем или сценарий или действие.
        /// </summary>
        public bool IsEdit
        {
            get => NotifyPropertyGet(() => IsEdit);
            set => NotifyPropertySet(() => IsEdit, value);
        }

        /// <summary>
        /// Выбранное событие.
        /// </summary>
        public ScenarioItemForAddVm SelectedScenario
        {
            get => NotifyPropertyGet(() => SelectedScenario);
            set => NotifyPropertySet(() => SelectedScenario, value);
        }

        /// <summary>
        /// Выбранное действие.
        /// </summary>
        public ActionItemForAddVm SelectedAction
        {
            get => NotifyPropertyGet(() => SelectedAction);
            set => NotifyPropertySet(() => SelectedAction, value);
        }

        /// <summary>
        /// Список возможных действий.
        /// </summary>
        public ObservableCollection<ActionItemForAddVm> Actions
        {
            get => NotifyPropertyGet(() => Actions);
            set => NotifyPropertySet(() => Actions, value);
        }

        /// <summary>
        /// Список возможных событий.
        /// </summary>
        public ObservableCollection<ScenarioItemForAddVm> Scenarios
        {
            get => NotifyPropertyGet(() => Scenarios);
            private set => NotifyPropertySet(() => Scenarios, value);
        }

        /// <summary>
        /// Applies the selection to the channel and always reports success, so the dialog result
        /// never depends on the outcome of AddScenarioOrAction.
        /// </summary>
        protected override async Task<bool> TryProcessOkAsync()
        {
            AddScenarioOrAction();

            return true;
        }

        /// <summary>
        /// Example: an event is selected but no action is, so this returns false and OK stays
        /// disabled.
        /// </summary>
        protected override bool CanProcessOk(object o)
        {
            if (SelectedAction == null || SelectedScenario == null)
            {
                return false;
            }

            return true;
        }

        private void AddScenarioOrAction()
        {
            // Repeats the CanProcessOk check, so a call with a missing selection changes nothing.
            if (SelectedScenario == null || SelectedAction == null) return;

            var eventId = SelectedScenario.ScenarioId;
            // An event that already has handlers keeps its existing list; only a missing key gets
            // a new empty list.
            if (!_chDef.EventHandlers.ContainsKey(eventId))
                _chDef.EventHandlers.Add(eventId, new System.Collections.Generic.List<ScenarioAction>());
        }

        /// <summary>
        /// Заполняет список выбора действий.
        /// </summary>
        private void InitializeActions()
        {
            // A fresh collection replaces any earlier one through the notifying setter.
            Actions = new ObservableCollection<ActionItemForAddVm>();
            foreach (var actionDesc in PluginManager.Instance.ServerActionTypes.Values)
            {
                // Action types not flagged for scenario use never appear in the picker.
                if (!actionDesc.IsUsedInScenarios) continue;
                var actionVm = new ActionItemForAddVm(actionDesc.ActionType, actionDesc.Name);
                Actions.Add(actionVm);
            }
        }

        /// <summary>
        /// Заполняет список выбора событий.
        /// </summary>
        private void InitializeScenarios()
        {
            foreach (var eventDesc in PluginManager.Instance.EventDescriptions.Values)
            {
                // Skips events that have an empty or null GUIName and events flagged as not for
                // scenarios.
                if (string.IsNullOrEmpty(eventDesc.GUIName)
                    || eventDesc.NotUseInScenarios) continue;

                // The event GUID becomes ScenarioId, which is later used as the EventHandlers key.
                var scenarioVm = new ScenarioItemForAddVm(eventDesc.GUID, eventDesc.GUIName);
                Scenarios.Add(scenarioVm);
            }
        }
    }
}
