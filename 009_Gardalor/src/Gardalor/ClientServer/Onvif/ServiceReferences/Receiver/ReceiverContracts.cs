using System;
using System.ServiceModel;
using System.Xml.Serialization;
using Gardalor.ClientServer.Onvif.ServiceReferences.Media;

// ONVIF receiver service (trv) messages and the tt: schema types that ReceiverEndpoint and OnvifProfileGenerator
// fill, written from their callers: only the members that they set are declared.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.Receiver
{
	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Receiver)]
	public class Capabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class ReceiverConfiguration
	{
		public ReceiverMode Mode { get; set; }
		[XmlElement(DataType = "anyURI")]
		public string MediaUri { get; set; }
		public StreamSetup StreamSetup { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Receiver
	{
		public string Token { get; set; }
		public ReceiverConfiguration Configuration { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class ReceiverStateInformation { }

	[MessageContract(WrapperName = "GetReceivers", WrapperNamespace = OnvifXmlNamespaces.Receiver, IsWrapped = true)]
	public class GetReceiversRequest { }

	[MessageContract(WrapperName = "GetReceiversResponse", WrapperNamespace = OnvifXmlNamespaces.Receiver, IsWrapped = true)]
	public class GetReceiversResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Receiver, Order = 0)]
		[XmlElement("Receivers")]
		public Receiver[] Receivers;

		public GetReceiversResponse() { }

		public GetReceiversResponse(Receiver[] Receivers)
		{
			this.Receivers = Receivers;
		}
	}
}
