/*
 * Pairs an IDeviceFinder with an IDeviceVerificator, and defines the string keys used for
 * discovery data entries.
 */
namespace Gardalor.Discovery
{
    public class DiscoveryToolsContainer
    {
        public IDeviceFinder Finder { get; private set; }

        public IDeviceVerificator Verificator { get; private set; }

        /// <summary>
        /// The argument named identifier is stored as Verificator.
        /// </summary>
        public DiscoveryToolsContainer(IDeviceFinder finder, IDeviceVerificator identifier)
        {
            Finder = finder;
            Verificator = identifier;
        }
    }

    /// <summary>
    /// Changing a constant's text changes the key itself, not just its name.
    /// </summary>
    public class DiscoveryDataKeys
    {
        public const string OnvifMediaPath = "OnvifMediaPath";
        public const string OnvifPortKey = "OnvifPort";
        public const string WebPortKey = "WebPort";
        public const string MacAddressKey = "Mac";
        public const string SerialNumberKey = "SerialNumber";
    }
}
