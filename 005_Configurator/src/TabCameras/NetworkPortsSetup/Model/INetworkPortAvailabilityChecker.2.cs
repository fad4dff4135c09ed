/*
 * Checks asynchronously whether the port in a description is available.
 */
using System.Threading.Tasks;

namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    internal interface INetworkPortAvailabilityChecker
    {
        Task<bool> CheckNetworkPortAvailibilityAsync(NetworkPortDescription portDescription);
    }
}
