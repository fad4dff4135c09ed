namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="DayMode", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.TimeTracking")]
    public enum DayMode : int {
        
        [EnumMemberAttribute()]
        Absent = 0,
        
        [EnumMemberAttribute()]
        ByThePresence = 1,
        
        [EnumMemberAttribute()]
        OnSchedule = 2,
    }
}
