using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using SyteLin.BeltaNo.DAL.Entities.Entity;

namespace SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter
{    
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "CanDeviceNetConfig", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Driver.CanDriversViaUsbConverter")]
    public class CanDeviceNetConfig : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private byte BusAddressField;

        private CanConverterAddress ConverterAddressField;

        private LDriverFullInfo DriverFullInfoField;

        private string HardwareTypeField;

        private bool IsEncryptedField;

        private byte MajorVersionField;

        private byte MinorVersionField;

        private byte RawHardwareTypeField;

        private uint SIDField;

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
        public byte BusAddress
        {
            get
            {
                return this.BusAddressField;
            }
            set
            {
                this.BusAddressField = value;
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
        public LDriverFullInfo DriverFullInfo
        {
            get
            {
                return this.DriverFullInfoField;
            }
            set
            {
                this.DriverFullInfoField = value;
            }
        }

        [DataMember]
        public string HardwareType
        {
            get
            {
                return this.HardwareTypeField;
            }
            set
            {
                this.HardwareTypeField = value;
            }
        }

        [DataMember]
        public bool IsEncrypted
        {
            get
            {
                return this.IsEncryptedField;
            }
            set
            {
                this.IsEncryptedField = value;
            }
        }

        [DataMember]
        public byte MajorVersion
        {
            get
            {
                return this.MajorVersionField;
            }
            set
            {
                this.MajorVersionField = value;
            }
        }

        [DataMember]
        public byte MinorVersion
        {
            get
            {
                return this.MinorVersionField;
            }
            set
            {
                this.MinorVersionField = value;
            }
        }

        [DataMember]
        public byte RawHardwareType
        {
            get
            {
                return this.RawHardwareTypeField;
            }
            set
            {
                this.RawHardwareTypeField = value;
            }
        }

        [DataMember]
        public uint SID
        {
            get
            {
                return this.SIDField;
            }
            set
            {
                this.SIDField = value;
            }
        }

        public CanDeviceNetConfig()
            : base()
        {
        }
    }
}
