/*
 * Plain data for an IP change: link-local, new, gateway and subnet mask addresses as strings, plus
 * a DHCP flag.
 */
namespace Gardalor.IpDevices.IP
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
