using System;
using System.Windows;

namespace QueueCounter.Common
{
    /// <summary>
    /// A queue zone of the channel's settings: its outline (fractions of the frame), the lowest score a person is
    /// counted with, the most people allowed and whether more raise the alert, and how the count is smoothed.
    /// </summary>
    [Serializable]
    public class QueueDetectionZone
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public ZoneContour Contour { get; set; } = new ZoneContour();

        public float Sensitivity { get; set; } = 0.5f;

        public int MaxAllowedCount { get; set; } = 5;

        public SmoothingMode SmoothingMode { get; set; }

        public bool ShouldAlertOnMaxCount { get; set; }
    }

    /// <summary>A zone's outline.</summary>
    [Serializable]
    public class ZoneContour
    {
        public Point[] Points { get; set; } = new Point[0];
    }

    /// <summary>Over how long the shown count is averaged.</summary>
    public enum SmoothingMode
    {
        None = 0,
        TenSeconds = 1,
        HalfMinute = 2,
        Minute = 3
    }
}
