/*
 * Backs the dialog that edits one scenario action of a channel event, either a new action or one
 * already in the channel's handler list. Ok copies nothing back, so changes made to ScenarioAction
 * while the dialog is open are what remains. In edit mode the constructor keeps a JSON copy of the
 * action, and Cancel puts that copy back at the original index. In adding mode the action reaches
 * the channel only on Ok, and Cancel simply drops it. CanProcessOk gates Ok and sets
 * ValidationResult for the view.
 */
using System;
using System.Threading.Tasks;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Scenario;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.TabAutomation.TabScenario
{
    [View(typeof(ScenarioActionEditor))]
    internal class ScenarioActionEditorVm : ViewModelWithOkCancelOptions
    {
        private readonly bool _isAddingMode;
        private readonly ScenarioAction _originalAction = null;
        /// <summary>
        /// Position of the edited action in the event's handler list; ScenarioListVm passes -1 in
        /// adding mode, where it is not used.
        /// </summary>
        private readonly int _selectedActionIndex;

        public ScenarioActionEditorVm(SecChannel secChannel, Guid eventId, ScenarioAction scenarioAction
                                     , string actionName, CommonConfig commonConfig, bool isAddingMode, int selectedActionIndex
                                     , IActionSettingsControlFactory actionSettingsControlFactory
                                     , Guid secObjectId) : base(actionName)
        {
            _isAddingMode = isAddingMode;
            SecChannel = secChannel;
            EventId = eventId;
            ScenarioAction = scenarioAction;
            ActionName = actionName;
            CommonConfig = commonConfig;
            _selectedActionIndex = selectedActionIndex;
            ActionSettingsControlFactory = actionSettingsControlFactory;
            SecObjectId = secObjectId;
            if (!_isAddingMode)
            {
                // The copy is taken before the dialog can change the action, and it is the only
                // record of the old state that Cancel can restore.
                _originalAction = scenarioAction.CloneJson();
            }
        }

        public IActionSettingsControlFactory ActionSettingsControlFactory { get; }

        public Guid EventId { get; }

        public Guid SecObjectId { get; }

        public CommonConfig CommonConfig { get; }

        public SecChannel SecChannel { get; }

        public ScenarioAction ScenarioAction { get; }

        public string ActionName { get; }

        public ValidationResult ValidationResult
        {
            get => NotifyPropertyGet(() => ValidationResult);
            private set => NotifyPropertySet(() => ValidationResult, value);
        }

        protected override Task<bool> TryProcessOkAsync()
        {
            if (_isAddingMode)
            {
                SecChannel.EventHandlers[EventId].Add(ScenarioAction);
            }

            return Task.FromResult(true);
        }

        protected override bool TryProcessCancel()
        {
            if (_isAddingMode)
            {
                return true;
            }

            // Cancel swaps the copy in for the edited instance rather than resetting its fields.
            // Example: with 3 actions and index 2 the item is last, RemoveAt leaves 2 items, and
            // Add puts the copy back at index 2. With index 0 the copy is inserted at 0.
            var itemIsLast = _selectedActionIndex == SecChannel.EventHandlers[EventId].Count - 1;
            SecChannel.EventHandlers[EventId].RemoveAt(_selectedActionIndex);
            if(itemIsLast)
            {
                SecChannel.EventHandlers[EventId].Add(_originalAction);
            }
            else
            {
                SecChannel.EventHandlers[EventId].Insert(_selectedActionIndex, _originalAction);
            }
            
            return true;
        }

        protected override bool CanProcessOk(object o)
        {
            // Conditions are checked before the action, so when both are incomplete the condition
            // error is the one shown.
            foreach (var scenarioCondition in ScenarioAction.Conditions)
            {
                if (!scenarioCondition.IsConfigured)
                {
                    ValidationResult = new ValidationResult(ValidationStatus.Error, ServersTab.ScenarioError);
                    
                    return false;
                }
            }

            if (!ScenarioAction.Action.IsConfigurated)
            {
                ValidationResult = new ValidationResult(ValidationStatus.Error, ServersTab.ScenarioActionError);
                
                return false;
            }

            // Clears an earlier error once every condition and the action pass.
            ValidationResult = ValidationResult.Empty;
            
            return true;
        }
    }
}
