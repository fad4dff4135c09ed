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
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLogMessageSubtypes", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    public class GetLogMessageSubtypesRequest {
        
        public GetLogMessageSubtypesRequest() {
        }
    }
}
