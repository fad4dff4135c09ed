namespace SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ScreenCellContentType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.E" +
        "ntities.Entity.ScreenLayout")]
    public enum ScreenCellContentType : int {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        PhotoIdentification = 1,
        
        [EnumMemberAttribute()]
        Camera = 2,
    }
}
