using Gardalor.IpDevices.Registration;

namespace Configurator.TabAdvanced
{
    /// <summary>
    /// The device answers that the main menu's stages take without asking the user: those of the device types that the
    /// program's plug-in host registered (DeviceInfoProvider), for the program's device registry.
    /// </summary>
    internal class SilentNetworkPointEditor : DeviceInfoProvider
    {
        public SilentNetworkPointEditor(DeviceRegistry registry)
        {
            Registry = registry;
        }

        public DeviceRegistry Registry { get; private set; }
    }
}
