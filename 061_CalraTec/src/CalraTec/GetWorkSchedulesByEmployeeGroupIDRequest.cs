using SyteLin.BeltaNo.DAL.Entities.Entity.Main;
using SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GetWorkSchedulesByEmployeeGroupID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetWorkSchedulesByEmployeeGroupIDRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		public string employeeGroupID;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
		public int pageNumber;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
		public int pageSize;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
		public WorkScheduleSortedColumn sortedColumn;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=4)]
		public SortOrder sortOrder;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=5)]
		public WorkSchedulesOwner workSchedulesOwner;
		
		public GetWorkSchedulesByEmployeeGroupIDRequest()
		{
		}
		
		public GetWorkSchedulesByEmployeeGroupIDRequest(string employeeGroupID, int pageNumber, int pageSize, WorkScheduleSortedColumn sortedColumn, SortOrder sortOrder, WorkSchedulesOwner workSchedulesOwner)
		{
			this.employeeGroupID = employeeGroupID;
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
			this.sortedColumn = sortedColumn;
			this.sortOrder = sortOrder;
			this.workSchedulesOwner = workSchedulesOwner;
		}
	}
	
	
}
