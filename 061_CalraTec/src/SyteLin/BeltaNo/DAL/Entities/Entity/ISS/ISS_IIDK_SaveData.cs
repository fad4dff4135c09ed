/*
 * Save payload for an IIDK connection: address, port, name and an integer ISS_ID.
 */
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ISS
{
    [DataContract(Name = "ISS_IIDK_SaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    [KnownType(typeof(ISS_IIDK_SlimInfo))]
    public class ISS_IIDK_SaveData : IExtensibleDataObject
    {
        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int ISS_ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// A plain int; it is not range-checked here.
        /// </summary>
        [DataMember]
        public int Port { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
