using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Xunit;

namespace Backend.Tests.Automation041
{
    /// <summary>The rules that the channels' scenarios and the scheduled tasks keep: conditions, restrictions, repeat intervals and the tasks' times.</summary>
    public class AutomationRulesTests : IDisposable
    {
        private readonly RealTimeCameraChannel _channel = new RealTimeCameraChannel(false, false) { ChannelId = Guid.NewGuid() };
        private readonly List<string> _runs = new List<string>();

        public AutomationRulesTests()
        {
            var receiver = new ChannelEventReceiver(_channel.ChannelId);
            receiver.Start();
            _channel.EventReceiver = receiver;
            _channel.StartEventsProcessing();
            _channel.EventHandlers = new Dictionary<Guid, List<ScenarioAction>>();
            _channel.ScenarioActionRunner = (channel, scenarioAction, rawEvent) => _runs.Add(((Step)scenarioAction.Action).Name);
            RealTimeCameraChannel.RunEventProcessorsThreads();
        }

        public void Dispose()
        {
            RealTimeCameraChannel.StopEventProcessorsThreads();
            _channel.Dispose();
        }

        [Fact]
        public void A_scenario_action_runs_for_its_event_type_when_all_its_conditions_hold()
        {
            Handle(typeof(GateEvent), "level at least 5", Condition(0, ScenarioConditionComparison.MoreOrEqual, 5));
            Handle(typeof(GateEvent), "gate by pattern", Condition(1, ScenarioConditionComparison.Like, "gate_2%"));
            Handle(typeof(GateEvent), "going out", Condition(2, ScenarioConditionComparison.Equal, (int)Way.Out), Condition(0, ScenarioConditionComparison.Less, 9));
            Handle(typeof(GateEvent), "no value chosen", new ScenarioCondition { FieldOrderNum = 5, Comparison = ScenarioConditionComparison.Equal });
            Handle(typeof(OtherEvent), "other event");

            Receive(new GateEvent { Level = 7, Name = "Gate 2 north", Way = Way.In });
            Assert.Equal(new[] { "level at least 5", "gate by pattern", "no value chosen" }, Runs());
            Receive(new GateEvent { Level = 3, Name = "door", Way = Way.Out });
            Assert.Equal(new[] { "going out", "no value chosen" }, Runs());
            Receive(new GateEvent { Level = 9, Name = "gate", Way = Way.Out });
            Assert.Equal(new[] { "level at least 5", "no value chosen" }, Runs());
            Receive(new OtherEvent());
            Assert.Equal(new[] { "other event" }, Runs());
        }

        [Fact]
        public void A_scenario_action_keeps_to_its_schedule_and_its_repeat_interval()
        {
            var allDay = new WeekIntervals();
            allDay.GetDay(0).AddInterval(DayIntervals.StandartDay, DayIntervals.StandartDay.AddDays(1), SelectedStatus.Selected);
            Handle(typeof(GateEvent), "any time").Restrictions.Schedule = allDay;
            Handle(typeof(GateEvent), "never").Restrictions.Schedule = new WeekIntervals();
            Handle(typeof(GateEvent), "once a minute").RepeatIntervalMs = 60000;

            Receive(new GateEvent());
            Receive(new GateEvent());
            Assert.Equal(new[] { "any time", "once a minute", "any time" }, Runs());
        }

        [Fact]
        public void Each_kind_of_task_is_due_at_its_own_times()
        {
            var start = new DateTime(2024, 3, 5, 10, 0, 0);    // a Tuesday
            var once = new ScheduledOnceOnlyTask("once", "") { LocalStartDateTime = start };
            Assert.True(once.IsDueBetween(start.AddSeconds(-1), start));
            Assert.False(once.IsDueBetween(start, start.AddDays(3)));

            var everyOtherDay = new ScheduledEveryDayTask("days", "") { LocalStartDateTime = start, DayInterval = 2 };
            Assert.True(everyOtherDay.IsDueBetween(start.AddDays(1).AddHours(-1), start.AddDays(2).AddHours(1)));
            Assert.False(everyOtherDay.IsDueBetween(start.AddDays(2), start.AddDays(4).AddSeconds(-1)));

            var weekly = new ScheduledEveryWeekTask("weeks", "") { LocalStartDateTime = start, WeekInterval = 2 };
            weekly.AddDay(DayOfWeek.Monday);
            weekly.AddDay(DayOfWeek.Friday);
            Assert.False(weekly.IsDueBetween(start.AddDays(-2), start));          // the Monday before the start
            Assert.True(weekly.IsDueBetween(start, start.AddDays(3)));            // Friday of the first week
            Assert.False(weekly.IsDueBetween(start.AddDays(3), start.AddDays(12))); // the second week
            Assert.True(weekly.IsDueBetween(start.AddDays(12), start.AddDays(13)));  // Monday of the third week

            var lastDays = new ScheduledEveryMonthTask("months", "") { LocalStartDateTime = start };
            lastDays.AddMonth(4);
            lastDays.AddMonth(2);
            lastDays.AddDay(32);
            Assert.True(lastDays.IsDueBetween(new DateTime(2024, 4, 29, 12, 0, 0), new DateTime(2024, 4, 30, 12, 0, 0)));
            Assert.False(lastDays.IsDueBetween(new DateTime(2024, 3, 1), new DateTime(2024, 4, 30)));
            Assert.True(lastDays.IsDueBetween(new DateTime(2025, 2, 28), new DateTime(2025, 3, 1)));

            var interval = new ScheduledByIntervalTask("seconds", "") { LocalStartDateTime = start, Unit = ScheduledByIntervalTask.IntervalUnit.Second, Interval = 90 };
            Assert.True(interval.IsDueBetween(start.AddMinutes(-1), start));
            Assert.True(interval.IsDueBetween(start.AddSeconds(89), start.AddSeconds(90)));
            Assert.False(interval.IsDueBetween(start.AddSeconds(90), start.AddSeconds(179)));
        }

        private ScenarioAction Handle(Type eventType, string name, params ScenarioCondition[] conditions)
        {
            List<ScenarioAction> actions;
            if (!_channel.EventHandlers.TryGetValue(eventType.GUID, out actions))
                _channel.EventHandlers[eventType.GUID] = actions = new List<ScenarioAction>();
            var scenarioAction = new ScenarioAction { Action = new Step { Name = name } };
            scenarioAction.Conditions.AddRange(conditions);
            actions.Add(scenarioAction);
            return scenarioAction;
        }

        private static ScenarioCondition Condition(int field, ScenarioConditionComparison comparison, object value) =>
            new ScenarioCondition { FieldOrderNum = Gardalor.Scenario.EventFieldDescription.FirstEventFieldNumber + field, Comparison = comparison, Value = value };

        private void Receive(RawEvent rawEvent) => _channel.EventReceiver.ReceiveEvent(rawEvent);

        private string[] Runs()
        {
            var runs = _runs.ToArray();
            _runs.Clear();
            return runs;
        }

        private sealed class Step : IAction
        {
            public string Name { get; set; }

            public bool IsConfigurated => true;

            public string Description => Name;

            public bool IsChannelIndependent => false;

            public void Initialize(IActionHost host)
            {
            }
        }

        public enum Way
        {
            In,
            Out
        }

        [Serializable]
        [System.Runtime.InteropServices.Guid("B3A4E0C1-5D6F-4A7B-8C9D-0E1F2A3B4C51")]
        public class GateEvent : RawEvent
        {
            [EventFieldSaveableOrScenariesUsable(0, false)]
            public int Level;

            [EventFieldSaveableOrScenariesUsable(1, false)]
            public string Name;

            [EventFieldSaveableOrScenariesUsable(2, false)]
            public Way Way;
        }

        [Serializable]
        [System.Runtime.InteropServices.Guid("B3A4E0C1-5D6F-4A7B-8C9D-0E1F2A3B4C52")]
        public class OtherEvent : RawEvent
        {
        }
    }
}
