// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads.
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    /// <summary>
    /// One entry of the service's event log: what happened (type and subtype), on which driver,
    /// to which employee, and which operator did it.
    /// </summary>
    [DataContract]
    public class LogMessage
    {
        [DataMember] public LogMsgType LogMessageType { get; set; }
        [DataMember] public LogMsgSubType LogMessageSubType { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Details { get; set; }
        [DataMember] public string DriverName { get; set; }
        [DataMember] public string EmployeeFirstName { get; set; }
        [DataMember] public string EmployeeSecondName { get; set; }
        [DataMember] public string EmployeeLastName { get; set; }
        [DataMember] public string EmployeeGroupName { get; set; }
        [DataMember] public string EmployeeGroupFullName { get; set; }
        [DataMember] public string OperatorFullName { get; set; }
        [DataMember] public string OperatorLogin { get; set; }
    }
}
