/*
 * Constant string keys for discovery data. Most match their constant names, but MacAddressKey is
 * just "Mac".
 */
namespace Gardalor.IpDevices.Discovery
{
    public class DiscoveryDataKeys
    {
        public const string OnvifMediaPath = "OnvifMediaPath";
        public const string OnvifPortKey = "OnvifPort";
        public const string WebPortKey = "WebPort";
        public const string MacAddressKey = "Mac";
        public const string SerialNumberKey = "SerialNumber";
        }
}
