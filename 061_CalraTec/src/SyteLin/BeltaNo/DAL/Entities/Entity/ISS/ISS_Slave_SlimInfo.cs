/*
 * A slave ISS entity: the base ID and name plus DNS and IP strings and nested display and
 * integration point arrays.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ISS
{
    [DataContract(Name = "ISS_Slave_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_Slave_SlimInfo : ISS_Entity_Base
    {
        /// <summary>
        /// These arrays may be null when omitted on deserialization, so callers should check before
        /// iterating.
        /// </summary>
        [DataMember]
        public ISS_Display_SlimInfo[] Displays { get; set; }

        [DataMember]
        public string Dns { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public ISS_IntegrationPoint_SlimInfo[] IntegrationPoints { get; set; }
    }
}
