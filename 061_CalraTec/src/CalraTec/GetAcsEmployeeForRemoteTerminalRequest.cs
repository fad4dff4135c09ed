namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeForRemoteTerminal", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeForRemoteTerminalRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public long keyNumber;
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public string remoteTerminalModuleId;
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
        public bool withPhoto;
        
        public GetAcsEmployeeForRemoteTerminalRequest() {
        }
        
        public GetAcsEmployeeForRemoteTerminalRequest(long keyNumber, string remoteTerminalModuleId, bool withPhoto) {
            this.keyNumber = keyNumber;
            this.remoteTerminalModuleId = remoteTerminalModuleId;
            this.withPhoto = withPhoto;
        }
    }
}
