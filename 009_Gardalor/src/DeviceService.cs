/*
 * Implements the device-management operations of an ONVIF service contract (IDevice) for a server
 * that presents itself as a single device. It reports a fixed identity and the current UTC and
 * local clock. It also returns a fixed list of discovery scopes and a capabilities document. Every
 * service address in that document is built from the scheme and authority of the incoming request,
 * passed through the address builders of the other endpoint classes. Static helpers let hosting
 * code build this service's own address and check whether an operation name is in the set listed
 * as not needing authentication. The only per-instance state is the serial number, fixed at
 * construction; everything else is static and read-only.
 */
using Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement;
using System;
using System.Collections.Generic;
using System.ServiceModel;

internal class DeviceService : IDevice
{
  /// <summary>
  /// Shared by GetDeviceInformation and GetScopes, so a change here shows up both in the identity
  /// response and in the name scope.
  /// </summary>
  private static readonly string Manufacturer = "MelneDor";
  /// <summary>
  /// Also used by GetScopes for the hardware scope and as the second half of the name scope, so
  /// renaming it changes three reported values.
  /// </summary>
  private static readonly string Model = "ONVIF Server";
  /// <summary>
  /// Names of operations that IsUnauthenticatedOperation reports as exempt. Lookups use the default
  /// string comparer, so a name must match exactly, including case, to be found.
  /// </summary>
  private static readonly HashSet<string> IndependentMethods = new HashSet<string>()
  {
    "GetWsdlUrl",
    "GetServices",
    "GetServiceCapabilities",
    "GetCapabilities",
    "GetHostname",
    "GetSystemDateAndTime",
    "GetEndpointReference"
  };
  /// <summary>
  /// Holds the device GUID as text. It is set once in the constructor and returned unchanged as the
  /// serial number on every GetDeviceInformation call.
  /// </summary>
  private readonly string _serialNumber;

  public DeviceService(Guid deviceUuid)
  {
    // Guid.ToString() uses the default "D" format: 32 lowercase hex digits in hyphen-separated
    // groups of 8-4-4-4-12, 36 characters in all.
    this._serialNumber = deviceUuid.ToString();
  }

  public static string BuildDeviceServiceAddress(string mediaServerUrl) => string.Format("{0}{1}", (object) mediaServerUrl, (object) "/onvif/device_service");

  /// <summary>
  /// Returns true only when methodName is one of the names in IndependentMethods. The check is
  /// case-sensitive, so "getcapabilities" is not matched. A null name returns false, because
  /// HashSet&lt;string&gt;.Contains accepts null and no null entry is stored.
  /// </summary>
  public static bool IsUnauthenticatedOperation(string methodName)
  {
    return DeviceService.IndependentMethods.Contains(methodName);
  }

  public GetDeviceInformationResponse GetDeviceInformation(
    GetDeviceInformationRequest request)
  {
    // The firmware version is read from ApplicationInfo on each call rather than cached, so the
    // response reflects whatever that call returns at the time.
    string firmwareVersion = ApplicationInfo.GetVersionInfo().GetFirmwareVersion();
    string serialNumber = this._serialNumber;
    // Manufacturer and Model come from the static constants, and the serial number is the
    // per-instance GUID string. The remaining argument is a fixed literal.
    return new GetDeviceInformationResponse(DeviceService.Manufacturer, DeviceService.Model, firmwareVersion, serialNumber, "1");
  }

  public SystemDateTime GetSystemDateAndTime()
  {
    // UtcNow is read once and the local value is derived from it, so both halves of the response
    // describe the same instant. Reading the clock twice could straddle a second or even a day
    // boundary between the two values.
    System.DateTime utcNow = System.DateTime.UtcNow;
    // ToLocalTime converts with the server's own time zone, not one supplied by the caller.
    System.DateTime dateTime = utcNow.ToLocalTime();
    // Copies each calendar and clock component separately, which drops milliseconds. Because the
    // local value is a shifted copy of the UTC value, the two dates can differ. For example,
    // 23:30:15 UTC with a local offset of +2 hours yields a LocalDateTime of 01:30:15 on the
    // following day.
    return new SystemDateTime()
    {
      UTCDateTime = new Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DateTime()
      {
        Date = new Date()
        {
          Day = utcNow.Day,
          Month = utcNow.Month,
          Year = utcNow.Year
        },
        Time = new Time()
        {
          Hour = utcNow.Hour,
          Minute = utcNow.Minute,
          Second = utcNow.Second
        }
      },
      LocalDateTime = new Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DateTime()
      {
        Date = new Date()
        {
          Day = dateTime.Day,
          Month = dateTime.Month,
          Year = dateTime.Year
        },
        Time = new Time()
        {
          Hour = dateTime.Hour,
          Minute = dateTime.Minute,
          Second = dateTime.Second
        }
      }
    };
  }

  public GetScopesResponse GetScopes(GetScopesRequest request)
  {
    // All six scopes use ScopeDefinition.Fixed, and none of the scope operations in this class
    // change them. Every GetScopes call therefore returns the same list.
    Scope encoderTypeScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = "onvif://www.onvif.org/type/video_encoder"
    };
    Scope analyticTypeScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = "onvif://www.onvif.org/type/Network_Video_Analytic"
    };
    Scope streamingProfileScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = "onvif://www.onvif.org/Profile/Streaming"
    };
    // EscapeDataString percent-encodes characters that are not allowed in a URI path segment. The
    // space in the model name becomes %20, so the hardware scope ends in "ONVIF%20Server".
    string escapedModel = Uri.EscapeDataString(DeviceService.Model);
    // Joins manufacturer and model with a space before escaping, so the name scope ends in the
    // manufacturer text, then "%20ONVIF%20Server".
    string escapedName = Uri.EscapeDataString(string.Format("{0} {1}", (object) DeviceService.Manufacturer, (object) DeviceService.Model));
    Scope nameScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = string.Format("onvif://www.onvif.org/name/{0}", (object) escapedName)
    };
    Scope hardwareScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = string.Format("onvif://www.onvif.org/hardware/{0}", (object) escapedModel)
    };
    // The location scope ends right after "location/", so it carries no location value.
    Scope locationScope = new Scope()
    {
      ScopeDef = ScopeDefinition.Fixed,
      ScopeItem = "onvif://www.onvif.org/location/"
    };
    // The array is filled in a different order from the variables above: hardware comes before
    // name. A client that reads scopes by position sees this order.
    return new GetScopesResponse(new Scope[6]
    {
      encoderTypeScope,
      analyticTypeScope,
      streamingProfileScope,
      hardwareScope,
      nameScope,
      locationScope
    });
  }

  public GetCapabilitiesResponse GetCapabilities(
    GetCapabilitiesRequest request)
  {
    // OperationContext.Current is only set while a WCF operation is running. Calling this method
    // outside a service call leaves it null and throws NullReferenceException. Via is the URI the
    // request arrived on, and Authority keeps the host and any non-default port.
    string authority = OperationContext.Current.IncomingMessageProperties.Via.Authority;
    string scheme = OperationContext.Current.IncomingMessageProperties.Via.Scheme;
    string mediaServerUrl = string.Format("{0}://{1}", (object) scheme, (object) authority);
    string deviceUrl = DeviceService.BuildDeviceServiceAddress(mediaServerUrl);
    // Each of these builders takes the same base, so every XAddr in the response shares the
    // request's scheme, host and port and differs only in what each builder adds.
    string url = OnvifMediaService.BuildMediaEndpoint(mediaServerUrl);
    string eventPort = OnvifEventProducer.AppendEventsPath(mediaServerUrl);
    string analyticsUrl = RuleEnginePortStub.BuildAnalyticsUrl(mediaServerUrl);
    string analyticsDeviceUrl = AnalyticsDeviceEndpoint.BuildServiceAddress(mediaServerUrl);
    string receiverUrl = ReceiverEndpoint.BuildServiceAddress(mediaServerUrl);
    Capabilities capabilities = new Capabilities();
    DeviceCapabilities deviceCapabilities = new DeviceCapabilities()
    {
      XAddr = deviceUrl
    };
    // Advertises protocol versions 2.0, 2.10, 2.20 and 2.21 as four Major/Minor pairs.
    SystemCapabilities1 systemCapabilities = new SystemCapabilities1()
    {
      SupportedVersions = new OnvifVersion[4]
      {
        new OnvifVersion()
        {
          Major = 2,
          Minor = 0
        },
        new OnvifVersion()
        {
          Major = 2,
          Minor = 10
        },
        new OnvifVersion()
        {
          Major = 2,
          Minor = 20
        },
        new OnvifVersion()
        {
          Major = 2,
          Minor = 21
        }
      }
    };
    deviceCapabilities.System = systemCapabilities;
    capabilities.Device = deviceCapabilities;
    // Each bool is paired with a *Specified flag set to true; under the XmlSerializer pattern, an
    // optional value is written only when its flag is true. As a result, RTPMulticast is sent
    // explicitly as false rather than left out.
    capabilities.Media = new MediaCapabilities()
    {
      XAddr = url,
      StreamingCapabilities = new RealTimeStreamingCapabilities()
      {
        RTP_RTSP_TCPSpecified = true,
        RTP_RTSP_TCP = true,
        RTP_TCPSpecified = true,
        RTP_TCP = true,
        RTPMulticastSpecified = true,
        RTPMulticast = false
      }
    };
    // Sets an empty PTZCapabilities object, so no PTZ service address is given.
    capabilities.PTZ = new PTZCapabilities();
    // The events address comes from OnvifEventProducer.AppendEventsPath, and subscription policy
    // support is reported as true.
    capabilities.Events = new EventCapabilities()
    {
      WSSubscriptionPolicySupport = true,
      XAddr = eventPort
    };
    capabilities.Analytics = new AnalyticsCapabilities()
    {
      XAddr = analyticsUrl
    };
    // The analytics-device and receiver addresses sit under Extension, not at the top level of
    // Capabilities. Receiver capability reports TCP and RTSP-over-TCP transport and a
    // SupportedReceivers count of 500.
    capabilities.Extension = new CapabilitiesExtension()
    {
      AnalyticsDevice = new AnalyticsDeviceCapabilities()
      {
        XAddr = analyticsDeviceUrl
      },
      Receiver = new ReceiverCapabilities()
      {
        XAddr = receiverUrl,
        RTP_RTSP_TCP = true,
        RTP_TCP = true,
        SupportedReceivers = 500
      }
    };
    // The request argument is never read, so the full capability set is returned whatever
    // categories the request asks for.
    return new GetCapabilitiesResponse(capabilities);
  }

  public GetNetworkInterfacesResponse GetNetworkInterfaces(
    GetNetworkInterfacesRequest request)
  {
    // Returns exactly one NetworkInterface created with its parameterless constructor, so every
    // property of that entry is left at its default value.
    return new GetNetworkInterfacesResponse(new NetworkInterface[1]
    {
      new NetworkInterface()
    });
  }

  public GetServicesResponse GetServices(GetServicesRequest request)
  {
    throw new NotImplementedException(nameof (GetServices));
  }

  public DeviceServiceCapabilities GetServiceCapabilities()
  {
    throw new NotImplementedException(nameof (GetServiceCapabilities));
  }

  public void SetSystemDateAndTime(
    SetDateTimeType dateTimeType,
    bool daylightSavings,
    Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.TimeZone timeZone,
    Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DateTime utcDateTime)
  {
    throw new NotImplementedException(nameof (SetSystemDateAndTime));
  }

  public void SetSystemFactoryDefault(FactoryDefaultType factoryDefault)
  {
    throw new NotImplementedException(nameof (SetSystemFactoryDefault));
  }

  public string UpgradeSystemFirmware(AttachmentData firmware)
  {
    throw new NotImplementedException(nameof (UpgradeSystemFirmware));
  }

  public string SystemReboot() => throw new NotImplementedException(nameof (SystemReboot));

  public RestoreSystemResponse RestoreSystem(RestoreSystemRequest request)
  {
    throw new NotImplementedException(nameof (RestoreSystem));
  }

  public GetSystemBackupResponse GetSystemBackup(GetSystemBackupRequest request)
  {
    throw new NotImplementedException("GetSystemBackup");
  }

  public SystemLog GetSystemLog(SystemLogType logType)
  {
    throw new NotImplementedException(nameof (GetSystemLog));
  }

  public SupportInformation GetSystemSupportInformation()
  {
    throw new NotImplementedException(nameof (GetSystemSupportInformation));
  }

  public SetScopesResponse SetScopes(SetScopesRequest request)
  {
    throw new NotImplementedException(nameof (SetScopes));
  }

  public AddScopesResponse AddScopes(AddScopesRequest request)
  {
    throw new NotImplementedException(nameof (AddScopes));
  }

  public RemoveScopesResponse RemoveScopes(RemoveScopesRequest request)
  {
    throw new NotImplementedException(nameof (RemoveScopes));
  }

  public DiscoveryMode GetDiscoveryMode()
  {
    throw new NotImplementedException(nameof (GetDiscoveryMode));
  }

  public void SetDiscoveryMode(DiscoveryMode discoveryMode)
  {
    throw new NotImplementedException(nameof (SetDiscoveryMode));
  }

  public DiscoveryMode GetRemoteDiscoveryMode()
  {
    throw new NotImplementedException(nameof (GetRemoteDiscoveryMode));
  }

  public void SetRemoteDiscoveryMode(DiscoveryMode remoteDiscoveryMode)
  {
    throw new NotImplementedException(nameof (SetRemoteDiscoveryMode));
  }

  public GetDPAddressesResponse GetDPAddresses(GetDPAddressesRequest request)
  {
    throw new NotImplementedException(nameof (GetDPAddresses));
  }

  public SetDPAddressesResponse SetDPAddresses(SetDPAddressesRequest request)
  {
    throw new NotImplementedException(nameof (SetDPAddresses));
  }

  public GetEndpointReferenceResponse GetEndpointReference(
    GetEndpointReferenceRequest request)
  {
    throw new NotImplementedException(nameof (GetEndpointReference));
  }

  public RemoteUser GetRemoteUser() => throw new NotImplementedException(nameof (GetRemoteUser));

  public void SetRemoteUser(RemoteUser remoteUser)
  {
    throw new NotImplementedException(nameof (SetRemoteUser));
  }

  public GetUsersResponse GetUsers(GetUsersRequest request)
  {
    throw new NotImplementedException(nameof (GetUsers));
  }

  public CreateUsersResponse CreateUsers(CreateUsersRequest request)
  {
    throw new NotImplementedException(nameof (CreateUsers));
  }

  public DeleteUsersResponse DeleteUsers(DeleteUsersRequest request)
  {
    throw new NotImplementedException(nameof (DeleteUsers));
  }

  public SetUserResponse SetUser(SetUserRequest request)
  {
    throw new NotImplementedException(nameof (SetUser));
  }

  public GetWsdlUrlResponse GetWsdlUrl(GetWsdlUrlRequest request)
  {
    throw new NotImplementedException(nameof (GetWsdlUrl));
  }

  public HostnameInformation GetHostname() => throw new NotImplementedException(nameof (GetHostname));

  public SetHostnameResponse SetHostname(SetHostnameRequest request)
  {
    throw new NotImplementedException(nameof (SetHostname));
  }

  public bool SetHostnameFromDHCP(bool fromDhcp)
  {
    throw new NotImplementedException(nameof (SetHostnameFromDHCP));
  }

  public DNSInformation GetDNS() => throw new NotImplementedException(nameof (GetDNS));

  public SetDNSResponse SetDNS(SetDNSRequest request)
  {
    throw new NotImplementedException(nameof (SetDNS));
  }

  public NTPInformation GetNTP() => throw new NotImplementedException(nameof (GetNTP));

  public SetNTPResponse SetNTP(SetNTPRequest request)
  {
    throw new NotImplementedException(nameof (SetNTP));
  }

  public DynamicDNSInformation GetDynamicDNS()
  {
    throw new NotImplementedException(nameof (GetDynamicDNS));
  }

  public SetDynamicDNSResponse SetDynamicDNS(SetDynamicDNSRequest request)
  {
    throw new NotImplementedException(nameof (SetDynamicDNS));
  }

  public bool SetNetworkInterfaces(
    string interfaceToken,
    NetworkInterfaceSetConfiguration networkInterface)
  {
    throw new NotImplementedException(nameof (SetNetworkInterfaces));
  }

  public GetNetworkProtocolsResponse GetNetworkProtocols(
    GetNetworkProtocolsRequest request)
  {
    throw new NotImplementedException(nameof (GetNetworkProtocols));
  }

  public SetNetworkProtocolsResponse SetNetworkProtocols(
    SetNetworkProtocolsRequest request)
  {
    throw new NotImplementedException(nameof (SetNetworkProtocols));
  }

  public NetworkGateway GetNetworkDefaultGateway()
  {
    throw new NotImplementedException(nameof (GetNetworkDefaultGateway));
  }

  public SetNetworkDefaultGatewayResponse SetNetworkDefaultGateway(
    SetNetworkDefaultGatewayRequest request)
  {
    throw new NotImplementedException(nameof (SetNetworkDefaultGateway));
  }

  public NetworkZeroConfiguration GetZeroConfiguration()
  {
    throw new NotImplementedException(nameof (GetZeroConfiguration));
  }

  public void SetZeroConfiguration(string interfaceToken, bool enabled)
  {
    throw new NotImplementedException(nameof (SetZeroConfiguration));
  }

  public IPAddressFilter GetIPAddressFilter()
  {
    throw new NotImplementedException(nameof (GetIPAddressFilter));
  }

  public void SetIPAddressFilter(IPAddressFilter ipAddressFilter)
  {
    throw new NotImplementedException(nameof (SetIPAddressFilter));
  }

  public void AddIPAddressFilter(IPAddressFilter ipAddressFilter)
  {
    throw new NotImplementedException(nameof (AddIPAddressFilter));
  }

  public void RemoveIPAddressFilter(IPAddressFilter ipAddressFilter)
  {
    throw new NotImplementedException(nameof (RemoveIPAddressFilter));
  }

  public BinaryData GetAccessPolicy() => throw new NotImplementedException(nameof (GetAccessPolicy));

  public void SetAccessPolicy(BinaryData policyFile)
  {
    throw new NotImplementedException(nameof (SetAccessPolicy));
  }

  public CreateCertificateResponse CreateCertificate(
    CreateCertificateRequest request)
  {
    throw new NotImplementedException(nameof (CreateCertificate));
  }

  public GetCertificatesResponse GetCertificates(GetCertificatesRequest request)
  {
    throw new NotImplementedException(nameof (GetCertificates));
  }

  public GetCertificatesStatusResponse GetCertificatesStatus(
    GetCertificatesStatusRequest request)
  {
    throw new NotImplementedException(nameof (GetCertificatesStatus));
  }

  public SetCertificatesStatusResponse SetCertificatesStatus(
    SetCertificatesStatusRequest request)
  {
    throw new NotImplementedException(nameof (SetCertificatesStatus));
  }

  public DeleteCertificatesResponse DeleteCertificates(
    DeleteCertificatesRequest request)
  {
    throw new NotImplementedException(nameof (DeleteCertificates));
  }

  public GetPkcs10RequestResponse GetPkcs10Request(GetPkcs10RequestRequest request)
  {
    throw new NotImplementedException(nameof (GetPkcs10Request));
  }

  public LoadCertificatesResponse LoadCertificates(LoadCertificatesRequest request)
  {
    throw new NotImplementedException(nameof (LoadCertificates));
  }

  public bool GetClientCertificateMode()
  {
    throw new NotImplementedException(nameof (GetClientCertificateMode));
  }

  public void SetClientCertificateMode(bool enabled)
  {
    throw new NotImplementedException(nameof (SetClientCertificateMode));
  }

  public GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest request)
  {
    throw new NotImplementedException(nameof (GetRelayOutputs));
  }

  public void SetRelayOutputSettings(
    string relayOutputToken,
    RelayOutputSettings properties)
  {
    throw new NotImplementedException(nameof (SetRelayOutputSettings));
  }

  public void SetRelayOutputState(
    string relayOutputToken,
    RelayLogicalState logicalState)
  {
    throw new NotImplementedException(nameof (SetRelayOutputState));
  }

  public string SendAuxiliaryCommand(string auxiliaryCommand)
  {
    throw new NotImplementedException(nameof (SendAuxiliaryCommand));
  }

  public GetCACertificatesResponse GetCACertificates(
    GetCACertificatesRequest request)
  {
    throw new NotImplementedException(nameof (GetCACertificates));
  }

  public LoadCertificateWithPrivateKeyResponse LoadCertificateWithPrivateKey(
    LoadCertificateWithPrivateKeyRequest request)
  {
    throw new NotImplementedException(nameof (LoadCertificateWithPrivateKey));
  }

  public GetCertificateInformationResponse GetCertificateInformation(
    GetCertificateInformationRequest request)
  {
    throw new NotImplementedException(nameof (GetCertificateInformation));
  }

  public LoadCACertificatesResponse LoadCACertificates(
    LoadCACertificatesRequest request)
  {
    throw new NotImplementedException(nameof (LoadCACertificates));
  }

  public void CreateDot1XConfiguration(Dot1XConfiguration dot1XConfiguration)
  {
    throw new NotImplementedException(nameof (CreateDot1XConfiguration));
  }

  public void SetDot1XConfiguration(Dot1XConfiguration dot1XConfiguration)
  {
    throw new NotImplementedException(nameof (SetDot1XConfiguration));
  }

  public Dot1XConfiguration GetDot1XConfiguration(string dot1XConfigurationToken)
  {
    throw new NotImplementedException(nameof (GetDot1XConfiguration));
  }

  public GetDot1XConfigurationsResponse GetDot1XConfigurations(
    GetDot1XConfigurationsRequest request)
  {
    throw new NotImplementedException(nameof (GetDot1XConfigurations));
  }

  public DeleteDot1XConfigurationResponse DeleteDot1XConfiguration(
    DeleteDot1XConfigurationRequest request)
  {
    throw new NotImplementedException(nameof (DeleteDot1XConfiguration));
  }

  public GetDot11CapabilitiesResponse GetDot11Capabilities(
    GetDot11CapabilitiesRequest request)
  {
    throw new NotImplementedException(nameof (GetDot11Capabilities));
  }

  public Dot11Status GetDot11Status(string interfaceToken)
  {
    throw new NotImplementedException("InterfaceToken");
  }

  public ScanAvailableDot11NetworksResponse ScanAvailableDot11Networks(
    ScanAvailableDot11NetworksRequest request)
  {
    throw new NotImplementedException(nameof (ScanAvailableDot11Networks));
  }

  public GetSystemUrisResponse GetSystemUris(GetSystemUrisRequest request)
  {
    throw new NotImplementedException(nameof (GetSystemUris));
  }

  public StartFirmwareUpgradeResponse StartFirmwareUpgrade(
    StartFirmwareUpgradeRequest request)
  {
    throw new NotImplementedException(nameof (StartFirmwareUpgrade));
  }

  public StartSystemRestoreResponse StartSystemRestore(StartSystemRestoreRequest request)
  {
    throw new NotImplementedException(nameof (StartSystemRestore));
  }

  public GetStorageConfigurationsResponse GetStorageConfigurations(
    GetStorageConfigurationsRequest request)
  {
    throw new NotImplementedException(nameof (GetStorageConfigurations));
  }

  public string CreateStorageConfiguration(
    StorageConfigurationData storageConfiguration)
  {
    throw new NotImplementedException(nameof (CreateStorageConfiguration));
  }

  public StorageConfiguration GetStorageConfiguration(string token)
  {
    throw new NotImplementedException(nameof (GetStorageConfiguration));
  }

  public void SetStorageConfiguration(StorageConfiguration storageConfiguration)
  {
    throw new NotImplementedException(nameof (SetStorageConfiguration));
  }

  public void DeleteStorageConfiguration(string token)
  {
    throw new NotImplementedException(nameof (DeleteStorageConfiguration));
  }

  public GetGeoLocationResponse GetGeoLocation(GetGeoLocationRequest request)
  {
    throw new NotImplementedException(nameof (GetGeoLocation));
  }

  public SetGeoLocationResponse SetGeoLocation(SetGeoLocationRequest request)
  {
    throw new NotImplementedException(nameof (SetGeoLocation));
  }

  public DeleteGeoLocationResponse DeleteGeoLocation(DeleteGeoLocationRequest request)
  {
    throw new NotImplementedException(nameof (DeleteGeoLocation));
  }
}
