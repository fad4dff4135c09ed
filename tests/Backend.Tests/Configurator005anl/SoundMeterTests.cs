using System;
using System.Collections.Concurrent;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.DecodingSystem;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005anl
{
    public class SoundMeterTests
    {
        [Fact]
        public void The_sound_detectors_meter_reads_the_loudest_sample_of_the_channels_sound_stream()
        {
            // as the sound detector's settings editor listens: the distributor on the main stream's sound
            var camera = new TestCamera();
            var levels = new BlockingCollection<double>();
            using (var channel = new RealTimeCameraChannel(true, true) { ChannelId = Guid.NewGuid(), CameraService = camera })
            using (var distributor = new FrameDecodingService().CreateCpuAsyncDistributor(channel, ChannelStreamTypes.MainSound,
                new FrameDecodingOutput(Guid.NewGuid(), VideoRequiredTypes.Undefined, 1)))
            {
                distributor.AddCpuCallback((status, frame) => levels.Add(SoundAnalyzer.GetMaxAbsAmpl(frame as IRawSoundFrame)));
                // mu-law 0x00 is the loudest negative sample (-32124), 0x80 the loudest positive one
                camera.Emit(ChannelStreamTypes.MainSound, new RawG711UFrame { TimeStamp = DateTime.UtcNow, UndecodedRefData = new ReferencedBytes(new byte[] { 0xFF, 0x00, 0xF0 }) });
                double level;
                Assert.True(levels.TryTake(out level, 10000));
                Assert.Equal(32124, level);
                Assert.True(level <= SoundDetectorData.MaxValue);
            }
        }
    }
}
