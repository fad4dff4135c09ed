/*
 * Data-contract enum of sort-column choices for work zones.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;

[DataContract]
public enum WorkZoneSortedColumn
{
    [EnumMember]
    None,
    [EnumMember]
    Name,
    [EnumMember]
    Description
}
