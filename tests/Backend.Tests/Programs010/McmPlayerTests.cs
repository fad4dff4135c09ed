using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalviRa;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Xunit;

namespace Backend.Tests.Programs010
{
    /// <summary>The MCM player's (050) reading of .mcm files: its file storage, its fragments and its archive receivers.</summary>
    public class McmPlayerTests
    {
        private static readonly Guid Street = Guid.NewGuid(), Yard = Guid.NewGuid();
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static string TwoTrackFile()
        {
            return new McmFile()
                .Track(Street, "Street", RotationModes.By180Degree)
                .Track(Yard, "Yard")
                .Frame(0, FrameEncodingFormats.H264_I, T0, new byte[] { 1 })
                .Frame(1, FrameEncodingFormats.MJPEG, T0.AddMilliseconds(10), new byte[] { 9 })
                .Frame(1, FrameEncodingFormats.G711U, T0.AddMilliseconds(20), new byte[] { 7, 7 })
                .Frame(0, FrameEncodingFormats.H264_P, T0.AddSeconds(1), new byte[] { 2 })
                .Frame(0, FrameEncodingFormats.H264_P, T0.AddSeconds(2), new byte[] { 3 })
                .Frame(0, FrameEncodingFormats.H264_I, T0.AddSeconds(3), new byte[] { 4 })
                .Frame(0, FrameEncodingFormats.H264_P, T0.AddSeconds(4), new byte[] { 5 })
                .Save();
        }

        [Fact]
        public void StorageReadsTheTracksOfAFileAndRefusesAFileWithAChannelAlreadyOpen()
        {
            string file = TwoTrackFile();
            string again = new McmFile().Track(Guid.NewGuid(), "Gate").Track(Yard, "Yard").Save();
            string bad = Path.GetTempFileName();
            File.WriteAllBytes(bad, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            var storage = new McmFilesStorage(new McmFrameDecodingService());
            int duplicates = 0;
            storage.DublicateChannelFound += () => duplicates++;

            Assert.True(storage.TryAddFile(file));
            Assert.False(storage.TryAddFile(again));
            Assert.Throws<InvalidDataException>(() => storage.TryAddFile(bad));

            Assert.Equal(1, duplicates);
            Assert.Equal(1, storage.FilesCount);
            Assert.Equal(new[] { Street, Yard }, storage.Channels);
            var tracks = storage.Files.Single().TracksInfo;
            Assert.Equal(new[] { 0, 1 }, tracks.Select(t => t.ChannelNum));
            Assert.Equal(new[] { "Street", "Yard" }, tracks.Select(t => t.ChannelName));
            Assert.Equal(RotationModes.By180Degree, tracks[0].ArchiveRotationMode);
            Assert.Equal(new[] { false, true }, tracks.Select(t => t.IsSoundOn));

            storage.DeleteFile(Path.GetFileName(file));
            Assert.Equal(0, storage.ChannelsCount);
        }

        [Fact]
        public void DeletingAFileByItsNameRemovesThatFileAndNotOneWhoseNameHoldsIt()
        {
            string file = TwoTrackFile();
            string longer = Path.Combine(Path.GetDirectoryName(file), "x" + Path.GetFileName(file));
            File.Move(new McmFile().Track(Guid.NewGuid(), "Gate").Save(), longer);
            var storage = new McmFilesStorage(new McmFrameDecodingService());
            storage.TryAddFile(longer);
            storage.TryAddFile(file);

            // The channels tree names a file by its name alone.
            storage.DeleteFile(Path.GetFileName(file));

            Assert.Equal(new[] { longer }, storage.Files.Select(f => f.FileName));
        }

        [Fact]
        public void FragmentsAreTheFramesOfTheChannelsTrack()
        {
            var storage = new McmFilesStorage(new McmFrameDecodingService());
            storage.TryAddFile(TwoTrackFile());
            var fabric = new McmArchiveFramesReceiver(storage, new McmFrameDecodingService());

            var fragments = fabric.CreateFragmentsReceiver(null).GetOriginalFragments(Street, T0, T0.AddHours(1), 100, null);

            Assert.Equal(new[] { 0, 1, 2, 3, 4 }.Select(s => T0.AddSeconds(s)), fragments.Select(f => f.begLink.timestmp));
            Assert.Equal(new[] { 1, 2, 3, 4, 4 }.Select(s => T0.AddSeconds(s)), fragments.Select(f => f.endLink.timestmp));
            Assert.Empty(fabric.CreateFragmentsReceiver(null).GetOriginalFragments(Guid.NewGuid(), T0, T0.AddHours(1), 100, null));
        }

        [Fact]
        public void ArchiveReceiverPlaysTheTrackFromTheKeyFrameBeforeTheAskedTime()
        {
            var storage = new McmFilesStorage(new McmFrameDecodingService());
            storage.TryAddFile(TwoTrackFile());
            var fabric = new McmArchiveFramesReceiver(storage, new McmFrameDecodingService());
            var distributor = new Collector();
            var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), Street, new FrameLink(Street, T0.AddSeconds(2.2), null), null,
                Guid.NewGuid(), true, 0, false, false, false, false, SearchTypes.FULL, false);

            using (var receiver = fabric.GetFramesReceiver(receiverParams, distributor, 10))
            {
                receiver.Start();
                Assert.True(distributor.Ended.WaitOne(5000));
            }

            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, distributor.Frames.Select(f => (int)f.FrameWrapper.UndecodedRefData.Buffer[0]));
            Assert.True(distributor.Frames[0].FrameWrapper.IsIFrame());
            Assert.All(distributor.Frames, f => Assert.Equal(Street, f.SrcId));
        }

        [Fact]
        public void PlayerModuleOnTheAppHostHandsItsConstructorOneStorageThatItsReceiversRead()
        {
            var probe = new ConstructorProbe();
            var module = GardalorModuleFactory.ConstructForMistyMod<CalviRaModule>(probe, new CalviRaModuleInitializeParams(new string[0], true));
            module.Initialize();
            module.Worker.Start();
            try
            {
                Assert.True(probe.Ran);
                Assert.True(probe.Storage.TryAddFile(TwoTrackFile()));
                var fragments = probe.Fabric.CreateFragmentsReceiver(null).GetOriginalFragments(Street, T0, T0.AddHours(1), 100, null);
                Assert.Equal(5, fragments.Count());
                Assert.IsType<Gardalor.GUI.ForbiddenIntervalsProvider>(probe.Intervals);
            }
            finally
            {
                module.Worker.Stop();
            }
        }

        /// <summary>Takes in Construct what CalviRaConstructor takes from the host, but the WPF pieces (decoded video, window).</summary>
        private sealed class ConstructorProbe : IConstructor
        {
            public IMcmFilesStorage Storage;
            public McmArchiveFramesReceiverFabric Fabric;
            public Gardalor.GUI.IArchiveIntervalsProvider Intervals;
            public bool Ran;

            public void Construct(IServiceLocator serviceLocator)
            {
                Storage = serviceLocator.GetService<IMcmFilesStorage>();
                Fabric = serviceLocator.GetService<McmArchiveFramesReceiverFabric>();
                Intervals = serviceLocator.GetService<Gardalor.GUI.IArchiveIntervalsProvider>();
                Assert.NotNull(serviceLocator.GetService<Gardalor.GUI.IGlobalRenderService>());
                Assert.NotNull(serviceLocator.GetService<Gardalor.GUI.IChannelsDelayHolder>());
                Assert.NotNull(serviceLocator.GetService<Gardalor.GUI.IChannelsSoundAmplifierService>());
                Assert.NotNull(serviceLocator.GetService<IMcmFrameDecodingService>());
            }

            public void Run(IApplicationTerminator appTerminator)
            {
                Ran = true;
            }

            public void Release()
            {
            }
        }

        internal sealed class Collector : IArchiveFramesDistributor
        {
            public readonly List<Gardalor.RealTimeFrameProviding.FrameRef> Frames = new List<Gardalor.RealTimeFrameProviding.FrameRef>();
            public readonly System.Threading.ManualResetEvent Ended = new System.Threading.ManualResetEvent(false);

            public bool Distribute(Guid channelId, ArchiveFrameData data)
            {
                if (data.frame == null)
                    Ended.Set();
                else
                    Frames.Add(data.frame);
                return true;
            }
        }
    }
}
