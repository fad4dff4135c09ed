using System.Windows;

namespace PeopleCounting3D.Common
{
    /// <summary>The camera's counters: people that crossed the line in and out since the counters were last reset.</summary>
    public class OccupancyUpdate
    {
        public OccupancyUpdate(long inCount, long outCount)
        {
            InCount = inCount;
            OutCount = outCount;
        }

        public long InCount { get; }

        public long OutCount { get; }
    }

    /// <summary>The path of one person the camera follows, in fractions of the frame.</summary>
    public class Trajectory
    {
        public Trajectory(int id, Point[] points)
        {
            Id = id;
            Points = points;
        }

        public int Id { get; }

        public Point[] Points { get; }
    }

    /// <summary>The outline of one person the camera sees, in fractions of the frame.</summary>
    public class Contour
    {
        public Contour(Point[] points)
        {
            Points = points;
        }

        public Point[] Points { get; }
    }

    /// <summary>The camera's picture of the scene: a grid of its frame's size with a value for each cell.</summary>
    public class ChannelLayout
    {
        public ChannelLayout(int frameWidth, int frameHeight, short[] counts)
        {
            FrameWidth = frameWidth;
            FrameHeight = frameHeight;
            Counts = counts;
        }

        public int FrameWidth { get; }

        public int FrameHeight { get; }

        /// <summary>Row by row, FrameWidth values a row.</summary>
        public short[] Counts { get; }
    }
}
