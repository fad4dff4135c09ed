namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LogSubjectType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Ent" +
        "ity.Log")]
    public enum LogSubjectType : int {
        
        [EnumMemberAttribute()]
        None = 0,
        
        [EnumMemberAttribute()]
        Operator = 1,
        
        [EnumMemberAttribute()]
        OperatorGroup = 2,
        
        [EnumMemberAttribute()]
        Employee = 3,
        
        [EnumMemberAttribute()]
        EmployeeGroup = 4,
    }
}
