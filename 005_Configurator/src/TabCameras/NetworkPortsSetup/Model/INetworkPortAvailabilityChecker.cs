/*
 * Contract for asynchronously reporting whether a described network port is available.
 */
using System.Threading.Tasks;

namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    internal interface INetworkPortAvailabilityChecker
    {
        Task<bool> CheckNetworkPortAvailibilityAsync(NetworkPortDescription portDescription);
    }
}
