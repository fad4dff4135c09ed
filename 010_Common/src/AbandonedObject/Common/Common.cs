/*
 * Holds one detected object's bounding box, tick timestamp, identifiers, name and state; both
 * constructors end in the Rect one, which sets only box, time and unique key.
 */
using Gardalor;
using Gardalor.Analysis.AbandonedObjectDetector;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace AbandonedObject.Common
{
    public class Common
    {
        public Rect bbox_rect
        {
            get;
            private set;
        }

        public long Time;

        public Guid unique_key_id;

        public Guid name_object_id;

        public string _name;

        // Статус объекта (warning, alert)
        public AbanState State;

        /// <summary>
        /// Passes the four integers to a WPF Rect, which throws ArgumentException if Width or
        /// Height is negative.
        /// </summary>
        public Common(int X, int Y, int Width, int Height, long t, Guid UniqueId)
            : this(new System.Windows.Rect(X, Y, Width, Height), t, UniqueId) { }

        public Common(System.Windows.Rect bbox, long t, Guid UniqueId)
        {
            bbox_rect = bbox;
            Time = t;
            unique_key_id = UniqueId;
        }

        public DateTime GetTime()
        {
            // Time is read as ticks, so a value outside DateTime's range throws
            // ArgumentOutOfRangeException; the result has Unspecified kind.
            return new DateTime(Time);
        }
    }
}
