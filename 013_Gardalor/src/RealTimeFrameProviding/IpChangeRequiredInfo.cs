/*
 * Mutable holder of addressing values kept as unvalidated strings, plus a DHCP flag.
 */
namespace Gardalor.RealTimeFrameProviding
{
    public class IpChangeRequiredInfo
    {
        public string LinkLocalAddress;
        public string NewAddress;
        public string GatewayAddress;
        public string SubNetMask;
        public bool EnableDHCP;
    }
}
