// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads.
using System.Runtime.Serialization;

namespace CalraTec
{
    [DataContract]
    public class AcsEmployeePhotosInfo
    {
    }

    [DataContract]
    public class ClaimInfo
    {
    }

    [DataContract]
    public class EmployeeShortInfo
    {
    }

    [DataContract]
    public class EmployeeViewFieldMetadata
    {
    }

    [DataContract]
    public class LUser
    {
    }

    [DataContract]
    public class LUserGroupsData
    {
    }

    [DataContract]
    public class LUsersData
    {
    }

    [DataContract]
    public class WorkTimetableSlimInfo
    {
    }
    [DataContract]
    public class ScreenCellTreeInfo
    {
    }

    [DataContract]
    public class NotificationInfo
    {
    }

    [DataContract]
    public class LEmployeePositionsData
    {
    }

    [DataContract]
    public class ISS_DriverEventPlaybackSlimInfo
    {
    }

    [DataContract]
    public class CellContentFotoIdentificationInfo
    {
    }

    [DataContract]
    public class CellContentCameraInfo
    {
    }

    [DataContract]
    public class AcsBoxAccessLevelSlimInfo
    {
    }

    [DataContract]
    public class AcsBoxAccessLevelElementSlimInfo
    {
    }

    [DataContract]
    public class AcsAccessPointSlimInfo
    {
    }

    [DataContract]
    public class AccessPointData
    {
    }

    [DataContract]
    public enum Operation
    {
        [EnumMember] None
    }

    [DataContract]
    public enum AccessPointSortType
    {
        [EnumMember] None
    }
}
