namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupsForReportParameters", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupsForReportParametersRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string reportId;
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public bool isShowRemoved;
        
        public GetAcsEmployeeGroupsForReportParametersRequest() {
        }
        
        public GetAcsEmployeeGroupsForReportParametersRequest(string reportId, bool isShowRemoved) {
            this.reportId = reportId;
            this.isShowRemoved = isShowRemoved;
        }
    }
}
