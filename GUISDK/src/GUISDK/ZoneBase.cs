using System;

namespace GUISDK
{
    /// <summary>
    /// A zone of a video picture: a grid of cells (Map, one byte per cell, 1 = in the zone) laid
    /// over the whole picture, and the same zone in pixels of a picture of a given size.
    /// </summary>
    [Serializable]
    public class ZoneBase
    {
        /// <summary>The grid that the zone editors use.</summary>
        public const int DefaultWidth = 40, DefaultHeight = 30;

        /// <summary>The zone in pixels, [y, x], after InitPixelMap.</summary>
        public byte[,] pixelMap;

        /// <summary>A zone over the whole picture on the editors' grid.</summary>
        public ZoneBase() : this(DefaultWidth, DefaultHeight)
        {
        }

        /// <summary>A zone over the whole picture on a grid of that many cells.</summary>
        public ZoneBase(int width, int height)
        {
            Map = new byte[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Map[y, x] = 1;
        }

        /// <summary>A zone with a copy of the given grid, so that editing it leaves the grid as it was.</summary>
        public ZoneBase(byte[,] map)
        {
            Map = (byte[,])map.Clone();
        }

        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        /// <summary>Columns and rows of the grid.</summary>
        public int MapWidth => Map.GetLength(1);

        public int MapHeight => Map.GetLength(0);

        /// <summary>The grid, [row, column].</summary>
        public byte[,] Map { get; set; }

        /// <summary>
        /// A stroke of the zone editor's brush at a point of the picture (fractions of its width and height): the cell under
        /// it and those within <paramref name="radius"/> cells around take the value (1 in the zone, 0 out). True when a
        /// cell changed; a point off the picture changes nothing.
        /// </summary>
        public bool Paint(double xFraction, double yFraction, int radius, byte value)
        {
            if (xFraction < 0 || xFraction > 1 || yFraction < 0 || yFraction > 1)
                return false;
            int cx = Math.Min((int)(xFraction * MapWidth), MapWidth - 1), cy = Math.Min((int)(yFraction * MapHeight), MapHeight - 1);
            bool changed = false;
            for (int y = Math.Max(0, cy - radius); y <= Math.Min(MapHeight - 1, cy + radius); y++)
                for (int x = Math.Max(0, cx - radius); x <= Math.Min(MapWidth - 1, cx + radius); x++)
                {
                    changed |= Map[y, x] != value;
                    Map[y, x] = value;
                }
            return changed;
        }

        /// <summary>
        /// Lays the grid over a picture of that size: each cell of the zone covers its share of the
        /// pixels, the start rounded down and the end rounded up, so no pixel falls between cells.
        /// </summary>
        public void InitPixelMap(int pixelsWidth, int pixelsHeight)
        {
            int mapHeight = Map.GetLength(0), mapWidth = Map.GetLength(1);
            pixelMap = new byte[pixelsHeight, pixelsWidth];
            for (int y = 0; y < mapHeight; y++)
            {
                for (int x = 0; x < mapWidth; x++)
                {
                    if (Map[y, x] != 1)
                        continue;
                    int minX = (int)Math.Floor((double)pixelsWidth * x / mapWidth),
                        maxX = (int)Math.Ceiling((double)pixelsWidth * (x + 1) / mapWidth),
                        minY = (int)Math.Floor((double)pixelsHeight * y / mapHeight),
                        maxY = (int)Math.Ceiling((double)pixelsHeight * (y + 1) / mapHeight);
                    for (int py = minY; py < maxY; py++)
                        for (int px = minX; px < maxX; px++)
                            pixelMap[py, px] = 1;
                }
            }
        }
    }
}
