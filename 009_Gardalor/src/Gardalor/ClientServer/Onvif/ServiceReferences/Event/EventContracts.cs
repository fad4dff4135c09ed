using System;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;

// WS-BaseNotification messages and types of the ONVIF event service (tev): OnvifEventProducer, SubscriptionManager,
// OnvifNotificationBuilder and NotificationSendingClient use them. Written from their callers: only the members that
// they read or set are declared.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.Event
{
	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public abstract class ExtensibleDocumented { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Events)]
	public class Capabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Addressing)]
	public class AttributedURIType
	{
		[XmlText(DataType = "anyURI")]
		public string Value { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Addressing)]
	public class EndpointReferenceType
	{
		public AttributedURIType Address { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class Subscribe
	{
		public EndpointReferenceType ConsumerReference { get; set; }
		[XmlElement(IsNullable = true)]
		public string InitialTerminationTime { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class SubscribeResponse
	{
		public EndpointReferenceType SubscriptionReference { get; set; }
		public System.DateTime CurrentTime { get; set; }
		[XmlIgnore]
		public bool CurrentTimeSpecified { get; set; }
		public System.DateTime TerminationTime { get; set; }
		[XmlIgnore]
		public bool TerminationTimeSpecified { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class Renew
	{
		[XmlElement(IsNullable = true)]
		public string TerminationTime { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class RenewResponse
	{
		public System.DateTime TerminationTime { get; set; }
		public System.DateTime CurrentTime { get; set; }
		[XmlIgnore]
		public bool CurrentTimeSpecified { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class UnsubscribeResponse { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class TopicExpressionType
	{
		[XmlText]
		[XmlAnyElement]
		public XmlNode[] Any { get; set; }
		[XmlAttribute(DataType = "anyURI")]
		public string Dialect { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class NotificationMessageHolderType
	{
		public TopicExpressionType Topic { get; set; }
		/// <summary>The tt:Message element itself; written inside wsnt:Message.</summary>
		public XmlElement Message { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = OnvifXmlNamespaces.BaseNotification)]
	public class Notify
	{
		[XmlElement("NotificationMessage")]
		public NotificationMessageHolderType[] NotificationMessage { get; set; }
	}

	[MessageContract(IsWrapped = false)]
	public class SubscribeRequest
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public Subscribe Subscribe;

		public SubscribeRequest() { }

		public SubscribeRequest(Subscribe Subscribe)
		{
			this.Subscribe = Subscribe;
		}
	}

	[MessageContract(IsWrapped = false)]
	public class SubscribeResponse1
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public SubscribeResponse SubscribeResponse;

		public SubscribeResponse1() { }

		public SubscribeResponse1(SubscribeResponse SubscribeResponse)
		{
			this.SubscribeResponse = SubscribeResponse;
		}
	}

	[MessageContract(IsWrapped = false)]
	public class RenewRequest
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public Renew Renew;

		public RenewRequest() { }

		public RenewRequest(Renew Renew)
		{
			this.Renew = Renew;
		}
	}

	[MessageContract(IsWrapped = false)]
	public class RenewResponse1
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public RenewResponse RenewResponse;

		public RenewResponse1() { }

		public RenewResponse1(RenewResponse RenewResponse)
		{
			this.RenewResponse = RenewResponse;
		}
	}

	[MessageContract(IsWrapped = false)]
	public class UnsubscribeRequest { }

	[MessageContract(IsWrapped = false)]
	public class UnsubscribeResponse1
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public UnsubscribeResponse UnsubscribeResponse;

		public UnsubscribeResponse1() { }

		public UnsubscribeResponse1(UnsubscribeResponse UnsubscribeResponse)
		{
			this.UnsubscribeResponse = UnsubscribeResponse;
		}
	}

	[MessageContract(IsWrapped = false)]
	public class Notify1
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.BaseNotification, Order = 0)]
		[XmlElement(Namespace = OnvifXmlNamespaces.BaseNotification)]
		public Notify Notify;

		public Notify1() { }

		public Notify1(Notify Notify)
		{
			this.Notify = Notify;
		}
	}

	// Operations that no class here serves (pull points, current messages, pausing, event properties).

	[MessageContract(IsWrapped = false)]
	public class GetCurrentMessageRequest { }

	[MessageContract(IsWrapped = false)]
	public class GetCurrentMessageResponse1 { }

	[MessageContract(IsWrapped = false)]
	public class CreatePullPointRequest { }

	[MessageContract(IsWrapped = false)]
	public class CreatePullPointResponse1 { }

	[MessageContract(IsWrapped = false)]
	public class PauseSubscriptionRequest { }

	[MessageContract(IsWrapped = false)]
	public class PauseSubscriptionResponse1 { }

	[MessageContract(IsWrapped = false)]
	public class ResumeSubscriptionRequest { }

	[MessageContract(IsWrapped = false)]
	public class ResumeSubscriptionResponse1 { }

	[MessageContract(WrapperName = "CreatePullPointSubscription", WrapperNamespace = OnvifXmlNamespaces.Events, IsWrapped = true)]
	public class CreatePullPointSubscriptionRequest { }

	[MessageContract(WrapperName = "CreatePullPointSubscriptionResponse", WrapperNamespace = OnvifXmlNamespaces.Events, IsWrapped = true)]
	public class CreatePullPointSubscriptionResponse { }

	[MessageContract(WrapperName = "GetEventProperties", WrapperNamespace = OnvifXmlNamespaces.Events, IsWrapped = true)]
	public class GetEventPropertiesRequest { }

	[MessageContract(WrapperName = "GetEventPropertiesResponse", WrapperNamespace = OnvifXmlNamespaces.Events, IsWrapped = true)]
	public class GetEventPropertiesResponse { }
}

// The WS-BaseNotification and WS-ResourceFramework faults that the event contracts declare; nothing here raises them.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2
{
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class InvalidFilterFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class InvalidMessageContentExpressionFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class InvalidProducerPropertiesExpressionFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class InvalidTopicExpressionFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class MultipleTopicsSpecifiedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class NoCurrentMessageOnTopicFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class NotifyMessageNotSupportedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class PauseFailedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class ResumeFailedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class SubscribeCreationFailedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class TopicExpressionDialectUnknownFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class TopicNotSupportedFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnableToCreatePullPointFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnableToDestroySubscriptionFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnacceptableInitialTerminationTimeFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnacceptableTerminationTimeFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnrecognizedPolicyRequestFaultType { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.BaseNotification)] public class UnsupportedPolicyRequestFaultType { }
}

namespace Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2
{
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.ResourceFramework)] public class ResourceUnknownFaultType { }
}
