namespace SyteLin.BeltaNo.DAL.Entities.Entity.StorageState
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="CustomizableDayType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Enti" +
        "ties.Entity.StorageState")]
    public enum CustomizableDayType : int {
        
        [EnumMemberAttribute()]
        Holiday = 0,
        
        [EnumMemberAttribute()]
        Transfer = 1,
    }
}
