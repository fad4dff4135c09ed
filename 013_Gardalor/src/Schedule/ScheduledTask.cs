using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Action_;

namespace Gardalor.Schedule
{
    /// <summary>
    /// A task of a channel that the server runs on a schedule: its actions, run from the start time on, once or
    /// repeated by the kind of the task.
    /// </summary>
    [Serializable]
    public abstract class ScheduledTask
    {
        protected ScheduledTask(string taskName, string taskDescription)
        {
            Id = Guid.NewGuid();
            TaskName = taskName;
            TaskDescription = taskDescription;
            Actions = new List<IAction>();
            LocalStartDateTime = DateTime.Now;
        }

        public Guid Id { get; set; }

        public string TaskName { get; set; }

        public string TaskDescription { get; set; }

        public List<IAction> Actions { get; set; }

        /// <summary>The first run, in local time.</summary>
        public DateTime LocalStartDateTime { get; set; }

        /// <summary>A run missed while the server was off is made up when it starts again.</summary>
        public bool RunEvenAfterTime { get; set; }

        /// <summary>What the task is, for the change log: its kind, schedule and actions.</summary>
        public virtual string DescrForLog
        {
            get
            {
                return string.Format("{0} '{1}' ({2}) from {3:s}, {4} action(s)", GetType().Name, TaskName, TaskDescription,
                    LocalStartDateTime, Actions == null ? 0 : Actions.Count);
            }
        }

        /// <summary>A copy of the task (its schedule and its actions list) under the same id.</summary>
        public ScheduledTask Clone()
        {
            var copy = (ScheduledTask)MemberwiseClone();
            copy.Actions = Actions == null ? new List<IAction>() : new List<IAction>(Actions);
            CopyLists(copy);
            return copy;
        }

        /// <summary>A copy of the task under a new id (for another channel).</summary>
        public ScheduledTask GetCopyWithNewId()
        {
            var copy = Clone();
            copy.Id = Guid.NewGuid();
            return copy;
        }

        protected virtual void CopyLists(ScheduledTask copy)
        {
        }

        /// <summary>Whether a run of the task falls after the first local time and not after the second.</summary>
        public virtual bool IsDueBetween(DateTime afterLocal, DateTime untilLocal)
        {
            for (var day = afterLocal.Date; day <= untilLocal.Date; day = day.AddDays(1))
            {
                var run = day + LocalStartDateTime.TimeOfDay;
                if (run > afterLocal && run <= untilLocal && run >= LocalStartDateTime && RunsOn(day))
                    return true;
            }
            return false;
        }

        /// <summary>Whether the task runs on the day (at the start's time of day); by default only on the start's day.</summary>
        protected virtual bool RunsOn(DateTime day)
        {
            return day == LocalStartDateTime.Date;
        }
    }

    /// <summary>Runs once, at the start time.</summary>
    [Serializable]
    public class ScheduledOnceOnlyTask : ScheduledTask
    {
        public ScheduledOnceOnlyTask(string taskName, string taskDescription)
            : base(taskName, taskDescription)
        {
        }
    }

    /// <summary>Runs every DayInterval days from the start time.</summary>
    [Serializable]
    public class ScheduledEveryDayTask : ScheduledTask
    {
        public ScheduledEveryDayTask(string taskName, string taskDescription)
            : base(taskName, taskDescription)
        {
            DayInterval = 1;
        }

        public int DayInterval { get; set; }

        public override string DescrForLog
        {
            get { return base.DescrForLog + ", every " + DayInterval + " day(s)"; }
        }

        protected override bool RunsOn(DateTime day)
        {
            return (day - LocalStartDateTime.Date).Days % Math.Max(1, DayInterval) == 0;
        }
    }

    /// <summary>Runs on the chosen days of every WeekInterval-th week from the start time.</summary>
    [Serializable]
    public class ScheduledEveryWeekTask : ScheduledTask
    {
        private List<DayOfWeek> _days = new List<DayOfWeek>();

        public ScheduledEveryWeekTask(string taskName, string taskDescription)
            : base(taskName, taskDescription)
        {
            WeekInterval = 1;
        }

        public int WeekInterval { get; set; }

        public void AddDay(DayOfWeek day)
        {
            if (!_days.Contains(day))
                _days.Add(day);
        }

        public List<DayOfWeek> GetDaysList()
        {
            return _days.OrderBy(d => d).ToList();
        }

        public override string DescrForLog
        {
            get { return base.DescrForLog + ", every " + WeekInterval + " week(s) on " + string.Join(",", GetDaysList()); }
        }

        protected override void CopyLists(ScheduledTask copy)
        {
            ((ScheduledEveryWeekTask)copy)._days = new List<DayOfWeek>(_days);
        }

        /// <summary>A chosen day of a week counted from the start's week (from Monday) by WeekInterval.</summary>
        protected override bool RunsOn(DateTime day)
        {
            var firstMonday = LocalStartDateTime.Date.AddDays(-(((int)LocalStartDateTime.DayOfWeek + 6) % 7));
            return _days.Contains(day.DayOfWeek) && (day - firstMonday).Days / 7 % Math.Max(1, WeekInterval) == 0;
        }
    }

    /// <summary>Runs on the chosen days (1..31; 32 is the last day) of the chosen months (1..12).</summary>
    [Serializable]
    public class ScheduledEveryMonthTask : ScheduledTask
    {
        private List<int> _months = new List<int>();
        private List<int> _days = new List<int>();

        public ScheduledEveryMonthTask(string taskName, string taskDescription)
            : base(taskName, taskDescription)
        {
        }

        public void AddMonth(int month)
        {
            if (!_months.Contains(month))
                _months.Add(month);
        }

        public void AddDay(int day)
        {
            if (!_days.Contains(day))
                _days.Add(day);
        }

        public List<int> GetMonthList()
        {
            return _months.OrderBy(m => m).ToList();
        }

        public List<int> GetDaysList()
        {
            return _days.OrderBy(d => d).ToList();
        }

        public override string DescrForLog
        {
            get { return base.DescrForLog + ", months " + string.Join(",", GetMonthList()) + " days " + string.Join(",", GetDaysList()); }
        }

        protected override void CopyLists(ScheduledTask copy)
        {
            ((ScheduledEveryMonthTask)copy)._months = new List<int>(_months);
            ((ScheduledEveryMonthTask)copy)._days = new List<int>(_days);
        }

        protected override bool RunsOn(DateTime day)
        {
            return _months.Contains(day.Month) && (_days.Contains(day.Day) || (_days.Contains(32) && day.Day == DateTime.DaysInMonth(day.Year, day.Month)));
        }
    }

    /// <summary>Runs every Interval units (seconds, minutes or hours) from the start time.</summary>
    [Serializable]
    public class ScheduledByIntervalTask : ScheduledTask
    {
        public enum IntervalUnit
        {
            Second,
            Minute,
            Hour
        }

        public ScheduledByIntervalTask(string taskName, string taskDescription)
            : base(taskName, taskDescription)
        {
            Unit = IntervalUnit.Hour;
            Interval = 1;
        }

        public IntervalUnit Unit { get; set; }

        public uint Interval { get; set; }

        /// <summary>The interval in seconds.</summary>
        public uint IntervalS
        {
            get
            {
                switch (Unit)
                {
                    case IntervalUnit.Minute:
                        return Interval * 60;
                    case IntervalUnit.Hour:
                        return Interval * 3600;
                    default:
                        return Interval;
                }
            }
        }

        public override string DescrForLog
        {
            get { return base.DescrForLog + ", every " + IntervalS + " s"; }
        }

        /// <summary>The runs are the start and every IntervalS seconds after it.</summary>
        public override bool IsDueBetween(DateTime afterLocal, DateTime untilLocal)
        {
            if (IntervalS == 0 || untilLocal < LocalStartDateTime)
                return false;
            if (afterLocal < LocalStartDateTime)
                return true;
            var next = LocalStartDateTime.AddSeconds((Math.Floor((afterLocal - LocalStartDateTime).TotalSeconds / IntervalS) + 1) * IntervalS);
            return next <= untilLocal;
        }
    }
}
