/*
 * Supports bulk automation editing across every channel of a selected security object. It shows
 * per-channel scheduled-task and scenario counts and offers commands to clear or add tasks and
 * scenario actions on all of those channels at once. Setting SelectedItem triggers FillSecObject,
 * which rebuilds the two count collections. Each bulk command resolves the same object from
 * CommonConfig by the selected item's id, changes its channels, and calls FillSecObject again so
 * the counts stay current. Adding a scenario action goes through an editor dialog bound to a
 * temporary SecChannel held in a field; the editor's SuccesfullyOk event copies what was
 * configured there onto each real channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Schedule;
using Gardalor.Scenario;
using Configurator.Common;
using Configurator.TabAutomation.TabSchedule;
using Configurator.TabAutomation.TabScenario;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabAutomation
{
    internal class AutomationVmForSecObject : BaseViewModel
    {
        public AutomationVmForSecObject(CommonConfig config, IActionSettingsControlFactory actionSettingsControlFactory,
            IWindowPresenter windowPresenter, IUserInteractiveService userInteractiveService, 
            IPluginClientToolSet pluginClientToolSet, bool canUserModifyCameras)
        {
            _actionSettingsControlFactory = actionSettingsControlFactory;
            _windowPresenter = windowPresenter;
            _userInteractiveService = userInteractiveService;
            CommonConfig = config;
            _pluginClientToolSet = pluginClientToolSet;

            // The permission flag is stored only as this bindable property; the commands in this
            // class do not read it.
            ScheduledTasksAndScenariosAvailable = canUserModifyCameras;

            // These collections are created once and afterwards only cleared and refilled, so
            // views bound to them keep the same instances.
            CameraTasksInfos = new ObservableCollection<CameraTasksInfo>();
            CameraScenarioInfos = new ObservableCollection<CameraTasksInfo>();

            AddedScenarios = new ObservableCollection<ScenarioItemForAddVm>();
            AddedActions = new ObservableCollection<ActionItemForAddVm>();

            // Every handler ignores its command parameter and works from SelectedItem.
            // SelectedItem must therefore be set before any command runs, otherwise reading
            // SelectedItem.Description fails.
            ClearAllTasksCommand = new RelayCommand(ClearAllTasksInObjects);
            AddNewTasksCommand = new RelayCommand(AddNewTasksToAllCamerasInObject);
            ClearAllScenarioCommand = new RelayCommand(ClearAllScenarioInObjects);
            AddNewScenarioCommand = new RelayCommand(AddNewScenarioActionToAllCamerasInObject);

            MoveInCameraCommand = new RelayCommand(MoveInCamera);

            // The add lists are filled only here, from whatever PluginManager.Current holds at
            // construction time.
            FillScenariosAndActionsForAdd();
        }

        public CommonConfig CommonConfig { get; private set; }
        public ICommand ClearAllScenarioCommand { get; private set; }
        public ICommand AddNewScenarioCommand { get; private set; }
        public ICommand ClearAllTasksCommand { get; private set; }
        public ICommand AddNewTasksCommand { get; private set; }
        public ICommand MoveInCameraCommand { get; private set; }
        public event Action MoveInCameraRequested;

        public ObservableCollection<ScenarioItemForAddVm> AddedScenarios
        {
            get { return NotifyPropertyGet(() => AddedScenarios); }
            private set { NotifyPropertySet(() => AddedScenarios, value); }
        }

        public ObservableCollection<ActionItemForAddVm> AddedActions
        {
            get { return NotifyPropertyGet(() => AddedActions); }
            private set { NotifyPropertySet(() => AddedActions, value); }
        }

        public ScenarioItemForAddVm SelectedScenarioItem
        {
            get { return NotifyPropertyGet(() => SelectedScenarioItem); }
            set { NotifyPropertySet(() => SelectedScenarioItem, value); }
        }

        public ActionItemForAddVm SelectedActionItem
        {
            get { return NotifyPropertyGet(() => SelectedActionItem); }
            set { NotifyPropertySet(() => SelectedActionItem, value); }
        }

        public ObservableCollection<CameraTasksInfo> CameraScenarioInfos
        {
            get { return NotifyPropertyGet(() => CameraScenarioInfos); }
            private set { NotifyPropertySet(() => CameraScenarioInfos, value); }
        }

        public ObservableCollection<CameraTasksInfo> CameraTasksInfos
        {
            get { return NotifyPropertyGet(() => CameraTasksInfos); }
            private set { NotifyPropertySet(() => CameraTasksInfos, value); }
        }

        public bool IsSecObjectEmpty
        {
            get { return NotifyPropertyGet(() => IsSecObjectEmpty); }
            private set { NotifyPropertySet(() => IsSecObjectEmpty, value); }
        }

        public ChannelTreeViewModel SelectedItem
        {
            get { return NotifyPropertyGet(() => SelectedItem); }
            // Every assignment reruns FillSecObject, so the count lists always reflect the newly
            // assigned item.
            set
            {
                NotifyPropertySet(() => SelectedItem, value);
                FillSecObject();
            }
        }

        public bool ScheduledTasksAndScenariosAvailable
        {
            get { return NotifyPropertyGet(() => ScheduledTasksAndScenariosAvailable); }
            private set { NotifyPropertySet(() => ScheduledTasksAndScenariosAvailable, value); }
        }

        /// <summary>
        /// Clears both count lists before the lookup. When the selected id is not a security
        /// object, for example a single channel, the lists end up empty and IsSecObjectEmpty keeps
        /// its previous value. Each channel adds one row to each list in the same order, so the
        /// task and scenario lists line up row by row.
        /// </summary>
        private void FillSecObject()
        {
            CameraTasksInfos.Clear();
            CameraScenarioInfos.Clear();
            var id = SelectedItem.Description.Id;
            var secObject = CommonConfig.ChannelsConfig.GetSecObject(id);
            if (secObject == null)
                return;
            var channels = secObject.GetAllChannels();
            IsSecObjectEmpty = channels.Count == 0;
            foreach (var channelInfo in channels)
            {
                var tasksCount = channelInfo.SheduledTasksList.Count.ToString();
                // Example: a channel with three scheduled tasks shows "3". If it has no device
                // type or is a recorder-only channel, the localized CannotSet text replaces the
                // number.
                if (channelInfo.DevTypeId == Guid.Empty || channelInfo.IsOnlyRegistratorChannel)
                {
                    tasksCount = Strings.Configurator.MainMenu.CannotSet;
                }
                CameraTasksInfos.Add(new CameraTasksInfo { ChannelName = channelInfo.Name, TasksCount = tasksCount });

                // Counts scenario events, not actions. An event counts once if the channel has a
                // handler list under its GUID, even an empty list. Only events with a non-empty
                // GUIName that are allowed in scenarios are considered. Example: handlers for two
                // such events plus one hidden event give 2.
                var scenariosCount = 0;
                foreach (var eventDescription in PluginManager.Current.EventDescriptions.Values)
                {
                    if (string.IsNullOrEmpty(eventDescription.GUIName))
                        continue;
                    if (eventDescription.NotUseInScenarios)
                        continue;
                    List<ScenarioAction> scenList;
                    if (channelInfo.EventHandlers.TryGetValue(eventDescription.GUID, out scenList))
                    {
                        scenariosCount++;
                    }
                }
                var scenCount = scenariosCount.ToString();
                // Uses the same device-type and recorder-only rule as the task count, so both rows
                // for a channel show CannotSet together.
                if (channelInfo.DevTypeId == Guid.Empty || channelInfo.IsOnlyRegistratorChannel)
                {
                    scenCount = Strings.Configurator.MainMenu.CannotSet;
                }
                CameraScenarioInfos.Add(new CameraTasksInfo { ChannelName = channelInfo.Name, TasksCount = scenCount });
            }
        }

        /// <summary>
        /// Empties the scheduled task list of every channel in the object, refreshes the counts and
        /// reports success. When the selected id is not a security object, it returns silently
        /// without a message.
        /// </summary>
        private void ClearAllTasksInObjects(object o)
        {
            var id = SelectedItem.Description.Id;
            var secObject = CommonConfig.ChannelsConfig.GetSecObject(id);
            if (secObject == null)
                return;
            var channels = secObject.GetAllChannels();
            foreach (var channelInfo in channels)
            {
                channelInfo.SheduledTasksList.Clear();
            }
            FillSecObject();
            _userInteractiveService.ShowInfo(Strings.Configurator.MainMenu.Success);
        }

        /// <summary>
        /// Asks ScheduleWizardProvider for a single task, passing an empty channel id and nulls for
        /// the other context. If a task comes back, each channel receives its own copy with a new
        /// id, so no two channels share a task instance or id. A null result adds nothing.
        /// </summary>
        private void AddNewTasksToAllCamerasInObject(object o)
        {
            var id = SelectedItem.Description.Id;
            var secObject = CommonConfig.ChannelsConfig.GetSecObject(id);
            if (secObject == null)
                return;
            var channels = secObject.GetAllChannels();
            var scheduleWizardProvider = new ScheduleWizardProvider();
            var task = scheduleWizardProvider.CreateScheduledTask(Guid.Empty, null, 
                _actionSettingsControlFactory, null, _pluginClientToolSet); 
            if(task == null)
                return;
            foreach (var channel in channels)
            {
                try
                {
                    var newTask = task.GetCopyWithNewId();
                    channel.SheduledTasksList.Add(newTask);
                }
                catch (Exception e)
                {
                    // A failure on one channel is logged and the loop carries on with the
                    // remaining channels.
                    Logger.LogError(e, string.Format("error while add task to channel {0}", channel.Id));
                }
            }
            FillSecObject();
        }

        /// <summary>
        /// Removes every event handler entry from each channel, including events not offered in
        /// AddedScenarios, then refreshes the counts and reports success.
        /// </summary>
        private void ClearAllScenarioInObjects(object o)
        {
            var id = SelectedItem.Description.Id;
            var secObject = CommonConfig.ChannelsConfig.GetSecObject(id);
            if (secObject == null)
                return;
            var channels = secObject.GetAllChannels();
            foreach (var channelInfo in channels)
            {
                channelInfo.EventHandlers.Clear();
            }
            FillSecObject();
            _userInteractiveService.ShowInfo(Strings.Configurator.MainMenu.Success);
        }

        /// <summary>
        /// Raises MoveInCameraRequested, which AutomationVm subscribes to and re-raises to its own
        /// listeners.
        /// </summary>
        private void MoveInCamera(object o)
        {
            if (MoveInCameraRequested != null)
                MoveInCameraRequested();
        }

        /// <summary>
        /// Builds one scenario action of the selected type and lets the user configure it in an
        /// editor dialog against a temporary channel. Copying to the real channels happens in
        /// AddScenarioActionsOnAllChannels, which is subscribed to the editor's SuccesfullyOk
        /// event.
        /// </summary>
        private void AddNewScenarioActionToAllCamerasInObject(object o)
        {
            // A scenario and an action must both be selected first; otherwise nothing is added.
            if (SelectedActionItem == null || SelectedScenarioItem == null)
                return;
            var actionType = SelectedActionItem.ActionType;
            var scenarioActionForAdd = new ScenarioAction();
            try
            {
                // The action type is created through its parameterless constructor. Any exception
                // from creation, dependency injection or the type-specific setup below is logged,
                // and the command ends without opening the editor.
                scenarioActionForAdd.Action = Activator.CreateInstance(actionType) as IAction;
                ActionDependencyInjector.InjectDependencies(scenarioActionForAdd.Action as InternalAction);
                // Record enable and disable actions are marked as started by the user. A camera
                // output action gets a 1 ms repeat interval, and a mobile push action gets 60*1000
                // = 60000 ms.
                if (scenarioActionForAdd.Action is EnableRecAction)
                {
                    ((EnableRecAction)scenarioActionForAdd.Action).Initiator = RecordInitiatorTypes.User;
                }
                else if (scenarioActionForAdd.Action is DisableRecAction)
                {
                    ((DisableRecAction)scenarioActionForAdd.Action).Initiator = RecordInitiatorTypes.User;
                }
                else if (scenarioActionForAdd.Action is SetCameraOutputAction)
                {
                    scenarioActionForAdd.RepeatIntervalMs = 1;
                }
                else if (scenarioActionForAdd.Action is MobilePushServiceAction)
                {
                    scenarioActionForAdd.RepeatIntervalMs = 60*1000; // раз в минуту тоже может рассылать
                }
            }
                
            catch (Exception e)
            {
                Logger.LogError(e, string.Empty);
                return;
            }
            var scenarioId = SelectedScenarioItem.ScenarioId;
            // A mobile push action gets its own hint caption in the editor; all other actions use
            // the generic action settings caption.
            var caption = scenarioActionForAdd.Action is MobilePushServiceAction
                ? Strings.Configurator.ChannelSettingsEditor.MobilePushScenarioActionHintCaption
                : Strings.Configurator.ScenarioControl.ActionSettings;
            // Each run replaces the previous temporary channel with a new one whose id is
            // Guid.Empty. AddScenarioActionsOnAllChannels later uses that empty id to recognise
            // actions that target only this channel.
            _lastFakeChannelForScenarios = new SecChannel
            {
                Id = Guid.Empty,
                DevTypeId = new Guid("B499B4C5-4109-475d-8F08-341A5A5E70BD"),
                MainStreamSettings = { StreamFormat = VideoStreamFormats.MJPEG },
                AlternativeStreamSettings = { StreamFormat = VideoStreamFormats.MJPEG }
            };
            // Creates an empty handler list under the selected scenario's event id. Only actions
            // found in this list are copied later, so if it stays empty no channel receives
            // anything.
            _lastFakeChannelForScenarios.EventHandlers.Add(SelectedScenarioItem.ScenarioId, new List<ScenarioAction>());
            // The editor is disposed when the using block ends, after ShowOkCancel returns.
            using (var scenarioActionEditorVm = new ScenarioActionEditorVm(_lastFakeChannelForScenarios,
                scenarioId, scenarioActionForAdd, caption, CommonConfig, true, -1, _actionSettingsControlFactory,
                SelectedItem.Description.Id))
            {
                scenarioActionEditorVm.SuccesfullyOk += AddScenarioActionsOnAllChannels;

                var options = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, true);
                _windowPresenter.ShowOkCancel(scenarioActionEditorVm, options);
            }
        }
        
        /// <summary>
        /// Copies every action in the temporary channel's first handler list onto each channel of
        /// the selected object. It returns without changes if the object is not found, no temporary
        /// channel exists, or that channel has no handler entries.
        /// </summary>
        private void AddScenarioActionsOnAllChannels()
        {
            var id = SelectedItem.Description.Id;
            var secObject = CommonConfig.ChannelsConfig.GetSecObject(id);
            if(secObject == null)
                return;
            if(_lastFakeChannelForScenarios == null)
                return;
            if (_lastFakeChannelForScenarios.EventHandlers.Count == 0)
                return;
            var firstEventHandlers = _lastFakeChannelForScenarios.EventHandlers.FirstOrDefault();
            var channels = secObject.GetAllChannels();
            foreach (var channel in channels)
            {
                foreach (var eventHandler in firstEventHandlers.Value)
                {
                    // Each channel gets its own JSON clone, and that clone's action is initialized
                    // with a host for that channel, so no action instance is shared between
                    // channels.
                    var scenarioActionForAdd = eventHandler.CloneJson();
                    scenarioActionForAdd.Action.Initialize(ActionHostFactory.Create(channel.Id));
                    // If the action targets only the temporary channel's empty id, that slot
                    // becomes the current channel. Otherwise, targets bound to a different server
                    // than the current channel are dropped. Example: targets A and B on server 1
                    // and C on server 2, copied to a channel on server 1, keep A and B. An empty
                    // target list is left unchanged.
                    if (scenarioActionForAdd.ChannelIdList.Count == 1 &&
                        scenarioActionForAdd.ChannelIdList[0] == _lastFakeChannelForScenarios.Id)
                    {
                        scenarioActionForAdd.ChannelIdList[0] = channel.Id;
                    }
                    else if (scenarioActionForAdd.ChannelIdList.Count > 0)
                    {
                        // Both the current channel id and every target id must have an entry in
                        // ChannelsBindings for these indexer lookups to succeed.
                        var channelServerId = CommonConfig.ChannelsBindings[channel.Id].ServerId;
                        // ToList takes a snapshot of the ids to drop, so the removals below do not
                        // change the list while it is still being enumerated.
                        foreach (var otherServerChannelId in scenarioActionForAdd.ChannelIdList.Select(guid => 
                            new {guid, chServerId = CommonConfig.ChannelsBindings[guid].ServerId}).Where(a => 
                                a.chServerId != channelServerId).Select(a => a.guid).ToList())
                        {
                            scenarioActionForAdd.ChannelIdList.Remove(otherServerChannelId);
                        }
                    }
                    // The clone is owned by the channel it is being added to.
                    scenarioActionForAdd.OwnerChannelId = channel.Id;

                    List<ScenarioAction> evh;
                    // With no list for this event yet, the channel gets a new list holding the
                    // clone. Otherwise the clone is appended unless Contains, using
                    // ScenarioAction's equality, finds a match already there.
                    if (!channel.EventHandlers.TryGetValue(firstEventHandlers.Key, out evh))
                    {
                        evh = new List<ScenarioAction> {scenarioActionForAdd};
                        channel.EventHandlers.Add(firstEventHandlers.Key, evh);
                    }
                    else if (!evh.Contains(scenarioActionForAdd))
                    {
                        channel.EventHandlers[firstEventHandlers.Key].Add(scenarioActionForAdd);
                    }
                }
            }
            // Clearing both selections means the user must pick again before the next add, because
            // the add command returns early while either one is null.
            SelectedScenarioItem = null;
            SelectedActionItem = null;
            FillSecObject();
        }

        /// <summary>
        /// Offers only events that have a display name and are allowed in scenarios, the same
        /// filter FillSecObject uses when counting, plus only the action types marked as usable in
        /// scenarios.
        /// </summary>
        private void FillScenariosAndActionsForAdd()
        {
            foreach (var eventDescription in PluginManager.Current.EventDescriptions.Values)
            {
                if(string.IsNullOrEmpty(eventDescription.GUIName))
                    continue;
                if (eventDescription.NotUseInScenarios)
                    continue;
                var scenarioItem = new ScenarioItemForAddVm(eventDescription.GUID, eventDescription.GUIName);
                AddedScenarios.Add(scenarioItem);
            }
            foreach (var actionType in PluginManager.Current.ServerActionTypes.Values)
            {
                if(!actionType.IsUsedInScenarios)
                    continue;

                var scenarioItem = new ActionItemForAddVm(actionType.ActionType, actionType.Name);
                AddedActions.Add(scenarioItem);
            }
        }


        private readonly IUserInteractiveService _userInteractiveService;

        /// <summary>
        /// Temporary channel from the latest add-scenario run. It is set when the editor is opened,
        /// read when the editor confirms, and not reset afterwards.
        /// </summary>
        private SecChannel _lastFakeChannelForScenarios;
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IPluginClientToolSet _pluginClientToolSet;
    }
}
