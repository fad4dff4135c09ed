namespace SyteLin.BeltaNo.DAL.Entities.Entity.StorageState
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="StorageStateEnum", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entiti" +
        "es.Entity.StorageState")]
    public enum StorageStateEnum : int {
        
        [EnumMemberAttribute()]
        Add = 0,
        
        [EnumMemberAttribute()]
        Change = 1,
        
        [EnumMemberAttribute()]
        Delete = 2,
    }
}
