// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads.
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SyteLin.BeltaNo.DAL.Entities.Entity.Log;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Event
{
    /// <summary>The newest entry of the service's event log (Id 0 while the log is empty).</summary>
    [DataContract]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Event")]
    public class LLastEvent
    {
        [DataMember] public long Id { get; set; }
    }

    /// <summary>A page of the service's event log.</summary>
    [DataContract]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Event")]
    public class LogData
    {
        [DataMember] public LogMessage[] Messages { get; set; }
    }

    [DataContract]
    public class LogMessageData
    {
    }
}
