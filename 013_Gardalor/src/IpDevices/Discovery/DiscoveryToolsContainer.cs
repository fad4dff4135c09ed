/*
 * Pairs one device finder with its verificator, both read-only. The constructor's identifier
 * argument becomes Verificator.
 */
namespace Gardalor.IpDevices.Discovery
{
    public class DiscoveryToolsContainer
    {
        public IDeviceFinder Finder { get; private set; }
        
        public IDeviceVerificator Verificator { get; private set; }
        
        public DiscoveryToolsContainer(IDeviceFinder finder, IDeviceVerificator identifier)
        {
            Finder = finder;
            Verificator = identifier;
        }
    }
}
