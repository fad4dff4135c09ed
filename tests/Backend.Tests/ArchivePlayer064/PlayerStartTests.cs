using System;
using System.IO;
using System.Linq;
using Backend.Tests.Programs010;
using CalviRa;
using FenlaDex;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Common.RealTimeFrameProvider;
using Xunit;

namespace Backend.Tests.ArchivePlayer064
{
    /// <summary>
    /// The local player's start: its module tree on the app host gives the services its constructor takes (but the WPF
    /// ones); its frames source, set to the file chosen in the main window (read by the MCM player's storage), gives the
    /// archive grid (through the frame provider) the fragments and frames of that file.
    /// </summary>
    public class PlayerStartTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private sealed class NoBuilder : ServerBuilder
        {
            public void Construct(IServiceLocator serviceLocator) { }
            public void Run(IAppTerminator appTerminator) { }
            public void Release() { }
        }

        [Fact]
        public void ModuleTreeGivesTheConstructorsServicesAndTheLocalArchive()
        {
            var worker = ApplicationWorker.Create<FenlaDexModule>(new ProductServerBuilder(new NoBuilder(), new Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo("FenlaDex")));
            var locator = worker.ServiceLocator;

            Assert.Equal("ArchivePlayer.LocalArchiveFramesReceiverFabric", locator.Resolve<IArchiveFramesReceiverFabric>().GetType().FullName);
            Assert.False(locator.Resolve<IArchiveIntervalsProvider>().IsArchiveForbidden(Guid.NewGuid(), DateTime.UtcNow));
            Assert.NotNull(locator.Resolve<IFrameDecodingService>());
            Assert.NotNull(locator.Resolve<ICommonConfigReader>());
            Assert.NotNull(locator.Resolve<IChannelsConfigReader>());
            Assert.NotNull(locator.Resolve<IMultiServerConfigReader>());
            Assert.NotNull(locator.Resolve<IGlobalRenderService>());
            Assert.NotNull(locator.Resolve<IArchiveEventsReader>());
            Assert.Same(locator.Resolve<IArchiveEventsReader>(), locator.Resolve<IPluginClientToolSet>().ArchiveEventsReader);
        }

        /// <summary>What the main window does on a choice (the frames source's namespace, ArchivePlayer, is also a type of the client-server library).</summary>
        private static void SelectArchive(IArchiveFramesReceiverFabric fabric, McmFileInfo file)
        {
            fabric.GetType().GetMethod("SelectArchive").Invoke(fabric, new object[] { file });
        }

        [Fact]
        public void TheGridPlaysTheFragmentsAndFramesOfTheChosenFile()
        {
            Guid street = Guid.NewGuid(), yard = Guid.NewGuid(), gate = Guid.NewGuid();
            var first = new McmFile().Track(street, "Street").Track(yard, "Yard")
                .Frame(0, FrameEncodingFormats.H264_I, T0, new byte[] { 1 })
                .Frame(1, FrameEncodingFormats.MJPEG, T0.AddMilliseconds(10), new byte[] { 9 })
                .Frame(0, FrameEncodingFormats.H264_P, T0.AddMilliseconds(50), new byte[] { 2 })
                .Frame(0, FrameEncodingFormats.H264_P, T0.AddMilliseconds(100), new byte[] { 3 })
                .Save();
            var second = new McmFile().Track(gate, "Gate").Frame(0, FrameEncodingFormats.MJPEG, T0.AddHours(1), new byte[] { 7 }).Save();
            try
            {
                var worker = ApplicationWorker.Create<FenlaDexModule>(new ProductServerBuilder(new NoBuilder(), new Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo("FenlaDex")));
                var fabric = worker.ServiceLocator.Resolve<IArchiveFramesReceiverFabric>();
                var storage = new McmFilesStorage(new McmFrameDecodingService());
                storage.TryAddFile(first);
                storage.TryAddFile(second);
                var provider = new RealTimeFrameProvider(fabric, worker.ServiceLocator.Resolve<IChannelsConfigReader>(),
                    worker.ServiceLocator.Resolve<IMultiServerConfigReader>(), null);

                SelectArchive(fabric, storage.Files.First());
                var fragments = provider.GetFragments(street, T0.AddYears(-15), DateTime.UtcNow, 100000);
                Assert.Equal(new[] { 0, 50, 100 }.Select(ms => T0.AddMilliseconds(ms)), fragments.Select(f => f.begLink.timestmp));
                Assert.Empty(provider.GetFragments(gate, T0.AddYears(-15), DateTime.UtcNow, 100000));

                var collector = new McmPlayerTests.Collector();
                using (provider.StartArchive(street, fragments[0].begLink.timestmp, 1.0, false, collector, 50))
                    Assert.True(collector.Ended.WaitOne(10000));
                Assert.Equal(new[] { 1, 2, 3 }, collector.Frames.Select(f => (int)f.FrameWrapper.UndecodedRefData.Buffer[0]));

                // A file chosen later is what the receivers made from then on read.
                SelectArchive(fabric, storage.Files.Last());
                Assert.Equal(T0.AddHours(1), provider.GetFragments(gate, T0.AddYears(-15), DateTime.UtcNow, 100000).Single().begLink.timestmp);
                Assert.Empty(provider.GetFragments(street, T0.AddYears(-15), DateTime.UtcNow, 100000));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
