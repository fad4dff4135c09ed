using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetWorkZoneVisitorsCount", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetWorkZoneVisitorsCountRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		public string workZoneID;

		public GetWorkZoneVisitorsCountRequest()
		{
		}

		public GetWorkZoneVisitorsCountRequest(string workZoneID)
		{
			this.workZoneID = workZoneID;
		}
	}
}
