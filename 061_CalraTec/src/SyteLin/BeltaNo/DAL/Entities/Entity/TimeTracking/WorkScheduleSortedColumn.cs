/*
 * Data-contract enum of sort-column choices for work schedules.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;

[DataContract]
public enum WorkScheduleSortedColumn
{
    [EnumMember]
    None,
    [EnumMember]
    Name,
    [EnumMember]
    Description
}
