using SyteLin.BeltaNo.DAL.Entities.Entity.Main;
using SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GetWorkZonesByEmployeeGroupID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByEmployeeGroupIDRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		public string employeeGroupID;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
		public int pageNumber;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
		public int pageSize;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
		public WorkZoneSortedColumn sortedColumn;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=4)]
		public SortOrder sortOrder;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=5)]
		public WorkZonesOwner workZonessOwner;
		
		public GetWorkZonesByEmployeeGroupIDRequest()
		{
		}
		
		public GetWorkZonesByEmployeeGroupIDRequest(string employeeGroupID, int pageNumber, int pageSize, WorkZoneSortedColumn sortedColumn, SortOrder sortOrder, WorkZonesOwner workZonessOwner)
		{
			this.employeeGroupID = employeeGroupID;
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
			this.sortedColumn = sortedColumn;
			this.sortOrder = sortOrder;
			this.workZonessOwner = workZonessOwner;
		}
	}

	[MessageContract(WrapperName="GetWorkZonesByEmployeeGroupIDResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkZonesByEmployeeGroupIDResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public WorkZonesData GetWorkZonesByEmployeeGroupIDResult;
		
		public GetWorkZonesByEmployeeGroupIDResponse()
		{
		}
		
		public GetWorkZonesByEmployeeGroupIDResponse(WorkZonesData GetWorkZonesByEmployeeGroupIDResult)
		{
			this.GetWorkZonesByEmployeeGroupIDResult = GetWorkZonesByEmployeeGroupIDResult;
		}
	}
	
	
}
