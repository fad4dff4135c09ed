using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetISS_IIDK_Slaves", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetISS_IIDK_SlavesRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		public string iidkId;

		public GetISS_IIDK_SlavesRequest()
		{
		}

		public GetISS_IIDK_SlavesRequest(string iidkId)
		{
			this.iidkId = iidkId;
		}
	}
}
