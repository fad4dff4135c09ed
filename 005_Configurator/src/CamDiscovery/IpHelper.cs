/*
 * Static IPv4 helpers: validate address, mask and gateway strings, convert addresses to and from
 * integers, and detect 169.254 link-local text.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Configurator.CamDiscovery
{
    internal static class IpHelper
    {
        public static uint ConvertIpToInt(IPAddress address)
        {
            return BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0);
        }

        public static IPAddress ConvertIntToIp(uint ip)
        {
            // Reverses the bytes back to network order, undoing ConvertIpToInt.
            return new IPAddress(BitConverter.GetBytes(ip).Reverse().ToArray());
        }

        public static bool IsValidIp(string addr)
        {
            if (!string.IsNullOrEmpty(addr))
            {
                // Requiring three dots limits input to dotted-quad form, since TryParse also
                // accepts shorthand such as "10.1".
                if (addr.Count(x => x == '.') == 3)
                {
                    IPAddress test;
                    return IPAddress.TryParse(addr, out test);
                }
            }

            return false;
        }

        public static bool IsValidMaskField(string mask)
        {
            if (string.IsNullOrEmpty(mask))
            {
                // Blank masks count as valid, so the field may be left empty.
                return true;
            }

            return System.Text.RegularExpressions.Regex.IsMatch(mask, @"^(255|254|252|248|240|224|192|128|0+)\.(255|254|252|248|240|224|192|128|0+)\.(255|254|252|248|240|224|192|128|0+)\.(255|254|252|248|240|224|192|128|0+)$");
        }

        public static bool IsValidGatewayField(string addr)
        {
            if (string.IsNullOrEmpty(addr))
            {
                return true;
            }

            IPAddress test;
            return (addr.Count(x => x == '.') == 3) && IPAddress.TryParse(addr, out test);
        }

        public static bool IsLinkLocalAddress(string address)
        {
            return address.Contains("169.254");
        }
    }
}
