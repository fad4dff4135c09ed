/*
 * Holds one IP-change request for a camera: DHCP mode, a single static address, or a static
 * address range with its mask and gateway. The constructor that is used picks the mode, and the
 * private setters keep the values fixed after construction.
 */
using System.Net.Sockets;
using System.Timers;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Net.Http;
using GUISDK.Helpers;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Controls;

namespace Configurator.CamDiscovery
{
	class IpChangeConfiguration
	{
		
		public bool IsDHCPMode { get; private set; }

		public string StartAddress { get; private set; }

		public string EndAddress { get; private set; }

		public string SubNetMask { get; private set; }

		public string GatewayAddress { get; private set; }

		public IpChangeConfiguration()
		{
			// Only the parameterless constructor turns DHCP on, and it leaves every address null.
			IsDHCPMode = true;
		}

		public IpChangeConfiguration(string ipAddress, string subNetMask, string gatewayAddress)
		{
			GatewayAddress = gatewayAddress;
			SubNetMask = subNetMask;
			// A single address still gets a non-null end address, so code reading EndAddress never
			// sees null in this mode.
			EndAddress = "0.0.0.0";
			StartAddress = ipAddress;
		}

		public IpChangeConfiguration(string startAddress, string endAddress, string subNetMask, string gatewayAddress)
		{
			GatewayAddress = gatewayAddress;
			SubNetMask = subNetMask;
			EndAddress = endAddress;
			StartAddress = startAddress;
		}
	}
}
