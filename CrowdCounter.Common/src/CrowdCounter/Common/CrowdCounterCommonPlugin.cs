using System;
using System.Runtime.InteropServices;
using Gardalor;

namespace CrowdCounter.Common
{
    /// <summary>
    /// The crowd counter's common half, loaded by the server and the client: keeps the host's services for the
    /// other halves and registers the events that the analyst raises.
    /// </summary>
    [Guid("5B0C7E21-94D3-4F1A-8C55-2E7A6D1B3C40")]
    public sealed class CrowdCounterCommonPlugin : IPlugin
    {
        public Guid Id => new Guid("5B0C7E21-94D3-4F1A-8C55-2E7A6D1B3C40");
        public string Name => "CrowdCounter.Common";
        public string Manufacturer => "Example Vendor Co.";

        public void Initialize(IPluginHost host)
        {
            HostEnvironment.Attach(host);
            host.RegisterExternalEvent(typeof(CrowdCountEvent));
            host.RegisterExternalEvent(typeof(CrowdCountAlertEvent));
            host.RegisterExternalEvent(typeof(CrowdCountNoticeEvent));
            host.RegisterExternalEvent(typeof(CrowdCountCalmEvent));
            host.RegisterExternalEvent(typeof(CrowdCountVisEvent));
        }
    }
}
