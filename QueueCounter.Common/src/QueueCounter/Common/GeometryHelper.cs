using System.Collections.Generic;
using System.Windows;

namespace QueueCounter.Common
{
    public static class GeometryHelper
    {
        /// <summary>Whether the point lies inside the polygon (even-odd rule: a ray to the right crosses it an odd number of times).</summary>
        public static bool IsPointInPolygon(Point point, IReadOnlyList<Point> polygon)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                Point a = polygon[i], b = polygon[j];
                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
