using Gardalor;
using System;
using System.Windows;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Event that carries a rectangle, kept as four doubles that form save and scenario fields 0 to
    /// 3.
    /// </summary>
    [Serializable]
    public abstract class RectContainingEvent : RawEvent
    {
        /// <summary>
        /// Х коодината левого верхнего угла прямоульника.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public double X;

        /// <summary>
        /// Y коодината левого верхнего угла прямоульника.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(1, false)]
        public double Y;

        /// <summary>
        /// Ширина прямоульника.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(2, false)]
        public double Width;

        /// <summary>
        /// Высота прямоульника.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(3, false)]
        public double Height;

        /// <summary>
        /// Свойство для хранения в качестве параметра события прямоульника (ROI)
        /// </summary>
        public Rect Rect
        {
            // Builds a new Rect on each read; the Rect constructor throws on a negative width or
            // height.
            get { return new Rect(X, Y, Width, Height); }
            // Copies the four values into the fields; changing the Rect after setting has no
            // effect on the event.
            set
            {
                X = value.X;
                Y = value.Y;
                Width = value.Width;
                Height = value.Height;
            }
        }
    }
}
