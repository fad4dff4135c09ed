using System;
using System.Runtime.InteropServices;
using AbandonedObject.Common;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.AbandonedObjectDetector
{
    /// <summary>An object has appeared and is being watched.</summary>
    [Serializable]
    [Guid("3B9C51D0-2E71-4F7A-A0C6-4D85E16F0A11")]
    [EventSource("EDF48EE0-55B0-75C0-93A0-98E739AA6124")]
    [EventSaveable(EventSaveMode.UnifiedLog, "abandonedobjectwarning", EventGenerationFrequency.Low)]
    public class AbandonedObjectWarningEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, true)]
        public Guid ObjectId;
    }

    /// <summary>An object has been left for the alarm time (the alarm of this detector).</summary>
    [Serializable]
    [Guid("3B9C51D0-2E71-4F7A-A0C6-4D85E16F0A12")]
    [EventSource("EDF48EE0-55B0-75C0-93A0-98E739AA6124")]
    [EventSaveable(EventSaveMode.UnifiedLog, "abandonedobjectalert", EventGenerationFrequency.Low)]
    public class AbandonedObjectAlertEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, true)]
        public Guid ObjectId;

        /// <summary>An object that this one is tied to; Guid.Empty when none.</summary>
        [EventFieldSaveableOrScenariesUsable(5, false)]
        public Guid ReferenceId;

        [EventFieldSaveableOrScenariesUsable(6, false)]
        public DateTime AppearanceTime;

        public AbandonedObjectAlertEvent(AbandonedObjectPositionData data, Guid referenceId)
        {
            Rect = data.Position;
            ObjectId = data.Id;
            AppearanceTime = data.AppearanceTime;
            ReferenceId = referenceId;
        }
    }

    /// <summary>An object of an earlier alert is gone (taken away or covered by a larger one).</summary>
    [Serializable]
    [Guid("3B9C51D0-2E71-4F7A-A0C6-4D85E16F0A13")]
    [EventSource("EDF48EE0-55B0-75C0-93A0-98E739AA6124")]
    [EventSaveable(EventSaveMode.UnifiedLog, "abandonedobjectdelete", EventGenerationFrequency.Low)]
    public class AbandonedObjectDeleteEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, true)]
        public Guid ObjectId;

        public AbandonedObjectDeleteEvent(Guid objectId)
        {
            ObjectId = objectId;
        }
    }
}
