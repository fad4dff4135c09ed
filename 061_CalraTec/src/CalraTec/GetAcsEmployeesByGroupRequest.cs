namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeesByGroup", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeesByGroupRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string groupId;
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public bool isShowRemoved;
        
        public GetAcsEmployeesByGroupRequest() {
        }
        
        public GetAcsEmployeesByGroupRequest(string groupId, bool isShowRemoved) {
            this.groupId = groupId;
            this.isShowRemoved = isShowRemoved;
        }
    }
}
