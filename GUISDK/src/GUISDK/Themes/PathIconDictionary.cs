using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace GUISDK.Themes
{
    /// <summary>
    /// The client's vector icons by name (the size in the name is the box they are drawn in), and
    /// the layout icons of the viewer grids ("GridType9", "GridType3x2" …).
    /// </summary>
    public static class PathIconDictionary
    {
        private const string Speaker = "M 2,7 H 6 L 11,3 V 16 L 6,12 H 2 Z ";
        private const string Gear = "M 10,1 H 14 L 15,5 L 19,3 L 21,5 L 19,9 L 23,10 V 14 L 19,15 L 21,19 L 19,21 L 15,19 L 14,23 H 10 L 9,19 L 5,21 L 3,19 L 5,15 L 1,14 V 10 L 5,9 L 3,5 L 5,3 L 9,5 Z M 12,8 A 4,4 0 1 0 12.01,8 Z";

        private static readonly Dictionary<string, string> PathData = new Dictionary<string, string>
        {
            { "ArrowLeft", "M 10,0 L 0,5 L 10,10 Z" },
            { "ArrowRight", "M 0,0 L 10,5 L 0,10 Z" },
            { "Auto27Px", "F1 M 3,14 L 7,7 H 20 L 24,14 V 21 H 3 Z M 6,21 A 2.5,2.5 0 1 0 11,21 Z M 16,21 A 2.5,2.5 0 1 0 21,21 Z" },
            { "Basket20Px", "M 3,5 H 17 L 15,18 H 5 Z M 7,2 H 13 V 4 H 7 Z" },
            { "Camera32Px", "M 2,10 H 22 V 24 H 2 Z M 22,14 L 30,10 V 24 L 22,20 Z" },
            { "CameraOnPlan19Px", "M 1,6 H 13 V 14 H 1 Z M 13,8 L 18,5 V 15 L 13,12 Z" },
            { "PtzOnPlan19Px", "M 9.5,2 A 7.5,7.5 0 1 1 9.49,2 Z M 6,8 H 13 V 12 H 6 Z" },
            { "RelayOnPlan19Px", "M 2,13 H 17 V 16 H 2 Z M 6,13 L 13,5 L 14,6 L 8,13 Z" },
            { "RelayOnPlanActive19Px", "M 2,13 H 17 V 16 H 2 Z M 6,10 H 13 V 12 H 6 Z" },
            { "SensorOnPlan19Px", "M 9.5,3 A 6.5,6.5 0 1 1 9.49,3 Z" },
            { "Exit32Px", "M 4,3 H 18 V 29 H 4 Z M 20,14 H 26 V 10 L 31,16 L 26,22 V 18 H 20 Z" },
            { "Face24Px", "F0 M 12,2 A 10,10 0 1 1 11.99,2 Z M 8,9 H 10 V 11 H 8 Z M 14,9 H 16 V 11 H 14 Z M 8,15 H 16 V 16 H 8 Z" },
            { "Face27Px", "F0 M 13.5,2 A 11.5,11.5 0 1 1 13.49,2 Z M 9,10 H 11 V 12 H 9 Z M 16,10 H 18 V 12 H 16 Z M 9,17 H 18 V 18 H 9 Z" },
            { "HeatMap24Px", "F0 M 12,2 A 10,10 0 1 1 11.99,2 Z M 12,7 A 5,5 0 1 0 12.01,7 Z" },
            { "Settings24Px", "F0 " + Gear },
            { "SoundOff19Px", Speaker + "M 13,6 L 18,11 L 17,12 L 12,7 Z M 17,6 L 18,7 L 13,12 L 12,11 Z" },
            { "SoundOneThirds19Px", Speaker + "M 13,8 H 14 V 11 H 13 Z" },
            { "SoundTwoThirds19Px", Speaker + "M 13,8 H 14 V 11 H 13 Z M 15,6 H 16 V 13 H 15 Z" },
            { "SoundFull19Px", Speaker + "M 13,8 H 14 V 11 H 13 Z M 15,6 H 16 V 13 H 15 Z M 17,4 H 18 V 15 H 17 Z" }
        };

        private static readonly Dictionary<string, PathGeometry> Cache = new Dictionary<string, PathGeometry>();

        /// <summary>The icon of that name; a KeyNotFoundException for a name that it does not hold.</summary>
        public static PathGeometry GetTemplateByName(string name)
        {
            lock (Cache)
            {
                PathGeometry geometry;
                if (Cache.TryGetValue(name ?? string.Empty, out geometry))
                    return geometry;
                string data;
                if (name == null || !(PathData.TryGetValue(name, out data) || TryGetGridData(name, out data)))
                    throw new KeyNotFoundException("No icon named " + name);
                geometry = PathGeometry.CreateFromGeometry(Geometry.Parse(data));
                geometry.Freeze();
                Cache[name] = geometry;
                return geometry;
            }
        }

        /// <summary>A grid of cells in a 24 px box: "GridType{n}" is the nearest square or wide layout of n cells, "GridType{c}x{r}" c columns by r rows.</summary>
        private static bool TryGetGridData(string name, out string data)
        {
            data = null;
            var match = Regex.Match(name, @"^GridType(\d+)(?:x(\d+))?$");
            if (!match.Success)
                return false;
            int columns = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            int rows;
            if (match.Groups[2].Success)
            {
                rows = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            }
            else
            {
                int cells = columns;
                columns = (int)Math.Ceiling(Math.Sqrt(cells));
                rows = (int)Math.Ceiling(cells / (double)columns);
            }
            if (columns < 1 || rows < 1)
                return false;

            const double box = 24, gap = 1;
            double width = (box - gap * (columns - 1)) / columns, height = (box - gap * (rows - 1)) / rows;
            var builder = new StringBuilder();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    double x = c * (width + gap), y = r * (height + gap);
                    builder.AppendFormat(CultureInfo.InvariantCulture, "M {0},{1} H {2} V {3} H {0} Z ", x, y, x + width, y + height);
                }
            }
            data = builder.ToString();
            return true;
        }
    }
}
