// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads.
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking
{
    [DataContract]
    public class WorkZoneSlimInfo
    {
    }

    [DataContract]
    public class WorkScheduleSlimInfo
    {
    }

    [DataContract]
    public class WorkZonesData
    {
    }

    [DataContract]
    public class WorkSchedulesData
    {
    }

    [DataContract]
    public class WorkZonesAccessPointSlimInfo
    {
    }
}
