using SyteLin.BeltaNo.DAL.Entities.Entity;
namespace System.ComponentModel {
    [Serializable]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Net.Sockets.SocketException))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Win32Exception : System.Runtime.InteropServices.ExternalException {
        #pragma warning disable 1591
        
        public Win32Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
        }
    }
}
namespace SyteLin.BeltaNo.DAL.Entities.Driver.NUUO {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="NUUOVideoRecorder", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities." +
        "Driver.NUUO")]
    public partial class NUUOVideoRecorder : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private NUUOCamera[] CamerasField;
        
        private ulong CentralIDField;
        
        private string DescriptionField;
        
        private ulong LocalIDField;
        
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
        public NUUOCamera[] Cameras {
            get {
                return this.CamerasField;
            }
            set {
                this.CamerasField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ulong CentralID {
            get {
                return this.CentralIDField;
            }
            set {
                this.CentralIDField = value;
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
        public ulong LocalID {
            get {
                return this.LocalIDField;
            }
            set {
                this.LocalIDField = value;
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
    [System.Runtime.Serialization.DataContractAttribute(Name="NUUOCamera", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver" +
        ".NUUO")]
    public partial class NUUOCamera : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private ulong CentralIDField;
        
        private string DescriptionField;
        
        private ulong LocalIDField;
        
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
        public ulong CentralID {
            get {
                return this.CentralIDField;
            }
            set {
                this.CentralIDField = value;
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
        public ulong LocalID {
            get {
                return this.LocalIDField;
            }
            set {
                this.LocalIDField = value;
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
namespace SyteLin.BeltaNo.Net.Services.Entities {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LNetworkChanges", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.Entit" +
        "ies")]
    public partial class LNetworkChanges : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LDriverAdded[] DriversAddedField;
        
        private LLinkChanged[] LinkChangesField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LNetworkAdded[] NetworksAddedField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LOperationResult[] OperationResultsField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LResourceProperty[] PropertiesField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LResourceInfo[] ResourcesRemovedField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LServerAdded[] ServersAddedField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LResourceProperty[] StatesField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LDriverAdded[] DriversAdded {
            get {
                return this.DriversAddedField;
            }
            set {
                this.DriversAddedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LLinkChanged[] LinkChanges {
            get {
                return this.LinkChangesField;
            }
            set {
                this.LinkChangesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LNetworkAdded[] NetworksAdded {
            get {
                return this.NetworksAddedField;
            }
            set {
                this.NetworksAddedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LOperationResult[] OperationResults {
            get {
                return this.OperationResultsField;
            }
            set {
                this.OperationResultsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LResourceProperty[] Properties {
            get {
                return this.PropertiesField;
            }
            set {
                this.PropertiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LResourceInfo[] ResourcesRemoved {
            get {
                return this.ResourcesRemovedField;
            }
            set {
                this.ResourcesRemovedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LServerAdded[] ServersAdded {
            get {
                return this.ServersAddedField;
            }
            set {
                this.ServersAddedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LResourceProperty[] States {
            get {
                return this.StatesField;
            }
            set {
                this.StatesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LLinkChanged", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.Entit" +
        "ies")]
    public partial class LLinkChanged : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.CUDType CUDTypeField;
        
        private System.Guid ChildIdField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.LinkType LinkTypeField;
        
        private System.Guid ParentIdField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.CUDType CUDType {
            get {
                return this.CUDTypeField;
            }
            set {
                this.CUDTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ChildId {
            get {
                return this.ChildIdField;
            }
            set {
                this.ChildIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.LinkType LinkType {
            get {
                return this.LinkTypeField;
            }
            set {
                this.LinkTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ParentId {
            get {
                return this.ParentIdField;
            }
            set {
                this.ParentIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceDriverInfo", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.Ent" +
        "ities")]
    public partial class DeviceDriverInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private DeviceDriverInfo[] ArrayChildsField;
        
        private PropertyValue[] ArrayPropertiesField;
        
        private System.Nullable<long> ChangeVersionField;
        
        private System.Nullable<System.Guid> DeviceServerIdField;
        
        private PropertyValue[] DirtyArrayPropertiesField;
        
        private string DriverTypeField;
        
        private System.Nullable<System.Guid> IDField;
        
        private string NameField;
        
        private string ParentPropertyNameField;
        
        private StateType StateField;
        
        private System.Guid[] TagIdsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceDriverInfo[] ArrayChilds {
            get {
                return this.ArrayChildsField;
            }
            set {
                this.ArrayChildsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PropertyValue[] ArrayProperties {
            get {
                return this.ArrayPropertiesField;
            }
            set {
                this.ArrayPropertiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> ChangeVersion {
            get {
                return this.ChangeVersionField;
            }
            set {
                this.ChangeVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> DeviceServerId {
            get {
                return this.DeviceServerIdField;
            }
            set {
                this.DeviceServerIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PropertyValue[] DirtyArrayProperties {
            get {
                return this.DirtyArrayPropertiesField;
            }
            set {
                this.DirtyArrayPropertiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DriverType {
            get {
                return this.DriverTypeField;
            }
            set {
                this.DriverTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentPropertyName {
            get {
                return this.ParentPropertyNameField;
            }
            set {
                this.ParentPropertyNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public StateType State {
            get {
                return this.StateField;
            }
            set {
                this.StateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] TagIds {
            get {
                return this.TagIdsField;
            }
            set {
                this.TagIdsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PropertyValue", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.En" +
        "tities")]
    public partial class PropertyValue : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Nullable<bool> IsDirtyField;
        
        private string NameField;
        
        private string ValueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> IsDirty {
            get {
                return this.IsDirtyField;
            }
            set {
                this.IsDirtyField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LResourcePropertyValues", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.E" +
        "ntities")]
    public partial class LResourcePropertyValues : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Guid IdField;
        
        private LPropertyValue[] PropertiesField;
        
        private SyteLin.BeltaNo.DAL.Entities.Entity.ResourceType TypeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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
        public LPropertyValue[] Properties {
            get {
                return this.PropertiesField;
            }
            set {
                this.PropertiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ResourceType Type {
            get {
                return this.TypeField;
            }
            set {
                this.TypeField = value;
            }
        }
    }
}
namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LanCanConverter", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities" +
        ".Driver.CanDriversViaUsbConverter")]
    public partial class LanCanConverter : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private CanConverterAddress AddressField;
        
        private ulong ControllerMacField;
        
        private ushort ControllerPortField;
        
        private bool EncryptionField;
        
        private byte FirmwareMajorVersionField;
        
        private byte FirmwareMinorVersionField;
        
        private System.Net.IPAddress GatewayField;
        
        private string HardwareTypeField;
        
        private System.Net.IPAddress MaskField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CanConverterAddress Address {
            get {
                return this.AddressField;
            }
            set {
                this.AddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ulong ControllerMac {
            get {
                return this.ControllerMacField;
            }
            set {
                this.ControllerMacField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ushort ControllerPort {
            get {
                return this.ControllerPortField;
            }
            set {
                this.ControllerPortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Encryption {
            get {
                return this.EncryptionField;
            }
            set {
                this.EncryptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte FirmwareMajorVersion {
            get {
                return this.FirmwareMajorVersionField;
            }
            set {
                this.FirmwareMajorVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte FirmwareMinorVersion {
            get {
                return this.FirmwareMinorVersionField;
            }
            set {
                this.FirmwareMinorVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Net.IPAddress Gateway {
            get {
                return this.GatewayField;
            }
            set {
                this.GatewayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HardwareType {
            get {
                return this.HardwareTypeField;
            }
            set {
                this.HardwareTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Net.IPAddress Mask {
            get {
                return this.MaskField;
            }
            set {
                this.MaskField = value;
            }
        }
    }
}
