namespace SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.RemoteTerminal
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RemoteTerminalInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.RemoteTerminal")]
    public class RemoteTerminalInfo : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout.CellContent.PhotoIdentification.PhotoidentificationPersonalData[] PersonalDataField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder PhotoContentField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] WorkZonesField;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return extensionDataField;
            }
            set
            {
                extensionDataField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout.CellContent.PhotoIdentification.PhotoidentificationPersonalData[] PersonalData
        {
            get
            {
                return PersonalDataField;
            }
            set
            {
                PersonalDataField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder PhotoContent
        {
            get
            {
                return PhotoContentField;
            }
            set
            {
                PhotoContentField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] WorkZones
        {
            get
            {
                return WorkZonesField;
            }
            set
            {
                WorkZonesField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RemoteTerminalSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.RemoteTerminal")]
    public class RemoteTerminalSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout.CellContent.PhotoIdentification.PhotoidentificationPersonalData[] PersonalDataField;

        private System.Nullable<System.Guid> PhotoContentIdField;

        private System.Guid[] WorkZonesIDSField;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return extensionDataField;
            }
            set
            {
                extensionDataField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ScreenLayout.CellContent.PhotoIdentification.PhotoidentificationPersonalData[] PersonalData
        {
            get
            {
                return PersonalDataField;
            }
            set
            {
                PersonalDataField = value;
            }
        }

        [DataMember]
        public System.Nullable<System.Guid> PhotoContentId
        {
            get
            {
                return PhotoContentIdField;
            }
            set
            {
                PhotoContentIdField = value;
            }
        }

        [DataMember]
        public System.Guid[] WorkZonesIDS
        {
            get
            {
                return WorkZonesIDSField;
            }
            set
            {
                WorkZonesIDSField = value;
            }
        }
    }
}
