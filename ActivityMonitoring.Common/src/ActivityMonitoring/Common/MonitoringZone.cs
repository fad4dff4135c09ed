using System;
using System.Windows;
using GUISDK;

namespace ActivityMonitoring.Common
{
    /// <summary>
    /// A zone watched for activity: its grid (ZoneBase.Map), the time without motion after which it
    /// counts as inactive, and its state while the analyst runs.
    /// </summary>
    [Serializable]
    public class MonitoringZone : ZoneBase
    {
        public TimeSpan InactiveTime { get; set; }

        [NonSerialized]
        private Activity _activityState;

        [NonSerialized]
        private DateTime _lastMotionTime;

        public Activity ActivityState
        {
            get { return _activityState; }
            set { _activityState = value; }
        }

        /// <summary>Time of the last frame with motion in the zone; until then, the first frame's time (InitZone).</summary>
        public DateTime LastMotionTime
        {
            get { return _lastMotionTime; }
            set { _lastMotionTime = value; }
        }

        /// <summary>
        /// The bounding box of the zone's cells, in fractions of the picture; empty (0,0,0,0) when
        /// no cell is set.
        /// </summary>
        public Rect ZoneRect
        {
            get
            {
                int rows = Map.GetLength(0), columns = Map.GetLength(1);
                int minX = columns, minY = rows, maxX = -1, maxY = -1;
                for (int y = 0; y < rows; y++)
                    for (int x = 0; x < columns; x++)
                        if (Map[y, x] == 1)
                        {
                            minX = Math.Min(minX, x);
                            maxX = Math.Max(maxX, x);
                            minY = Math.Min(minY, y);
                            maxY = Math.Max(maxY, y);
                        }
                if (maxX < 0)
                    return new Rect(0, 0, 0, 0);
                return new Rect((double)minX / columns, (double)minY / rows,
                    (double)(maxX - minX + 1) / columns, (double)(maxY - minY + 1) / rows);
            }
        }

        /// <summary>
        /// Lays the zone over a motion map of that size (see ZoneBase.InitPixelMap), the first time at the first frame's
        /// time, from which the zone's time without motion counts.
        /// </summary>
        public void InitZone(int width, int height, DateTime frameTime)
        {
            InitPixelMap(width, height);
            if (_lastMotionTime == DateTime.MinValue)
                _lastMotionTime = frameTime;
        }

        /// <summary>A copy with its own grid, for settings that are edited apart from the original.</summary>
        public MonitoringZone Clone()
        {
            return new MonitoringZone
            {
                Id = Id,
                Name = Name,
                Map = (byte[,])Map.Clone(),
                InactiveTime = InactiveTime
            };
        }
    }
}
