/*
 * Carries the result of one port check: the checked description and whether the port was
 * available.
 */
using Configurator.TabCameras.NetworkPortsSetup.Model;

namespace Configurator.TabCameras.NetworkPortsSetup
{
    internal class NetworkPortCheckedEventArgs
    {
        public NetworkPortDescription PortDescription { get; set; }
        public bool IsPortAvailable { get; set; }
    }
}
