using Gardalor.ClientServer.RawProcessors;

namespace Gardalor
{
    /// <summary>
    /// The config storage of the main server, as a module of the app host: the storage of the system's
    /// configuration (its file, the clients' configurations, the writer), the REST API of /configure, PTZ
    /// control (/ptz), the plate export (/autovprs_export) and the storage's typed requests. The server registers
    /// it among its modules; the server's own modules give it the configuration readers (ISingleServerConfigReader,
    /// IAuthorizator, IChannelsConfigReader) and the live channels (IRtChannelsProvider).
    /// </summary>
    public class ConfigStorageModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IConfigStorageService, ConfigStorageService>();
            serviceRegistrator.RegisterType<IConfigSource, ConfigStorageService>();
            serviceRegistrator.RegisterType<IConfigWriter, ConfigStorageService>();
            serviceRegistrator.RegisterType<IConfigSession, SingleUserConfigCache>();
            serviceRegistrator.RegisterType<IMonitoringGuard, MonitoringGuard>();
            // What the licence allows (the REST API); the server's own modules, registered after this one, may replace it.
            serviceRegistrator.RegisterType<Gardalor.Config.IDisabledFeaturesInfo, Gardalor.ClientServer.DisabledFeaturesInfo>();
            serviceRegistrator.RegisterType<IVideoServerBehaviour, VideoServerBehaviour>();
            serviceRegistrator.RegisterType<MonitoringReporter, MonitoringReporter>();
        }

        public override void RegisterRequestProcessors(IRequestProcessorRegistrator requestProcessorRegistrator, IEnvironment environment)
        {
            requestProcessorRegistrator.AddRequestProcessorsFromAssembly(ReflectionHelper.GetProductAssembly(typeof(ConfigStorageModule)));
        }
    }
}
