namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeSchedule", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    public class AcsEmployeeSchedule : AcsEmployeeScheduleSaveData {
        
        private System.Guid IDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeScheduleSaveData", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.AcsEmployeeSchedule))]
    public class AcsEmployeeScheduleSaveData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime BeginDateField;
        
        private string DescriptionField;
        
        private System.Guid EmployeeIDField;
        
        private System.DateTime EndDateField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime BeginDate {
            get {
                return this.BeginDateField;
            }
            set {
                this.BeginDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid EmployeeID {
            get {
                return this.EmployeeIDField;
            }
            set {
                this.EmployeeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime EndDate {
            get {
                return this.EndDateField;
            }
            set {
                this.EndDateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeGroup", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.AcsEmployeeGroupReportInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.AcsEmployeeGroupReactionInfo))]
    public class AcsEmployeeGroup : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string CommentField;
        
        private System.DateTime CreationDateTimeField;
        
        private AcsEmployeeGroup[] EmployeeGroupsField;
        
        private System.Guid IDField;
        
        private bool IsGuestGroupField;
        
        private bool IsRemovedField;
        
        private System.DateTime ModificationDateTimeField;
        
        private string NameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment {
            get {
                return this.CommentField;
            }
            set {
                this.CommentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreationDateTime {
            get {
                return this.CreationDateTimeField;
            }
            set {
                this.CreationDateTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsEmployeeGroup[] EmployeeGroups {
            get {
                return this.EmployeeGroupsField;
            }
            set {
                this.EmployeeGroupsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsGuestGroup {
            get {
                return this.IsGuestGroupField;
            }
            set {
                this.IsGuestGroupField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemoved {
            get {
                return this.IsRemovedField;
            }
            set {
                this.IsRemovedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ModificationDateTime {
            get {
                return this.ModificationDateTimeField;
            }
            set {
                this.ModificationDateTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeGroupReactionInfo", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    public class AcsEmployeeGroupReactionInfo : AcsEmployeeGroup {
        
        private AcsEmployeeGroupReactionInfo[] EmployeeGroups1Field;
        
        private System.Guid[] EmployeesFromGroupsGuidsField;
        
        private System.Guid[] SelectedEmployeesGuidsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsEmployeeGroupReactionInfo[] EmployeeGroups1 {
            get {
                return this.EmployeeGroups1Field;
            }
            set {
                this.EmployeeGroups1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] EmployeesFromGroupsGuids {
            get {
                return this.EmployeesFromGroupsGuidsField;
            }
            set {
                this.EmployeesFromGroupsGuidsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] SelectedEmployeesGuids {
            get {
                return this.SelectedEmployeesGuidsField;
            }
            set {
                this.SelectedEmployeesGuidsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeGroupReportInfo", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    public class AcsEmployeeGroupReportInfo : AcsEmployeeGroup {
        
        private AcsEmployeeGroupReportInfo[] EmployeeGroups2Field;
        
        private System.Guid[] EmployeesFromGroupsGuidsField;
        
        private System.Guid[] SelectedEmployeesGuidsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsEmployeeGroupReportInfo[] EmployeeGroups2 {
            get {
                return this.EmployeeGroups2Field;
            }
            set {
                this.EmployeeGroups2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] EmployeesFromGroupsGuids {
            get {
                return this.EmployeesFromGroupsGuidsField;
            }
            set {
                this.EmployeesFromGroupsGuidsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] SelectedEmployeesGuids {
            get {
                return this.SelectedEmployeesGuidsField;
            }
            set {
                this.SelectedEmployeesGuidsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsEmployeeSlim", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Employees")]
    public class AcsEmployeeSlim : AcsEmployeeSlimBase {
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AccessLevels.AcsAccessLevelSlimInfo[] AccessLevelsField;
        
        private System.DateTime CreationDateTimeField;
        
        private System.Guid EmployeeGroupIDField;
        
        private System.Guid IDField;
        
        private bool IsAccessLevelsInheritedField;
        
        private bool IsPhotoAnyField;
        
        private bool IsRemovedField;
        
        private bool IsWorkSchedulesInheritedField;
        
        private bool IsWorkZonesInheritedField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo[] KeysField;
        
        private System.DateTime ModificationDateTimeField;
        
        private LEmployeePositionInfo PositionField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkScheduleSlimInfo[] WorkSchedulesField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] WorkZonesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AccessLevels.AcsAccessLevelSlimInfo[] AccessLevels {
            get {
                return this.AccessLevelsField;
            }
            set {
                this.AccessLevelsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreationDateTime {
            get {
                return this.CreationDateTimeField;
            }
            set {
                this.CreationDateTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid EmployeeGroupID {
            get {
                return this.EmployeeGroupIDField;
            }
            set {
                this.EmployeeGroupIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAccessLevelsInherited {
            get {
                return this.IsAccessLevelsInheritedField;
            }
            set {
                this.IsAccessLevelsInheritedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPhotoAny {
            get {
                return this.IsPhotoAnyField;
            }
            set {
                this.IsPhotoAnyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemoved {
            get {
                return this.IsRemovedField;
            }
            set {
                this.IsRemovedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsWorkSchedulesInherited {
            get {
                return this.IsWorkSchedulesInheritedField;
            }
            set {
                this.IsWorkSchedulesInheritedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsWorkZonesInherited {
            get {
                return this.IsWorkZonesInheritedField;
            }
            set {
                this.IsWorkZonesInheritedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo[] Keys {
            get {
                return this.KeysField;
            }
            set {
                this.KeysField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ModificationDateTime {
            get {
                return this.ModificationDateTimeField;
            }
            set {
                this.ModificationDateTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LEmployeePositionInfo Position {
            get {
                return this.PositionField;
            }
            set {
                this.PositionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkScheduleSlimInfo[] WorkSchedules {
            get {
                return this.WorkSchedulesField;
            }
            set {
                this.WorkSchedulesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] WorkZones {
            get {
                return this.WorkZonesField;
            }
            set {
                this.WorkZonesField = value;
            }
        }
    }
}
