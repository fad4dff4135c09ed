/*
 * Save payload for an employee: the full base fields plus an optional position Guid instead of the
 * ID and position object on AcsEmployeeFull.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "AcsEmployeeSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class AcsEmployeeSaveData : AcsEmployeeFullBase
    {
        [DataMember]
        public Guid? EmployeePositionID { get; set; }
    }
}
