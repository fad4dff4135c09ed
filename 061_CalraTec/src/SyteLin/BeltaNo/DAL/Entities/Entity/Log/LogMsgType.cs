namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LogMsgType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.Log")]
    public enum LogMsgType : int {
        
        [EnumMemberAttribute()]
        Information = 1,
        
        [EnumMemberAttribute()]
        Warning = 2,
        
        [EnumMemberAttribute()]
        Error = 3,
        
        [EnumMemberAttribute()]
        Alarm = 4,
    }
}
