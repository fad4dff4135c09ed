using System;
using System.Windows;
using GUISDK;

namespace PeopleCounting3D.Common
{
    /// <summary>
    /// Channel settings of the 3D people counter, as the camera takes them: the smallest height of a counted
    /// person (mm), the counting line (two points in fractions of the frame) and, when set by hand, the zone in
    /// which people are counted.
    /// </summary>
    [Serializable]
    public class ChannelSpecificSettings
    {
        public ChannelSpecificSettings(short minHumanHeight, Point linePoint1, Point linePoint2, ZoneBase zone)
        {
            MinHumanHeight = minHumanHeight;
            LinePoint1 = linePoint1;
            LinePoint2 = linePoint2;
            Zone = zone;
        }

        public short MinHumanHeight { get; }

        public Point LinePoint1 { get; }

        public Point LinePoint2 { get; }

        /// <summary>The zone set by hand; null when the camera finds it itself.</summary>
        public ZoneBase Zone { get; }

        public bool UsingManualZoneSetup => Zone != null;
    }
}
