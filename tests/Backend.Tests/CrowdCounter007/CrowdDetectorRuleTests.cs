using System.Collections.Generic;
using System.Drawing;
using CrowdCounter.Common;
using Gardalor.Analysis;
using Xunit;
using static Backend.Tests.CrowdCounter007.MotionMaps;

namespace Backend.Tests.CrowdCounter007
{
    public class CrowdDetectorRuleTests
    {
        private static List<DetectZoneDef> Zones(params System.Windows.Rect[] zones)
        {
            var list = new List<DetectZoneDef>();
            foreach (var z in zones)
                list.Add(new DetectZoneDef { Name = list.Count.ToString(), Zone = z, CntMed = 10, CntMax = 20 });
            return list;
        }

        [Fact]
        public void Motion_objects_count_only_in_the_zones_they_overlap_and_at_least_one_person_each()
        {
            var detector = new MotionObjectDetector();
            var zones = Zones(new System.Windows.Rect(0, 0, 0.5, 1), new System.Windows.Rect(0.5, 0, 0.5, 1), new System.Windows.Rect(0, 0.9, 0.1, 0.1));
            // A tall block in the left half and a thin one across the middle.
            var map = Map(new Rectangle(5, 5, 10, 40), new Rectangle(35, 50, 10, 2));

            var counts = detector.CalcResult(Frame(), map, zones, new PerspectiveMapper(null), CrowdCounterMode.FullPixelsInBoxDetect, null);

            Assert.True(detector.IsReady);
            Assert.True(counts[0] > counts[1]);
            Assert.Equal(1, counts[1]);
            Assert.Equal(0, counts[2]);
        }

        [Fact]
        public void An_object_across_two_zones_shares_its_people_between_them()
        {
            var detector = new MotionObjectDetector();
            var zones = Zones(new System.Windows.Rect(0, 0, 0.5, 1), new System.Windows.Rect(0.5, 0, 0.5, 1), new System.Windows.Rect(0, 0, 1, 1));
            var map = Map(new Rectangle(20, 5, 40, 50));

            var counts = detector.CalcResult(Frame(), map, zones, new PerspectiveMapper(null), CrowdCounterMode.FullPixelsInBoxDetect, null);

            Assert.InRange(counts[0] + counts[1], counts[2] - 1, counts[2] + 1);
        }

        [Fact]
        public void Perspective_makes_far_objects_count_for_more_people()
        {
            var detector = new MotionObjectDetector();
            var zones = Zones(new System.Windows.Rect(0, 0, 1, 1));
            // A person is a tenth of the frame high at the top and half of it at the bottom.
            var perspective = new PerspectiveMapper(new PerspectiveSettings { X1 = 0.5, Y1 = 0, H1 = 0.1, X2 = 0.5, Y2 = 1, H2 = 0.5 });

            int far = detector.CalcResult(Frame(), Map(new Rectangle(10, 2, 10, 10)), zones, perspective, CrowdCounterMode.FullPixelsInBoxDetect, null)[0];
            int near = detector.CalcResult(Frame(), Map(new Rectangle(10, 48, 10, 10)), zones, perspective, CrowdCounterMode.FullPixelsInBoxDetect, null)[0];

            Assert.True(far > near);
        }

        [Fact]
        public void Density_detector_scales_itself_to_the_reference_count_and_is_ready_after_four_close_results()
        {
            var detector = new DensityDetector();
            var zones = Zones(new System.Windows.Rect(0, 0, 1, 1));
            var map = Map(new Rectangle(0, 0, 10, 10));
            var noPerspective = new PerspectiveMapper(null);

            // Reference counts under 5 are ignored.
            detector.StartPreCalculations(Frame(), map, zones, noPerspective, 4, CrowdCounterMode.FullPixelsInBoxDetect);
            int before = detector.CalcResult(Frame(), map, zones, noPerspective, CrowdCounterMode.FullPixelsInBoxDetect, null)[0];

            detector.StartPreCalculations(Frame(), map, zones, noPerspective, 40, CrowdCounterMode.FullPixelsInBoxDetect);
            int after = detector.CalcResult(Frame(), map, zones, noPerspective, CrowdCounterMode.FullPixelsInBoxDetect, null)[0];
            Assert.NotInRange(before, 30, 50);
            Assert.InRange(after, 38, 40);

            for (int i = 0; i < 3; i++)
            {
                Assert.False(detector.IsReady);
                detector.StartPreCalculations(Frame(), map, zones, noPerspective, 40, CrowdCounterMode.FullPixelsInBoxDetect);
            }
            Assert.False(detector.IsReady);
            detector.StartPreCalculations(Frame(), map, zones, noPerspective, 40, CrowdCounterMode.FullPixelsInBoxDetect);
            Assert.True(detector.IsReady);
        }
    }
}
