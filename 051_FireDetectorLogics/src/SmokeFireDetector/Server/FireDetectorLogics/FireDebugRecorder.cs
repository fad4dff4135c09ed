using System.Linq;
using System.Windows;

namespace SmokeFireDetector.Server.FireDetectorLogics
{
    /// <summary>
    /// Writes the fire detector's intermediate maps chosen by the debug flags to the plug-in's debug log: for each
    /// map, how many pixels are set and their largest value.
    /// </summary>
    public class FireDebugRecorder
    {
        private readonly FireDebugFlag flags;

        public FireDebugRecorder(FireDebugFlag flags)
        {
            this.flags = flags;
        }

        public void Record(ImageBuffer region, ChannelMap colors, ChannelMap spatial, ChannelMap temporal, ChannelMap fire, Int32Rect rect)
        {
            if (flags == FireDebugFlag.None)
                return;
            var message = $"Fire debug {region.Width}x{region.Height}:";
            if ((flags & FireDebugFlag.Colors) != 0) message += Describe(" colors", colors);
            if ((flags & FireDebugFlag.Temporal) != 0) message += Describe(" temporal", temporal);
            if ((flags & FireDebugFlag.Spatial) != 0) message += Describe(" spatial", spatial);
            if ((flags & FireDebugFlag.Fire) != 0) message += Describe(" fire", fire);
            if ((flags & FireDebugFlag.Rect) != 0) message += $" rect {rect.X},{rect.Y} {rect.Width}x{rect.Height}";
            SmokeFireDetectorPlugin.logManager?.LogDebug(message);
        }

        private static string Describe(string name, ChannelMap map)
        {
            if (map == null)
                return name + " -";
            return $"{name} {map.Values.Count(v => v > ChannelMap.Epsilon)} set, max {(map.Values.Length > 0 ? map.Values.Max() : 0):0.##}";
        }
    }
}
