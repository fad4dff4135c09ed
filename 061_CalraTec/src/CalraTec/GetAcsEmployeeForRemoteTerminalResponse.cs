using SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees;
namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeForRemoteTerminalResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeForRemoteTerminalResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public EmployeeInfo GetAcsEmployeeForRemoteTerminalResult;
        
        public GetAcsEmployeeForRemoteTerminalResponse() {
        }
        
        public GetAcsEmployeeForRemoteTerminalResponse(EmployeeInfo GetAcsEmployeeForRemoteTerminalResult) {
            this.GetAcsEmployeeForRemoteTerminalResult = GetAcsEmployeeForRemoteTerminalResult;
        }
    }
}
