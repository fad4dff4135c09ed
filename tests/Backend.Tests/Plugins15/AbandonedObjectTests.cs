using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbandonedObject.Common;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.AbandonedObjectDetector;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// Abandoned objects: the Common half (010) registers its events; the server half (038)
    /// finds an object left in the scene and raises one alert for it.
    /// </summary>
    public class AbandonedObjectTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static ImageData Scene(DateTime time, bool withBag)
        {
            var image = new ImageData(320, 240, time, 24, 0);
            for (int y = 0; y < 240; y++)
                for (int x = 0; x < 320; x++)
                {
                    byte v = withBag && x >= 140 && x < 180 && y >= 100 && y < 140 ? (byte)0 : (byte)200;
                    int p = y * image.Stride + x * 3;
                    image.Data[p] = image.Data[p + 1] = image.Data[p + 2] = v;
                }
            return image;
        }

        private static VideoAnalyst CreateAnalyst(AbandonedObjectSettings settings, List<Tuple<RawEvent, bool>> events)
        {
            var host = new TestPluginHost();
            new AbandonedObjectPlugin().Initialize(host);
            var analyst = (VideoAnalyst)Activator.CreateInstance(host.Of("Analyst").Single());
            analyst.GenerateEvent = (e, alarm) => events.Add(Tuple.Create(e, alarm));
            analyst.Initialize(Guid.NewGuid(), new TestAnalystToolSet(),
                new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = settings } });
            return analyst;
        }

        [Fact]
        public void CommonHalfRegistersItsThreeEvents()
        {
            var host = new TestPluginHost();
            new AbandonedObject.Common.Plugin().Initialize(host);
            Assert.Equal(new[] { typeof(AbandonedObjectWarningEvent), typeof(AbandonedObjectAlertEvent), typeof(AbandonedObjectDeleteEvent) }, host.Of("ExternalEvent"));
        }

        [Fact]
        public void ABagLeftInTheSceneRaisesOneAlertAtItsPlace()
        {
            var settings = AbandonedObjectSettings.DefaultSettings();
            settings.AlarmTimeSec = 20;
            var folder = Path.Combine(Path.GetTempPath(), "abandoned-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            settings.DebugImagesFolder = folder;
            var events = new List<Tuple<RawEvent, bool>>();
            var analyst = CreateAnalyst(settings, events);
            Assert.Equal(TimeSpan.FromMilliseconds(250), analyst.MinTimeBetweenFrames);
            try
            {
                var time = T0;
                for (int i = 0; i < 20; i++, time = time.AddMilliseconds(250))
                    analyst.Process(Scene(time, false), null, null);
                Assert.Empty(events);

                for (int i = 0; i < 60; i++, time = time.AddMilliseconds(250))
                    analyst.Process(Scene(time, true), null, null);

                var alert = events.Single();
                Assert.True(alert.Item2);
                var rect = ((AbandonedObjectAlertEvent)alert.Item1).Rect;
                Assert.Equal(140 / 320.0, rect.X, 2);
                Assert.Equal(100 / 240.0, rect.Y, 2);
                Assert.Equal(40 / 320.0, rect.Width, 2);
                Assert.NotEmpty(Directory.GetFiles(folder, "*fr.png"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ObjectsOutsideTheSizeLimitsRaiseNothing()
        {
            var settings = AbandonedObjectSettings.DefaultSettings();
            settings.AlarmTimeSec = 20;
            settings.MinObjectSize = 0.2;
            var events = new List<Tuple<RawEvent, bool>>();
            var analyst = CreateAnalyst(settings, events);
            var time = T0;
            for (int i = 0; i < 80; i++, time = time.AddMilliseconds(250))
                analyst.Process(Scene(time, i >= 20), null, null);
            Assert.Empty(events);
        }

        [Fact]
        public void OverlapNeedsMoreThanSixTenthsOfTheUnion()
        {
            var a = new System.Windows.Rect(0, 0, 0.2, 0.2);
            Assert.True(AbandonedObjectUtils.IsOverlapping(a, new System.Windows.Rect(0, 0, 0.2, 0.15)));
            Assert.False(AbandonedObjectUtils.IsOverlapping(a, new System.Windows.Rect(0.1, 0, 0.2, 0.2)));
            Assert.True(AbandonedObjectUtils.IsSizeWithin(new System.Windows.Rect(0, 0, 0.04, 0.25), 0.1, 0.1));
        }
    }
}
