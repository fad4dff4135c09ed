namespace SyteLin.BeltaNo.DAL.Entities.Entity.Reaction
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ReactionEventType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entit" +
        "ies.Entity.Reaction")]
    public enum ReactionEventType : int {
        
        [EnumMemberAttribute()]
        EventsFromDevices = 0,
    }
}
