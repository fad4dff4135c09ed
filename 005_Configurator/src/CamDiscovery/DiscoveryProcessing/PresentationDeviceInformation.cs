/*
 * Holds the values shown for one discovered device, taken from a verified device record when the
 * object is built. Only IsFromAnotherSubnet can change afterwards, and the verification code sets
 * it right after construction.
 */
using System.Collections.Generic;
using System.Net;
using Gardalor.IpDevices.Discovery;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
	/// <summary>
	/// Информация по устройству, которое должно быть представлено
	/// </summary>
	public class PresentationDeviceInformation 
	{
		public bool IsFromAnotherSubnet { get; set; }

		public string IpAddress { get; private set; }

		public string BrandName { get; private set; }

		public System.Guid ModelGuid { get; private set; }

		public NetworkCredential AuthenticationInformation { get; private set; }

		public VerificationType VerificationType { get; private set; }

		public Dictionary<string, string> AdditionalParameters { get; private set; }

		public Dictionary<string, DiscoveryPort> Ports { get; private set; }

		public bool SupportsOnvif { get; private set; }
        /// <summary>
        /// In case of network interface adress this field shows second ip adress (link-local)
        /// </summary>
        public string LinkLocalAddress { get; private set; }
        /// <summary>
        /// Address, ports, ONVIF support and extra parameters come from the raw finder data. Brand,
        /// model, credentials, verification level and link-local address come from the verification
        /// result. The two dictionaries are assigned directly rather than copied.
        /// </summary>
        public PresentationDeviceInformation(VerifiedDeviceInformation verifiedDeviceInformation)
		{
			DeviceInformation deviceInformation = verifiedDeviceInformation.DeviceInformation;
			VerificationType = verifiedDeviceInformation.VerificationType;
            LinkLocalAddress = verifiedDeviceInformation.LinkLocalAddress;
			IpAddress = deviceInformation.IpAddress;
			SupportsOnvif = deviceInformation.SupportsOnvif;
			AdditionalParameters = deviceInformation.AdditionalParameters;
			Ports = deviceInformation.Ports;
			BrandName = verifiedDeviceInformation.BrandName;
			ModelGuid = verifiedDeviceInformation.ModelGuid;
			AuthenticationInformation = verifiedDeviceInformation.AuthenticationInformation;
        }
	}

}
