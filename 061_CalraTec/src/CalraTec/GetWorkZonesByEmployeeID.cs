using SyteLin.BeltaNo.DAL.Entities.Entity.Main;
using SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GetWorkZonesByEmployeeID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByEmployeeIDRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		public string employeeID;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
		public int pageNumber;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
		public int pageSize;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
		public WorkZoneSortedColumn sortedColumn;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=4)]
		public SortOrder sortOrder;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=5)]
		public WorkZonesOwner workZonesOwner;
		
		public GetWorkZonesByEmployeeIDRequest()
		{
		}
		
		public GetWorkZonesByEmployeeIDRequest(string employeeID, int pageNumber, int pageSize, WorkZoneSortedColumn sortedColumn, SortOrder sortOrder, WorkZonesOwner workZonesOwner)
		{
			this.employeeID = employeeID;
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
			this.sortedColumn = sortedColumn;
			this.sortOrder = sortOrder;
			this.workZonesOwner = workZonesOwner;
		}
	}

	[MessageContract(WrapperName="GetWorkZonesByEmployeeIDResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByEmployeeIDResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public WorkZonesData GetWorkZonesByEmployeeIDResult;
		
		public GetWorkZonesByEmployeeIDResponse()
		{
		}
		
		public GetWorkZonesByEmployeeIDResponse(WorkZonesData GetWorkZonesByEmployeeIDResult)
		{
			this.GetWorkZonesByEmployeeIDResult = GetWorkZonesByEmployeeIDResult;
		}
	}

	
}
