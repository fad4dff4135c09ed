/*
 * Flat employee summary row with an ID, a number and the group and position as plain strings.
 * EmployeesData.Employees uses it as its element type.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "EmployeeCurentInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class EmployeeCurentInfo : IExtensibleDataObject
    {
        [DataMember]
        public string EmployeeGroup { get; set; }

        [DataMember]
        public string FIO { get; set; }

        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Position { get; set; }

        /// <summary>
        /// Nullable int, matching the optional Number on AcsEmployeeSlimBase.
        /// </summary>
        [DataMember]
        public int? TabNumber { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
