using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;
using LDriverFullInfo = SyteLin.BeltaNo.DAL.Entities.Entity.LDriverFullInfo;
using LLastEvent = SyteLin.BeltaNo.DAL.Entities.Entity.Event.LLastEvent;
using LogData = SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogData;
using LogMessageSortedColumn = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageSortedColumn;
using LogMessageData = SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogMessageData;
using LogMsgSubType = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType;
using LogMsgType = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType;
using LogSubjectType = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType;
using SortOrder = SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder;
using LNetworkChanges = SyteLin.BeltaNo.Net.Services.Entities.LNetworkChanges;

namespace CalraTec
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEvents", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetEventsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public long fromMessageId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public System.DateTime fromDateTime;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
        public System.DateTime toDateTime;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log" +
            "", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMsgType[] msgTypes;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=4)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log" +
            "", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMsgSubType[] msgSubTypes;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public string[] subjectIDs;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=6)]
        public LogSubjectType subjectType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=7)]
        public int pageNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=8)]
        public int pageSize;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=9)]
        public LogMessageSortedColumn sortedColumn;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=10)]
        public SortOrder sortOrder;
        
        public GetEventsRequest() {
        }
        
        public GetEventsRequest(long fromMessageId, System.DateTime fromDateTime, System.DateTime toDateTime, LogMsgType[] msgTypes, LogMsgSubType[] msgSubTypes, string[] subjectIDs, LogSubjectType subjectType, int pageNumber, int pageSize, LogMessageSortedColumn sortedColumn, SortOrder sortOrder) {
            this.fromMessageId = fromMessageId;
            this.fromDateTime = fromDateTime;
            this.toDateTime = toDateTime;
            this.msgTypes = msgTypes;
            this.msgSubTypes = msgSubTypes;
            this.subjectIDs = subjectIDs;
            this.subjectType = subjectType;
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
            this.sortedColumn = sortedColumn;
            this.sortOrder = sortOrder;
        }
    }
}
