using System;
using System.Windows;

namespace QueueCounter.Common
{
    /// <summary>What the client shows of a zone: its outline (fractions of the frame), its count and its limit.</summary>
    [Serializable]
    public class ZoneInfo
    {
        public ZoneInfo(Guid id, string name, Point[] polygonPoints, int currentCount, ZoneState state)
        {
            Id = id;
            Name = name;
            PolygonPoints = polygonPoints;
            CurrentCount = currentCount;
            State = state;
        }

        public Guid Id { get; }

        public string Name { get; }

        public Point[] PolygonPoints { get; }

        public int CurrentCount { get; }

        public ZoneState State { get; }

        /// <summary>More people than allowed in a zone that alerts.</summary>
        public bool IsOverloaded => State != null && State.ShouldAlertOnMaxCount && CurrentCount > State.MaxAllowedCount;
    }

    /// <summary>A zone's limit: the most people allowed, and whether more raise the alert.</summary>
    [Serializable]
    public class ZoneState
    {
        public ZoneState(int maxAllowedCount, bool shouldAlertOnMaxCount)
        {
            MaxAllowedCount = maxAllowedCount;
            ShouldAlertOnMaxCount = shouldAlertOnMaxCount;
        }

        public int MaxAllowedCount { get; }

        public bool ShouldAlertOnMaxCount { get; }
    }
}
