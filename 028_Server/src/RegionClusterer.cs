using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Joins the set cells of a mask into regions of touching cells.
/// </summary>
internal static class RegionClusterer
{
    /// <summary>
    /// One region per group of touching set cells (across corners too when eightConnected), boxed in mask cells, in
    /// the order of their first cell row by row.
    /// </summary>
    public static List<DetectionRegion> FindRegions(byte[,] mask, bool eightConnected)
    {
        int height = mask.GetLength(0), width = mask.GetLength(1);
        var seen = new bool[height, width];
        var regions = new List<DetectionRegion>();
        var queue = new Queue<Point>();
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (mask[y, x] == 0 || seen[y, x])
                    continue;
                int minX = x, maxX = x, minY = y, maxY = y;
                seen[y, x] = true;
                queue.Enqueue(new Point(x, y));
                while (queue.Count > 0)
                {
                    var p = queue.Dequeue();
                    minX = System.Math.Min(minX, p.X); maxX = System.Math.Max(maxX, p.X);
                    minY = System.Math.Min(minY, p.Y); maxY = System.Math.Max(maxY, p.Y);
                    for (int dy = -1; dy <= 1; dy++)
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            if ((dx == 0 && dy == 0) || (!eightConnected && dx != 0 && dy != 0))
                                continue;
                            int nx = p.X + dx, ny = p.Y + dy;
                            if (nx < 0 || ny < 0 || nx >= width || ny >= height || seen[ny, nx] || mask[ny, nx] == 0)
                                continue;
                            seen[ny, nx] = true;
                            queue.Enqueue(new Point(nx, ny));
                        }
                }
                regions.Add(new DetectionRegion(new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1)));
            }
        return regions;
    }
}
