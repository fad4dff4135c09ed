using System;
using System.Collections.Generic;
using Backend.Tests.CrowdCounter007;
using Backend.Tests.PeopleCounting044;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Analysis
{
    /// <summary>002_part: the native tracker as a motion detector (through the engine's stand-in).</summary>
    public class NativeTrackerTests
    {
        private const int W = 64, H = 64;

        /// <summary>A grey BGR24 frame with a bright 16x16 square at (x, y), or none for x &lt; 0.</summary>
        private static byte[] Frame(int x, int y)
        {
            var bytes = new byte[W * H * 3];
            for (int py = 0; py < H; py++)
                for (int px = 0; px < W; px++)
                {
                    byte value = (byte)(x >= 0 && px >= x && px < x + 16 && py >= y && py < y + 16 ? 240 : 100);
                    for (int c = 0; c < 3; c++)
                        bytes[(py * W + px) * 3 + c] = value;
                }
            return bytes;
        }

        [Fact]
        public void TrackerFindsMovingObjectsAndKeepsTheirBlobWhileTheyMove()
        {
            var tracker = new NativeTracker((RawEvent e, bool alarm) => { }, new ChannelSettings(), Guid.NewGuid(), null, TrackerType.Tracker);
            var counts = new List<int>();
            var blobs = new List<long>();
            tracker.CountChanged += (channel, count) => counts.Add(count);
            tracker.RecognitionComplete += r => { if (r != null && r.Groups.Count > 0) blobs.Add(r.Groups[0].Group.uniqueBlobID); };
            var t0 = new DateTime(2020, 1, 1);

            Assert.Null(tracker.Detect(W, H, 0, W * 3, Frame(-1, 0), t0));
            var map = tracker.Detect(W, H, 0, W * 3, Frame(16, 16), t0.AddMilliseconds(100));
            Assert.NotNull(map);
            Assert.Equal(1, map.MotionObjectsCount);
            Assert.Equal(8, map.Width);
            Assert.Equal(2, map.motionObjects[0].MinX);
            Assert.Equal(3, map.motionObjects[0].MaxX);
            Assert.Equal(1, map.motionObjectMap[2, 2]);

            tracker.Detect(W, H, 0, W * 3, Frame(24, 16), t0.AddMilliseconds(200));
            Assert.Equal(2, blobs.Count);
            Assert.Equal(blobs[0], blobs[1]);
            Assert.Equal(new[] { 1 }, counts);

            tracker.Release();
        }

        [Fact]
        public void AnalystInitializedAgainTracksWithAWorkingTracker()
        {
            var analyst = new PeopleCountingPlugin();
            var configReader = InterfaceFake<IPluginsConfigReader>.Create();
            var toolSet = InterfaceFake<IPluginAnalystToolSet>.Create((name, args) => name == "get_ConfigReader" ? configReader : null);
            var environment = new PluginEnvironment { pluginSettings = new PluginSettings { channelSpecificSettings = LineCrossingTests.Settings() } };
            var t = new DateTime(2020, 1, 1);
            MotionMap Track()
            {
                analyst.Tracker.Detect(W, H, 0, W * 3, Frame(-1, 0), t = t.AddMilliseconds(100));
                analyst.Tracker.Detect(W, H, 0, W * 3, Frame(16, 16), t = t.AddMilliseconds(100));
                return analyst.Tracker.Detect(W, H, 0, W * 3, Frame(24, 16), t = t.AddMilliseconds(100));
            }

            analyst.Initialize(Guid.NewGuid(), toolSet, environment);
            Assert.NotNull(Track());
            // The channel is set up again on the same analyst.
            analyst.Initialize(Guid.NewGuid(), toolSet, environment);
            Assert.NotNull(Track());
            analyst.StopTracker();
        }
    }
}
