namespace SyteLin.BeltaNo.DAL.Entities.Entity.Security
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="UserSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entitie" +
        "s.Entity.Security")]
    public enum UserSortedColumn : int {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        Login = 1,
        
        [EnumMemberAttribute()]
        FullName = 2,
        
        [EnumMemberAttribute()]
        Description = 3,
    }
}
