namespace SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.MapsWorkplace
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "MapInfo", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.MapsWorkplace")]
    public class MapInfo : MapSaveData
    {
        private DriverFigureInfo[] DriverFiguresField;

        private System.Guid IdField;

        private MapInfo[] MapsField;

        private System.Nullable<System.Guid> ParentIdField;

        [DataMember]
        public DriverFigureInfo[] DriverFigures
        {
            get
            {
                return DriverFiguresField;
            }
            set
            {
                DriverFiguresField = value;
            }
        }

        [DataMember]
        public System.Guid Id
        {
            get
            {
                return IdField;
            }
            set
            {
                IdField = value;
            }
        }

        [DataMember]
        public MapInfo[] Maps
        {
            get
            {
                return MapsField;
            }
            set
            {
                MapsField = value;
            }
        }

        [DataMember]
        public System.Nullable<System.Guid> ParentId
        {
            get
            {
                return ParentIdField;
            }
            set
            {
                ParentIdField = value;
            }
        }
    }
}
