using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkZonesAccessPointType", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking")]
    public enum WorkZonesAccessPointType
    {
        [EnumMember] Exit = 0,
        [EnumMember] Entry = 1,
    }
}
