// The access-control service's contract and client, in the form of the generated proxy beside
// them (its request and response messages); written from their callers, with the operations that
// the plug-in calls. The operations are XmlSerializer-formatted, as the messages' attributes are.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using LLastEvent = SyteLin.BeltaNo.DAL.Entities.Entity.Event.LLastEvent;
using LogMessageSubtypeSlimInfo = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageSubtypeSlimInfo;
using LogMessageTypeSlimInfo = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageTypeSlimInfo;

namespace CalraTec
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.beltanosecurity.ru", ConfigurationName="CalraTec.ILNetworkService")]
    public interface ILNetworkService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.beltanosecurity.ru/ILNetworkService/GetLastEvent", ReplyAction="http://www.beltanosecurity.ru/ILNetworkService/GetLastEventResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetLastEventResponse GetLastEvent(GetLastEventRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.beltanosecurity.ru/ILNetworkService/GetEvents", ReplyAction="http://www.beltanosecurity.ru/ILNetworkService/GetEventsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetEventsResponse GetEvents(GetEventsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.beltanosecurity.ru/ILNetworkService/GetLogMessageTypes", ReplyAction="http://www.beltanosecurity.ru/ILNetworkService/GetLogMessageTypesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Task<GetLogMessageTypesResponse> GetLogMessageTypesAsync(GetLogMessageTypesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.beltanosecurity.ru/ILNetworkService/GetLogMessageSubtypes", ReplyAction="http://www.beltanosecurity.ru/ILNetworkService/GetLogMessageSubtypesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Task<GetLogMessageSubtypesResponse> GetLogMessageSubtypesAsync(GetLogMessageSubtypesRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ILNetworkServiceChannel : ILNetworkService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LNetworkServiceClient : System.ServiceModel.ClientBase<ILNetworkService>, ILNetworkService {
        
        public LNetworkServiceClient(Binding binding, EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public GetLastEventResponse GetLastEvent(GetLastEventRequest request) {
            return base.Channel.GetLastEvent(request);
        }
        
        public GetEventsResponse GetEvents(GetEventsRequest request) {
            return base.Channel.GetEvents(request);
        }
        
        public Task<GetLogMessageTypesResponse> GetLogMessageTypesAsync(GetLogMessageTypesRequest request) {
            return base.Channel.GetLogMessageTypesAsync(request);
        }
        
        public Task<GetLogMessageSubtypesResponse> GetLogMessageSubtypesAsync(GetLogMessageSubtypesRequest request) {
            return base.Channel.GetLogMessageSubtypesAsync(request);
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLastEventResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetLastEventResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public LLastEvent GetLastEventResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLogMessageTypesResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetLogMessageTypesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMessageTypeSlimInfo[] GetLogMessageTypesResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLogMessageSubtypesResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetLogMessageSubtypesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMessageSubtypeSlimInfo[] GetLogMessageSubtypesResult;
    }
}
