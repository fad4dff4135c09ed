extern alias det062;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CommonTools.Indexator;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Classifier;
using Xunit;

namespace Backend.Tests.Analysis
{
    // 038 has an internal ObjectDetector of its own.
    using ObjectDetector = det062::ObjectDetector;

    /// <summary>062_part: the tree-classifier object detector (ObjectDetector over DetectorBase) and DetectionUtils.</summary>
    public class ObjectDetectorTests : IDisposable
    {
        // A dark 20x40 figure at (50, 20) on a white 120x90 BGR24 picture.
        private static readonly Rectangle Figure = new Rectangle(50, 20, 20, 40);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "det062-" + Guid.NewGuid().ToString("N"));

        public ObjectDetectorTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static ImageData Picture()
        {
            const int w = 120, h = 90;
            var data = Enumerable.Repeat((byte)255, w * h * 3).ToArray();
            for (var y = Figure.Top; y < Figure.Bottom; y++)
                for (var x = Figure.Left; x < Figure.Right; x++)
                    for (var c = 0; c < 3; c++)
                        data[(y * w + x) * 3 + c] = 20;
            return new ImageData(w, h, data, new DateTime(2020, 1, 1), 24, w * 3);
        }

        /// <summary>
        /// An 8x16 window of class classId where the window is dark (mean at most 60) for objects 16 to 29 pixels
        /// high; the stage from 30 pixels finds nothing.
        /// </summary>
        private string Classifier(string name, params int[] classIds)
        {
            var classes = string.Concat(classIds.Select(c => "<Class Id=\"" + c + "\" />"));
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path,
                "<Classifier WindowWidth=\"8\" WindowHeight=\"16\">" + classes +
                "<Stage MinSize=\"30\"><Leaf Class=\"-1\" /></Stage>" +
                "<Stage MinSize=\"16\"><Node X=\"0\" Y=\"0\" Width=\"8\" Height=\"16\" Threshold=\"60\">" +
                "<Leaf Class=\"" + classIds.Last() + "\" Score=\"0.9\" /><Leaf Class=\"-1\" /></Node></Stage></Classifier>");
            return path;
        }

        private static ObjectDetector Detector(string path, CamerasPositions position)
        {
            var detector = new ObjectDetector();
            detector.Initialize(new AnalysisConfig { CameraPosition = position }, path);
            return detector;
        }

        private static Point Centre(Detection d)
        {
            return Point.Round(new PointF((float)(d.X + d.Width / 2), (float)(d.Y + d.Height / 2)));
        }

        private static Rectangle Box(Detection d)
        {
            return new Rectangle((int)d.X, (int)d.Y, (int)d.Width, (int)d.Height);
        }

        [Fact]
        public void ObjectDetectorFindsTheFigureOnAPicture()
        {
            var detector = Detector(Classifier("human.xml", 0), CamerasPositions.SmallRoomHorizontal);
            var found = detector.FindObjects(Picture(), 120, 90, null, 10, new DetectionOptions());

            Assert.Equal(0, detector.ClassId);
            Assert.Equal(16, detector.MinObjHeight);
            Assert.NotEmpty(found);
            Assert.All(found, d =>
            {
                Assert.Equal(0, d.ObjectClass);
                Assert.True(d.Height < 30);
                Assert.True(Figure.Contains(Centre(d)));
                Assert.NotEmpty(d.FeaturePoints);
            });
            // Windows of one class overlapping more than MaxOverlap are kept once.
            foreach (var a in found)
                foreach (var b in found.Where(b => b != a))
                {
                    var common = Rectangle.Intersect(Box(a), Box(b));
                    double shared = common.Width * common.Height;
                    Assert.True(shared / (Box(a).Width * Box(a).Height + Box(b).Width * Box(b).Height - shared) <= 0.3);
                }
        }

        [Fact]
        public void ClassesThatTheCameraCannotSeeAreDropped()
        {
            // Vehicles only, in a room: nothing is loaded.
            var vehicles = Detector(Classifier("vehicle.xml", 1), CamerasPositions.RoomVertical);
            Assert.False(vehicles.HasAnalyzers);
            Assert.Empty(vehicles.FindObjects(Picture(), 120, 90, null, 10, new DetectionOptions()));
            // In the street they are.
            Assert.NotEmpty(Detector(Classifier("vehicle.xml", 1), CamerasPositions.StreetHorizontal)
                .FindObjects(Picture(), 120, 90, null, 10, new DetectionOptions()));
            // People and vehicles in a room: the vehicle leaves report nothing, the classifier stays for people.
            var both = Detector(Classifier("both.xml", 0, 1), CamerasPositions.RoomVertical);
            Assert.True(both.HasAnalyzers);
            Assert.Equal(0, both.ClassId);
            Assert.Empty(both.FindObjects(Picture(), 120, 90, null, 10, new DetectionOptions()));
        }

        [Fact]
        public void SearchKeepsToTheZonesAndTheObjectLimit()
        {
            var detector = Detector(Classifier("human.xml", 0), CamerasPositions.StreetVertical);
            var options = new DetectionOptions();
            Assert.Empty(detector.FindObjects(Picture(), 120, 90, new List<Rectangle> { new Rectangle(0, 0, 40, 90) }, 10, options));
            Assert.Empty(detector.FindObjects(Picture(), 120, 90, new List<Rectangle>(), 10, options));
            Assert.NotEmpty(detector.FindObjects(Picture(), 120, 90, new List<Rectangle> { new Rectangle(45, 15, 30, 50) }, 10, options));
            Assert.NotEmpty(detector.FindObjects(Picture(), 120, 90, new List<Rectangle> { new Rectangle(48, 0, 24, 90) }, 10, options));
            Assert.Single(detector.FindObjects(Picture(), 120, 90, null, 1, options));
            Assert.Empty(detector.FindObjects(Picture(), 120, 90, null, 10, new DetectionOptions { MinScore = 0.95 }));

            // On a frame searched at half size the figure is 10x20 there.
            var half = detector.FindObjects(Picture(), 60, 45, null, 10, options);
            Assert.NotEmpty(half);
            Assert.All(half, d => Assert.True(new Rectangle(25, 10, 10, 20).Contains(Centre(d))));
        }

        [Fact]
        public void FrameProcessorSearchesWhereTheMotionMapMoves()
        {
            IFrameProcessor processor = new ObjectDetector();
            Classifier("human.xml", 0);
            processor.Initialize(new AnalysisConfig { ClassifierPath = _dir, CameraPosition = CamerasPositions.StreetVertical });
            ImageData searched;
            // Maps of 40x30 cells over the 120x90 picture.
            var elsewhere = new MotionMap(new short[30, 40], new List<MotionObject> { DetectorsTests.Block(0, 0, 3) });
            Assert.Empty(processor.ProcessFrame(Picture(), elsewhere, out searched));
            var onFigure = new MotionMap(new short[30, 40], new List<MotionObject> { DetectorsTests.Block(18, 10, 6) });
            Assert.NotEmpty(processor.ProcessFrame(Picture(), onFigure, out searched));
            Assert.NotEmpty(processor.ProcessFrame(Picture(), null, out searched));
        }

        [Fact]
        public void MotionAreasAreWidenedByTheSettingsAndClipped()
        {
            var image = new ImageData(120, 90, new DateTime(2020, 1, 1), 24, 0);
            var settings = new DetectorSettings { ObjectStartWeightCoef = 0.5, ObjectHeightStartWeightCoef = 0.25, ObjectHeightEndWeightCoef = 1 };
            var map = new MotionMap(new short[30, 40], new List<MotionObject> { DetectorsTests.Block(12, 6, 2), DetectorsTests.Block(0, 26, 3) });

            var rects = DetectionUtils.MapRectsToDetectRects(image, map, settings);

            // Cells 12..13 x 6..7 (to their far edges, 14 and 8) are pixels 36..42 x 18..24, 7 wide and high:
            // 3 more to each side, 1 up, 7 down.
            Assert.Equal(Rectangle.FromLTRB(33, 17, 46, 32), rects[0]);
            // At the corner: clipped to the frame.
            Assert.Equal(Rectangle.FromLTRB(0, 76, 15, 90), rects[1]);
            Assert.Equal(new[] { new Rectangle(0, 0, 120, 90) }, DetectionUtils.MapRectsToDetectRects(image, null, settings));
        }

        [Fact]
        public void ScaleStagesStepsAndBandsFollowTheirRules()
        {
            var stages = new List<ScaleStage> { new ScaleStage { MinSize = 16 }, new ScaleStage { MinSize = 30 } };
            Assert.Null(DetectionUtils.FindScaleStep(stages, 15));
            Assert.Same(stages[0], DetectionUtils.FindScaleStep(stages, 29));
            Assert.Same(stages[1], DetectionUtils.FindScaleStep(stages, 30));

            // Step 2 at the middle of the area, growing towards its edges.
            Assert.Equal(2, DetectionUtils.ComputeStep(50, 100, 0.1, 2));
            Assert.Equal(7, DetectionUtils.ComputeStep(0, 100, 0.1, 2));
            Assert.Equal(7, DetectionUtils.ComputeStep(100, 100, 0.1, 2));

            // A row band passes when the step is within its height and over half of it; without true-detect always.
            Assert.True(DetectionUtils.IsRowWithinBand(new Rectangle(0, 10, 5, 20), 1, 15, 100, true, 3));
            Assert.False(DetectionUtils.IsRowWithinBand(new Rectangle(0, 10, 5, 20), 1, 8, 100, true, 3));
            Assert.False(DetectionUtils.IsRowWithinBand(new Rectangle(0, 10, 5, 20), 1, 25, 100, true, 3));
            Assert.True(DetectionUtils.IsRowWithinBand(new Rectangle(0, 10, 5, 3), 1, 25, 100, true, 3));
            Assert.True(DetectionUtils.IsRowWithinBand(new Rectangle(0, 10, 5, 20), 1, 25, 100, false, 3));

            var scaled = DetectionUtils.ScaleDetections(new[] { DetectionFactory.Create(40, 20, 16, 32, 2, 1, 0.7) }, 2).Single();
            Assert.Equal(new[] { 20d, 10, 8, 16, 1, 1, 0.7 }, new[] { scaled.X, scaled.Y, scaled.Width, scaled.Height, scaled.Scale, scaled.ObjectClass, scaled.ClassificationScore });
        }

        [Fact]
        public void TreeBranchesOnFeatureContrastAndSkipsSwitchedOffClasses()
        {
            var path = Path.Combine(_dir, "contrast.xml");
            // Left half darker than the right half by more than 50: class 1; else class 0 when the window is dark.
            File.WriteAllText(path,
                "<Classifier WindowWidth=\"4\" WindowHeight=\"4\"><Class Id=\"0\" /><Class Id=\"1\" /><Stage MinSize=\"4\">" +
                "<Node X=\"0\" Y=\"0\" Width=\"2\" Height=\"4\" RefX=\"2\" RefY=\"0\" RefWidth=\"2\" RefHeight=\"4\" Threshold=\"-50\">" +
                "<Leaf Class=\"1\" Score=\"0.8\" />" +
                "<Node X=\"0\" Y=\"0\" Width=\"4\" Height=\"4\" Threshold=\"100\"><Leaf Class=\"0\" Score=\"0.6\" /><Leaf Class=\"-1\" /></Node>" +
                "</Node></Stage></Classifier>");
            ClassifierTree tree;
            using (var stream = File.OpenRead(path))
                tree = DetectionUtils.LoadClassifierTree(stream);
            // Grey picture 8x4: columns 0..1 black, 2..7 white.
            var data = new byte[8 * 4];
            for (var i = 0; i < data.Length; i++)
                data[i] = (byte)(i % 8 < 2 ? 0 : 255);
            var model = new FeatureModel(data, 8, 4, 8, 1);
            var stage = tree.Stages[0];
            double score;
            var points = new List<FeaturePoint>();

            Assert.Equal(1, stage.Classify(model, 0, 0, 1, out score, points));
            Assert.Equal(0.8, score);
            Assert.Equal(new Point(1, 2), new Point(points[0].X, points[0].Y));
            Assert.Equal(-1, stage.Classify(model, 4, 0, 1, out score, null));

            Assert.False(tree.SetUnsupportedAsNotPresent(new List<int> { 1 }));
            Assert.Equal(-1, stage.Classify(model, 0, 0, 1, out score, null));
            Assert.Equal(new List<int> { 0 }, tree.GetSupportedClassesIds());
        }
    }
}
