/*
 * Names a photo slot by ID and name, with an integer order, a photo number and an owner type taken
 * from the AdditionalFields namespace.
 */
using System;
using System.Runtime.Serialization;
using SyteLin.BeltaNo.DAL.Entities.Entity.AdditionalFields;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Photo
{
    [DataContract(Name = "PhotoOrder", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Photo")]
    public class PhotoOrder : IExtensibleDataObject
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Order and PhotoNumber are separate integers; setting one does not change the other.
        /// </summary>
        [DataMember]
        public int Order { get; set; }

        /// <summary>
        /// An OwnerFieldType enum value; it serializes by member name, so renaming enum members
        /// breaks the wire format.
        /// </summary>
        [DataMember]
        public OwnerFieldType OwnerType { get; set; }

        [DataMember]
        public int PhotoNumber { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
