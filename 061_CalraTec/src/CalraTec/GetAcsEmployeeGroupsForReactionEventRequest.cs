namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupsForReactionEvent", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupsForReactionEventRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string reactionEventId;
        
        public GetAcsEmployeeGroupsForReactionEventRequest() {
        }
        
        public GetAcsEmployeeGroupsForReactionEventRequest(string reactionEventId) {
            this.reactionEventId = reactionEventId;
        }
    }
}
