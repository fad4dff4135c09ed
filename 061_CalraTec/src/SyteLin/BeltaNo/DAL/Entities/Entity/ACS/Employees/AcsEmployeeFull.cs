/*
 * Full employee record: the shared full base plus identity, group, creation and modification
 * timestamps, a removal flag and a position object. Base-class members serialize before these.
 */
using System.Runtime.Serialization;
using System;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [DataContract(Name = "AcsEmployeeFull", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees")]
    public class AcsEmployeeFull : AcsEmployeeFullBase
    {
        [DataMember]
        public DateTime CreationDateTime { get; set; }

        [DataMember]
        public Guid EmployeeGroupID { get; set; }

        [DataMember]
        public Guid ID { get; set; }

        /// <summary>
        /// A plain bool, so an incoming message that omits it deserializes as false.
        /// </summary>
        [DataMember]
        public bool IsRemoved { get; set; }

        [DataMember]
        public DateTime ModificationDateTime { get; set; }

        [DataMember]
        public LEmployeePositionInfo Position { get; set; }
    }
}
