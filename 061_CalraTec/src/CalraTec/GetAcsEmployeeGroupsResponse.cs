using SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees;
namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupsResponse {
        
        [XmlArrayAttribute(IsNullable=true)]
        [XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
            "y.ACS.Employees")]
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public AcsEmployeeGroup[] GetAcsEmployeeGroupsResult;
        
        public GetAcsEmployeeGroupsResponse() {
        }
        
        public GetAcsEmployeeGroupsResponse(AcsEmployeeGroup[] GetAcsEmployeeGroupsResult) {
            this.GetAcsEmployeeGroupsResult = GetAcsEmployeeGroupsResult;
        }
    }
}
