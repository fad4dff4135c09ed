using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CommonTools.DataQueue;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Scenario;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The main server's side of a channel: the event processors of the plug-ins attached to it (each gets the
    /// channel's events and raises its own into the channel), its scenarios (for each event that comes, the actions
    /// listed for its type whose conditions and restrictions hold) and scheduled tasks, its archive controller and its
    /// performance counter.
    /// </summary>
    public partial class RealTimeCameraChannel : IRawFramesProvider
    {
        private static volatile bool _eventProcessorsRunning;
        private readonly Dictionary<Guid, EventProcessor> _eventProcessors = new Dictionary<Guid, EventProcessor>();
        private ChannelPerformanceCounter _performanceCounter;
        private readonly Dictionary<ScenarioAction, DateTime> _scenarioLastRuns = new Dictionary<ScenarioAction, DateTime>();
        private DateTime _tasksCheckedUntil;

        /// <summary>Creates the event processor of a plug-in id (the server's plug-in host sets it); null when none is registered.</summary>
        public static Func<Guid, EventProcessor> EventProcessorFactory { get; set; }

        /// <summary>The channels' event processors get events once the server runs them.</summary>
        public static void RunEventProcessorsThreads() => _eventProcessorsRunning = true;

        public static void StopEventProcessorsThreads() => _eventProcessorsRunning = false;

        public Dictionary<Guid, List<ScenarioAction>> EventHandlers { get; set; }

        /// <summary>
        /// Runs an action of the channel's scenarios (with the event that started it) or of its scheduled tasks (the event
        /// null) on the server's services; the server's channel manager sets it with the scenarios.
        /// </summary>
        public Action<RealTimeCameraChannel, ScenarioAction, RawEvent> ScenarioActionRunner { get; set; }

        /// <summary>The device's capabilities are asked again when it reconnects.</summary>
        public bool IsUpdateCapabilitiesEnabled { get; set; }

        /// <summary>The controller of the channel's recording (its channel analyser's).</summary>
        public object ArchiveConroller { get; set; }

        public ChannelPerformanceCounter RtChannelPerfomanceCounter
        {
            get
            {
                lock (_sync)
                    return _performanceCounter ?? (_performanceCounter = new ChannelPerformanceCounter(this));
            }
        }

        /// <summary>Creates and starts the event processor of the plug-in on this channel with its settings.</summary>
        public void AttachEventProcessor(Guid pluginId, PluginSettings settings)
        {
            var factory = EventProcessorFactory;
            var processor = factory == null ? null : factory(pluginId);
            if (processor == null)
            {
                Logger.LogError("Channel " + ChannelId + ": no event processor " + pluginId);
                return;
            }
            processor.GenerateEvent = (rawEvent, alarm) => EventReceiver?.ReceiveEvent(rawEvent);
            processor.ExecuteCommandSync = (command, broadcast) => ExecCommand(command, true);
            try
            {
                processor.Initialize(settings);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Channel " + ChannelId + ": event processor " + pluginId + " did not start");
                processor.Dispose();
                return;
            }
            lock (_sync)
            {
                EventProcessor old;
                if (_eventProcessors.TryGetValue(pluginId, out old))
                    old.Dispose();
                _eventProcessors[pluginId] = processor;
            }
        }

        /// <summary>Stops the event processors that the channel's configuration no longer names.</summary>
        public void DetachNotActiveEventProcessors(IEnumerable<Guid> activePluginIds)
        {
            var active = new HashSet<Guid>(activePluginIds ?? Enumerable.Empty<Guid>());
            List<EventProcessor> stopped;
            lock (_sync)
            {
                var ids = _eventProcessors.Keys.Where(id => !active.Contains(id)).ToList();
                stopped = ids.Select(id => _eventProcessors[id]).ToList();
                foreach (var id in ids)
                    _eventProcessors.Remove(id);
            }
            foreach (var processor in stopped)
                processor.Dispose();
        }

        private void NotifyEventProcessors(RawEvent rawEvent)
        {
            if (!_eventProcessorsRunning)
                return;
            List<EventProcessor> processors;
            lock (_sync)
                processors = _eventProcessors.Values.ToList();
            foreach (var processor in processors)
            {
                try
                {
                    processor.OnChannelEventReceived?.Invoke(rawEvent);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Channel " + ChannelId + ": event processor");
                }
            }
            RunScenarios(rawEvent);
        }

        /// <summary>Hands the event to the channel's event queues as an alarm (an alarm action of a scenario or task).</summary>
        public void RaiseAlarm(RawEvent rawEvent)
        {
            List<IQueueWriter<CoreEvent>> queues;
            CoreEvent coreEvent;
            lock (_sync)
            {
                if (_disposed)
                    return;
                coreEvent = new CoreEvent(ChannelId, rawEvent, EventCategories.Alarm, State.Clone());
                queues = _eventQueues.Values.ToList();
            }
            foreach (var queue in queues)
            {
                if (!queue.IsDisposed)
                    queue.Enqueue(coreEvent);
            }
        }

        /// <summary>
        /// Runs the actions of the channel's scheduled tasks (ChDef.SheduledTasksList) whose time came after the previous
        /// call (the first time: after the channel was made) and not after the given local time, while the channel's events
        /// are processed; the server's schedule runner calls it every second.
        /// </summary>
        public void RunScheduledTasks(DateTime localTime)
        {
            DateTime from;
            lock (_sync)
            {
                from = _tasksCheckedUntil == default(DateTime) ? CreateTime.ToLocalTime() : _tasksCheckedUntil;
                _tasksCheckedUntil = localTime;
                if (!_eventProcessorsRunning || !_eventsProcessing || _disposed || ChDef == null || ChDef.SheduledTasksList == null)
                    return;
            }
            var runner = ScenarioActionRunner;
            foreach (var task in ChDef.SheduledTasksList.ToList())
            {
                if (runner == null || task == null || task.Actions == null || !task.IsDueBetween(from, localTime))
                    continue;
                foreach (var action in task.Actions.ToList())
                {
                    var scenarioAction = new ScenarioAction { Action = action, OwnerChannelId = ChannelId };
                    scenarioAction.ChannelIdList.Add(ChannelId);
                    runner(this, scenarioAction, null);
                }
            }
        }

        /// <summary>Runs the scenario actions of the event's type whose restrictions and conditions hold, each not more often than its repeat interval.</summary>
        private void RunScenarios(RawEvent rawEvent)
        {
            var handlers = EventHandlers;
            var runner = ScenarioActionRunner;
            List<ScenarioAction> scenarioActions;
            if (handlers == null || runner == null || !handlers.TryGetValue(rawEvent.GetType().GUID, out scenarioActions) || scenarioActions == null)
                return;
            var now = DateTime.Now;
            foreach (var scenarioAction in scenarioActions.ToList())
            {
                if (scenarioAction == null || scenarioAction.Action == null || !IsAllowedAt(scenarioAction.Restrictions, now)
                    || (scenarioAction.Conditions != null && !scenarioAction.Conditions.All(c => Holds(c, rawEvent))) || !TakeTurn(scenarioAction, now))
                    continue;
                try
                {
                    runner(this, scenarioAction, rawEvent);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Channel " + ChannelId + ": scenario action " + scenarioAction.Action.GetType().Name);
                }
            }
        }

        private bool TakeTurn(ScenarioAction scenarioAction, DateTime now)
        {
            lock (_scenarioLastRuns)
            {
                DateTime last;
                if (scenarioAction.RepeatIntervalMs > 0 && _scenarioLastRuns.TryGetValue(scenarioAction, out last) && (now - last).TotalMilliseconds < scenarioAction.RepeatIntervalMs)
                    return false;
                _scenarioLastRuns[scenarioAction] = now;
                return true;
            }
        }

        /// <summary>Any time while the action has no schedule, else in the selected slots of the schedule's day (0 is Monday).</summary>
        private static bool IsAllowedAt(ScenarioRestrictions restrictions, DateTime localTime)
        {
            var schedule = restrictions == null ? null : restrictions.Schedule;
            return schedule == null || schedule.GetDay(((int)localTime.DayOfWeek + 6) % 7).GetStatus(localTime.TimeOfDay) != SelectedStatus.NotSelected;
        }

        /// <summary>
        /// Whether the event's field (by its number: the event's time, or the field marked EventFieldSaveableOrScenariesUsable
        /// at EventFieldDescription.FirstEventFieldNumber plus its order) compares with the condition's value as it says: an
        /// enum by its number, numbers by value, a list by the value among its items, Like as a pattern with % and _. A
        /// condition without a value holds.
        /// </summary>
        private static bool Holds(ScenarioCondition condition, RawEvent rawEvent)
        {
            if (!condition.IsConfigured)
                return true;
            var value = Plain(GetEventField(rawEvent, condition.FieldOrderNum));
            var expected = Plain(condition.Value);
            if (condition.Comparison == ScenarioConditionComparison.Like)
                return value != null && Regex.IsMatch(value.ToString(), "^" + Regex.Escape(expected.ToString()).Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
            int? order = Compare(value, expected);
            switch (condition.Comparison)
            {
                case ScenarioConditionComparison.Equal:
                    return order == 0;
                case ScenarioConditionComparison.NotEqual:
                    return order != 0;
                case ScenarioConditionComparison.Less:
                    return order < 0;
                case ScenarioConditionComparison.LessOrEqual:
                    return order <= 0;
                case ScenarioConditionComparison.More:
                    return order > 0;
                case ScenarioConditionComparison.MoreOrEqual:
                    return order >= 0;
                default:
                    return false;
            }
        }

        private static object GetEventField(RawEvent rawEvent, int number)
        {
            if (number == (int)PredefinedFieldIds.EventTime)
                return rawEvent.EventTime;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = rawEvent.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    var saveable = field.GetCustomAttribute<EventFieldSaveableOrScenariesUsable>(true);
                    if (saveable != null && EventFieldDescription.FirstEventFieldNumber + saveable.Order == number)
                        return field.GetValue(rawEvent);
                }
            }
            return null;
        }

        private static object Plain(object value)
        {
            if (value is Enum)
                return Convert.ToInt64(value);
            if (value is char[] chars)
                return new string(chars);
            return value is char ? value.ToString() : value;
        }

        /// <summary>The order of the value against the expected one; null when they do not compare (and are not equal).</summary>
        private static int? Compare(object value, object expected)
        {
            if (value == null || expected == null)
                return null;
            if (IsNumber(value) && IsNumber(expected))
                return Convert.ToDouble(value).CompareTo(Convert.ToDouble(expected));
            if (value is IEnumerable items && !(value is string))
                return items.Cast<object>().Any(item => Equals(Plain(item), expected)) ? 0 : (int?)null;
            if (value.GetType() == expected.GetType() && value is IComparable comparable)
                return comparable.CompareTo(expected);
            return Equals(value, expected) ? 0 : (int?)null;
        }

        private static bool IsNumber(object value) =>
            value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong
            || value is float || value is double || value is decimal;

        private void DisposeEventProcessors() => DetachNotActiveEventProcessors(null);
    }

    /// <summary>What gives a stream's raw frames to the queues attached to it (a channel, or a reserved channel).</summary>
    public interface IRawFramesProvider
    {
        void AttachFrameQueue(Gardalor.IpDevices.ChannelStreamTypes streamType, Guid queueId, CommonTools.DataQueue.IQueueWriter<FrameRef> queue);

        void DetachFrameQueue(Gardalor.IpDevices.ChannelStreamTypes streamType, Guid queueId);
    }

    /// <summary>A channel's counters for the performance registry: the frames and bytes of its streams.</summary>
    public class ChannelPerformanceCounter
    {
        private readonly RealTimeCameraChannel _channel;

        public ChannelPerformanceCounter(RealTimeCameraChannel channel)
        {
            _channel = channel;
        }

        public Statistics.ChannelStatistics GetStatistics() => _channel.GetStreamsStatistics();
    }
}
