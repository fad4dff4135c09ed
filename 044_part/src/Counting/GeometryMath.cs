using System;
using System.Windows;

public static class GeometryMath
{
    /// <summary>Count points spread evenly along the segment, each in the middle of its share of it.</summary>
    public static Point[] SplitLine(Point p1, Point p2, int count)
    {
        var points = new Point[count];
        for (int i = 0; i < count; i++)
        {
            double t = (i + 0.5) / count;
            points[i] = new Point(p1.X + (p2.X - p1.X) * t, p1.Y + (p2.Y - p1.Y) * t);
        }
        return points;
    }

    /// <summary>
    /// Each vector of a point of the line, from where it is in the newer frame back to where it was in the older
    /// one, as the motion across the line: projected on the line's normal (-dy, dx) of the points' first to last.
    /// </summary>
    public static double[] ProjectFlows(FlowVector[] flows, Point[] points)
    {
        var result = new double[flows.Length];
        if (points.Length < 2)
            return result;
        double dx = points[points.Length - 1].X - points[0].X, dy = points[points.Length - 1].Y - points[0].Y;
        double length = Math.Sqrt(dx * dx + dy * dy);
        if (length == 0)
            return result;
        for (int i = 0; i < flows.Length; i++)
            result[i] = (flows[i].X * dy - flows[i].Y * dx) / length;
        return result;
    }

    public static double CalcRadianToDegrees(double radians) => radians * 180 / Math.PI;

    public static double TwoPointDistance(Point a, Point b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

    public static Point MiddlePoint(Point a, Point b) => new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
}

public static class ArrayOps
{
    /// <summary>Median of each value and its two neighbours (the ends keep their value).</summary>
    public static double[] FilterMedian(double[] values)
    {
        var result = (double[])values.Clone();
        for (int i = 1; i < values.Length - 1; i++)
        {
            double a = values[i - 1], b = values[i], c = values[i + 1];
            result[i] = Math.Max(Math.Min(a, b), Math.Min(Math.Max(a, b), c));
        }
        return result;
    }
}
