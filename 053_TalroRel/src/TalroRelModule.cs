/*
 * Registers the gateway's dependencies with the host. That covers the sub-modules it needs, a
 * common config module parameterised with the gateway reader, and a request validator. It also
 * registers a ServerConfigStorage instance as the single-server config reader.
 * GatewayRtChannelProvider is registered both under IRtChannelsProvider and under its own type,
 * because GatewayServerBuilder resolves the concrete type. Request processors are not listed by
 * hand: they are gathered from the assembly that ReflectionHelper.GetProductAssembly returns for
 * this module's type.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using MelneDorSDK.CaptureDevice;

namespace TalroRel
{
    class TalroRelModule : ProductSubmodule
    {
        public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
            moduleRegistrator.AddModule<LightIpDevicesModule>();
            moduleRegistrator.AddModule<VideoCaptureDevicesModule>();
            moduleRegistrator.AddModule<StorageModule>();
            moduleRegistrator.AddModule<VideoAccessModule>();
            moduleRegistrator.AddModule<EnterpriseModule>();
            moduleRegistrator.AddModule<CommonConfigModule<GatewayCommonConfigReader>>();
        }

        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IRequestValidator, DefaultRequestValidator>();
            var singleServerConfigReader = new ServerConfigStorage();
            serviceRegistrator.RegisterInstance<ISingleServerConfigReader>(singleServerConfigReader);

            serviceRegistrator.RegisterType<IRtChannelsProvider, GatewayRtChannelProvider>();
            serviceRegistrator.RegisterType<GatewayRtChannelProvider, GatewayRtChannelProvider>();
        }

        public override void RegisterRequestProcessors(IRequestProcessorRegistrator requestProcessorRegistrator,
            IEnvironment environment)
        {
            requestProcessorRegistrator.AddRequestProcessorsFromAssembly(ReflectionHelper.GetProductAssembly(GetType()));
        }
    }
}
