using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>People that crossed the counting line in one frame, for the live view (not kept in the archive).</summary>
    [Serializable]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Guid("6A1E5B70-2C4D-4E8F-9A13-7B5C2D8E4F01")]
    public class PeopleCountingEventRealTimeEvent : RawEvent
    {
        public long InCount;

        public long OutCount;
    }

    /// <summary>The people counter has finished a frame (true), and its results are shown (false).</summary>
    [Serializable]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Guid("6A1E5B70-2C4D-4E8F-9A13-7B5C2D8E4F02")]
    public class NewFrameProcessedEvent : RawEvent
    {
        public NewFrameProcessedEvent(bool processed)
        {
            Processed = processed;
        }

        public bool Processed { get; }
    }

    /// <summary>The rate of frames that the people counter gets, and whether it is too low to count by.</summary>
    [Serializable]
    [EventSaveable(EventSaveMode.Special, "PeopleCountingCriticalFps", EventGenerationFrequency.High)]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Guid("6A1E5B70-2C4D-4E8F-9A13-7B5C2D8E4F03")]
    public class PeopleCountingCriticalFpsEvent : RawEvent
    {
        public PeopleCountingCriticalFpsEvent(bool isCritical, double fps)
        {
            IsCritical = isCritical;
            Fps = fps;
        }

        [EventFieldSaveableOrScenariesUsable(0, true)]
        public bool IsCritical;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        public double Fps;
    }

    /// <summary>A counting result chosen in the people counter's client.</summary>
    [Serializable]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Guid("6A1E5B70-2C4D-4E8F-9A13-7B5C2D8E4F04")]
    public class PcSelectionResultEvent : RawEvent
    {
    }

    /// <summary>A track of the people counter's tracker has been resolved.</summary>
    [Serializable]
    [EventSource("3FD6A594-8795-44F9-B1E1-8D53112E518C")]
    [Guid("6A1E5B70-2C4D-4E8F-9A13-7B5C2D8E4F05")]
    public class TrackResolveExEvent : RawEvent
    {
    }
}
