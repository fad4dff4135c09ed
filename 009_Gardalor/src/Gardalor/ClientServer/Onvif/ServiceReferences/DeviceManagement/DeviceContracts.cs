using System;
using System.ServiceModel;
using System.Xml.Serialization;

// ONVIF device management (tds) messages and the tt: schema types that DeviceService fills, written from their
// callers: only the members that the service sets are declared.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement
{
	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class DeviceEntity
	{
		[XmlAttribute]
		public string token { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Device)]
	public class DeviceServiceCapabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public enum FactoryDefaultType { Hard, Soft }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class TimeZone
	{
		public string TZ { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Date
	{
		public int Year { get; set; }
		public int Month { get; set; }
		public int Day { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Time
	{
		public int Hour { get; set; }
		public int Minute { get; set; }
		public int Second { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class DateTime
	{
		public Time Time { get; set; }
		public Date Date { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class SystemDateTime
	{
		public DateTime UTCDateTime { get; set; }
		public DateTime LocalDateTime { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Scope
	{
		public ScopeDefinition ScopeDef { get; set; }
		[XmlElement(DataType = "anyURI")]
		public string ScopeItem { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class NetworkInterface : DeviceEntity { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class StorageConfiguration : DeviceEntity { }

	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AttachmentData { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class SystemLog { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class SupportInformation { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class RemoteUser { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class HostnameInformation { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class DNSInformation { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class NTPInformation { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class DynamicDNSInformation { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class NetworkInterfaceSetConfiguration { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class NetworkGateway { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class NetworkZeroConfiguration { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class IPAddressFilter { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class BinaryData { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class RelayOutputSettings { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class Dot1XConfiguration { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class Dot11Status { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class StorageConfigurationData { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Capabilities
	{
		public AnalyticsCapabilities Analytics { get; set; }
		public DeviceCapabilities Device { get; set; }
		public EventCapabilities Events { get; set; }
		public MediaCapabilities Media { get; set; }
		public PTZCapabilities PTZ { get; set; }
		public CapabilitiesExtension Extension { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class DeviceCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
		public SystemCapabilities1 System { get; set; }
	}

	/// <summary>tt:SystemCapabilities (named apart from the device service's own SystemCapabilities).</summary>
	[Serializable]
	[XmlType(TypeName = "SystemCapabilities", Namespace = OnvifXmlNamespaces.Schema)]
	public class SystemCapabilities1
	{
		[XmlElement("SupportedVersions")]
		public OnvifVersion[] SupportedVersions { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class OnvifVersion
	{
		public int Major { get; set; }
		public int Minor { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class EventCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
		public bool WSSubscriptionPolicySupport { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class MediaCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
		public RealTimeStreamingCapabilities StreamingCapabilities { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class RealTimeStreamingCapabilities
	{
		public bool RTPMulticast { get; set; }
		[XmlIgnore]
		public bool RTPMulticastSpecified { get; set; }
		public bool RTP_TCP { get; set; }
		[XmlIgnore]
		public bool RTP_TCPSpecified { get; set; }
		public bool RTP_RTSP_TCP { get; set; }
		[XmlIgnore]
		public bool RTP_RTSP_TCPSpecified { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class PTZCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class CapabilitiesExtension
	{
		public ReceiverCapabilities Receiver { get; set; }
		public AnalyticsDeviceCapabilities AnalyticsDevice { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class ReceiverCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
		public bool RTP_TCP { get; set; }
		public bool RTP_RTSP_TCP { get; set; }
		public int SupportedReceivers { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsDeviceCapabilities
	{
		[XmlElement(DataType = "anyURI")]
		public string XAddr { get; set; }
	}

	[MessageContract(WrapperName = "GetDeviceInformation", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDeviceInformationRequest { }

	[MessageContract(WrapperName = "GetDeviceInformationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDeviceInformationResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 0)]
		public string Manufacturer;
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 1)]
		public string Model;
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 2)]
		public string FirmwareVersion;
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 3)]
		public string SerialNumber;
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 4)]
		public string HardwareId;

		public GetDeviceInformationResponse() { }

		public GetDeviceInformationResponse(string Manufacturer, string Model, string FirmwareVersion, string SerialNumber, string HardwareId)
		{
			this.Manufacturer = Manufacturer;
			this.Model = Model;
			this.FirmwareVersion = FirmwareVersion;
			this.SerialNumber = SerialNumber;
			this.HardwareId = HardwareId;
		}
	}

	[MessageContract(WrapperName = "GetScopes", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetScopesRequest { }

	[MessageContract(WrapperName = "GetScopesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetScopesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 0)]
		[XmlElement("Scopes")]
		public Scope[] Scopes;

		public GetScopesResponse() { }

		public GetScopesResponse(Scope[] Scopes)
		{
			this.Scopes = Scopes;
		}
	}

	[MessageContract(WrapperName = "GetCapabilities", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCapabilitiesRequest { }

	[MessageContract(WrapperName = "GetCapabilitiesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCapabilitiesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 0)]
		public Capabilities Capabilities;

		public GetCapabilitiesResponse() { }

		public GetCapabilitiesResponse(Capabilities Capabilities)
		{
			this.Capabilities = Capabilities;
		}
	}

	[MessageContract(WrapperName = "GetNetworkInterfaces", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetNetworkInterfacesRequest { }

	[MessageContract(WrapperName = "GetNetworkInterfacesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetNetworkInterfacesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Device, Order = 0)]
		[XmlElement("NetworkInterfaces")]
		public NetworkInterface[] NetworkInterfaces;

		public GetNetworkInterfacesResponse() { }

		public GetNetworkInterfacesResponse(NetworkInterface[] NetworkInterfaces)
		{
			this.NetworkInterfaces = NetworkInterfaces;
		}
	}

	// Operations that DeviceService refuses: their messages carry nothing that the service reads or writes.

	[MessageContract(WrapperName = "GetServices", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetServicesRequest { }

	[MessageContract(WrapperName = "GetServicesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetServicesResponse { }

	[MessageContract(WrapperName = "RestoreSystem", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class RestoreSystemRequest { }

	[MessageContract(WrapperName = "RestoreSystemResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class RestoreSystemResponse { }

	[MessageContract(WrapperName = "GetSystemBackup", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetSystemBackupRequest { }

	[MessageContract(WrapperName = "GetSystemBackupResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetSystemBackupResponse { }

	[MessageContract(WrapperName = "SetScopes", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetScopesRequest { }

	[MessageContract(WrapperName = "SetScopesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetScopesResponse { }

	[MessageContract(WrapperName = "AddScopes", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class AddScopesRequest { }

	[MessageContract(WrapperName = "AddScopesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class AddScopesResponse { }

	[MessageContract(WrapperName = "RemoveScopes", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class RemoveScopesRequest { }

	[MessageContract(WrapperName = "RemoveScopesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class RemoveScopesResponse { }

	[MessageContract(WrapperName = "GetDPAddresses", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDPAddressesRequest { }

	[MessageContract(WrapperName = "GetDPAddressesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDPAddressesResponse { }

	[MessageContract(WrapperName = "SetDPAddresses", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDPAddressesRequest { }

	[MessageContract(WrapperName = "SetDPAddressesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDPAddressesResponse { }

	[MessageContract(WrapperName = "GetEndpointReference", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetEndpointReferenceRequest { }

	[MessageContract(WrapperName = "GetEndpointReferenceResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetEndpointReferenceResponse { }

	[MessageContract(WrapperName = "GetUsers", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetUsersRequest { }

	[MessageContract(WrapperName = "GetUsersResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetUsersResponse { }

	[MessageContract(WrapperName = "CreateUsers", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class CreateUsersRequest { }

	[MessageContract(WrapperName = "CreateUsersResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class CreateUsersResponse { }

	[MessageContract(WrapperName = "DeleteUsers", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteUsersRequest { }

	[MessageContract(WrapperName = "DeleteUsersResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteUsersResponse { }

	[MessageContract(WrapperName = "SetUser", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetUserRequest { }

	[MessageContract(WrapperName = "SetUserResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetUserResponse { }

	[MessageContract(WrapperName = "GetWsdlUrl", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetWsdlUrlRequest { }

	[MessageContract(WrapperName = "GetWsdlUrlResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetWsdlUrlResponse { }

	[MessageContract(WrapperName = "SetHostname", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetHostnameRequest { }

	[MessageContract(WrapperName = "SetHostnameResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetHostnameResponse { }

	[MessageContract(WrapperName = "SetDNS", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDNSRequest { }

	[MessageContract(WrapperName = "SetDNSResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDNSResponse { }

	[MessageContract(WrapperName = "SetNTP", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNTPRequest { }

	[MessageContract(WrapperName = "SetNTPResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNTPResponse { }

	[MessageContract(WrapperName = "SetDynamicDNS", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDynamicDNSRequest { }

	[MessageContract(WrapperName = "SetDynamicDNSResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetDynamicDNSResponse { }

	[MessageContract(WrapperName = "GetNetworkProtocols", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetNetworkProtocolsRequest { }

	[MessageContract(WrapperName = "GetNetworkProtocolsResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetNetworkProtocolsResponse { }

	[MessageContract(WrapperName = "SetNetworkProtocols", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNetworkProtocolsRequest { }

	[MessageContract(WrapperName = "SetNetworkProtocolsResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNetworkProtocolsResponse { }

	[MessageContract(WrapperName = "SetNetworkDefaultGateway", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNetworkDefaultGatewayRequest { }

	[MessageContract(WrapperName = "SetNetworkDefaultGatewayResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetNetworkDefaultGatewayResponse { }

	[MessageContract(WrapperName = "CreateCertificate", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class CreateCertificateRequest { }

	[MessageContract(WrapperName = "CreateCertificateResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class CreateCertificateResponse { }

	[MessageContract(WrapperName = "GetCertificates", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificatesRequest { }

	[MessageContract(WrapperName = "GetCertificatesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificatesResponse { }

	[MessageContract(WrapperName = "GetCertificatesStatus", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificatesStatusRequest { }

	[MessageContract(WrapperName = "GetCertificatesStatusResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificatesStatusResponse { }

	[MessageContract(WrapperName = "SetCertificatesStatus", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetCertificatesStatusRequest { }

	[MessageContract(WrapperName = "SetCertificatesStatusResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetCertificatesStatusResponse { }

	[MessageContract(WrapperName = "DeleteCertificates", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteCertificatesRequest { }

	[MessageContract(WrapperName = "DeleteCertificatesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteCertificatesResponse { }

	[MessageContract(WrapperName = "GetPkcs10Request", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetPkcs10RequestRequest { }

	[MessageContract(WrapperName = "GetPkcs10RequestResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetPkcs10RequestResponse { }

	[MessageContract(WrapperName = "LoadCertificates", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCertificatesRequest { }

	[MessageContract(WrapperName = "LoadCertificatesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCertificatesResponse { }

	[MessageContract(WrapperName = "GetRelayOutputs", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetRelayOutputsRequest { }

	[MessageContract(WrapperName = "GetRelayOutputsResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetRelayOutputsResponse { }

	[MessageContract(WrapperName = "GetCACertificates", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCACertificatesRequest { }

	[MessageContract(WrapperName = "GetCACertificatesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCACertificatesResponse { }

	[MessageContract(WrapperName = "LoadCertificateWithPrivateKey", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCertificateWithPrivateKeyRequest { }

	[MessageContract(WrapperName = "LoadCertificateWithPrivateKeyResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCertificateWithPrivateKeyResponse { }

	[MessageContract(WrapperName = "GetCertificateInformation", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificateInformationRequest { }

	[MessageContract(WrapperName = "GetCertificateInformationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetCertificateInformationResponse { }

	[MessageContract(WrapperName = "LoadCACertificates", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCACertificatesRequest { }

	[MessageContract(WrapperName = "LoadCACertificatesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class LoadCACertificatesResponse { }

	[MessageContract(WrapperName = "GetDot1XConfigurations", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDot1XConfigurationsRequest { }

	[MessageContract(WrapperName = "GetDot1XConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDot1XConfigurationsResponse { }

	[MessageContract(WrapperName = "DeleteDot1XConfiguration", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteDot1XConfigurationRequest { }

	[MessageContract(WrapperName = "DeleteDot1XConfigurationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteDot1XConfigurationResponse { }

	[MessageContract(WrapperName = "GetDot11Capabilities", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDot11CapabilitiesRequest { }

	[MessageContract(WrapperName = "GetDot11CapabilitiesResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetDot11CapabilitiesResponse { }

	[MessageContract(WrapperName = "ScanAvailableDot11Networks", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class ScanAvailableDot11NetworksRequest { }

	[MessageContract(WrapperName = "ScanAvailableDot11NetworksResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class ScanAvailableDot11NetworksResponse { }

	[MessageContract(WrapperName = "GetSystemUris", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetSystemUrisRequest { }

	[MessageContract(WrapperName = "GetSystemUrisResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetSystemUrisResponse { }

	[MessageContract(WrapperName = "StartFirmwareUpgrade", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class StartFirmwareUpgradeRequest { }

	[MessageContract(WrapperName = "StartFirmwareUpgradeResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class StartFirmwareUpgradeResponse { }

	[MessageContract(WrapperName = "StartSystemRestore", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class StartSystemRestoreRequest { }

	[MessageContract(WrapperName = "StartSystemRestoreResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class StartSystemRestoreResponse { }

	[MessageContract(WrapperName = "GetStorageConfigurations", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetStorageConfigurationsRequest { }

	[MessageContract(WrapperName = "GetStorageConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetStorageConfigurationsResponse { }

	[MessageContract(WrapperName = "GetGeoLocation", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetGeoLocationRequest { }

	[MessageContract(WrapperName = "GetGeoLocationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class GetGeoLocationResponse { }

	[MessageContract(WrapperName = "SetGeoLocation", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetGeoLocationRequest { }

	[MessageContract(WrapperName = "SetGeoLocationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class SetGeoLocationResponse { }

	[MessageContract(WrapperName = "DeleteGeoLocation", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteGeoLocationRequest { }

	[MessageContract(WrapperName = "DeleteGeoLocationResponse", WrapperNamespace = OnvifXmlNamespaces.Device, IsWrapped = true)]
	public class DeleteGeoLocationResponse { }
}
