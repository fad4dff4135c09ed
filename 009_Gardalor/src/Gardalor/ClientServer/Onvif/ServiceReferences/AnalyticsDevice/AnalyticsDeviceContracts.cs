using System;
using System.ServiceModel;
using System.Xml.Serialization;
using Gardalor.ClientServer.Onvif.ServiceReferences.Media;

// ONVIF analytics device service (tad) messages and the tt: schema types that AnalyticsDeviceEndpoint and
// OnvifProfileGenerator fill, written from their callers: only the members that they set or read are declared.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice
{
	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.AnalyticsDevice)]
	public class Capabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Config
	{
		[XmlAttribute] public string Name { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsEngineControl : ConfigurationEntity
	{
		public string EngineToken { get; set; }
		public string EngineConfigToken { get; set; }
		[XmlElement("InputToken")]
		public string[] InputToken { get; set; }
		[XmlElement("ReceiverToken")]
		public string[] ReceiverToken { get; set; }
		public Config Subscription { get; set; }
		public ModeOfOperation Mode { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoAnalyticsConfiguration : ConfigurationEntity { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsEngineInputInfo
	{
		public Config InputInfo { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class EngineConfiguration
	{
		public VideoAnalyticsConfiguration VideoAnalyticsConfiguration { get; set; }
		public AnalyticsEngineInputInfo AnalyticsEngineInputInfo { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsDeviceEngineConfiguration
	{
		[XmlElement("EngineConfiguration")]
		public EngineConfiguration[] EngineConfiguration { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsEngine : ConfigurationEntity
	{
		public AnalyticsDeviceEngineConfiguration AnalyticsEngineConfiguration { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class SourceIdentification
	{
		public string Name { get; set; }
		[XmlElement("Token")]
		public string[] Token { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsEngineInput : ConfigurationEntity
	{
		public SourceIdentification SourceIdentification { get; set; }
		public VideoEncoderConfiguration VideoInput { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AnalyticsStateInformation { }

	[MessageContract(WrapperName = "GetAnalyticsEngineControls", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEngineControlsRequest { }

	[MessageContract(WrapperName = "GetAnalyticsEngineControlsResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEngineControlsResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 0)]
		[XmlElement("AnalyticsEngineControls")]
		public AnalyticsEngineControl[] AnalyticsEngineControls;

		public GetAnalyticsEngineControlsResponse() { }

		public GetAnalyticsEngineControlsResponse(AnalyticsEngineControl[] AnalyticsEngineControls)
		{
			this.AnalyticsEngineControls = AnalyticsEngineControls;
		}
	}

	[MessageContract(WrapperName = "GetAnalyticsEngines", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEnginesRequest { }

	[MessageContract(WrapperName = "GetAnalyticsEnginesResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEnginesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 0)]
		[XmlElement("Configuration")]
		public AnalyticsEngine[] Configuration;

		public GetAnalyticsEnginesResponse() { }

		public GetAnalyticsEnginesResponse(AnalyticsEngine[] Configuration)
		{
			this.Configuration = Configuration;
		}
	}

	[MessageContract(WrapperName = "GetAnalyticsEngineInputs", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEngineInputsRequest { }

	[MessageContract(WrapperName = "GetAnalyticsEngineInputsResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsEngineInputsResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 0)]
		[XmlElement("Configuration")]
		public AnalyticsEngineInput[] Configuration;

		public GetAnalyticsEngineInputsResponse() { }

		public GetAnalyticsEngineInputsResponse(AnalyticsEngineInput[] Configuration)
		{
			this.Configuration = Configuration;
		}
	}

	[MessageContract(WrapperName = "GetAnalyticsDeviceStreamUri", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsDeviceStreamUriRequest
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 0)]
		public StreamSetup StreamSetup;
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 1)]
		public string AnalyticsEngineControlToken;
	}

	[MessageContract(WrapperName = "GetAnalyticsDeviceStreamUriResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class GetAnalyticsDeviceStreamUriResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.AnalyticsDevice, Order = 0)]
		[XmlElement(DataType = "anyURI")]
		public string Uri;

		public GetAnalyticsDeviceStreamUriResponse() { }

		public GetAnalyticsDeviceStreamUriResponse(string Uri)
		{
			this.Uri = Uri;
		}
	}

	// Operations that AnalyticsDeviceEndpoint refuses: their messages carry nothing that the service reads or writes.

	[MessageContract(WrapperName = "CreateAnalyticsEngineControl", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class CreateAnalyticsEngineControlRequest { }

	[MessageContract(WrapperName = "CreateAnalyticsEngineControlResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class CreateAnalyticsEngineControlResponse { }

	[MessageContract(WrapperName = "CreateAnalyticsEngineInputs", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class CreateAnalyticsEngineInputsRequest { }

	[MessageContract(WrapperName = "CreateAnalyticsEngineInputsResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class CreateAnalyticsEngineInputsResponse { }

	[MessageContract(WrapperName = "DeleteAnalyticsEngineInputs", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class DeleteAnalyticsEngineInputsRequest { }

	[MessageContract(WrapperName = "DeleteAnalyticsEngineInputsResponse", WrapperNamespace = OnvifXmlNamespaces.AnalyticsDevice, IsWrapped = true)]
	public class DeleteAnalyticsEngineInputsResponse { }
}
