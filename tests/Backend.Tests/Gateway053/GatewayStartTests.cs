using System;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using MelneDorSDK.CaptureDevice;
using TalroRel;
using Xunit;
using HostProductInfo = Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo;

namespace Backend.Tests.Gateway053
{
    /// <summary>The gateway's start: its command line as the program reads it, and its modules as the app host registers them.</summary>
    public class GatewayStartTests
    {
        [Fact]
        public void AMalformedArgumentIsLoggedAndEndsTheProcess()
        {
            string log;
            var settings = Convert.ToBase64String(Gardalor.Util.SerializationHelper.Serialize(new GatewaySettings { Port = RunningGateway.FreePort() }));
            Assert.Equal(0, RunningGateway.RunToExit("-settings " + settings + " -serverid not-a-guid", out log));
            Assert.Contains("Некорректные параметры коммандной строки", log);
            Assert.Contains("FormatException", log);
        }

        [Fact]
        public void ArgumentsWithoutSettingsEndTheProcessWithExitCodeOne()
        {
            string log;
            Assert.Equal(1, RunningGateway.RunToExit("-serverid " + Guid.NewGuid(), out log));
            Assert.Contains("Не указаны настройки в коммандной строке.", log);
        }

        [Fact]
        public void ModulesAreRegisteredAfterTheModulesTheyAddAndTheProductModuleLast()
        {
            var worker = ApplicationWorker.Create<TalroRelModule>(new ProductServerBuilder(new GatewayServerBuilder(), new HostProductInfo("TalroRel")));

            Assert.Equal(new[]
            {
                typeof(LightIpDevicesModule), typeof(VideoCaptureDevicesModule), typeof(StorageModule), typeof(VideoAccessModule),
                typeof(EnterpriseModule), typeof(CommonConfigModule<GatewayCommonConfigReader>), typeof(TalroRelModule),
            }, worker.Modules.Select(m => m.GetType()));
            // The product module's registrations replace those of its sub-modules, and one class serves both of its names.
            var locator = worker.ServiceLocator;
            Assert.IsType<DefaultRequestValidator>(locator.Resolve<IRequestValidator>());
            Assert.Same(locator.Resolve<GatewayRtChannelProvider>(), locator.Resolve<IRtChannelsProvider>());
            var processors = locator.Resolve<IProductRequestProcessorsLocator>();
            Assert.NotNull(processors.FindRawProcessor("video"));
            Assert.Null(processors.FindRawProcessor("test"));
            Assert.NotNull(processors.FindTypedProcessor(typeof(Gardalor.Config.ConfigProviding.GatewayApplyCommonConfigRequest)));
        }

        [Fact]
        public void AUserWithoutAGroupMaySendPtzAndRecordingCommands()
        {
            var system = new GatewayConfig();
            system.Config.Users[0].Group = null;
            var authorizator = new Authorizator(new CommonConfigHolder(system.Config));
            var login = new AuthInfo(GatewayConfig.UserName, MD5Helper.MD5HashWithCheckEmpty(GatewayConfig.Password));

            Assert.Null(new DefaultRequestValidator(authorizator, authorizator).ValidateChannelCommandRequest(login, new RawPtzCommand(), null));
            Assert.Null(new DefaultRequestValidator(authorizator, authorizator).ValidateChannelCommandRequest(login, new RawEnableRecordingCommand(), null));
        }

        [Fact]
        public void AnEditionModuleInTheModulesFolderRegistersItsServicesAfterTheProduct()
        {
            var folder = Path.Combine(Path.GetTempPath(), "modules053-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "068_part.dll"), Path.Combine(folder, "068_part.dll"));
            var edition = ApplicationWorker.LoadEditionModules(folder).ToList();
            var worker = ApplicationWorker.Create(new TalroRelModule(), new ProductServerBuilder(new GatewayServerBuilder(), new HostProductInfo("TalroRel")), edition);

            Assert.Equal("ProductRegistrar", worker.Modules.Last().GetType().Name);
            var flagsType = edition[0].GetType().Assembly.GetType("IFeatureFlags");
            var flags = worker.ServiceLocator.Resolve(flagsType);
            Assert.Equal("FeatureFlags", flags.GetType().Name);
            Assert.Equal(false, flagsType.GetProperty("IsOfflineMode").GetValue(flags));
        }
    }
}
