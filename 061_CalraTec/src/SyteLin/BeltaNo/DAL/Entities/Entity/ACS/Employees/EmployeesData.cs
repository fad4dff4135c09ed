/*
 * Paged result: the Employees array holds one page of EmployeeCurentInfo rows, sent with the
 * PageNumber, PageSize and TotalCount integers.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "EmployeesData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class EmployeesData : IExtensibleDataObject
    {
        [DataMember]
        public EmployeeCurentInfo[] Employees { get; set; }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// A non-nullable int, so a message that omits it deserializes as zero rather than unknown.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
