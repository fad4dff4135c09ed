namespace SyteLin.BeltaNo.DAL.Entities.Entity.Mifare
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="BlockData", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity" +
        ".Mifare")]
    public enum BlockData : int {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        Key = 1,
    }
}
