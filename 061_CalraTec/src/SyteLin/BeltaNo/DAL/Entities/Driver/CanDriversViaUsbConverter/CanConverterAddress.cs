using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "CanConverterAddress", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
    public class CanConverterAddress : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private LanCanConverterAddress LanCanConverterAddressField;

        private CanConverterAddress.TagEnum TagField;

        private UsbCanConverterAddress UsbCanConverterAddressField;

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
        public LanCanConverterAddress LanCanConverterAddress
        {
            get
            {
                return this.LanCanConverterAddressField;
            }
            set
            {
                this.LanCanConverterAddressField = value;
            }
        }

        [DataMember]
        public CanConverterAddress.TagEnum Tag
        {
            get
            {
                return this.TagField;
            }
            set
            {
                this.TagField = value;
            }
        }

        [DataMember]
        public UsbCanConverterAddress UsbCanConverterAddress
        {
            get
            {
                return this.UsbCanConverterAddressField;
            }
            set
            {
                this.UsbCanConverterAddressField = value;
            }
        }

        public CanConverterAddress()
            : base()
        {
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
        [DataContract(Name = "CanConverterAddress.TagEnum", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
        public enum TagEnum
        {
            [EnumMember]
            Usb,
            [EnumMember]
            Lan
        }
    }
}
