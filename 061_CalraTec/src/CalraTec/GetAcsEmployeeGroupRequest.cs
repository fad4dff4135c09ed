namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroup", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string id;
        
        public GetAcsEmployeeGroupRequest() {
        }
        
        public GetAcsEmployeeGroupRequest(string id) {
            this.id = id;
        }
    }
}
