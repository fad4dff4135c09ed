namespace SyteLin.BeltaNo.DAL.Entities.Entity.Mifare
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="EmissionProtectionLevel", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.E" +
        "ntities.Entity.Mifare")]
    public enum EmissionProtectionLevel : int {
        
        [EnumMemberAttribute()]
        SL1 = 0,
        
        [EnumMemberAttribute()]
        SL3 = 1,
    }
}
