namespace Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement
{
    [System.ServiceModel.ServiceContract(Namespace = "http://www.onvif.org/ver10/device/wsdl", ConfigurationName = "Device", Name = "Device")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal interface IDevice
    {
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetServices")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Service")]
            GetServicesResponse GetServices(GetServicesRequest request);
            
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetServiceCapabilities")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DeviceServiceCapabilities GetServiceCapabilities();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDeviceInformation")]
            GetDeviceInformationResponse GetDeviceInformation(GetDeviceInformationRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetSystemDateAndTime")]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            void SetSystemDateAndTime(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.SetDateTimeType DateTimeType, bool DaylightSavings, Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.TimeZone TimeZone, Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DateTime UTCDateTime);
            
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemDateAndTime")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="SystemDateAndTime")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.SystemDateTime GetSystemDateAndTime();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetSystemFactoryDefault")]
            void SetSystemFactoryDefault(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.FactoryDefaultType FactoryDefault);
            
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/UpgradeSystemFirmware")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Message")]
            string UpgradeSystemFirmware(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.AttachmentData Firmware);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SystemReboot")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Message")]
            string SystemReboot();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RestoreSystem")]
            RestoreSystemResponse RestoreSystem(RestoreSystemRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemBackup")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="BackupFiles")]
            GetSystemBackupResponse GetSystemBackup(GetSystemBackupRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemLog")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="SystemLog")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.SystemLog GetSystemLog(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.SystemLogType LogType);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemSupportInformation")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="SupportInformation")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.SupportInformation GetSystemSupportInformation();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetScopes")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Scopes")]
            GetScopesResponse GetScopes(GetScopesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetScopes")]
            SetScopesResponse SetScopes(SetScopesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/AddScopes")]
            AddScopesResponse AddScopes(AddScopesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RemoveScopes")]
            RemoveScopesResponse RemoveScopes(RemoveScopesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDiscoveryMode")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="DiscoveryMode")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DiscoveryMode GetDiscoveryMode();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDiscoveryMode")]
            void SetDiscoveryMode(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DiscoveryMode DiscoveryMode);
            
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteDiscoveryMode")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="RemoteDiscoveryMode")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DiscoveryMode GetRemoteDiscoveryMode();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteDiscoveryMode")]
            void SetRemoteDiscoveryMode(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DiscoveryMode RemoteDiscoveryMode);
            
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDPAddresses")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="DPAddress")]
            GetDPAddressesResponse GetDPAddresses(GetDPAddressesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDPAddresses")]
            SetDPAddressesResponse SetDPAddresses(SetDPAddressesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetEndpointReference")]
            GetEndpointReferenceResponse GetEndpointReference(GetEndpointReferenceRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteUser")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="RemoteUser")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.RemoteUser GetRemoteUser();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteUser")]
            void SetRemoteUser(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.RemoteUser RemoteUser);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetUsers")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="User")]
            GetUsersResponse GetUsers(GetUsersRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateUsers")]
            CreateUsersResponse CreateUsers(CreateUsersRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteUsers")]
            DeleteUsersResponse DeleteUsers(DeleteUsersRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetUser")]
            SetUserResponse SetUser(SetUserRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetWsdlUrl")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="WsdlUrl")]
            GetWsdlUrlResponse GetWsdlUrl(GetWsdlUrlRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCapabilities")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
            GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetHostname")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="HostnameInformation")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.HostnameInformation GetHostname();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetHostname")]
            SetHostnameResponse SetHostname(SetHostnameRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetHostnameFromDHCP")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="RebootNeeded")]
            bool SetHostnameFromDHCP(bool FromDHCP);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDNS")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="DNSInformation")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DNSInformation GetDNS();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDNS")]
            SetDNSResponse SetDNS(SetDNSRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNTP")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NTPInformation")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.NTPInformation GetNTP();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNTP")]
            SetNTPResponse SetNTP(SetNTPRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDynamicDNS")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="DynamicDNSInformation")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.DynamicDNSInformation GetDynamicDNS();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDynamicDNS")]
            SetDynamicDNSResponse SetDynamicDNS(SetDynamicDNSRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkInterfaces")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NetworkInterfaces")]
            GetNetworkInterfacesResponse GetNetworkInterfaces(GetNetworkInterfacesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkInterfaces")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="RebootNeeded")]
            bool SetNetworkInterfaces(string InterfaceToken, Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.NetworkInterfaceSetConfiguration NetworkInterface);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkProtocols")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NetworkProtocols")]
            GetNetworkProtocolsResponse GetNetworkProtocols(GetNetworkProtocolsRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkProtocols")]
            SetNetworkProtocolsResponse SetNetworkProtocols(SetNetworkProtocolsRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkDefaultGateway")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NetworkGateway")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.NetworkGateway GetNetworkDefaultGateway();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkDefaultGateway")]
            SetNetworkDefaultGatewayResponse SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetZeroConfiguration")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="ZeroConfiguration")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.NetworkZeroConfiguration GetZeroConfiguration();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetZeroConfiguration")]
            void SetZeroConfiguration(string InterfaceToken, bool Enabled);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetIPAddressFilter")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="IPAddressFilter")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.IPAddressFilter GetIPAddressFilter();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetIPAddressFilter")]
            void SetIPAddressFilter(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.IPAddressFilter IPAddressFilter);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/AddIPAddressFilter")]
            void AddIPAddressFilter(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.IPAddressFilter IPAddressFilter);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RemoveIPAddressFilter")]
            void RemoveIPAddressFilter(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.IPAddressFilter IPAddressFilter);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetAccessPolicy")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="PolicyFile")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.BinaryData GetAccessPolicy();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetAccessPolicy")]
            void SetAccessPolicy(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.BinaryData PolicyFile);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateCertificate")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NvtCertificate")]
            CreateCertificateResponse CreateCertificate(CreateCertificateRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificates")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="NvtCertificate")]
            GetCertificatesResponse GetCertificates(GetCertificatesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificatesStatus")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="CertificateStatus")]
            GetCertificatesStatusResponse GetCertificatesStatus(GetCertificatesStatusRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetCertificatesStatus")]
            SetCertificatesStatusResponse SetCertificatesStatus(SetCertificatesStatusRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteCertificates")]
            DeleteCertificatesResponse DeleteCertificates(DeleteCertificatesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetPkcs10Request")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Pkcs10Request")]
            GetPkcs10RequestResponse GetPkcs10Request(GetPkcs10RequestRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificates")]
            LoadCertificatesResponse LoadCertificates(LoadCertificatesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetClientCertificateMode")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Enabled")]
            bool GetClientCertificateMode();
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetClientCertificateMode")]
            void SetClientCertificateMode(bool Enabled);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRelayOutputs")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="RelayOutputs")]
            GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings")]
            void SetRelayOutputSettings(string RelayOutputToken, Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.RelayOutputSettings Properties);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputState")]
            void SetRelayOutputState(string RelayOutputToken, Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.RelayLogicalState LogicalState);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SendAuxiliaryCommand")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="AuxiliaryCommandResponse")]
            string SendAuxiliaryCommand(string AuxiliaryCommand);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCACertificates")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="CACertificate")]
            GetCACertificatesResponse GetCACertificates(GetCACertificatesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificateWithPrivateKey")]
            LoadCertificateWithPrivateKeyResponse LoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificateInformation")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="CertificateInformation")]
            GetCertificateInformationResponse GetCertificateInformation(GetCertificateInformationRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCACertificates")]
            LoadCACertificatesResponse LoadCACertificates(LoadCACertificatesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateDot1XConfiguration")]
            void CreateDot1XConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.Dot1XConfiguration Dot1XConfiguration);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDot1XConfiguration")]
            void SetDot1XConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.Dot1XConfiguration Dot1XConfiguration);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfiguration")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Dot1XConfiguration")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.Dot1XConfiguration GetDot1XConfiguration(string Dot1XConfigurationToken);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfigurations")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Dot1XConfiguration")]
            GetDot1XConfigurationsResponse GetDot1XConfigurations(GetDot1XConfigurationsRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteDot1XConfiguration")]
            DeleteDot1XConfigurationResponse DeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Capabilities")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
            GetDot11CapabilitiesResponse GetDot11Capabilities(GetDot11CapabilitiesRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Status")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Status")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.Dot11Status GetDot11Status(string InterfaceToken);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/ScanAvailableDot11Networks")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Networks")]
            ScanAvailableDot11NetworksResponse ScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemUris")]
            GetSystemUrisResponse GetSystemUris(GetSystemUrisRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/StartFirmwareUpgrade")]
            StartFirmwareUpgradeResponse StartFirmwareUpgrade(StartFirmwareUpgradeRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/StartSystemRestore")]
            StartSystemRestoreResponse StartSystemRestore(StartSystemRestoreRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfigurations")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="StorageConfigurations")]
            GetStorageConfigurationsResponse GetStorageConfigurations(GetStorageConfigurationsRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateStorageConfiguration")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Token")]
            string CreateStorageConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.StorageConfigurationData StorageConfiguration);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfiguration")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="StorageConfiguration")]
            Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.StorageConfiguration GetStorageConfiguration(string Token);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetStorageConfiguration")]
            void SetStorageConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement.StorageConfiguration StorageConfiguration);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteStorageConfiguration")]
            void DeleteStorageConfiguration(string Token);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetGeoLocation")]
            [return: System.ServiceModel.MessageParameterAttribute(Name="Location")]
            GetGeoLocationResponse GetGeoLocation(GetGeoLocationRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetGeoLocation")]
            SetGeoLocationResponse SetGeoLocation(SetGeoLocationRequest request);
            
            [System.ServiceModel.XmlSerializerFormat]
            [System.ServiceModel.ServiceKnownType(typeof(DeviceEntity))]
            [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteGeoLocation")]
            DeleteGeoLocationResponse DeleteGeoLocation(DeleteGeoLocationRequest request);
    }
}
