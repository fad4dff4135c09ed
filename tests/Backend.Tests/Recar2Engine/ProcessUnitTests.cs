using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalledor.Diagnostics.Logs;
using Dalledor.IPL.Primitives;
using Dalledor.Video;
using Recar2.Algorithms;
using Recar2.Core;
using Recar2.Models;
using Xunit;

namespace Backend.Tests.Recar2Engine
{
    public class ProcessUnitTests
    {
        private sealed class Channel : IVideoChannel
        {
            public int Id => 1;
            public string ChannelName { get; set; } = "Lane 1";
            public string FullName => ChannelName;
            public ILog Log { get; } = LogManager.GetLog(typeof(ProcessUnitTests));
            public ChannelIntend Intended => ChannelIntend.VideoProcess;
            public VideoChannelGroup Group { get; set; }
            public IVideoSource VideoSource => null;
            public VideoSourceInfo VideoSourceInfo { get; set; }
            public bool IsWorking => true;
            public bool IsColorImageEnabled { get; set; }
            public VideoChannelFeatures Features { get; } = new VideoChannelFeatures();
            public event EventHandler<ChannelMatrixUpdatedEventArgs> MatrixUpdated { add { } remove { } }
            public event EventHandler<MotionDetectedEventArgs> MotionDetected { add { } remove { } }
            public event EventHandler<RecognizedEventArgs> NumberRecognized { add { } remove { } }
            public void SetVideoSource(VideoSourceInfo videoSourceInfo) { }
            public void SetMotionState(bool state) { }
            public void RegisterFeature(IVideoChannelFeature feature) { }
        }

        private sealed class NoModels : IModelProvider
        {
            public IEnumerable<ModelInfo> PlateModels => Enumerable.Empty<ModelInfo>();
        }

        [Fact]
        public void A_unit_initialized_again_after_Deinit_still_raises_its_decisions()
        {
            // A tablet channel takes its motion from SetMotionState; a passage with no reading makes an unrecognised decision.
            var configuration = new ProcessUnitConfiguration(VideoChannelMode.Tablet);
            configuration.CompositeConfiguration.DecisionPhaseConfiguration.Parameters = new DecisionAlgParameters(
                true, 1, TimeSpan.FromSeconds(10), 1, 10, 1, 0, 0.2, 0.5, TimeSpan.FromSeconds(2));
            var unit = new ProcessUnit(new ProcessUnitInitParameters(new Channel())
            {
                DecisionHelper = new DecisionHelper(new DecisionHelperConfiguration()),
                Configuration = configuration,
                ModelProvider = new NoModels(),
            });
            var motion = new SemaphoreSlim(0);
            var recognized = new ManualResetEventSlim();
            unit.MotionDetected += (s, e) => motion.Release();
            unit.NumberRecognized += (s, e) => recognized.Set();

            unit.Initialize();
            unit.Deinit();
            unit.Initialize();
            unit.Start();
            try
            {
                var frame = new FrameMetadata(null, new Matrix(16, 16));
                var time = DateTime.Now;
                unit.SetMotionState(true);
                ((IFrameLimited)unit).ProcessVideoFrame(time, frame);
                Assert.True(motion.Wait(10000));
                unit.SetMotionState(false);
                ((IFrameLimited)unit).ProcessVideoFrame(time.AddMilliseconds(100), frame);
                Assert.True(recognized.Wait(10000));
            }
            finally
            {
                unit.Stop();
            }
        }
    }
}
