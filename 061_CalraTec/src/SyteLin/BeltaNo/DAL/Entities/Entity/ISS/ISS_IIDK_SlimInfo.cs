/*
 * Adds a Guid Id and an array of slaves to the IIDK save data. The member is named Id, not ID, and
 * its wire name follows that spelling.
 */
using System;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ISS
{
    [DataContract(Name = "ISS_IIDK_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_IIDK_SlimInfo : ISS_IIDK_SaveData
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public ISS_Slave_SlimInfo[] Slaves { get; set; }
    }
}
