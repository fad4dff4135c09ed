/*
 * Extends the employee document save contract with a Guid ID, so an identified record carries
 * every document field.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "AcsEmployeeDocumentsData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class AcsEmployeeDocumentsData : AcsEmployeeDocumentsSaveData
    {
        [DataMember]
        public Guid ID { get; set; }
    }
}
