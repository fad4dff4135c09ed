/*
 * Wraps one scenario action for display in a scenario's action list and forwards context menu
 * commands to the owning scenario item. The command parameter is cast to ContextMenuAction, paired
 * with this item and raised through ContextMenuActionExecuted; the item itself changes nothing.
 * IsFirstItem and IsLastItem are set by the owner and are not kept current here.
 */
using System;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Configurator.Common;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ScenarioActionItemVm : BaseViewModel
    {
        public ScenarioActionItemVm(string name, ScenarioAction action, bool canModify)
        {
            Name = name;
            Action = action;
            CanModify = canModify;
            ExecuteContextMenuActionCommand = new RelayCommand(ExecuteContextMenuAction);
        }

        public event Action<ScenarioContextMenuActionItem> ContextMenuActionExecuted;
        
        public ICommand ExecuteContextMenuActionCommand { get; }

        public ScenarioAction Action { get; }

        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            private set => NotifyPropertySet(() => Name, value);
        }

        public bool IsLastItem
        {
            get => NotifyPropertyGet(() => IsLastItem);
            set => NotifyPropertySet(() => IsLastItem, value);
        }

        public bool IsFirstItem
        {
            get => NotifyPropertyGet(() => IsFirstItem);
            set => NotifyPropertySet(() => IsFirstItem, value);
        }

        public bool CanModify
        {
            get => NotifyPropertyGet(() => CanModify);
            private set => NotifyPropertySet(() => CanModify, value);
        }

        private void ExecuteContextMenuAction(object o)
        {
            // A parameter of any other type makes this cast throw InvalidCastException.
            var action = (ContextMenuAction)o;
            
            ContextMenuActionExecuted?.Invoke(new ScenarioContextMenuActionItem(this, action));
        }
    }
}
