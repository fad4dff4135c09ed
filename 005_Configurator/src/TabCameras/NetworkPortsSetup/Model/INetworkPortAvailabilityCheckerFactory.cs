/*
 * Creates an availability checker bound to one channel.
 */
using Gardalor.Config;

namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    internal interface INetworkPortAvailabilityCheckerFactory
    {
        INetworkPortAvailabilityChecker Create(SecChannel chDef);
    }
}
