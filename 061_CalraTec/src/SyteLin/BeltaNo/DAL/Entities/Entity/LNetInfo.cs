using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "LNetInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity")]
    public class LNetInfo : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private string GatewayUrlField;

        private Guid IdField;

        private bool IsAttachedField;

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
        public string GatewayUrl
        {
            get
            {
                return this.GatewayUrlField;
            }
            set
            {
                this.GatewayUrlField = value;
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
        public bool IsAttached
        {
            get
            {
                return this.IsAttachedField;
            }
            set
            {
                this.IsAttachedField = value;
            }
        }

        public LNetInfo()
            : base()
        {
        }
    }
}
