namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupsForReactionAction", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupsForReactionActionRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string reactionActiond;
        
        public GetAcsEmployeeGroupsForReactionActionRequest() {
        }
        
        public GetAcsEmployeeGroupsForReactionActionRequest(string reactionActiond) {
            this.reactionActiond = reactionActiond;
        }
    }
}
