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
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLastEvent", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetLastEventRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log" +
            "", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMsgType[] msgTypes;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log" +
            "", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public LogMsgSubType[] msgSubTypes;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        public string[] subjectIDs;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
        public LogSubjectType subjectType;
        
        public GetLastEventRequest() {
        }
        
        public GetLastEventRequest(LogMsgType[] msgTypes, LogMsgSubType[] msgSubTypes, string[] subjectIDs, LogSubjectType subjectType) {
            this.msgTypes = msgTypes;
            this.msgSubTypes = msgSubTypes;
            this.subjectIDs = subjectIDs;
            this.subjectType = subjectType;
        }
    }
}
