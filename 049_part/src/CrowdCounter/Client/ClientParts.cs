using System;
using Gardalor;

namespace CrowdCounter.Client
{
    /// <summary>What the crowd counter's overlay keeps for a video window between its uses.</summary>
    [Serializable]
    public class CrowdCounterVisualizerParams
    {
        /// <summary>The zones and their counts are drawn over the video.</summary>
        public bool IsShowZones { get; set; }

        public static CrowdCounterVisualizerParams Create() => new CrowdCounterVisualizerParams();
    }

    /// <summary>Sizes of the overlay's text for the width of the video panel, laid out for an 800-pixel panel.</summary>
    public class ZoneScaler
    {
        private const double ReferenceWidth = 800, ReferenceFontSize = 14, MinFontSize = 8, MinWidthForNames = 300;

        public double GetFontSizeByWidth(double panelWidth)
        {
            return Math.Max(MinFontSize, Math.Min(ReferenceFontSize, ReferenceFontSize * panelWidth / ReferenceWidth));
        }

        /// <summary>Zone names and counts are written only on panels wide enough to read them.</summary>
        public bool IsShowDetectedName(double panelWidth) => panelWidth >= MinWidthForNames;
    }

    /// <summary>What a drag on the zone editor's box does.</summary>
    public enum DragMode
    {
        None,
        Move,
        ResizeLeft,
        ResizeRight,
        ResizeTop,
        ResizeBottom
    }

    /// <summary>The client program that loaded the crowd counter (its folder); set when its client half is initialized.</summary>
    public static class AppInfo
    {
        private static IPluginAppInfo _appInfo;

        public static IPluginAppInfo GetClientToolSet() => _appInfo;

        internal static void Attach(IPluginAppInfo appInfo)
        {
            _appInfo = appInfo;
        }
    }
}
