namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GeEmployeesViewResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GeEmployeesViewResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public DataSet GeEmployeesViewResult;
        
        public GeEmployeesViewResponse() {
        }
        
        public GeEmployeesViewResponse(DataSet GeEmployeesViewResult) {
            this.GeEmployeesViewResult = GeEmployeesViewResult;
        }
    }
}
