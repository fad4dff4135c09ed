/*
 * Base for device searchers that report found devices through the DeviceFound delegate field.
 */
namespace Gardalor.Discovery
{
    public abstract class DeviceFinder
    {
        public DeviceFoundDelegate DeviceFound;

        public abstract void StartSearch();
        public abstract void StopSearch();
    }
}
