/*
 * Pairs an array of VariableInfo entries with raw photo bytes. Neither member is required, so a
 * missing one deserializes as null.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "EmployeeInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class EmployeeInfo : IExtensibleDataObject
    {
        [DataMember]
        public VariableInfo[] Fields { get; set; }

        /// <summary>
        /// Raw bytes with no format recorded here; any decoding depends on what the sender wrote.
        /// </summary>
        [DataMember]
        public byte[] Photo { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
