using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "FindControllersResult", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
    public class FindControllersResult : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private CanDeviceInfo[] ControllersField;

        private CanDeviceInfo[] FailedControllersField;

        private FindControllersResult.FailedConverterInfo[] FailedConvertersField;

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
        public CanDeviceInfo[] Controllers
        {
            get
            {
                return this.ControllersField;
            }
            set
            {
                this.ControllersField = value;
            }
        }

        [DataMember]
        public CanDeviceInfo[] FailedControllers
        {
            get
            {
                return this.FailedControllersField;
            }
            set
            {
                this.FailedControllersField = value;
            }
        }

        [DataMember]
        public FindControllersResult.FailedConverterInfo[] FailedConverters
        {
            get
            {
                return this.FailedConvertersField;
            }
            set
            {
                this.FailedConvertersField = value;
            }
        }

        public FindControllersResult()
            : base()
        {
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
        [DebuggerStepThrough]
        [DataContract(Name = "FindControllersResult.FailedConverterInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
        public class FailedConverterInfo : object, IExtensibleDataObject
        {
            private ExtensionDataObject extensionDataField;

            private CanConverterAddress ConverterAddressField;

            private string ErrorField;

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
            public CanConverterAddress ConverterAddress
            {
                get
                {
                    return this.ConverterAddressField;
                }
                set
                {
                    this.ConverterAddressField = value;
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

            public FailedConverterInfo()
                : base()
            {
            }
        }
    }
}
