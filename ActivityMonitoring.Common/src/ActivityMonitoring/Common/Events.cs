using System;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

namespace ActivityMonitoring.Common
{
    /// <summary>
    /// State of one zone for the live overlay, sent every few seconds; not saved.
    /// </summary>
    [Serializable]
    [Guid("5A1F3E20-7B0C-4C39-9E51-1D6A2B8C4F01")]
    [EventSource("C1E048A3-362B-4902-B588-51EA50A4B497")]
    public class ActivityMonitoringVisualisatorEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, false)]
        public Guid ZoneId;

        /// <summary>The zone's <see cref="Activity"/> as a number.</summary>
        [EventFieldSaveableOrScenariesUsable(5, false)]
        public int ActivityState;

        public ActivityMonitoringVisualisatorEvent(Rect zoneRect, Guid zoneId, int activityState)
        {
            Rect = zoneRect;
            ZoneId = zoneId;
            ActivityState = activityState;
        }
    }

    /// <summary>
    /// State of one zone, saved once a minute: the activity report is built from these.
    /// </summary>
    [Serializable]
    [Guid("5A1F3E20-7B0C-4C39-9E51-1D6A2B8C4F02")]
    [EventSource("C1E048A3-362B-4902-B588-51EA50A4B497")]
    [EventSaveable(EventSaveMode.Special, "activitymonitoringreport", EventGenerationFrequency.Low)]
    public class ActivityMonitoringReportEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid ZoneId;

        /// <summary>The zone's <see cref="Activity"/> as a number.</summary>
        [EventFieldSaveableOrScenariesUsable(1, false)]
        public int ZoneActivity;

        public ActivityMonitoringReportEvent(Guid zoneId, Activity zoneActivity)
        {
            ZoneId = zoneId;
            ZoneActivity = (int)zoneActivity;
        }
    }

    /// <summary>Motion started in a zone.</summary>
    [Serializable]
    [Guid("5A1F3E20-7B0C-4C39-9E51-1D6A2B8C4F03")]
    [EventSource("C1E048A3-362B-4902-B588-51EA50A4B497")]
    [EventSaveable(EventSaveMode.UnifiedLog, "activitymonitoringactive", EventGenerationFrequency.Middle)]
    public class ActivityMonitoringActiveEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, false)]
        public Guid ZoneId;

        public ActivityMonitoringActiveEvent(Rect zoneRect, Guid zoneId)
        {
            Rect = zoneRect;
            ZoneId = zoneId;
        }
    }

    /// <summary>A zone has had no motion for its inactivity time (the alarm of this analyst).</summary>
    [Serializable]
    [Guid("5A1F3E20-7B0C-4C39-9E51-1D6A2B8C4F04")]
    [EventSource("C1E048A3-362B-4902-B588-51EA50A4B497")]
    [EventSaveable(EventSaveMode.UnifiedLog, "activitymonitoringinactive", EventGenerationFrequency.Low)]
    public class ActivityMonitoringInactiveEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, false)]
        public Guid ZoneId;

        public ActivityMonitoringInactiveEvent(Rect zoneRect, Guid zoneId)
        {
            Rect = zoneRect;
            ZoneId = zoneId;
        }
    }
}
