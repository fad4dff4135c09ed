using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor;
using GUISDK;
using GUISDK.Helpers;
using PeopleCounting3D.Client;
using PeopleCounting3D.Common;
using Xunit;

namespace Backend.Tests.ClientComponents
{
    public class ClientComponentTests
    {
        [Fact]
        public void LinePointTellsOnlyRealMovesToTheSettingsWindow()
        {
            var point = new ObservablePoint(new Point(0.1, 0.5));
            var seen = new List<Point>();
            point.PropertyChanged += (s, e) => seen.Add(point.GetPoint());

            point.X = 0.1;
            point.X = 0.3;
            point.Y = 0.7;

            Assert.Equal(new[] { new Point(0.3, 0.5), new Point(0.3, 0.7) }, seen);
        }

        [Fact]
        public void CountingLineArrowCrossesTheLineAtItsMiddleWithHeadsPointingBack()
        {
            // A line across a 200 x 100 picture from left to right: the arrow is 2 x 10 long, upright through (100, 50).
            Geometry2D.GetArrowPoints(Math.PI / 8, new Size(200, 100), new Point(20, 50), new Point(180, 50),
                out var np1, out var np2, out var sp1, out var sp2, out var np3, out var sp3);

            Assert.Equal(new Point(100, 60), np1);
            Assert.Equal(new Point(100, 40), np2);
            // The head at np2 (side 1, above) opens downwards towards the line, the one at np1 upwards, both symmetric.
            Assert.True(sp1.Y > np2.Y && sp2.Y > np2.Y && Math.Abs(sp1.X - 100 + (sp2.X - 100)) < 1e-9);
            Assert.True(np3.Y < np1.Y && sp3.Y < np1.Y && Math.Abs(np3.X - 100 + (sp3.X - 100)) < 1e-9);
            Assert.Equal(5 * Math.Cos(Math.PI / 8), sp1.Y - np2.Y, 9);
        }

        [Fact]
        public void ZoneBrushPaintsAndErasesCellsCutAtTheEdge()
        {
            var zone = new ZoneBase(new byte[4, 4]);

            Assert.True(zone.Paint(0.0, 0.99, 1, 1));
            Assert.Equal(new byte[,] { { 0, 0, 0, 0 }, { 0, 0, 0, 0 }, { 1, 1, 0, 0 }, { 1, 1, 0, 0 } }, zone.Map);

            Assert.False(zone.Paint(0.1, 0.9, 0, 1));
            Assert.False(zone.Paint(1.2, 0.5, 1, 1));
            Assert.True(zone.Paint(0.3, 0.8, 0, 0));
            Assert.Equal(0, zone.Map[3, 1]);
            Assert.Equal(1, zone.Map[3, 0]);
        }

        [Fact]
        public void FaceRegionIsTheDragInFractionsOfTheFrameCutToIt()
        {
            var frame = new Size(800, 600);

            Assert.Equal(new Rect(0.25, 0, 0.75, 0.5), RegionFractions.FromDrag(new Point(1000, 300), new Point(200, -50), frame));
            Assert.True(RegionFractions.FromDrag(new Point(100, 100), new Point(100, 400), frame).IsEmpty);
        }

        [Fact]
        public void ResetPeriodsShowTheirLocalizedDescription()
        {
            Assert.Equal("Plugins.PeopleCounting3D.ResetWeekly", CounterResetPeriodType.Weekly.GetLocalizedDescription());
            Assert.Equal("Info", Gardalor.RealTimeFrameProviding.EventCategories.Info.GetLocalizedDescription());
        }
    }
}
