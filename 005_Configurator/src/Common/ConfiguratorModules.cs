using Gardalor;
using Gardalor.GUI;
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

    /// <summary>The services that the configurator's construction takes from the host.</summary>
    internal class ConstructParamModule : Module
    {
    }
}

namespace Gardalor.SelfDiagnostics.Handler
{
    /// <summary>
    /// The configurator's self-diagnostics: the client's issues, and the older screens' registration of themselves as
    /// issue detectors. The last one made answers GetIssuesForUrl.
    /// </summary>
    internal class ConfiguratorSelfDiagnostics : ClientSelfDiagnostics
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
