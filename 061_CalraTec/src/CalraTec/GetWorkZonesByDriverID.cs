using SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GetWorkZonesByDriverID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByDriverIDRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		public string driverID;
		
		public GetWorkZonesByDriverIDRequest()
		{
		}
		
		public GetWorkZonesByDriverIDRequest(string driverID)
		{
			this.driverID = driverID;
		}
	}

	[MessageContract(WrapperName="GetWorkZonesByDriverIDResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByDriverIDResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlArray(IsNullable=true)]
		[System.Xml.Serialization.XmlArrayItem(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking")]
		public WorkZoneSlimInfo[] GetWorkZonesByDriverIDResult;
		
		public GetWorkZonesByDriverIDResponse()
		{
		}
		
		public GetWorkZonesByDriverIDResponse(WorkZoneSlimInfo[] GetWorkZonesByDriverIDResult)
		{
			this.GetWorkZonesByDriverIDResult = GetWorkZonesByDriverIDResult;
		}
	}
	
}
