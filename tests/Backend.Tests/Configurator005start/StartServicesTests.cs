using System;
using System.Linq;
using Configurator;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using HostProductInfo = Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK;
using GUISDK.GuiEngine;
using Xunit;

namespace Backend.Tests.Configurator005start
{
    /// <summary>
    /// The configurator's start: App creates the app host with ConfiguratorModule, and ConfiguratorConstructor takes its
    /// services from the host's locator; each one that it asks must be there (the host starts no WPF here: the
    /// services are only looked up, as Construct does first).
    /// </summary>
    public class StartServicesTests
    {
        private class Locating : ServerBuilder
        {
            public IServiceLocator Locator;

            public void Construct(IServiceLocator serviceLocator)
            {
                Locator = serviceLocator;
            }

            public void Run(Gardalor.ClientServer.IAppTerminator appTerminator)
            {
            }

            public void Release()
            {
            }
        }

        [Fact]
        public void ConfiguratorModule_RegistersEveryServiceThatTheConstructorAsks()
        {
            var builder = new Locating();
            var worker = ApplicationWorker.Create(new ConfiguratorModule(), new ProductServerBuilder(builder, new HostProductInfo("LtvGorizontConfigurator")), new ProductSubmodule[0]);
            worker.Start();

            // All but IDecodedVideoProviderCreator (GUI's DecodedVideoProviderCreator makes WPF objects as it is made).
            var asked = new[]
            {
                typeof(IClientConfigRootPathProvider), typeof(IAuthorizator), typeof(IGeneralConfigParamsReader),
                typeof(ArchiveInfoService), typeof(IFrameDecodingService), typeof(global::DisabledFeaturesInfo),
                typeof(IRulesSoundNotifier), typeof(IOutputMonitorsInformService), typeof(IGlobalRenderService),
                typeof(IActionSettingsControlFactory), typeof(IChannelsConfigReader), typeof(IMultiServerConfigReader),
                typeof(ICommonConfigReader), typeof(IRtChannelsProvider),
                typeof(IChannelToServerInfoProviderFactory), typeof(ICameraService), typeof(IArchiveEventsReader),
                typeof(IBotServiceProvider), typeof(IBotUsersStorage),
                typeof(ISdkGuiFabric), typeof(IWindowPresenter)
            };
            var missing = asked.Where(t => builder.Locator.TryResolve(t) == null).Select(t => t.Name).ToList();
            worker.Stop();

            Assert.Empty(missing);
            // The constructor sets the config after sign-in on the configurator's own reader, and hands the channels'
            // reader on as the resolver of each channel's server.
            Assert.IsType<Configurator.MainMenu.ConfiguratorCommonConfigReader>(builder.Locator.TryResolve(typeof(ICommonConfigReader)));
            Assert.IsAssignableFrom<IServerForChannelResolver>(builder.Locator.TryResolve(typeof(IChannelsConfigReader)));
        }
    }
}
