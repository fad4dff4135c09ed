/*
 * Holds the document, address and PIN fields shared by the full employee record and the save
 * payload, layered on the slim base.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{

    [DataContract(Name = "AcsEmployeeFullBase", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    [KnownType(typeof(AcsEmployeeFull))]
    [KnownType(typeof(AcsEmployeeSaveData))]
    public class AcsEmployeeFullBase : AcsEmployeeSlimBase
    {
        [DataMember]
        public string Authority { get; set; }

        [DataMember]
        public DateTime? DateOfIssue { get; set; }

        [DataMember]
        public bool IsChangePin { get; set; }

        /// <summary>
        /// PINCode and PINCodeUnderPressure are nullable long, so an absent code (null) stays
        /// distinct from zero; each one pairs with its own description string.
        /// </summary>
        [DataMember]
        public long? PINCode { get; set; }

        [DataMember]
        public string PINCodeDescription { get; set; }

        [DataMember]
        public long? PINCodeUnderPressure { get; set; }

        [DataMember]
        public string PINCodeUnderPressureDescription { get; set; }

        [DataMember]
        public string PassportIssue { get; set; }

        [DataMember]
        public string PassportNumber { get; set; }

        [DataMember]
        public string RegistrationAddress { get; set; }

        [DataMember]
        public string ResidentialAddress { get; set; }
    }
}
