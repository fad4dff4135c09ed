using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Configurator.TabServers
{
    /// <summary>
    /// A bar over a time span (Init) with the part of it that an archive covers filled (SetProgress); the span's ends
    /// are written at its sides in DateTimeFormat.
    /// </summary>
    public class TimeProgress : FrameworkElement
    {
        private DateTime _min;
        private DateTime _max;
        private DateTime? _from;
        private DateTime? _to;

        public TimeProgress()
        {
            FillBrush = Brushes.SteelBlue;
            DateTimeFormat = "g";
        }

        public Brush FillBrush { get; set; }

        public string DateTimeFormat { get; set; }

        public void Init(DateTime min, DateTime max)
        {
            _min = min;
            _max = max;
            InvalidateVisual();
        }

        public void SetProgress(DateTime from, DateTime to)
        {
            _from = from;
            _to = to;
            InvalidateVisual();
        }

        /// <summary>Where a time lies on the bar, from 0 to 1.</summary>
        internal static double Position(DateTime time, DateTime min, DateTime max)
        {
            double span = (max - min).Ticks;
            if (span <= 0)
                return 0;
            return Math.Max(0, Math.Min(1, (time - min).Ticks / span));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var bounds = new Rect(0, 0, ActualWidth, ActualHeight);
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), bounds);
            if (_from != null && _to != null)
            {
                double left = Position(_from.Value, _min, _max) * ActualWidth;
                double right = Position(_to.Value, _min, _max) * ActualWidth;
                drawingContext.DrawRectangle(FillBrush, null, new Rect(left, 0, Math.Max(1, right - left), ActualHeight));
            }
            var typeface = new Typeface("Segoe UI");
            var start = new FormattedText(_min.ToString(DateTimeFormat), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, Brushes.Black);
            var end = new FormattedText(_max.ToString(DateTimeFormat), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, Brushes.Black);
            drawingContext.DrawText(start, new Point(2, (ActualHeight - start.Height) / 2));
            drawingContext.DrawText(end, new Point(Math.Max(2, ActualWidth - end.Width - 2), (ActualHeight - end.Height) / 2));
        }
    }
}
