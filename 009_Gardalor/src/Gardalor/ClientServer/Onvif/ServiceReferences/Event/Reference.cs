namespace Gardalor.ClientServer.Onvif.ServiceReferences.Event
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", ConfigurationName="EventPortType")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal interface EventPortType
    {
        // CODEGEN: Parameter 'Capabilities' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/GetServiceCapabilitiesRequest", ReplyAction="http://www.onvif.org/ver10/events/wsdl/EventPortType/GetServiceCapabilitiesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
        Capabilities GetServiceCapabilities();
        
        // CODEGEN: Parameter 'SubscriptionReference' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", ReplyAction="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "sponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.NotifyMessageNotSupportedFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="NotifyMessageNotSupportedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnrecognizedPolicyRequestFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="UnrecognizedPolicyRequestFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnsupportedPolicyRequestFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="UnsupportedPolicyRequestFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidMessageContentExpressionFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="InvalidMessageContentExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicExpressionDialectUnknownFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="TopicExpressionDialectUnknownFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidTopicExpressionFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="InvalidTopicExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicNotSupportedFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="TopicNotSupportedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidProducerPropertiesExpressionFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="InvalidProducerPropertiesExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidFilterFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="InvalidFilterFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnacceptableInitialTerminationTimeFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="UnacceptableInitialTerminationTimeFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.SubscribeCreationFailedFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="SubscribeCreationFailedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/CreatePullPointSubscriptionRe" +
            "quest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="SubscriptionReference")]
        CreatePullPointSubscriptionResponse CreatePullPointSubscription(CreatePullPointSubscriptionRequest request);
        
        // CODEGEN: Parameter 'TopicNamespaceLocation' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/EventPortType/GetEventPropertiesReque" +
            "st", ReplyAction="http://www.onvif.org/ver10/events/wsdl/EventPortType/GetEventPropertiesRespon" +
            "se")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="TopicNamespaceLocation")]
        GetEventPropertiesResponse GetEventProperties(GetEventPropertiesRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="CreatePullPoint")]
    internal interface ICreatePullPoint
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPointRequest")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnableToCreatePullPointFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPointRequ" +
            "est", Name="UnableToCreatePullPointFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        CreatePullPointResponse1 CreatePullPoint(CreatePullPointRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="NotificationConsumer", Name="NotificationConsumer")]
    internal interface INotificationConsumer
    {
        // CODEGEN: Generating message contract since element name Notify from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        System.Threading.Tasks.Task NotifyAsync(Notify1 request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="NotificationProducer", Name="NotificationProducer")]
    internal interface INotificationProducer
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidFilterFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="InvalidFilterFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.NotifyMessageNotSupportedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="NotifyMessageNotSupportedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnrecognizedPolicyRequestFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="UnrecognizedPolicyRequestFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnsupportedPolicyRequestFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="UnsupportedPolicyRequestFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidMessageContentExpressionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="InvalidMessageContentExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicExpressionDialectUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="TopicExpressionDialectUnknownFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidTopicExpressionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="InvalidTopicExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicNotSupportedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="TopicNotSupportedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidProducerPropertiesExpressionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="InvalidProducerPropertiesExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnacceptableInitialTerminationTimeFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="UnacceptableInitialTerminationTimeFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.SubscribeCreationFailedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="SubscribeCreationFailedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/SubscribeRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        SubscribeResponse1 Subscribe(SubscribeRequest request);
        
        // CODEGEN: Generating message contract since the operation GetCurrentMessage is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicNotSupportedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="TopicNotSupportedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.NoCurrentMessageOnTopicFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="NoCurrentMessageOnTopicFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.TopicExpressionDialectUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="TopicExpressionDialectUnknownFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.MultipleTopicsSpecifiedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="MultipleTopicsSpecifiedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.InvalidTopicExpressionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessageRequ" +
            "est", Name="InvalidTopicExpressionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        GetCurrentMessageResponse1 GetCurrentMessage(GetCurrentMessageRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="SubscriptionManager", Name="SubscriptionManager")]
    internal interface ISubscriptionManager
    {
        // CODEGEN: Generating message contract since element name Renew from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/RenewRequest")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnacceptableTerminationTimeFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/RenewRequest", Name="UnacceptableTerminationTimeFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/RenewRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        RenewResponse1 Renew(RenewRequest request);
        
        // CODEGEN: Generating message contract since element name Unsubscribe from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/UnsubscribeRequest")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/UnsubscribeRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnableToDestroySubscriptionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/UnsubscribeRequest", Name="UnableToDestroySubscriptionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/bw-2", ConfigurationName="PausableSubscriptionManager")]
    internal interface PausableSubscriptionManager
    {
        // CODEGEN: Generating message contract since element name Renew from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/RenewRequest")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnacceptableTerminationTimeFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/RenewRequest", Name="UnacceptableTerminationTimeFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/RenewRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        RenewResponse1 Renew(RenewRequest request);
        
        // CODEGEN: Generating message contract since element name Unsubscribe from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/UnsubscribeReq" +
            "uest")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/UnsubscribeReq" +
            "uest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.UnableToDestroySubscriptionFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/UnsubscribeReq" +
            "uest", Name="UnableToDestroySubscriptionFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);
        
        // CODEGEN: Generating message contract since element name PauseSubscription from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscript" +
            "ionRequest")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscript" +
            "ionRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.PauseFailedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscript" +
            "ionRequest", Name="PauseFailedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        PauseSubscriptionResponse1 PauseSubscription(PauseSubscriptionRequest request);
        
        // CODEGEN: Generating message contract since element name ResumeSubscription from namespace http://docs.oasis-open.org/wsn/b-2 is not marked nillable
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscri" +
            "ptionRequest")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsrf.r2.ResourceUnknownFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscri" +
            "ptionRequest", Name="ResourceUnknownFault", Namespace="http://docs.oasis-open.org/wsrf/r-2")]
        [System.ServiceModel.FaultContractAttribute(typeof(Gardalor.ClientServer.Onvif.ServiceReferences.Event.docs.oasisopen.org.wsn.b2.ResumeFailedFaultType), Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscri" +
            "ptionRequest", Name="ResumeFailedFault", Namespace="http://docs.oasis-open.org/wsn/b-2")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtensibleDocumented))]
        ResumeSubscriptionResponse1 ResumeSubscription(ResumeSubscriptionRequest request);
    }
}
