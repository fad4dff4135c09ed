using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;
using Gardalor.ClientServer.Onvif;


namespace Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://www.onvif.org/ver10/analyticsdevice/wsdl", Name = "AnalyticsDevicePort", ConfigurationName = "AnalyticsDevicePort")]
	internal interface IAnalyticsDevicePort
	{
		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetServiceCapabilities")]
		[return: MessageParameter(Name = "Capabilities")]
		Capabilities GetServiceCapabilities();

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/DeleteAnalyticsEngineControl")]
		void DeleteAnalyticsEngineControl(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/CreateAnalyticsEngineControl")]
		CreateAnalyticsEngineControlResponse CreateAnalyticsEngineControl(CreateAnalyticsEngineControlRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/SetAnalyticsEngineControl")]
		void SetAnalyticsEngineControl(AnalyticsEngineControl Configuration, bool ForcePersistence);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngineControl")]
		[return: MessageParameter(Name = "Configuration")]
		AnalyticsEngineControl GetAnalyticsEngineControl(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngineControls")]
		[return: MessageParameter(Name = "AnalyticsEngineControls")]
		GetAnalyticsEngineControlsResponse GetAnalyticsEngineControls(GetAnalyticsEngineControlsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngine")]
		[return: MessageParameter(Name = "Configuration")]
		AnalyticsEngine GetAnalyticsEngine(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngines")]
		[return: MessageParameter(Name = "Configuration")]
		GetAnalyticsEnginesResponse GetAnalyticsEngines(GetAnalyticsEnginesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/SetVideoAnalyticsConfiguration")]
		void SetVideoAnalyticsConfiguration(VideoAnalyticsConfiguration Configuration, bool ForcePersistence);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/SetAnalyticsEngineInput")]
		void SetAnalyticsEngineInput(AnalyticsEngineInput Configuration, bool ForcePersistence);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngineInput")]
		[return: MessageParameter(Name = "Configuration")]
		AnalyticsEngineInput GetAnalyticsEngineInput(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsEngineInputs")]
		[return: MessageParameter(Name = "Configuration")]
		GetAnalyticsEngineInputsResponse GetAnalyticsEngineInputs(GetAnalyticsEngineInputsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsDeviceStreamUri")]
		[return: MessageParameter(Name = "Uri")]
		GetAnalyticsDeviceStreamUriResponse GetAnalyticsDeviceStreamUri(GetAnalyticsDeviceStreamUriRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetVideoAnalyticsConfiguration")]
		[return: MessageParameter(Name = "Configuration")]
		VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/CreateAnalyticsEngineInputs")]
		CreateAnalyticsEngineInputsResponse CreateAnalyticsEngineInputs(CreateAnalyticsEngineInputsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/DeleteAnalyticsEngineInputs")]
		DeleteAnalyticsEngineInputsResponse DeleteAnalyticsEngineInputs(DeleteAnalyticsEngineInputsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Media.ConfigurationEntity))]
		[OperationContract(Action = "http://www.onvif.org/ver10/analyticsdevice/wsdl/GetAnalyticsState")]
		[return: MessageParameter(Name = "State")]
		AnalyticsStateInformation GetAnalyticsState(string AnalyticsEngineControlToken);
	}
}
