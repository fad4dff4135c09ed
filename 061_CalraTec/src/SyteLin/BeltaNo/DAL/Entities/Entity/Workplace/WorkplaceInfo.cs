namespace SyteLin.BeltaNo.DAL.Entities.Entity.Workplace
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkplaceInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    public class WorkplaceInfo : WorkplaceSaveData
    {
        private System.Guid IdField;

        private bool IsBuiltInField;

        private WorkplaceModuleInfo[] ModulesField;

        [DataMember]
        public System.Guid Id
        {
            get
            {
                return IdField;
            }
            set
            {
                IdField = value;
            }
        }

        [DataMember]
        public bool IsBuiltIn
        {
            get
            {
                return IsBuiltInField;
            }
            set
            {
                IsBuiltInField = value;
            }
        }

        [DataMember]
        public WorkplaceModuleInfo[] Modules
        {
            get
            {
                return ModulesField;
            }
            set
            {
                ModulesField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkplaceSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    [KnownType(typeof(WorkplaceInfo))]
    public class WorkplaceSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private string CommentField;

        private bool IsCollapsedField;

        private bool IsEditFilterOnField;

        private bool IsMobileField;

        private bool IsRibbonCollapsedField;

        private bool IsSaveFilterOnField;

        private string NameField;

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
        public string Comment
        {
            get
            {
                return CommentField;
            }
            set
            {
                CommentField = value;
            }
        }

        [DataMember]
        public bool IsCollapsed
        {
            get
            {
                return IsCollapsedField;
            }
            set
            {
                IsCollapsedField = value;
            }
        }

        [DataMember]
        public bool IsEditFilterOn
        {
            get
            {
                return IsEditFilterOnField;
            }
            set
            {
                IsEditFilterOnField = value;
            }
        }

        [DataMember]
        public bool IsMobile
        {
            get
            {
                return IsMobileField;
            }
            set
            {
                IsMobileField = value;
            }
        }

        [DataMember]
        public bool IsRibbonCollapsed
        {
            get
            {
                return IsRibbonCollapsedField;
            }
            set
            {
                IsRibbonCollapsedField = value;
            }
        }

        [DataMember]
        public bool IsSaveFilterOn
        {
            get
            {
                return IsSaveFilterOnField;
            }
            set
            {
                IsSaveFilterOnField = value;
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
    [DataContract(Name = "WorkplaceModuleInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    public class WorkplaceModuleInfo : WorkplaceModuleSaveData
    {
        private System.Guid IdField;

        private WorkplaceModuleType WorkplaceModuleTypeField;

        [DataMember]
        public System.Guid Id
        {
            get
            {
                return IdField;
            }
            set
            {
                IdField = value;
            }
        }

        [DataMember]
        public WorkplaceModuleType WorkplaceModuleType
        {
            get
            {
                return WorkplaceModuleTypeField;
            }
            set
            {
                WorkplaceModuleTypeField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkplaceModuleSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    [KnownType(typeof(WorkplaceModuleInfo))]
    public class WorkplaceModuleSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private string CommentField;

        private bool IsMobileField;

        private string NameField;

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
        public string Comment
        {
            get
            {
                return CommentField;
            }
            set
            {
                CommentField = value;
            }
        }

        [DataMember]
        public bool IsMobile
        {
            get
            {
                return IsMobileField;
            }
            set
            {
                IsMobileField = value;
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
    [DataContract(Name = "AcsConfiguratorSaveData", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    [KnownType(typeof(AcsConfiguratorInfo))]
    public class AcsConfiguratorSaveData : IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder DriverLicensePhotoField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder ForeignPassportPhotoField;

        private bool IsShowPinCodeField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder PassportPhotoField;

        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.DocumentType? UseDefaultFIODocumentTypeField;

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
        public SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder DriverLicensePhoto
        {
            get
            {
                return DriverLicensePhotoField;
            }
            set
            {
                DriverLicensePhotoField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder ForeignPassportPhoto
        {
            get
            {
                return ForeignPassportPhotoField;
            }
            set
            {
                ForeignPassportPhotoField = value;
            }
        }

        [DataMember]
        public bool IsShowPinCode
        {
            get
            {
                return IsShowPinCodeField;
            }
            set
            {
                IsShowPinCodeField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.Photo.PhotoOrder PassportPhoto
        {
            get
            {
                return PassportPhotoField;
            }
            set
            {
                PassportPhotoField = value;
            }
        }

        [DataMember]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.DocumentType? UseDefaultFIODocumentType
        {
            get
            {
                return UseDefaultFIODocumentTypeField;
            }
            set
            {
                UseDefaultFIODocumentTypeField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "AcsConfiguratorInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    public class AcsConfiguratorInfo : AcsConfiguratorSaveData
    {
        private System.Guid IdField;

        [DataMember]
        public System.Guid Id
        {
            get
            {
                return IdField;
            }
            set
            {
                IdField = value;
            }
        }
    }
}
