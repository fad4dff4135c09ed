namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeesGuidsByGroupsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeesGuidsByGroupsResponse {
        
        [XmlArrayAttribute(IsNullable=true)]
        [XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string[] GetAcsEmployeesGuidsByGroupsResult;
        
        public GetAcsEmployeesGuidsByGroupsResponse() {
        }
        
        public GetAcsEmployeesGuidsByGroupsResponse(string[] GetAcsEmployeesGuidsByGroupsResult) {
            this.GetAcsEmployeesGuidsByGroupsResult = GetAcsEmployeesGuidsByGroupsResult;
        }
    }
}
