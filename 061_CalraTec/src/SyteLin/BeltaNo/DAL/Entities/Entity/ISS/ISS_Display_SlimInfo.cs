namespace SyteLin.BeltaNo.DAL.Entities.Entity.ISS
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_Display_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_Display_SlimInfo : ISS_Entity_Base
    {
        private ISS_EventViewer_SlimInfo[] EventViewersField;

        private ISS_Monitor_SlimInfo[] MonitorsField;

        [DataMember]
        public ISS_EventViewer_SlimInfo[] EventViewers
        {
            get
            {
                return EventViewersField;
            }
            set
            {
                EventViewersField = value;
            }
        }

        [DataMember]
        public ISS_Monitor_SlimInfo[] Monitors
        {
            get
            {
                return MonitorsField;
            }
            set
            {
                MonitorsField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_EventViewer_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_EventViewer_SlimInfo : ISS_Entity_Base
    {
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_Monitor_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_Monitor_SlimInfo : ISS_Entity_Base
    {
        private ISS_Cam_SlimInfo[] CamerasField;

        [DataMember]
        public ISS_Cam_SlimInfo[] Cameras
        {
            get
            {
                return CamerasField;
            }
            set
            {
                CamerasField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_Cam_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_Cam_SlimInfo : ISS_Entity_Base
    {
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_IntegrationPoint_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_IntegrationPoint_SlimInfo : ISS_Entity_Base
    {
        private ISS_BeltaNo_SlimInfo[] BeltaNoIntegrationPointsField;

        [DataMember]
        public ISS_BeltaNo_SlimInfo[] BeltaNoIntegrationPoints
        {
            get
            {
                return BeltaNoIntegrationPointsField;
            }
            set
            {
                BeltaNoIntegrationPointsField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_BeltaNo_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_BeltaNo_SlimInfo : ISS_Entity_Base
    {
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_Driver_SlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_Driver_SlimInfo : ISS_Driver_SaveData
    {
        private SyteLin.BeltaNo.DAL.Entities.Driver.AcsAccessPointType AccessPointTypeField;

        private int ISS_DriverIDField;

        private string NameField;

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Driver.AcsAccessPointType AccessPointType
        {
            get
            {
                return AccessPointTypeField;
            }
            set
            {
                AccessPointTypeField = value;
            }
        }

        [DataMember]
        public int ISS_DriverID
        {
            get
            {
                return ISS_DriverIDField;
            }
            set
            {
                ISS_DriverIDField = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return NameField;
            }
            set
            {
                NameField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_Driver_SaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    [KnownType(typeof(ISS_Driver_SlimInfo))]
    public class ISS_Driver_SaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private System.Guid DriverIDField;

        private System.Guid ISS_BeltaNoIntegrationPoint_IDField;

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
        public System.Guid DriverID
        {
            get
            {
                return DriverIDField;
            }
            set
            {
                DriverIDField = value;
            }
        }

        [DataMember]
        public System.Guid ISS_BeltaNoIntegrationPoint_ID
        {
            get
            {
                return ISS_BeltaNoIntegrationPoint_IDField;
            }
            set
            {
                ISS_BeltaNoIntegrationPoint_IDField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_DriverEventPlaybackSlimInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    public class ISS_DriverEventPlaybackSlimInfo : ISS_DriverEventPlaybackSaveData
    {
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ISS_DriverEventPlaybackSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
    [KnownType(typeof(ISS_DriverEventPlaybackSlimInfo))]
    public class ISS_DriverEventPlaybackSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private System.Guid ISS_Cam_IDField;

        private int ISS_DRIVER_IDField;

        private System.Guid ISS_EVENT_VIEWER_IDField;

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
        public System.Guid ISS_Cam_ID
        {
            get
            {
                return ISS_Cam_IDField;
            }
            set
            {
                ISS_Cam_IDField = value;
            }
        }

        [DataMember]
        public int ISS_DRIVER_ID
        {
            get
            {
                return ISS_DRIVER_IDField;
            }
            set
            {
                ISS_DRIVER_IDField = value;
            }
        }

        [DataMember]
        public System.Guid ISS_EVENT_VIEWER_ID
        {
            get
            {
                return ISS_EVENT_VIEWER_IDField;
            }
            set
            {
                ISS_EVENT_VIEWER_IDField = value;
            }
        }
    }
}
