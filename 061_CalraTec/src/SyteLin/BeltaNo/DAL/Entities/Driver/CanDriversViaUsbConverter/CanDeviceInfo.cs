using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "CanDeviceInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
    public class CanDeviceInfo : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private string ErrorField;

        private string NameField;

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

        public CanDeviceInfo()
            : base()
        {
        }
    }
}
