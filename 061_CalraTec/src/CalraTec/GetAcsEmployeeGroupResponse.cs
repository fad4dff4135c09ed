using SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees;
namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public AcsEmployeeGroup GetAcsEmployeeGroupResult;
        
        public GetAcsEmployeeGroupResponse() {
        }
        
        public GetAcsEmployeeGroupResponse(AcsEmployeeGroup GetAcsEmployeeGroupResult) {
            this.GetAcsEmployeeGroupResult = GetAcsEmployeeGroupResult;
        }
    }
}
