namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="DayForm", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.TimeTracking")]
    public enum DayForm : int {
        
        [EnumMemberAttribute()]
        Weekday = 0,
        
        [EnumMemberAttribute()]
        Weekend = 1,
        
        [EnumMemberAttribute()]
        Holiday = 2,
    }
}
