namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="WorkZonesAccessPointEventType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL" +
        ".Entities.Entity.TimeTracking")]
    public enum WorkZonesAccessPointEventType : int {
        
        [EnumMemberAttribute()]
        Entry = 0,
        
        [EnumMemberAttribute()]
        Exit = 1,
        
        [EnumMemberAttribute()]
        LastEntry = 2,
    }
}
