using System;
using FenlaDex;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Xunit;

namespace Backend.Tests.ArchivePlayer064
{
    /// <summary>The local player's start: its module tree on the app host gives the services its constructor takes (but the WPF ones).</summary>
    public class PlayerStartTests
    {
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
    }
}
