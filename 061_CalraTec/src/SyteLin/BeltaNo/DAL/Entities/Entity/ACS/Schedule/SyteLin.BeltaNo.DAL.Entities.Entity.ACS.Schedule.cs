namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsScheduleBase", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsDaySchedule))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsWeekScheduleSlim))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsWeekScheduleFull))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsMultiDaySchedule))]
    public class AcsScheduleBase : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private AcsScheduleBuiltInType BuiltInTypeField;
        
        private string CommentField;
        
        private System.Guid IDField;
        
        private bool IsRemovedField;
        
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
        public AcsScheduleBuiltInType BuiltInType {
            get {
                return this.BuiltInTypeField;
            }
            set {
                this.BuiltInTypeField = value;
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
        public System.Guid ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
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
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsMultiDaySchedule", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsMultiDaySchedule : AcsScheduleBase {
        
        private RGDayIntervals[] DayIntervalsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RGDayIntervals[] DayIntervals {
            get {
                return this.DayIntervalsField;
            }
            set {
                this.DayIntervalsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsWeekScheduleSlim", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsWeekScheduleSlim : AcsScheduleBase {
        
        private AcsWeekSlim[] WeeksField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsWeekSlim[] Weeks {
            get {
                return this.WeeksField;
            }
            set {
                this.WeeksField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsWeekScheduleFull", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsWeekScheduleFull : AcsScheduleBase {
        
        private AcsWeekFull[] WeeksField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsWeekFull[] Weeks {
            get {
                return this.WeeksField;
            }
            set {
                this.WeeksField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RGDayIntervals", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class RGDayIntervals : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private RGTimeInterval[] TimeIntervalsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RGTimeInterval[] TimeIntervals {
            get {
                return this.TimeIntervalsField;
            }
            set {
                this.TimeIntervalsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RGTimeInterval", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public struct RGTimeInterval : System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.TimeOfDay EndTimeField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsTimeIntervalType IntervalTypeField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.TimeOfDay StartTimeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.TimeOfDay EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsTimeIntervalType IntervalType {
            get {
                return this.IntervalTypeField;
            }
            set {
                this.IntervalTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.TimeOfDay StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsWeekSlim", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsWeekSlim : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Guid FridayField;
        
        private System.Guid MondayField;
        
        private System.Guid SaturdayField;
        
        private System.Guid SundayField;
        
        private System.Guid ThursdayField;
        
        private System.Guid TuesdayField;
        
        private System.Guid WednesdayField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Friday {
            get {
                return this.FridayField;
            }
            set {
                this.FridayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Monday {
            get {
                return this.MondayField;
            }
            set {
                this.MondayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Saturday {
            get {
                return this.SaturdayField;
            }
            set {
                this.SaturdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Sunday {
            get {
                return this.SundayField;
            }
            set {
                this.SundayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Thursday {
            get {
                return this.ThursdayField;
            }
            set {
                this.ThursdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Tuesday {
            get {
                return this.TuesdayField;
            }
            set {
                this.TuesdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Wednesday {
            get {
                return this.WednesdayField;
            }
            set {
                this.WednesdayField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsWeekFull", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsWeekFull : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private AcsDaySchedule FridayField;
        
        private AcsDaySchedule MondayField;
        
        private AcsDaySchedule SaturdayField;
        
        private AcsDaySchedule SundayField;
        
        private AcsDaySchedule ThursdayField;
        
        private AcsDaySchedule TuesdayField;
        
        private AcsDaySchedule WednesdayField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Friday {
            get {
                return this.FridayField;
            }
            set {
                this.FridayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Monday {
            get {
                return this.MondayField;
            }
            set {
                this.MondayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Saturday {
            get {
                return this.SaturdayField;
            }
            set {
                this.SaturdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Sunday {
            get {
                return this.SundayField;
            }
            set {
                this.SundayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Thursday {
            get {
                return this.ThursdayField;
            }
            set {
                this.ThursdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Tuesday {
            get {
                return this.TuesdayField;
            }
            set {
                this.TuesdayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsDaySchedule Wednesday {
            get {
                return this.WednesdayField;
            }
            set {
                this.WednesdayField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsCustomDay", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsCustomDay : AcsCustomizableDayBase {
        
        private AcsCustomizableDayType DayTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcsCustomizableDayType DayType {
            get {
                return this.DayTypeField;
            }
            set {
                this.DayTypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsCustomizableDayBase", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsWorkDayWithTransfer))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule.AcsCustomDay))]
    public class AcsCustomizableDayBase : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime DateField;
        
        private System.Guid IdField;
        
        private bool IsRemovedField;
        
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
        public System.DateTime Date {
            get {
                return this.DateField;
            }
            set {
                this.DateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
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
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsWorkDayWithTransfer", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsWorkDayWithTransfer : AcsCustomizableDayBase {
        
        private System.DateTime TransferedDateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime TransferedDate {
            get {
                return this.TransferedDateField;
            }
            set {
                this.TransferedDateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsScheduleSlimInfo", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.ACS.Schedule")]
    public class AcsScheduleSlimInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private AcsScheduleType AcsScheduleTypeField;
        
        private System.Guid IdField;
        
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
        public AcsScheduleType AcsScheduleType {
            get {
                return this.AcsScheduleTypeField;
            }
            set {
                this.AcsScheduleTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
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
    
}
