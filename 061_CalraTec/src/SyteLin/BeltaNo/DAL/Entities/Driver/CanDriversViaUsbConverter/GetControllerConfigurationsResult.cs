using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using SyteLin.BeltaNo.DAL.Entities.Entity;

namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "GetControllerConfigurationsResult", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
    public class GetControllerConfigurationsResult : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private GetControllerConfigurationsResult.Config[] ConfigurationsField;

        private GetControllerConfigurationsResult.FailedConfig[] FailedDevicesField;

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
        public GetControllerConfigurationsResult.Config[] Configurations
        {
            get
            {
                return this.ConfigurationsField;
            }
            set
            {
                this.ConfigurationsField = value;
            }
        }

        [DataMember]
        public GetControllerConfigurationsResult.FailedConfig[] FailedDevices
        {
            get
            {
                return this.FailedDevicesField;
            }
            set
            {
                this.FailedDevicesField = value;
            }
        }

        public GetControllerConfigurationsResult()
            : base()
        {
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
        [DebuggerStepThrough]
        [DataContract(Name = "GetControllerConfigurationsResult.Config", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
        public class Config : object, IExtensibleDataObject
        {
            private ExtensionDataObject extensionDataField;

            private LDriverFullInfo[] ConfigurationField;

            private CanDeviceNetConfig NetConfigField;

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
            public LDriverFullInfo[] Configuration
            {
                get
                {
                    return this.ConfigurationField;
                }
                set
                {
                    this.ConfigurationField = value;
                }
            }

            [DataMember]
            public CanDeviceNetConfig NetConfig
            {
                get
                {
                    return this.NetConfigField;
                }
                set
                {
                    this.NetConfigField = value;
                }
            }

            public Config()
                : base()
            {
            }
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
        [DebuggerStepThrough]
        [DataContract(Name = "GetControllerConfigurationsResult.FailedConfig", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
        public class FailedConfig : object, IExtensibleDataObject
        {
            private ExtensionDataObject extensionDataField;

            private string ErrorField;

            private CanDeviceNetConfig NetConfigField;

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
            public string Error
            {
                get
                {
                    return this.ErrorField;
                }
                set
                {
                    this.ErrorField = value;
                }
            }

            [DataMember]
            public CanDeviceNetConfig NetConfig
            {
                get
                {
                    return this.NetConfigField;
                }
                set
                {
                    this.NetConfigField = value;
                }
            }

            public FailedConfig()
                : base()
            {
            }
        }
    }
}
