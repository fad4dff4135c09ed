namespace Gardalor.ClientServer.Onvif.ServiceReferences.Receiver {
    using System.ServiceModel;
    using System;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/receiver/wsdl", ConfigurationName="ReceiverPort", Name="ReceiverPort")]
    internal interface IReceiverPort {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/GetServiceCapabilities")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
        Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Capabilities GetServiceCapabilities();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/GetReceivers")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Receivers")]
        Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.GetReceiversResponse GetReceivers(Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.GetReceiversRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/GetReceiver")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Receiver")]
        Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver GetReceiver(string ReceiverToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/CreateReceiver")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Receiver")]
        Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.Receiver CreateReceiver(Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverConfiguration Configuration);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/DeleteReceiver")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void DeleteReceiver(string ReceiverToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/ConfigureReceiver")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void ConfigureReceiver(string ReceiverToken, Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverConfiguration Configuration);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/SetReceiverMode")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetReceiverMode(string ReceiverToken, Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverMode Mode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/receiver/wsdl/GetReceiverState")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ReceiverState")]
        Gardalor.ClientServer.Onvif.ServiceReferences.Receiver.ReceiverStateInformation GetReceiverState(string ReceiverToken);
    }

    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    public enum ReceiverMode {
        
        /// <remarks/>
        AutoConnect,
        
        /// <remarks/>
        AlwaysConnect,
        
        /// <remarks/>
        NeverConnect,
        
        /// <remarks/>
        Unknown,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    public enum ReceiverState {
        
        /// <remarks/>
        NotConnected,
        
        /// <remarks/>
        Connecting,
        
        /// <remarks/>
        Connected,
        
        /// <remarks/>
        Unknown,
    }
}
