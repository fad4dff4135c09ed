// Data contracts of the access-control service that the generated proxy of this part names and
// that its files do not hold; written from the proxy's references, with no members but those
// that the plug-in reads.
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{
    [DataContract]
    public class LDriverAdded
    {
    }

    [DataContract]
    public class LNetworkAdded
    {
    }

    [DataContract]
    public class LOperationResult
    {
    }

    [DataContract]
    public class LResourceInfo
    {
    }

    [DataContract]
    public class LResourceProperty
    {
    }

    [DataContract]
    public class LServerAdded
    {
    }

    [DataContract]
    public class LPropertyValue
    {
    }

    [DataContract]
    public enum CUDType
    {
        [EnumMember] Create,
        [EnumMember] Update,
        [EnumMember] Delete
    }

    [DataContract]
    public enum LinkType
    {
        [EnumMember] None
    }

    [DataContract]
    public enum ResourceType
    {
        [EnumMember] None
    }

    [DataContract]
    public enum DeviceStateEnum
    {
        [EnumMember] Unknown
    }
}
