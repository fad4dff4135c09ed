using System;
using System.Collections.Generic;
using ActivityMonitoring.Common;

/// <summary>The state of a zone at a time, as the analyst reported it.</summary>
class ActivityTimeMark
{
    public DateTime Time;
    public Activity ActivityState;
}

/// <summary>
/// What the report holds for one zone: the reported states in time order, the activity intervals
/// made from them and the points of its graph.
/// </summary>
class ZoneActivityData
{
    public string Name;
    public List<ActivityTimeMark> TimeMarks = new List<ActivityTimeMark>();
    public List<ActivityInterval> Intervals = new List<ActivityInterval>();
    public List<KeyValuePair<DateTime, int>> GraphPoints = new List<KeyValuePair<DateTime, int>>();

    /// <summary>
    /// Rebuilds the intervals from the marks: an interval starts at an Active mark that follows a
    /// non-active one (or opens the list) and ends at the next mark that is not Active; one that
    /// has not ended has End == DateTime.MaxValue.
    /// </summary>
    public void UpdateIntervals()
    {
        Intervals.Clear();
        ActivityInterval open = null;
        foreach (var mark in TimeMarks)
        {
            if (mark.ActivityState == Activity.Active)
            {
                if (open == null)
                {
                    open = new ActivityInterval { Start = mark.Time, End = DateTime.MaxValue };
                    Intervals.Add(open);
                }
            }
            else if (open != null)
            {
                open.End = mark.Time;
                open = null;
            }
        }
    }
}
