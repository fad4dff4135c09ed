namespace CalraTec {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetAcsEmployeeGroupsByTags", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public partial class GetAcsEmployeeGroupsByTagsRequest {
        
        [XmlArrayAttribute(IsNullable=true)]
        [XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string[] tagsIds;
        
        [MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public bool withoutTags;
        
        public GetAcsEmployeeGroupsByTagsRequest() {
        }
        
        public GetAcsEmployeeGroupsByTagsRequest(string[] tagsIds, bool withoutTags) {
            this.tagsIds = tagsIds;
            this.withoutTags = withoutTags;
        }
    }
}
