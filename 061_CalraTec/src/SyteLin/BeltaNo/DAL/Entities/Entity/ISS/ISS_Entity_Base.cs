/*
 * Common base for the ISS entity contracts, carrying a Guid ID, a string object id and a name.
 */
using System;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ISS
{
    [DataContract(Name = "ISS_Entity_Base", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    [KnownType(typeof(ISS_IntegrationPoint_SlimInfo))]
    [KnownType(typeof(ISS_BeltaNo_SlimInfo))]
    [KnownType(typeof(ISS_Display_SlimInfo))]
    [KnownType(typeof(ISS_Cam_SlimInfo))]
    [KnownType(typeof(ISS_EventViewer_SlimInfo))]
    [KnownType(typeof(ISS_Slave_SlimInfo))]
    [KnownType(typeof(ISS_Monitor_SlimInfo))]
    public class ISS_Entity_Base : IExtensibleDataObject
    {
        [DataMember]
        public Guid ID { get; set; }

        /// <summary>
        /// A string, kept separate from the Guid ID above.
        /// </summary>
        [DataMember]
        public string ISS_OBJ_ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
