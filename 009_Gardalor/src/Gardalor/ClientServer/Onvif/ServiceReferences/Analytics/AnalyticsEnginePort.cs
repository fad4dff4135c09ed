using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;
using Gardalor.ClientServer.Onvif;


namespace Gardalor.ClientServer.Onvif.ServiceReferences.Analytics
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://www.onvif.org/ver20/analytics/wsdl", ConfigurationName = "AnalyticsEnginePort")]
	internal interface AnalyticsEnginePort
	{
		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetServiceCapabilities")]
		[return: MessageParameter(Name = "Capabilities")]
		Capabilities GetServiceCapabilities();

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetSupportedAnalyticsModules")]
		[return: MessageParameter(Name = "SupportedAnalyticsModules")]
		SupportedAnalyticsModules GetSupportedAnalyticsModules(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModuleOptions")]
		[return: MessageParameter(Name = "Options")]
		GetAnalyticsModuleOptionsResponse GetAnalyticsModuleOptions(GetAnalyticsModuleOptionsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/CreateAnalyticsModules")]
		CreateAnalyticsModulesResponse CreateAnalyticsModules(CreateAnalyticsModulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/DeleteAnalyticsModules")]
		DeleteAnalyticsModulesResponse DeleteAnalyticsModules(DeleteAnalyticsModulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetAnalyticsModules")]
		[return: MessageParameter(Name = "AnalyticsModule")]
		GetAnalyticsModulesResponse GetAnalyticsModules(GetAnalyticsModulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/ModifyAnalyticsModules")]
		ModifyAnalyticsModulesResponse ModifyAnalyticsModules(ModifyAnalyticsModulesRequest request);
	}
}
