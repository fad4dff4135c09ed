/*
 * Reads the IPv4 addresses of this machine's active network interfaces and uses them to judge
 * where a device address lies relative to the machine. It can tell whether the address falls in
 * any local subnet, and which local address shares the longest leading run of bytes with it. Each
 * public method that can fail catches its own exceptions, reports them through ShowErrorMessage
 * and returns a fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    /// <summary>
    /// One IPv4 address of this machine, its mask, and the network address obtained by ANDing the
    /// two byte by byte.
    /// </summary>
    public class MachineAdressInfo
    {
        public IPAddress IpAddress;
        public IPAddress SubnetAddress;
        public IPAddress SubnetMask;

        public MachineAdressInfo(IPAddress ipAdress, IPAddress subnetAdress, IPAddress subnetMask)
        {
            this.IpAddress = ipAdress;
            this.SubnetAddress = subnetAdress;
            this.SubnetMask = subnetMask;
        }
    }

    public static class IPAddressHelper
    {
        /// <summary>
        /// Returns one entry per IPv4 unicast address that has a mask, on interfaces whose status
        /// is Up; on an outer error, the entries gathered so far are returned.
        /// </summary>
        public static MachineAdressInfo[] GetAdressesAndSubnets()
        {
            var addresses = new List<MachineAdressInfo>();
            try
			{
				foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
				{
					// A failure on one adapter is reported, and the loop moves on to the next
					// adapter.
					try
					{
						if (adapter.OperationalStatus == OperationalStatus.Up)
						{
							foreach (UnicastIPAddressInformation uniAddressInfo in adapter.GetIPProperties().UnicastAddresses)
							{
								if (uniAddressInfo.Address.AddressFamily != AddressFamily.InterNetworkV6 &&
									uniAddressInfo.Address != null &&
									uniAddressInfo.IPv4Mask != null)
								{
									var subnetAddress = new byte[4];
									var addr = uniAddressInfo.Address.GetAddressBytes();
									var mask = uniAddressInfo.IPv4Mask.GetAddressBytes();
									for (int i = 0; i < addr.Length; i++)
									{
										subnetAddress[i] = (byte)(addr[i] & mask[i]);
									}
									var machineAddressInfo = new MachineAdressInfo(new IPAddress(addr), new IPAddress(subnetAddress), new IPAddress(mask));
									addresses.Add(machineAddressInfo);
								}
							}
						}
					}
					catch(Exception ex)
					{
						ex.ShowErrorMessage("fdgfgfdggdfgfdfg");
					}
				}
				return addresses.ToArray();
			}
			catch(Exception ex)
			{
				ex.ShowErrorMessage("Ошибка при получении списка подсетей");
				return addresses.ToArray();
			}
        }

        /// <summary>
        /// Returns false as soon as the device address, masked with some local mask, equals that
        /// interface's subnet address. Returns true only when no local subnet matches. Returns
        /// false if parsing or lookup throws.
        /// </summary>
        public static bool IsFromAnotherSubnet(string deviceIpAddressString)
        {
            try
            {
				var machineAdressInfoCollection = GetAdressesAndSubnets();
				var ipAddress =IPAddress.Parse(deviceIpAddressString); 
				var deviceIpAddress = ipAddress.GetAddressBytes();
				foreach (var machinInfo in machineAdressInfoCollection)
				{
					bool passed = true;
					for (int i = 0; i < deviceIpAddress.Length; i++)
					{
						byte[] mask = machinInfo.SubnetMask.GetAddressBytes();
						byte[] computerSubnetAddress = machinInfo.SubnetAddress.GetAddressBytes();
						if ((byte)(deviceIpAddress[i] & mask[i]) != computerSubnetAddress[i])
						{
							passed = false;
						}
					}
					if (passed)
					{
						return false;
					}
				}

				return true;
			}
			catch(Exception ex)
			{
				ex.ShowErrorMessage("Ошибка при определении подсети");
				return false;
			}
        }
        /// <summary>
        /// Picks the local address whose bytes match the camera's from the left for the most
        /// positions; ties keep the earliest, and if none matches even the first byte, the first
        /// local address is returned. An unparsable string gives null, and with no local addresses
        /// the index access throws and the catch also returns null.
        /// </summary>
        public static string GetCurMachineIpAdressFromCamSubnet(string camAddressStr)
        {
            try
            {
                IPAddress camAdress;
                if (!IPAddress.TryParse(camAddressStr, out camAdress))
                {
                    return null;
                }
                var camAdressByteArr = camAdress.GetAddressBytes();
                var addressInfos = GetAdressesAndSubnets();

                int maxCompabilityDeg = 0;
                int i_maxCompabilityDeg = 0;
                for (int i = 0; i < addressInfos.Length; i++)
                {
                    var curAddressInfo = addressInfos[i];
                    var curAddressByteArr = curAddressInfo.IpAddress.GetAddressBytes();
                    int curCompabilityDeg = GetCompabilityDegree(camAdressByteArr, curAddressByteArr);
                    if (curCompabilityDeg > maxCompabilityDeg)
                    {
                        maxCompabilityDeg = curCompabilityDeg;
                        i_maxCompabilityDeg = i;
                    }
                }
                return addressInfos[i_maxCompabilityDeg].IpAddress.ToString();
            }
            catch (Exception ex)
            {
                ex.ShowErrorMessage("FDC890CB-FBA5-41EC-8FE0-82C1ADF148FD");
                return null;
            }
        }
        /// <summary>
        /// First requires the regex to capture a non-empty ip group, then accepts the string only
        /// if the whole string parses as an address of the IPv6 family.
        /// </summary>
        public static bool IsIpv6Address(string addressString)
        {
            Regex ipv6 = new Regex(@"(?<ip>(.+(?=:|])[]])|[^:]*,|([^:/%]+)):?(?<port>[:\d+]+)");
            if (string.IsNullOrEmpty(ipv6.Match(addressString).Groups["ip"].Value))
			{
                return false;
			}
            IPAddress address;
            if (!IPAddress.TryParse(addressString, out address))
            {
                return false;
            }
            return address.AddressFamily == AddressFamily.InterNetworkV6;
        }

        private static int GetCompabilityDegree(byte[] addr1, byte[] addr2)
        {
            int sum = 0;
            for (int i = 0; i < addr1.Length; i++)
            {
                if (addr1[i] != addr2[i])
                {
                    break;
                }
                sum++;
            }
            return sum;
        }
    }

    
}
