using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace QueueCounter.Common
{
    /// <summary>
    /// A zone as the analyst counts it: its outline and box (fractions of the frame), the mask of its crop (built on
    /// the first frame), its limit, and the counts of the last smoothing interval.
    /// </summary>
    public class PolygonMaskRegion
    {
        private readonly List<KeyValuePair<DateTime, int>> _samples = new List<KeyValuePair<DateTime, int>>();

        public PolygonMaskRegion(Guid id, string name, Point[] polygonPoints, float sensitivity, int maxAllowedCount,
            SmoothingMode smoothingMode, bool shouldAlertOnMaxCount)
        {
            Id = id;
            Name = name;
            PolygonPoints = polygonPoints;
            Sensitivity = sensitivity;
            MaxAllowedCount = maxAllowedCount;
            ShouldAlertOnMaxCount = shouldAlertOnMaxCount;
            SmoothingInterval = ToInterval(smoothingMode);
            ZoneState = new ZoneState(maxAllowedCount, shouldAlertOnMaxCount);
        }

        public Guid Id { get; }

        public string Name { get; }

        public Point[] PolygonPoints { get; }

        public float Sensitivity { get; }

        public int MaxAllowedCount { get; }

        public bool ShouldAlertOnMaxCount { get; }

        public TimeSpan SmoothingInterval { get; }

        public ZoneState ZoneState { get; }

        /// <summary>Inside (true) or outside each pixel of the zone's crop, row by row.</summary>
        public bool[] PixelMask { get; set; }

        /// <summary>The outline's bounding box, within the frame.</summary>
        public Rect BoundingRect
        {
            get
            {
                double left = Math.Max(0, PolygonPoints.Min(p => p.X));
                double top = Math.Max(0, PolygonPoints.Min(p => p.Y));
                double right = Math.Min(1, PolygonPoints.Max(p => p.X));
                double bottom = Math.Min(1, PolygonPoints.Max(p => p.Y));
                return new Rect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
            }
        }

        /// <summary>The counts kept, oldest first.</summary>
        public IReadOnlyList<int> RecentCounts => _samples.Select(s => s.Value).ToList();

        /// <summary>Keeps the count and drops those older than the interval before it.</summary>
        public void AddSample(KeyValuePair<DateTime, int> sample, TimeSpan interval)
        {
            _samples.Add(sample);
            _samples.RemoveAll(s => s.Key < sample.Key - interval);
        }

        private static TimeSpan ToInterval(SmoothingMode mode)
        {
            switch (mode)
            {
                case SmoothingMode.TenSeconds: return TimeSpan.FromSeconds(10);
                case SmoothingMode.HalfMinute: return TimeSpan.FromSeconds(30);
                case SmoothingMode.Minute: return TimeSpan.FromMinutes(1);
                default: return TimeSpan.Zero;
            }
        }
    }
}
