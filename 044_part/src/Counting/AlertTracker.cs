using System;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;

namespace Analysis.Bricks.TrackerPluginNS
{
    /// <summary>People that crossed the counting line, in and out.</summary>
    public struct CrossingCounts
    {
        public long InCount;
        public long OutCount;
    }

    public delegate void AlertEventDelegate(AlertSettings alert, long inCount, long outCount);

    public delegate void CountChangedDelegate(int inCount, int outCount);

    /// <summary>
    /// Counts the people that cross an alert's counting line from the flow across it: what flows over the line between
    /// two frames (pixels of motion times the length of line each point stands for) adds up, on each side, until it
    /// makes the box of one person (the alert's person size), which is then one person crossing. Flow in the first
    /// direction (along the line's normal (-dy, dx)) is entering when the alert says so, else leaving.
    /// </summary>
    public class AlertTracker
    {
        public const int DefaultNumPoints = 32;
        public const double DefaultBackgroundThreshold = 0.05;

        /// <summary>Flow under half a pixel is noise.</summary>
        private const double MinFlow = 0.5;

        private readonly AlertSettings _alert;
        private FlowParameters _config;
        private TrackProcessor _processor;
        private ImageData _previous;
        private double _firstDirectionArea;
        private double _secondDirectionArea;

        public event AlertEventDelegate AlertRaised;

        public AlertTracker(AlertSettings alert)
        {
            _alert = alert;
            Config = new SearchFlowSettings
            {
                Point_1 = alert.Points.Count > 0 ? alert.Points[0] : new Point(0, 0.5),
                Point_2 = alert.Points.Count > 1 ? alert.Points[1] : new Point(1, 0.5),
                NumPoints = DefaultNumPoints,
                DesirableSize = new Size(alert.ObjWidth_PC, alert.ObjHeight_PC),
                IsManual = alert.FullFrameOpticalFlow,
                Sensitivity = alert.OFSensitivity,
                BackgroundThreshold = DefaultBackgroundThreshold
            };
        }

        /// <summary>Setting it starts the count over on the new line.</summary>
        public FlowParameters Config
        {
            get { return _config; }
            set
            {
                _config = value;
                var search = value as SearchFlowSettings ?? new SearchFlowSettings
                {
                    Point_1 = value.Point_1, Point_2 = value.Point_2, NumPoints = value.NumPoints,
                    DesirableSize = value.DesirableSize, IsManual = value.IsManual, Sensitivity = value.Sensitivity,
                    BackgroundThreshold = DefaultBackgroundThreshold
                };
                _processor = new SearchFlowEstimator(search);
                _previous = null;
                _firstDirectionArea = _secondDirectionArea = 0;
            }
        }

        /// <summary>The people that crossed the line since the previous frame (none on the first frame).</summary>
        public CrossingCounts ProcessImage(ImageData image, BackgroundImage background, DateTime time)
        {
            var counts = new CrossingCounts();
            var previous = _previous;
            _previous = ImageData.GetDeepCopy(image);
            if (previous == null || previous.Width != image.Width || previous.Height != image.Height)
                return counts;

            double[] flows = _processor.ComputeSearchFlow(_config, previous, image, background);
            double lineLength = GeometryMath.TwoPointDistance(
                new Point(_config.Point_1.X * image.Width, _config.Point_1.Y * image.Height),
                new Point(_config.Point_2.X * image.Width, _config.Point_2.Y * image.Height));
            double share = lineLength / Math.Max(1, flows.Length);
            foreach (double flow in flows)
            {
                if (flow >= MinFlow)
                    _firstDirectionArea += flow * share;
                else if (flow <= -MinFlow)
                    _secondDirectionArea -= flow * share;
            }

            double personArea = _config.DesirableSize.Width * image.Width * _config.DesirableSize.Height * image.Height;
            if (personArea <= 0)
                return counts;
            long first = (long)(_firstDirectionArea / personArea);
            long second = (long)(_secondDirectionArea / personArea);
            _firstDirectionArea -= first * personArea;
            _secondDirectionArea -= second * personArea;

            counts.InCount = _alert.IsFirstDirectionEnter_PeopleCounting ? first : second;
            counts.OutCount = _alert.IsFirstDirectionEnter_PeopleCounting ? second : first;
            if (counts.InCount != 0 || counts.OutCount != 0)
                AlertRaised?.Invoke(_alert, counts.InCount, counts.OutCount);
            return counts;
        }
    }
}
