namespace SyteLin.BeltaNo.DAL.Entities.Entity.Security
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="UserGroupSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.E" +
        "ntities.Entity.Security")]
    public enum UserGroupSortedColumn : int {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        Name = 1,
        
        [EnumMemberAttribute()]
        Description = 2,
    }
}
