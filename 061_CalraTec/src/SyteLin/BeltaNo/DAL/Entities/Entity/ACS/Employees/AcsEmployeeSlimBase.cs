/*
 * Root of the employee contract hierarchy, holding name parts, a comment, a lock flag and an
 * optional number. AcsEmployeeFullBase derives from it, and the full and save types build on that.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "AcsEmployeeSlimBase", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    [KnownType(typeof(AcsEmployeeSlim))]
    [KnownType(typeof(AcsEmployeeFullBase))]
    [KnownType(typeof(AcsEmployeeSaveData))]
    [KnownType(typeof(AcsEmployeeFull))]
    public class AcsEmployeeSlimBase : IExtensibleDataObject
    {
        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public bool IsLocked { get; set; }

        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Nullable, so an employee may have no number at all.
        /// </summary>
        [DataMember]
        public int? Number { get; set; }

        [DataMember]
        public string SecondName { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
