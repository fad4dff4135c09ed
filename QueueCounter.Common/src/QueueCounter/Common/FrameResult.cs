using System;
using System.Collections.Generic;

namespace QueueCounter.Common
{
    /// <summary>The people that the detector found in one zone's picture, with the time of its frame.</summary>
    public class FrameResult
    {
        public FrameResult(Guid zoneId, IReadOnlyList<Detection> detections, DateTime timestamp)
        {
            ZoneId = zoneId;
            Detections = detections;
            Timestamp = timestamp;
        }

        public Guid ZoneId { get; }

        public IReadOnlyList<Detection> Detections { get; }

        public DateTime Timestamp { get; }
    }
}
