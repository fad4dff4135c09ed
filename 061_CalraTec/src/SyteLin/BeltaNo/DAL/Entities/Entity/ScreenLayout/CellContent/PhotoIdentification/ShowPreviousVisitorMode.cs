namespace SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout.CellContent.PhotoIdentification
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ShowPreviousVisitorMode", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL" +
        ".Entities.Entity.ScreenLayout.CellContent.PhotoIdentification")]
    public enum ShowPreviousVisitorMode : byte {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        Right = 1,
        
        [EnumMemberAttribute()]
        Bottom = 2,
    }
}
