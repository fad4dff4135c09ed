/// <summary>
/// Static geometry helpers for plan coordinates: straight and Manhattan distances, linear
/// interpolation by time, and routing along an L-shaped path with one corner. PositionOnCorner
/// calls ComputeCorner to get the corner point and its time, then calls Interpolate on whichever
/// leg contains the requested time.
/// </summary>
internal static class TrajectoryGeometry
{
    internal static double Distance(System.Windows.Point a, System.Windows.Point b)
    {
        return (a - b).Length;
    }

    internal static double ManhattanDistance(System.Windows.Point a, System.Windows.Point b)
    {
        return System.Math.Abs(a.X - b.X) + System.Math.Abs(a.Y - b.Y);
    }

    /// <summary>
    /// The elapsed fraction is not clamped, so times outside the span extrapolate. For example,
    /// (0,0) to (10,0) over 10 s gives (5,0) at 5 s and (15,0) at 15 s. The zero-duration case is
    /// handled only when both points are equal.
    /// </summary>
    internal static System.Windows.Point Interpolate(System.Windows.Point from, System.Windows.Point to, System.DateTime startTime, System.DateTime endTime, System.DateTime time)
    {
        System.Windows.Vector offset = to - from;
        System.TimeSpan duration;
        duration = endTime - startTime;
        System.TimeSpan elapsed;
        elapsed = time - startTime;
        if (duration == System.TimeSpan.FromSeconds(0.0d) && from == to)
        {
            return from;
        }
        return from + offset * (elapsed.TotalMilliseconds / duration.TotalMilliseconds);
    }

    /// <summary>
    /// When from lies right of to, the path runs horizontally first; otherwise it runs vertically
    /// first. The corner time is the first leg's share of the total leg length. For example, (10,0)
    /// to (0,5) over 3 s gives ratio 2 and a corner at 2/3, which is 2000 ms. The cast truncates to
    /// whole milliseconds.
    /// </summary>
    internal static TrajectoryPoint ComputeCorner(System.Windows.Point from, System.Windows.Point to, System.DateTime startTime, System.DateTime endTime)
    {
        double dx = System.Math.Abs(from.X - to.X);
        double dy = System.Math.Abs(from.Y - to.Y);
        double ratio;
        System.Windows.Point corner;
        if (from.X - to.X > 0.0d)
        {
            // Equal X or equal Y makes one leg zero, so the ratio becomes infinite or NaN; the
            // corner time is then the end of the span.
            ratio = dx / dy;
            corner = new System.Windows.Point(to.X, from.Y);
        }
        else
        {
            ratio = dy / dx;
            corner = new System.Windows.Point(from.X, to.Y);
        }
        return new TrajectoryPoint()
        {
            Position = corner,
            Time = startTime + System.TimeSpan.FromMilliseconds((int)(double.IsInfinity(ratio) || double.IsNaN(ratio) ? (endTime - startTime).TotalMilliseconds : ratio * (endTime - startTime).TotalMilliseconds / (ratio + 1.0d)))
        };
    }

    internal static System.Windows.Point PositionOnCorner(System.Windows.Point from, System.Windows.Point to, System.DateTime startTime, System.DateTime endTime, System.DateTime time)
    {
        // Swapping gives the corner calculation a forward time span, with the endpoints exchanged
        // to match.
        if (startTime > endTime)
        {
            System.Windows.Point swapPoint = from;
            from = to;
            to = swapPoint;
            System.DateTime swapTime = startTime;
            startTime = endTime;
            endTime = swapTime;
        }
        System.Windows.Point position;
        TrajectoryPoint corner = ComputeCorner(from, to, startTime, endTime);
        if (time < corner.Time)
        {
            position = Interpolate(from, corner.Position, startTime, corner.Time, time);
        }
        else
        {
            position = Interpolate(corner.Position, to, corner.Time, endTime, time);
        }

        return position;
    }
}
