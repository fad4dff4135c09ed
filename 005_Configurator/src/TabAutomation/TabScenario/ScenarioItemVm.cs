/*
 * Represents one channel event that has scenario actions, holding view models for those actions in
 * the same order as the channel's handler list for that event. Menu requests from each action item
 * arrive in Configure. Configure removes or reorders actions, or hands edits up to the owner
 * through ActionEdited. Removals and moves change both the channel's list and ScenarioActions, so
 * the two stay aligned by index. Deleting the whole scenario only asks the user and raises
 * DeleteMenuActionExecuted, leaving the removal to the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Configurator.Common;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ScenarioItemVm : BaseViewModel
    {
        /// <summary>
        /// The channel whose EventHandlers dictionary holds the real action lists; this view model
        /// edits those lists directly.
        /// </summary>
        private readonly SecChannel _chDef;
        private readonly IUserInteractiveService _userInteractiveService;

        public ScenarioItemVm(string name, EventDescription eventDescription, SecChannel chDef, bool canModify
                             , IUserInteractiveService userInteractiveService)
        {
            _userInteractiveService = userInteractiveService;
            Name = name;
            EventDescription = eventDescription;
            _chDef = chDef;
            CanModify = canModify;
            ScenarioActions = new ObservableCollection<ScenarioActionItemVm>();
            DeleteCommand = new RelayCommand(OnDeleteExecuted);
        }

        public event Action<ScenarioItemVm> DeleteMenuActionExecuted;

        public event Action<ScenarioItemVm, ScenarioActionItemVm> ActionEdited;
        
        public EventDescription EventDescription { get; }
        
        public ICommand DeleteCommand { get; }
        
        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            private set => NotifyPropertySet(() => Name, value);
        }

        public ObservableCollection<ScenarioActionItemVm> ScenarioActions
        {
            get => NotifyPropertyGet(() => ScenarioActions);
            private set => NotifyPropertySet(() => ScenarioActions, value);
        }
        
        public ScenarioActionItemVm SelectedAction
        {
            get => NotifyPropertyGet(() => SelectedAction);
            set => NotifyPropertySet(() => SelectedAction, value);
        }

        public bool CanModify
        {
            get => NotifyPropertyGet(() => CanModify);
            private set => NotifyPropertySet(() => CanModify, value);
        }

        public void AddAction(ScenarioActionItemVm item)
        {
            // Subscribing here is what routes an item's menu commands to Configure; items put into
            // ScenarioActions any other way get no handling.
            item.ContextMenuActionExecuted += Configure;
            ScenarioActions.Add(item);
        }

        private void Configure(ScenarioContextMenuActionItem item)
        {
            switch (item.ContextMenuAction)
            {
                case ContextMenuAction.Remove:
                {
                    // If the user declines, both lists stay untouched.
                    if (!_userInteractiveService.CanDeleteElement())
                    {
                        break;
                    }
                    
                    // The channel's list changes only while the event still has an entry, but the
                    // item leaves the view either way.
                    if (_chDef.EventHandlers.TryGetValue(EventDescription.GUID, out var eventHandler))
                    {
                        eventHandler.Remove(item.ScenarioActionItemVm.Action);
                    }

                    ScenarioActions.Remove(item.ScenarioActionItemVm);
                    break;
                }
                
                case ContextMenuAction.Edit:
                {
                    ActionEdited?.Invoke(this, item.ScenarioActionItemVm);
                    break;
                }

                case ContextMenuAction.MoveUp:
                {
                    // Example: moving the item at index 2 up swaps it with index 1. At index 0 the
                    // new index is -1, so nothing moves.
                    int fromItemIndex = ScenarioActions.IndexOf(item.ScenarioActionItemVm);
                    int newIndex = fromItemIndex - 1;
                    if (newIndex >= 0)
                    {
                        SwapActions(fromItemIndex, newIndex);
                    }

                    break;
                }

                case ContextMenuAction.MoveDown:
                {
                    int fromItemIndex = ScenarioActions.IndexOf(item.ScenarioActionItemVm);
                    int newIndex = fromItemIndex + 1;
                    // With 3 items, moving index 2 down gives 3, which fails the bound, so the
                    // last item stays put.
                    if (ScenarioActions.Count > newIndex)
                    {
                        SwapActions(fromItemIndex, newIndex);
                    }

                    break;
                }
            }
        }

        private void SwapActions(int from, int to)
        {
            if (_chDef.EventHandlers.TryGetValue(EventDescription.GUID, out var actions))
            {
                // Swapping in the channel's list by index relies on ScenarioActions having the
                // same order, which holds while every move goes through this method.
                var item = actions[to];
                actions[to] = actions[from];
                actions[from] = item;
            }

            var movedAction = ScenarioActions[from];
            // For neighbouring indices, removing and reinserting gives the same order as a swap
            // and raises collection change notifications the view can follow.
            ScenarioActions.RemoveAt(from);
            ScenarioActions.Insert(to, movedAction);

            // Every item's first and last flags are recomputed, since two items changed position.
            var tempItemIndex = ScenarioActions.Count - 1;
            const int firstPosition = 0;
            foreach (var scenarioActionItemVm in ScenarioActions)
            {
                var itemIndex = ScenarioActions.IndexOf(scenarioActionItemVm);
                ScenarioActions[itemIndex].IsFirstItem = itemIndex == firstPosition;
                ScenarioActions[itemIndex].IsLastItem = itemIndex == tempItemIndex;
            }
            
            // Keeps the moved item selected so repeated moves act on it.
            SelectedAction = movedAction;
        }
        
        private void OnDeleteExecuted(object o)
        {
            // Nothing is raised if the user declines.
            if (!_userInteractiveService.CanDeleteElement())
            {
                return;
            }

            DeleteMenuActionExecuted?.Invoke(this);
        }
    }
}
