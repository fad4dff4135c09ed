using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;

namespace Backend.Tests.CrowdCounter007
{
    internal static class MotionMaps
    {
        internal const int MapWidth = 80, MapHeight = 60;

        /// <summary>A motion map with solid blocks of moving cells, each block one motion object.</summary>
        internal static MotionMap Map(params System.Drawing.Rectangle[] blocks)
        {
            var cells = new short[MapHeight, MapWidth];
            var objects = new List<MotionObject>();
            short id = 1;
            foreach (var b in blocks)
            {
                var xs = new List<short>();
                var ys = new List<short>();
                for (int y = b.Top; y < b.Bottom; y++)
                    for (int x = b.Left; x < b.Right; x++)
                    {
                        cells[y, x] = id;
                        xs.Add((short)x);
                        ys.Add((short)y);
                    }
                objects.Add(new MotionObject(xs.ToArray(), ys.ToArray(), MapWidth, MapHeight));
                id++;
            }
            return new MotionMap(cells, objects);
        }

        internal static ImageData Frame() => new ImageData(320, 240, DateTime.UtcNow, 24, 0);
    }
}
