using SyteLin.BeltaNo.DAL.Entities.Entity.Main;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
namespace CalraTec
{
	[MessageContract(WrapperName="GeFilteredtDrivers", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GeFilteredtDriversRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public string searchString;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
		public int pageNumber;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
		public int pageSize;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=3)]
		public AccessPointSortType sortType;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=4)]
		public SortOrder sortOrder;
		
		public GeFilteredtDriversRequest()
		{
		}
		
		public GeFilteredtDriversRequest(string searchString, int pageNumber, int pageSize, AccessPointSortType sortType, SortOrder sortOrder)
		{
			this.searchString = searchString;
			this.pageNumber = pageNumber;
			this.pageSize = pageSize;
			this.sortType = sortType;
			this.sortOrder = sortOrder;
		}
	}

	[MessageContract(WrapperName="GeFilteredtDriversResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GeFilteredtDriversResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public AccessPointData GeFilteredtDriversResult;
		
		public GeFilteredtDriversResponse()
		{
		}
		
		public GeFilteredtDriversResponse(AccessPointData GeFilteredtDriversResult)
		{
			this.GeFilteredtDriversResult = GeFilteredtDriversResult;
		}
	}
	
}
