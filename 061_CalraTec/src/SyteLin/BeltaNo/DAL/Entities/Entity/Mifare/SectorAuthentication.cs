namespace SyteLin.BeltaNo.DAL.Entities.Entity.Mifare
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="SectorAuthentication", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Ent" +
        "ities.Entity.Mifare")]
    public enum SectorAuthentication : int {
        
        [EnumMemberAttribute()]
        ProtectionDataAndUID = 0,
        
        [EnumMemberAttribute()]
        ProtectionData = 1,
        
        [EnumMemberAttribute()]
        ProtectionDataOrUID = 2,
    }
}
