/*
 * Data-contract enum of two owner choices for work schedules.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;

[DataContract]
public enum WorkSchedulesOwner
{
    [EnumMember]
    Parent,
    [EnumMember]
    Self
}
