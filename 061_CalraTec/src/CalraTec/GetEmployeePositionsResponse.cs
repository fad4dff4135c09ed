namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetEmployeePositionsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetEmployeePositionsResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [XmlElementAttribute(IsNullable=true)]
        public LEmployeePositionsData GetEmployeePositionsResult;
        
        public GetEmployeePositionsResponse() {
        }
        
        public GetEmployeePositionsResponse(LEmployeePositionsData GetEmployeePositionsResult) {
            this.GetEmployeePositionsResult = GetEmployeePositionsResult;
        }
    }
}
