using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using SyteLin.BeltaNo.DAL.Entities.Driver;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "LDriverFullInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity")]
    public class LDriverFullInfo : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private Guid DeviceServerIdField;

        private string DriverTypeField;

        private Guid IdField;

        private bool IsActiveField;

        private bool IsUnknownIDField;

        private string NameField;

        private Guid? ParentIdField;

        private string ParentPropertyNameField;

        private LResourcePropertyValue[] PropertiesField;

        private DeviceStateEnum StateField;

        private LResourcePropertyValue[] StatesField;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember]
        public Guid DeviceServerId
        {
            get
            {
                return this.DeviceServerIdField;
            }
            set
            {
                this.DeviceServerIdField = value;
            }
        }

        [DataMember]
        public string DriverType
        {
            get
            {
                return this.DriverTypeField;
            }
            set
            {
                this.DriverTypeField = value;
            }
        }

        [DataMember]
        public Guid Id
        {
            get
            {
                return this.IdField;
            }
            set
            {
                this.IdField = value;
            }
        }

        [DataMember]
        public bool IsActive
        {
            get
            {
                return this.IsActiveField;
            }
            set
            {
                this.IsActiveField = value;
            }
        }

        [DataMember]
        public bool IsUnknownID
        {
            get
            {
                return this.IsUnknownIDField;
            }
            set
            {
                this.IsUnknownIDField = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                this.NameField = value;
            }
        }

        [DataMember]
        public Guid? ParentId
        {
            get
            {
                return this.ParentIdField;
            }
            set
            {
                this.ParentIdField = value;
            }
        }

        [DataMember]
        public string ParentPropertyName
        {
            get
            {
                return this.ParentPropertyNameField;
            }
            set
            {
                this.ParentPropertyNameField = value;
            }
        }

        [DataMember]
        public LResourcePropertyValue[] Properties
        {
            get
            {
                return this.PropertiesField;
            }
            set
            {
                this.PropertiesField = value;
            }
        }

        [DataMember]
        public DeviceStateEnum State
        {
            get
            {
                return this.StateField;
            }
            set
            {
                this.StateField = value;
            }
        }

        [DataMember]
        public LResourcePropertyValue[] States
        {
            get
            {
                return this.StatesField;
            }
            set
            {
                this.StatesField = value;
            }
        }

        public LDriverFullInfo()
            : base()
        {
        }
    }
}
