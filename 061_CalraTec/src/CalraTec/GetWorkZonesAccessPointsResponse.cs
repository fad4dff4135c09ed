using SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GetWorkZonesAccessPointsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesAccessPointsResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlArray(IsNullable=true)]
		[System.Xml.Serialization.XmlArrayItem(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking")]
		public WorkZonesAccessPointSlimInfo[] GetWorkZonesAccessPointsResult;
		
		public GetWorkZonesAccessPointsResponse()
		{
		}
		
		public GetWorkZonesAccessPointsResponse(WorkZonesAccessPointSlimInfo[] GetWorkZonesAccessPointsResult)
		{
			this.GetWorkZonesAccessPointsResult = GetWorkZonesAccessPointsResult;
		}
	}

}
