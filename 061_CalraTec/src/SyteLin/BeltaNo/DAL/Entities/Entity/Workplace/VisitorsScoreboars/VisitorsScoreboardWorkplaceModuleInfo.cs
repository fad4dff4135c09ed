namespace SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.VisitorsScoreboars
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "VisitorsScoreboardWorkplaceModuleSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.VisitorsScoreboars")]
    [KnownType(typeof(VisitorsScoreboardWorkplaceModuleInfo))]
    public class VisitorsScoreboardWorkplaceModuleSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private byte[] BackgroundColorField;

        private string CaptionField;

        private byte[] CaptionColorField;

        private byte[] EmployeesCountColorField;

        private byte[] EmployeesCountLabelColorField;

        private byte[] GuestsCountColorField;

        private byte[] GuestsCountLabelColorField;

        private byte[] TotalVisitorsColorField;

        private byte[] TotalVisitorsLabelColorField;

        private System.Nullable<System.Guid> WorkZoneIDField;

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
        public byte[] BackgroundColor
        {
            get
            {
                return BackgroundColorField;
            }
            set
            {
                BackgroundColorField = value;
            }
        }

        [DataMember]
        public string Caption
        {
            get
            {
                return CaptionField;
            }
            set
            {
                CaptionField = value;
            }
        }

        [DataMember]
        public byte[] CaptionColor
        {
            get
            {
                return CaptionColorField;
            }
            set
            {
                CaptionColorField = value;
            }
        }

        [DataMember]
        public byte[] EmployeesCountColor
        {
            get
            {
                return EmployeesCountColorField;
            }
            set
            {
                EmployeesCountColorField = value;
            }
        }

        [DataMember]
        public byte[] EmployeesCountLabelColor
        {
            get
            {
                return EmployeesCountLabelColorField;
            }
            set
            {
                EmployeesCountLabelColorField = value;
            }
        }

        [DataMember]
        public byte[] GuestsCountColor
        {
            get
            {
                return GuestsCountColorField;
            }
            set
            {
                GuestsCountColorField = value;
            }
        }

        [DataMember]
        public byte[] GuestsCountLabelColor
        {
            get
            {
                return GuestsCountLabelColorField;
            }
            set
            {
                GuestsCountLabelColorField = value;
            }
        }

        [DataMember]
        public byte[] TotalVisitorsColor
        {
            get
            {
                return TotalVisitorsColorField;
            }
            set
            {
                TotalVisitorsColorField = value;
            }
        }

        [DataMember]
        public byte[] TotalVisitorsLabelColor
        {
            get
            {
                return TotalVisitorsLabelColorField;
            }
            set
            {
                TotalVisitorsLabelColorField = value;
            }
        }

        [DataMember]
        public System.Nullable<System.Guid> WorkZoneID
        {
            get
            {
                return WorkZoneIDField;
            }
            set
            {
                WorkZoneIDField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "VisitorsScoreboardWorkplaceModuleInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.VisitorsScoreboars")]
    public class VisitorsScoreboardWorkplaceModuleInfo : VisitorsScoreboardWorkplaceModuleSaveData
    {
        private string WorkZoneNameField;

        [DataMember]
        public string WorkZoneName
        {
            get
            {
                return WorkZoneNameField;
            }
            set
            {
                WorkZoneNameField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkZoneVisitorsCountDTO", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.VisitorsScoreboars")]
    public class WorkZoneVisitorsCountDTO : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private int EmployeesCountField;

        private int GuestsCountField;

        private int TotalField;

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
        public int EmployeesCount
        {
            get
            {
                return EmployeesCountField;
            }
            set
            {
                EmployeesCountField = value;
            }
        }

        [DataMember]
        public int GuestsCount
        {
            get
            {
                return GuestsCountField;
            }
            set
            {
                GuestsCountField = value;
            }
        }

        [DataMember]
        public int Total
        {
            get
            {
                return TotalField;
            }
            set
            {
                TotalField = value;
            }
        }
    }
}
