namespace SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ScreenAspectRatio", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Enti" +
        "ties.Entity.ScreenLayout")]
    public enum ScreenAspectRatio : byte {
        
        [EnumMemberAttribute()]
        AspectRatio16x9 = 0,
        
        [EnumMemberAttribute()]
        AspectRatio16x10 = 1,
        
        [EnumMemberAttribute()]
        AspectRatio4x3 = 2,
    }
}
