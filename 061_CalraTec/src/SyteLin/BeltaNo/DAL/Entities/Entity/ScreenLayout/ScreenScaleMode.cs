namespace SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ScreenScaleMode", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entit" +
        "ies.Entity.ScreenLayout")]
    public enum ScreenScaleMode : byte {
        
        [EnumMemberAttribute()]
        Fit = 0,
        
        [EnumMemberAttribute()]
        Stretch = 1,
    }
}
