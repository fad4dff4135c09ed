using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace HardHatDetection.Common.Events
{
    /// <summary>
    /// The tracked people of a frame, for the live overlay; null Results clears it.
    /// </summary>
    [Serializable]
    [Guid("64C49F61-1C86-4AD4-9DD9-A6DBDBE6BD5C")]
    public class TrajectoryStateVisualizationEvent : RawEvent
    {
        public TrajectoryStateVisualizationEvent(IReadOnlyList<TrajectoryState> results)
        {
            Results = results == null ? null : new List<TrajectoryState>(results);
        }

        public List<TrajectoryState> Results { get; }
    }

    /// <summary>
    /// The alarm: a person without a hard hat, in the box (fractions of the frame).
    /// </summary>
    [Serializable]
    [Guid("0FBF4970-DEC5-4ABD-BA2E-53E2ABC1C71B")]
    public class HardHatDetectionAlertEvent : RectContainingEvent
    {
        public HardHatDetectionAlertEvent(Rect rect)
        {
            Rect = rect;
        }
    }

    /// <summary>
    /// The detector's module (its neural networks) is not installed on the server.
    /// </summary>
    [Serializable]
    [Guid("E356FC5F-69CD-4215-AC03-F6A1ADD5F64E")]
    public class ModuleNotInstalled : RawEvent
    {
    }

    /// <summary>
    /// The neural-network engine is not ready (still loading, or it failed, e.g. out of memory).
    /// </summary>
    [Serializable]
    [Guid("F906F7BE-D5A0-4196-B408-AE9FAC9AD6A1")]
    public class NnEngineNotInitializedEvent : RawEvent
    {
    }
}
