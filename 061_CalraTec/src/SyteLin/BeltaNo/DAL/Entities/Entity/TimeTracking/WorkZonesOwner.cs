/*
 * Data-contract enum of two owner choices for work zones.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;

[DataContract]
public enum WorkZonesOwner
{
    [EnumMember]
    Parent,
    [EnumMember]
    Self
}
