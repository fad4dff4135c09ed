using System.CodeDom.Compiler;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity")]
    public enum ServerType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeviceServer = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OperationCoordinator = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataServer = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LNetworkServer = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ResourceBroker = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CloudDispatcher = 5,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmployeePositionSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS")]
    public enum EmployeePositionSortedColumn : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Name = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Comment = 2,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AccessLevels
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccessLevelSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.AccessLevels")]
    public enum AccessLevelSortedColumn : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Name = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Description = 2,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AccessLevels.AcsAccesPoints
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PassageByRuleOfTwoPersonsMode", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.AccessLevels.AcsAccesPoints")]
    public enum PassageByRuleOfTwoPersonsMode : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Off = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FirstPerson = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SecondPerson = 2,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.BoxAccessLevel
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BoxAccessLevelMode", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.BoxAccessLevel")]
    public enum BoxAccessLevelMode : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FullAccess = 1,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocumentType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Employees")]
    public enum DocumentType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Passport = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DriverLicense = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ForeignPassport = 2,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmployeeImageType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Employees")]
    public enum EmployeeImageType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Photo = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PassportImage = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DriverLicenseImage = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ForeignPassportImage = 3,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmployeesSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Employees")]
    public enum EmployeesSortedColumn : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ID = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FIO = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmployeeGroup = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Position = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TabNumber = 5,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Schedule
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsScheduleBuiltInType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Schedule")]
    public enum AcsScheduleBuiltInType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Custom = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Always = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Never = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        General = 3,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsScheduleOwnerType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Schedule")]
    public enum AcsScheduleOwnerType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ACSSchedule = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ReactionSchedule = 1,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsScheduleType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Schedule")]
    public enum AcsScheduleType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Day = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MultiDay = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Week = 2,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AcsTimeIntervalType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ACS.Schedule")]
    public enum AcsTimeIntervalType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pass = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Entry = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Exit = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Service = 3,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.AdditionalFields
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FieldType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.AdditionalFields")]
    public enum FieldType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Integer = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Double = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Color = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        List = 5,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OwnerFieldType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.AdditionalFields")]
    public enum OwnerFieldType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Employee = 0,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.ContactInformation
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailAddressOwner", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ContactInformation")]
    public enum EmailAddressOwner : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Employee = 0,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SmtpEncryptionType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.ContactInformation")]
    public enum SmtpEncryptionType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotRequired = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SSL = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TLS = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 3,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.IvidionCamera
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CameraProductType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.IvidionCamera")]
    public enum CameraProductType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ivideon = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Panasonic = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ISS = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NUUO = 3,
    }
}

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LogMessageContentDataType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.Log")]
    public enum LogMessageContentDataType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IVideonLocalArchiveRecord = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IVideonAccountArchiveRecord = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PanasonicArchveRecord = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ISSArchiveRecord = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NUUOArchiveRecord = 4,
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LogMessageSortedColumn", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Enti" +
        "ty.Log")]
    public enum LogMessageSortedColumn : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Id = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LogMessageType = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LogMessageSubType = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Message = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Details = 6,
    }
}
