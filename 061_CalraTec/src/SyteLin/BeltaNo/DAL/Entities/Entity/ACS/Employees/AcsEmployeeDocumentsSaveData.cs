/*
 * Flat contract carrying one employee's document fields in three groups: fields prefixed Driver,
 * ForeignPassport and Passport. Every date is a nullable DateTime, so any single document can be
 * left unset. All text fields are plain strings. The type is exchanged through
 * DataContractSerializer, and AcsEmployeeDocumentsData extends it with an ID.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    /// <summary>
    /// KnownType lets the serializer accept the derived AcsEmployeeDocumentsData wherever this base
    /// type is declared.
    /// </summary>
    [KnownType(typeof(AcsEmployeeDocumentsData))]
    [DataContract(Name = "AcsEmployeeDocumentsSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class AcsEmployeeDocumentsSaveData : IExtensibleDataObject
    {
        /// <summary>
        /// This is not a DataMember: IExtensibleDataObject stores members from incoming data that
        /// this contract lacks and writes them back when the object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Members without an explicit Order are serialized alphabetically by name, and these
        /// properties already follow that order; renaming one changes both its wire name and its
        /// position.
        /// </summary>
        [DataMember]
        public DateTime? DriverDateOfBirth { get; set; }

        [DataMember]
        public DateTime? DriverDateOfExpiry { get; set; }

        [DataMember]
        public DateTime? DriverDateOfIssue { get; set; }

        [DataMember]
        public string DriverFirstName { get; set; }

        [DataMember]
        public string DriverLastName { get; set; }

        [DataMember]
        public string DriverMiddleName { get; set; }

        [DataMember]
        public string DriverNumber { get; set; }

        [DataMember]
        public string DriverPlaceOfBirth { get; set; }

        [DataMember]
        public string DriverSeries { get; set; }

        /// <summary>
        /// The ForeignPassport group has expiry and birth dates but no issue date, unlike the
        /// Driver and Passport groups.
        /// </summary>
        [DataMember]
        public string ForeignPassportCodeOfIssuingState { get; set; }

        [DataMember]
        public DateTime? ForeignPassportDateOfBirth { get; set; }

        [DataMember]
        public DateTime? ForeignPassportDateOfExpiry { get; set; }

        [DataMember]
        public string ForeignPassportFirstName { get; set; }

        [DataMember]
        public string ForeignPassportLastName { get; set; }

        [DataMember]
        public string ForeignPassportMRZ { get; set; }

        [DataMember]
        public string ForeignPassportMiddleName { get; set; }

        [DataMember]
        public string ForeignPassportNationality { get; set; }

        [DataMember]
        public string ForeignPassportNumber { get; set; }

        [DataMember]
        public string ForeignPassportPersonalCode { get; set; }

        [DataMember]
        public string ForeignPassportSex { get; set; }

        /// <summary>
        /// The Passport group is the only one with a registration address and a department code.
        /// </summary>
        [DataMember]
        public DateTime? PassportDateOfBirth { get; set; }

        [DataMember]
        public DateTime? PassportDateOfIssue { get; set; }

        [DataMember]
        public string PassportDepartmentCode { get; set; }

        [DataMember]
        public string PassportFirstName { get; set; }

        [DataMember]
        public string PassportIssue { get; set; }

        [DataMember]
        public string PassportLastName { get; set; }

        [DataMember]
        public string PassportMiddleName { get; set; }

        [DataMember]
        public string PassportNumber { get; set; }

        [DataMember]
        public string PassportPlaceOfBirth { get; set; }

        [DataMember]
        public string PassportRegistrationAddress { get; set; }

        [DataMember]
        public string PassportSeries { get; set; }

        [DataMember]
        public string PassportSex { get; set; }
    }
}
