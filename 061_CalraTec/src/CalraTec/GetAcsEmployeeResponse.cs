using SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees;
namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public AcsEmployeeFull GetAcsEmployeeResult;
        
        public GetAcsEmployeeResponse() {
        }
        
        public GetAcsEmployeeResponse(AcsEmployeeFull GetAcsEmployeeResult) {
            this.GetAcsEmployeeResult = GetAcsEmployeeResult;
        }
    }
}
