using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{    
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "LResourcePropertyValue", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity")]
    public class LResourcePropertyValue : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private System.DateTime LastUpdatedField;

        private string PropertyNameField;

        private string ValueField;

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
        public System.DateTime LastUpdated
        {
            get
            {
                return this.LastUpdatedField;
            }
            set
            {
                this.LastUpdatedField = value;
            }
        }

        [DataMember]
        public string PropertyName
        {
            get
            {
                return this.PropertyNameField;
            }
            set
            {
                this.PropertyNameField = value;
            }
        }

        [DataMember]
        public string Value
        {
            get
            {
                return this.ValueField;
            }
            set
            {
                this.ValueField = value;
            }
        }

        public LResourcePropertyValue()
            : base()
        {
        }
    }
}
