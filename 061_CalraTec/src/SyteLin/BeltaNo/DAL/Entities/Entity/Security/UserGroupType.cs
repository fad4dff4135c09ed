namespace SyteLin.BeltaNo.DAL.Entities.Entity.Security
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="UserGroupType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities" +
        ".Entity.Security")]
    public enum UserGroupType : int {
        
        [EnumMemberAttribute()]
        Custom = 0,
        
        [EnumMemberAttribute()]
        Administrators = 1,
    }
}
