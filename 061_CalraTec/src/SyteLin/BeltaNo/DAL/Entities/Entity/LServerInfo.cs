using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity
{   
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThrough]
    [DataContract(Name = "LServerInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity")]
    public class LServerInfo : object, IExtensibleDataObject
    {
        private ExtensionDataObject extensionDataField;

        private Guid IdField;

        private Guid IdNetField;

        private bool IsAttachedField;

        private ServerType ServerTypeField;

        private string UrlField;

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
        public Guid IdNet
        {
            get
            {
                return this.IdNetField;
            }
            set
            {
                this.IdNetField = value;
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

        [DataMember]
        public ServerType ServerType
        {
            get
            {
                return this.ServerTypeField;
            }
            set
            {
                this.ServerTypeField = value;
            }
        }

        [DataMember]
        public string Url
        {
            get
            {
                return this.UrlField;
            }
            set
            {
                this.UrlField = value;
            }
        }

        public LServerInfo()
            : base()
        {
        }
    }
}
