using Gardalor;
using Gardalor.Archiving;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Gardalor.GUI.SelfDiagnostics;

namespace Configurator.ActionForMotionDetector
{
    /// <summary>The motion detector's actions of the configurator: nothing that the configurator asks of the host.</summary>
    internal class ActionForMotionDetectorModule : Module
    {
    }
}

namespace Configurator
{
    /// <summary>The zoom capture of the camera editors: nothing that the configurator asks of the host.</summary>
    internal class ZoomCaptureModule : Module
    {
    }

    /// <summary>The scenario actions of the configurator: nothing that the configurator asks of the host.</summary>
    internal class ActionModule : Module
    {
    }

    /// <summary>The floor areas of the plans: nothing that the configurator asks of the host.</summary>
    internal class FloorAreaModule : Module
    {
    }

    /// <summary>The user groups of the permissions: nothing that the configurator asks of the host.</summary>
    internal class UserGroupsModule : Module
    {
    }

    /// <summary>The e-mail of the monitoring: nothing that the configurator asks of the host.</summary>
    internal class EmailModule : Module
    {
    }

    /// <summary>
    /// The services that the configurator's construction takes from the host and that its other modules do not give:
    /// the viewers' renderer and frame decoding, the servers of the system, the archives' state, the archive's events
    /// and each channel's server as the client reaches them, the device registry, the feature flags, the toolkit's maker.
    /// </summary>
    internal class ConstructParamModule : Module
    {
        public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IModuleEnvironment environment)
        {
            moduleRegistrator.RegisterModule<RenderModule>();
            moduleRegistrator.RegisterModule<ArchiveModule>();
            moduleRegistrator.RegisterModule<EnterpriseModule>();
        }

        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IModuleEnvironment environment)
        {
            // The channels' reader that also tells each channel's server (the constructor hands it on as IServerForChannelResolver).
            serviceRegistrator.RegisterService<Gardalor.Config.IChannelsConfigReader, Gardalor.ConfigAcquiring.ChannelsConfigReader>();
            serviceRegistrator.RegisterService<ArchiveInfoService, ArchiveInfoService>();
            serviceRegistrator.RegisterService<IChannelToServerInfoProviderFactory, ChannelToServerInfoProviderFactory>();
            serviceRegistrator.RegisterService<IArchiveEventsReader, ServerArchiveEventsReader>();
            serviceRegistrator.RegisterService<GUISDK.ISdkGuiFabric, GUISDK.SdkGuiFabric>();
            serviceRegistrator.RegisterServiceInstance<ICameraService>(CameraServiceFactory.GetInstance());
            serviceRegistrator.RegisterServiceInstance(new DisabledFeaturesInfo());
        }
    }
}

namespace Gardalor.SelfDiagnostics.Handler
{
    /// <summary>
    /// The configurator's self-diagnostics: the client's issues, and the older screens' registration of themselves as
    /// issue detectors. The last one made answers GetIssuesForUrl.
    /// </summary>
    internal partial class ConfiguratorSelfDiagnostics : ClientSelfDiagnostics
    {
        private static ConfiguratorSelfDiagnostics _current;
        private object _registered;

        public ConfiguratorSelfDiagnostics()
        {
            _current = this;
        }

        /// <summary>The issues that the configurator found with the server.</summary>
        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<ClientIssue>> GetIssuesForUrl(string serverUrl)
        {
            var current = _current;
            return System.Threading.Tasks.Task.FromResult(current == null ? new System.Collections.Generic.List<ClientIssue>() : current.GetIssues(serverUrl));
        }

        public void Initialize()
        {
            StartProcessingIssues();
        }

        public void SetDefaultSettings()
        {
        }

        public void RegisterSelfForIssueQueueCheck<T>(T detector)
        {
            _registered = detector;
        }

        public void UnregisterSelfFromIssueCheck()
        {
            _registered = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_current == this)
                _current = null;
        }
    }
}
