using System;
using System.Collections.Generic;
using System.Windows;

namespace QueueCounter.Common
{
    /// <summary>The queue counter's settings of a channel: its queue zones.</summary>
    [Serializable]
    public class ChannelSpecificSettings
    {
        public List<QueueDetectionZone> DetectionZones { get; set; } = new List<QueueDetectionZone>();

        /// <summary>One zone over the whole frame.</summary>
        public static ChannelSpecificSettings GetDefaultSettings()
        {
            var zone = new QueueDetectionZone
            {
                Name = "1",
                Contour = new ZoneContour { Points = new[] { new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(0, 1) } }
            };
            return new ChannelSpecificSettings { DetectionZones = new List<QueueDetectionZone> { zone } };
        }
    }
}
