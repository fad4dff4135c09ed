// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads. The service's operations are XmlSerializer-formatted: each type names
// its XML namespace, the data-contract one of its CLR namespace.
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    /// <summary>
    /// One entry of the service's event log: its number (growing), what happened (type and
    /// subtype), on which driver, to which employee, and which operator did it.
    /// </summary>
    [DataContract]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log")]
    public class LogMessage
    {
        [DataMember] public long Id { get; set; }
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

    /// <summary>A type of log entry, with the name the service shows for it.</summary>
    [DataContract]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log")]
    public class LogMessageTypeSlimInfo
    {
        [DataMember] public LogMsgType Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    /// <summary>A subtype of log entry, the type it belongs to, and its name.</summary>
    [DataContract]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log")]
    public class LogMessageSubtypeSlimInfo
    {
        [DataMember] public LogMsgSubType Id { get; set; }
        [DataMember] public LogMsgType Type { get; set; }
        [DataMember] public string Name { get; set; }
    }
}
